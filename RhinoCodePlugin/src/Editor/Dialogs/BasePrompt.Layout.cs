using Eto.Drawing;
using Eto.Forms;

namespace RhinoCodePlugin.Editor.Dialogs
{
  partial class BasePrompt
  {
    /// <summary>
    /// Lays out the prompt text box above the command list, which takes the remaining height.
    /// </summary>
    void InitPrompt()
    {
      Content = new TableLayout
      {
        Spacing = new Size(0, 5),
        Rows =
        {
          _prompt,
          new TableRow(_cmdList) { ScaleHeight = true }
        }
      };
    }
  }
}
