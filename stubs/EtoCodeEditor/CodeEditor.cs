// Stand-in for the third-party Eto code editor control and its WPF handler, which the Windows UI
// layer (RhinoWindows) registers with Eto's WPF platform. A compile stand-in: no Eto platform runs here, and
// nothing calls a member of the handler.
namespace Eto.CodeEditor
{
  public class CodeEditor : Eto.Forms.Control
  {
    public new interface IHandler
    {
    }
  }

  public class CodeEditorHandler : CodeEditor.IHandler
  {
  }
}
