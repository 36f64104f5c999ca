// Stand-in for the code editor control's diagnostic severity. Callers cast their own severity to
// it, so its values are carried over by number; no value is named because none is used by name.
namespace Ed.Eto
{
  public enum DiagnosticSeverity
  {
  }
}
