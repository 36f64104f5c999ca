using Rhino.Runtime.Code.Editing;

namespace RhinoCodePlugin.Editor.Panels.Codes.Editors
{
  /// <summary>
  /// Provides a Monaco Editor implementation for Ed for Rhino Code Editor.
  /// </summary>
  internal class MonacoEditor : Rhino.Runtime.Code.Editing.Editor
  {
    /// <summary>
    /// Creates a new instance of a Context class that represents an editable 
    /// code document using Monaco Editor.
    /// </summary>
    /// <typeparam name="TControl">The platform view that will host the document.</typeparam>
    /// <param name="code">The code to create the context for.</param>
    /// <param name="support">Optional support class that provides common services to the code.</param>
    /// <param name="options">Optional global options for the code</param>
    /// <returns>An edit context class that can be used to embed rich editing experiences a document.</returns>
    public override IEditContext<TControl> CreateContext<TControl>(Rhino.Runtime.Code.Code code, IEditorSupport support, EditorOptions options)
    {
      // This is our editor for all - Eto!
      if (typeof(TControl).IsAssignableFrom(typeof(Ed.Eto.Ed)) && code != null)
      {
        return (IEditContext<TControl>)new MonacoEditContext(code.Language.Id.Taxon.Family, code, support, options);
      }

      // NOTE - We only provide an Eto-based version of Monaco.
      return null;
    }
  }
}
