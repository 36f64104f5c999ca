// Stand-in for the rich text area handler of Eto's WPF platform, which the Windows UI layer (RhinoWindows)
// styles and derives its own rich text handler from. No WPF platform runs here, so every member of
// the Eto interface throws NotSupportedException; only Control, the WPF box, is a real member.
using System;
using System.Collections.Generic;
using Eto;
using Eto.Drawing;
using Eto.Forms;

namespace Eto.Wpf.Forms.Controls
{
  /// <summary>
  /// Members are implemented explicitly, so callers reach them only through RichTextArea.IHandler
  /// or the other Eto handler interfaces, never on the class. Each one throws, while Eto's WPF
  /// handler works them on the RichTextBox.
  /// </summary>
  public class RichTextAreaHandler : WidgetHandler<System.Windows.Controls.RichTextBox, RichTextArea, RichTextArea.ICallback>, RichTextArea.IHandler
  {
    static Exception NoPlatform() => new NotSupportedException("RichTextAreaHandler: no WPF platform here.");

    bool RichTextArea.IHandler.SelectionBold { get => throw NoPlatform(); set => throw NoPlatform(); }
    bool RichTextArea.IHandler.SelectionItalic { get => throw NoPlatform(); set => throw NoPlatform(); }
    bool RichTextArea.IHandler.SelectionUnderline { get => throw NoPlatform(); set => throw NoPlatform(); }
    bool RichTextArea.IHandler.SelectionStrikethrough { get => throw NoPlatform(); set => throw NoPlatform(); }
    Font RichTextArea.IHandler.SelectionFont { get => throw NoPlatform(); set => throw NoPlatform(); }
    Color RichTextArea.IHandler.SelectionForeground { get => throw NoPlatform(); set => throw NoPlatform(); }
    Color RichTextArea.IHandler.SelectionBackground { get => throw NoPlatform(); set => throw NoPlatform(); }
    /// <summary>
    /// Eto's WPF handler gives a text buffer for inserting and formatting ranges. Here even reading
    /// the buffer throws.
    /// </summary>
    ITextBuffer RichTextArea.IHandler.Buffer { get => throw NoPlatform(); }
    FontFamily RichTextArea.IHandler.SelectionFamily { get => throw NoPlatform(); set => throw NoPlatform(); }
    FontTypeface RichTextArea.IHandler.SelectionTypeface { get => throw NoPlatform(); set => throw NoPlatform(); }
    string TextControl.IHandler.Text { get => throw NoPlatform(); set => throw NoPlatform(); }
    Color TextControl.IHandler.TextColor { get => throw NoPlatform(); set => throw NoPlatform(); }
    Font CommonControl.IHandler.Font { get => throw NoPlatform(); set => throw NoPlatform(); }
    bool TextArea.IHandler.ReadOnly { get => throw NoPlatform(); set => throw NoPlatform(); }
    bool TextArea.IHandler.Wrap { get => throw NoPlatform(); set => throw NoPlatform(); }
    string TextArea.IHandler.SelectedText { get => throw NoPlatform(); set => throw NoPlatform(); }
    Range<int> TextArea.IHandler.Selection { get => throw NoPlatform(); set => throw NoPlatform(); }
    int TextArea.IHandler.CaretIndex { get => throw NoPlatform(); set => throw NoPlatform(); }
    bool TextArea.IHandler.AcceptsTab { get => throw NoPlatform(); set => throw NoPlatform(); }
    bool TextArea.IHandler.AcceptsReturn { get => throw NoPlatform(); set => throw NoPlatform(); }
    TextReplacements TextArea.IHandler.TextReplacements { get => throw NoPlatform(); set => throw NoPlatform(); }
    TextReplacements TextArea.IHandler.SupportedTextReplacements { get => throw NoPlatform(); }
    TextAlignment TextArea.IHandler.TextAlignment { get => throw NoPlatform(); set => throw NoPlatform(); }
    bool TextArea.IHandler.SpellCheck { get => throw NoPlatform(); set => throw NoPlatform(); }
    bool TextArea.IHandler.SpellCheckIsSupported { get => throw NoPlatform(); }
    BorderType TextArea.IHandler.Border { get => throw NoPlatform(); set => throw NoPlatform(); }
    int TextArea.IHandler.TextLength { get => throw NoPlatform(); }
    void TextArea.IHandler.Append(string text, bool scrollToCursor) => throw NoPlatform();
    void TextArea.IHandler.SelectAll() => throw NoPlatform();
    void TextArea.IHandler.ScrollTo(Range<int> range) => throw NoPlatform();
    void TextArea.IHandler.ScrollToStart() => throw NoPlatform();
    void TextArea.IHandler.ScrollToEnd() => throw NoPlatform();
    ContextMenu IContextMenuHost.ContextMenu { get => throw NoPlatform(); set => throw NoPlatform(); }
    Color Control.IHandler.BackgroundColor { get => throw NoPlatform(); set => throw NoPlatform(); }
    Size Control.IHandler.Size { get => throw NoPlatform(); set => throw NoPlatform(); }
    int Control.IHandler.Width { get => throw NoPlatform(); set => throw NoPlatform(); }
    int Control.IHandler.Height { get => throw NoPlatform(); set => throw NoPlatform(); }
    bool Control.IHandler.Enabled { get => throw NoPlatform(); set => throw NoPlatform(); }
    bool Control.IHandler.HasFocus { get => throw NoPlatform(); }
    bool Control.IHandler.Visible { get => throw NoPlatform(); set => throw NoPlatform(); }
    IEnumerable<string> Control.IHandler.SupportedPlatformCommands { get => throw NoPlatform(); }
    Point Control.IHandler.Location { get => throw NoPlatform(); }
    string Control.IHandler.ToolTip { get => throw NoPlatform(); set => throw NoPlatform(); }
    Cursor Control.IHandler.Cursor { get => throw NoPlatform(); set => throw NoPlatform(); }
    int Control.IHandler.TabIndex { get => throw NoPlatform(); set => throw NoPlatform(); }
    bool Control.IHandler.TabStop { get => throw NoPlatform(); set => throw NoPlatform(); }
    IEnumerable<Control> Control.IHandler.VisualControls { get => throw NoPlatform(); }
    bool Control.IHandler.AllowDrop { get => throw NoPlatform(); set => throw NoPlatform(); }
    bool Control.IHandler.IsMouseCaptured { get => throw NoPlatform(); }
    void Control.IHandler.Invalidate(bool invalidateChildren) => throw NoPlatform();
    void Control.IHandler.Invalidate(Rectangle rect, bool invalidateChildren) => throw NoPlatform();
    void Control.IHandler.SuspendLayout() => throw NoPlatform();
    void Control.IHandler.ResumeLayout() => throw NoPlatform();
    void Control.IHandler.Focus() => throw NoPlatform();
    /// <summary>
    /// Eto's Control passes its pre-load, load, load-complete and unload steps to these handler
    /// methods. So a RichTextArea backed by this handler throws as soon as it is loaded, where
    /// Eto's handler would wire up the WPF box.
    /// </summary>
    void Control.IHandler.OnPreLoad(EventArgs e) => throw NoPlatform();
    void Control.IHandler.OnLoad(EventArgs e) => throw NoPlatform();
    void Control.IHandler.OnLoadComplete(EventArgs e) => throw NoPlatform();
    void Control.IHandler.OnUnLoad(EventArgs e) => throw NoPlatform();
    void Control.IHandler.SetParent(Container oldParent, Container newParent) => throw NoPlatform();
    void Control.IHandler.MapPlatformCommand(string systemCommand, Command command) => throw NoPlatform();
    PointF Control.IHandler.PointFromScreen(PointF point) => throw NoPlatform();
    PointF Control.IHandler.PointToScreen(PointF point) => throw NoPlatform();
    void Control.IHandler.DoDragDrop(DataObject data, DragEffects allowedEffects, Image image, PointF cursorOffset) => throw NoPlatform();
    Window Control.IHandler.GetNativeParentWindow() => throw NoPlatform();
    SizeF Control.IHandler.GetPreferredSize(SizeF availableSize) => throw NoPlatform();
    void Control.IHandler.UpdateLayout() => throw NoPlatform();
    bool Control.IHandler.CaptureMouse() => throw NoPlatform();
    void Control.IHandler.ReleaseMouseCapture() => throw NoPlatform();
    void Control.IHandler.AddGesture(Gesture item) => throw NoPlatform();
    void Control.IHandler.ClearGestures() => throw NoPlatform();
    void Control.IHandler.RemoveGesture(Gesture item) => throw NoPlatform();
  }
}
