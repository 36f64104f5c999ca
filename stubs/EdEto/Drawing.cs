// Stand-in for the code editor control's drawing namespace (Ed.Eto.Drawing). The console trays
// import it but use nothing from it; a namespace exists in an assembly only through a type, so this
// empty type is all it holds.
namespace Ed.Eto.Drawing
{
  public static class EditorDrawing
  {
  }
}
