// Stand-in for the namespaces of the WPF platform of Eto that the log window (Eto.Wpf.Forms) and
// the editor window (Eto.Wpf.Forms.Controls) import but use nothing from. A namespace exists in an
// assembly only through a type, so each holds one empty type.
namespace Eto.Wpf.Forms
{
  public static class WpfForms
  {
  }
}

namespace Eto.Wpf.Forms.Controls
{
  public static class WpfControls
  {
  }
}
