// Stand-in for the code editor control's colour themes.
namespace Ed.Eto
{
  public enum BuiltInTheme
  {
    Vs,
    VsDark
  }
}
