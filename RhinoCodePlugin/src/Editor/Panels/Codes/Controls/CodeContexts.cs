/*
 * Keeps a list of edit contexts and shows one of them at a time as this panel's Content. Each
 * context is found by its code's Id, and the first match wins. Adding a context shows it at once.
 * Showing a context resizes its control to the panel, and removing the shown context leaves the
 * panel empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Editing;
using Eto.Forms;
using RhinoCodePlugin.Editor.Attributes;

namespace RhinoCodePlugin.Editor.Panels.Codes.Controls
{
  [Style("rhino.runtime.code.editor.panels.codes.controls.editorcontext")]
  class CodeContexts : BasePanel
  {
    readonly List<IEditContext<Control>> _editContexts = new List<IEditContext<Control>>();

    public CodeContexts(RCECommands cmds) : base(cmds) { }

    protected override void InitPanel(RCECommands cmds) { }

    public override void UpdateStyle(RCE rce)
    {
    }

    /// <summary>
    /// Returns a copy of the list, so callers can't add, remove or reorder entries; the contexts
    /// themselves are shared.
    /// </summary>
    public List<IEditContext<Control>> Contexts => new List<IEditContext<Control>>(_editContexts);
    public void CreateEditor(IEditContext<Control> editCtx)
    {
      _editContexts.Add(editCtx);
      FocusEditor(editCtx.Code.Id);
    }

    public IEditContext<Control> FindEditor(Guid id)
    {
      return _editContexts.FirstOrDefault(c => c.Code.Id == id);
    }
    public IEditContext<Control> RemoveEditor(Guid id)
    {
      var ctx = _editContexts.FirstOrDefault(c => c.Code.Id == id);
      if (ctx is not null)
      {
        // Content is cleared only when the removed context is the one on screen, so removing a
        // hidden editor leaves the visible one in place.
        if (Content == ctx.Control)
        {
          Content = null;
        }
        _editContexts.Remove(ctx);
        return ctx;
      }
      return null;
    }

    public void FocusEditor(Guid id)
    {
      var ctx = _editContexts.FirstOrDefault(c => c.Code.Id == id);
      if (ctx is not null)
      {
        Content = ctx.Control;
        ctx.Control.Size = this.Size;
        ctx.Control.Focus();
        return;
      }
    }

    /// <summary>
    /// Moves the context only if its current index equals beforeIdx. For example, with [A, B, C],
    /// moving A with beforeIdx 0 and afterIdx 2 gives [B, C] after the removal and [B, C, A] after
    /// the insert.
    /// </summary>
    public void ReorderEditor(Guid id, int beforeIdx, int afterIdx)
    {
      var idx = _editContexts.FindIndex(c => c.Code.Id == id);
      if (idx == beforeIdx)
      {
        var ctx = _editContexts[beforeIdx];
        _editContexts.RemoveAt(beforeIdx);
        _editContexts.Insert(afterIdx, ctx);
      }
    }
    public void Refresh()
    {
      // Keeps the shown control the same size as the panel after the panel is resized.
      if (Content is not null)
        Content.Size = this.Size;
    }
  }
}
