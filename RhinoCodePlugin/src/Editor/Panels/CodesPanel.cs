using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Eto.Forms;
using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Panels.Codes.Controls;
using RhinoCodePlugin.Editor.Panels.Codes.Editors;
using RhinoCodePlugin.Editor.Panels.Codes.Menus;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using RhinoCodePlugin.Editor.Commands;

namespace RhinoCodePlugin.Editor.Panels {
    
    [Style("rhino.runtime.code.editor.panels.codes")]
    internal class CodesPanel : BasePanel, IOptionsControl, IStatedControl, IDisposable {
        private EditorOptions _overrideOptions;
        private CodeTabs _codeTabs;
        private CodeContexts _codeContexts;
        private CodeContextMenu _codeMenu;
        private EditorContextMenu _editorMenu;
        private readonly CodeOptionsCommand _codeOptsCmd;
        private readonly CloseCodeCommand _closeCodeCmd;
        private readonly CodeReorderCommand _codeReorderCmd;

        public event EventHandler<Code.CodeIdEventArgs> CodeActivated;

        /// <summary>
        /// Allow update to open editors from shared options
        /// </summary>
        void IOptionsControl.UpdateOptions(RCE rce) => UpdateOpenEditorOptions(rce, _overrideOptions);

        /// <summary>
        /// Keeps the open editors in step with the editor state. Idle or unset closes everything,
        /// editing opens and closes editors to match the state's codes, and running, restoring or
        /// debugging only disables the panel.
        /// </summary>
        void IStatedControl.UpdateState(RCE rce) {
            var state = rce.ActiveState;
            var workspace = RCE.GetWorkspace(rce.Id);
            
            switch ( state.CurrentState ) {

                case RCEState.State.Idling:
                case RCEState.State.NotSet:
                    // OpenCodes builds a new list on every read, so closing editors inside this
                    // loop does not change the sequence being walked.
                    foreach ( var code in OpenCodes )
                        CloseAndDispose(code);
                    Enabled = false;
                    
                    break;
                case RCEState.State.EditingCode:
                    Enabled = true;
                    
                    // cs holds the codes the state wants open, and es holds the codes that have an
                    // editor now.
                    var cs = new HashSet<Guid>(state.Codes.Select(c => c.Id));
                    var es = new HashSet<Guid>(_codeContexts.Contexts.Select(c => c.Code.Id));
                    // cDiff is open here but gone from the state, so it is closed. eDiff is in the
                    // state but not open yet, so it is opened.
                    var cDiff = es.Except(cs).ToHashSet();
                    var eDiff = cs.Except(es).ToHashSet();
                    
                    foreach ( var code in cDiff.Select(cid => OpenCodes.Find(c => c.Id== cid)) )
                        CloseAndDispose(code);
                    
                    // Each new editor gets the language's shared options combined with the panel
                    // overrides (theme and toggles) gathered so far.
                    foreach ( var code in eDiff.Select(cid => state.Codes.Find(c => c.Id == cid)) ) 
                        OpenAndActivate(code, rce.GetEditorOptions(code.Language.Id) | _overrideOptions);

                    // Focus is set after the opening step so a code opened in this same pass
                    // already has a tab and an editor to focus. A null active code leaves focus
                    // where it is.
                    var toActivate = state.ActiveCode;
                    
                    if (toActivate != null) {
                        _codeTabs.FocusTab(toActivate.Id);
                        _codeContexts.FocusEditor(toActivate.Id);
                    }
                    break ;
                case RCEState.State.PlayingCode:
                case RCEState.State.PlayingForeverCode:
                case RCEState.State.RestoringCode:
                case RCEState.State.DebuggingCode:
                    Enabled = false;
                    break;
            }
        }
        
        /// <summary>
        /// The theme is stored in _overrideOptions so that editors opened later, in UpdateState,
        /// also get it. It does not only go to the editors open now.
        /// </summary>
        public override void UpdateStyle( RCE rce ) {
            var style = rce.ActiveStyle;
            BackgroundColor = style.FieldColor;
            _overrideOptions |= new EditorOptions {
                Theme = style.ActiveTheme
            };
            UpdateOpenEditorOptions(rce, _overrideOptions);
        }
        
        /// <summary>
        /// What codes do we currently have open?
        /// </summary>
        public List<Code> OpenCodes => _codeContexts.Contexts.Select(cctx => cctx.Code).ToList();
        
        /// <summary>
        /// Open a code file in an editor (default editor of none is registered editor for the given language)
        /// and activate it for editing if successful.
        /// </summary>
        private bool OpenAndActivate(Code code, EditorOptions options) {
            // The language's registered editor is tried first. DefaultEditor is used only when
            // that returns null.
            var ctx = code.Edit<Control>(options) ?? code.Edit<Control>(DefaultEditor, options);
            // The tab and the editor are created only when an edit context exists, so a code that
            // cannot be edited gets no orphan tab.
            if (ctx != null) {
                _codeTabs.CreateTab(code);
                _codeContexts.CreateEditor(ctx);
                // This handler is removed again in CloseAndDispose before the context is disposed.
                ctx.ContextMenu += OnCodeCtxMenu;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// The tab is removed even when no editor is found. The return value is false only in that
        /// case.
        /// </summary>
        private bool CloseAndDispose(Code code) {
            _codeTabs.RemoveTab(code.Id);
            var ctx = _codeContexts.RemoveEditor(code.Id);
            if (ctx != null) {
                // The handler is detached before Dispose so a disposed context keeps no reference
                // to this panel.
                ctx.ContextMenu -= OnCodeCtxMenu;
                ctx.Dispose();
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Update all open editors with changed options.
        /// </summary>
        /// <param name="options">The options to use as overrides to shared.</param>
        private void UpdateOpenEditorOptions(RCE rce, EditorOptions? options = null) {
            var state = rce.ActiveState;
            var cs = new HashSet<Guid>(_codeContexts.Contexts.Select(c => c.Code.Id));
            var overrideOptions = options.GetValueOrDefault();
            // Open editors are matched back to the state's codes by Id to find each one's
            // language.
            foreach ( var code in cs.Select(cid => state.Codes.Find(c => c.Id == cid)) ) {
                var ctx = GetEditContext(code);
                if (ctx != null)
                    ctx.Options = rce.GetEditorOptions(code.Language.Id) | overrideOptions;
            }
        }

        public CodesPanel(RCECommands cmds) : base(cmds) {
            // The commands are looked up once here. The tab handlers below call them without a
            // null check.
            _codeOptsCmd = cmds.Find<CodeOptionsCommand>() as CodeOptionsCommand;
            _closeCodeCmd = cmds.Find<CloseCodeCommand>() as CloseCodeCommand;
            _codeReorderCmd = cmds.Find<CodeReorderCommand>() as CodeReorderCommand;
        }

        protected override void InitPanel(RCECommands cmds) {
            _codeTabs = new CodeTabs(cmds);
            _codeContexts = new CodeContexts(cmds);
            _codeMenu = new CodeContextMenu(cmds);
            _editorMenu = new EditorContextMenu(cmds);
            
            // Register events.
            _codeTabs.TabChange += OnTabChange;
            _codeTabs.TabClose += OnTabClose;
            _codeTabs.TabReorder += OnTabReorder;
            _codeTabs.TabOptions += OnCodeOptions;
            _codeTabs.TabContextMenu += OnContextMenu;
            
            // The panel layout.
            Content = new TableLayout {
                Rows = {
                    _codeTabs,
                    _codeContexts
                }
            };
            
            // Resize events.
            Shown += OnSizeChanged;
            SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// This matches with == on the Code object, not by Id, so the caller must pass the same
        /// Code the editor was opened with.
        /// </summary>
        private IEditContext<Control> GetEditContext(Code code) => _codeContexts.Contexts.Where(cctx => cctx.Code == code)
                                                                                         .FirstOrDefault();
        /// <summary>
        /// Default editor as no preference could be fetched from workspace options.
        /// </summary>
        public static MonacoEditor DefaultEditor => new MonacoEditor();

        /// <summary>
        /// Set the text of a code that has an open editor context.
        /// </summary>
        /// <exception cref="CodeNotOpen">The code has no open editor.</exception>
        public void SetText(Code code, string text) {
            // The async call is started and not awaited, so the method returns before the editor
            // has applied the text. Goto and Find below work the same way.
            var ctx = GetEditContext(code);
            if (ctx != null)
                ctx.SetTextAsync(text);
            else
                throw new CodeNotOpen();
        }

        /// <summary>
        /// Navigate cursor to a line and column in given code which must have an open editor context.
        /// </summary>
        /// <exception cref="CodeNotOpen">The code has no open editor.</exception>
        public void Goto(Code code, int lineNo, int colNo) {
            var ctx = GetEditContext(code);
            if (ctx != null)
                ctx.GotoAsync(lineNo, colNo);
            else
                throw new CodeNotOpen();
        }

        /// <summary>
        /// Find text in code via a regular expression, code must have open editor context.
        /// </summary>
        /// <exception cref="CodeNotOpen">The code has no open editor.</exception>
        public void Find(Code code, Regex regex) {
            var ctx = GetEditContext(code);
            if (ctx != null)
                ctx.FindAsync(regex);
            else
                throw new CodeNotOpen();
        }
        
        /// <summary>
        /// Change the theme of the editors.
        /// </summary>
        /// <param name="theme">The to color the editors.</param>
        public void SetTheme(EditorTheme theme) {
            // This assigns a new options value holding only the theme. It does not touch
            // _overrideOptions, so the next UpdateStyle or UpdateOptions rebuilds the options from
            // the shared set.
            foreach ( var ctx in _codeContexts.Contexts )
                ctx.Options = new EditorOptions {
                    Theme = theme
                };
        }

        /// <summary>
        /// Toggle white spaces on/off 
        /// </summary>
        public void ToggleWhiteSpaces() {
            // A flag that was never set counts as off, so the first toggle turns it on: null
            // becomes true, true becomes false, and false becomes true. Each toggle below follows
            // the same rule.
            _overrideOptions |= new EditorOptions {
                WhiteSpaces = !_overrideOptions.WhiteSpaces.HasValue || !_overrideOptions.WhiteSpaces.Value
            };
            // The override is kept in _overrideOptions first so that editors opened later get the
            // same setting.
            foreach ( var ctx in _codeContexts.Contexts )
                ctx.Options |= _overrideOptions;
        }
        
        /// <summary>
        /// Toggle mini map on/off 
        /// </summary>
        public void ToggleMiniMap() {
            _overrideOptions |= new EditorOptions {
                MiniMap = !_overrideOptions.MiniMap.HasValue || !_overrideOptions.MiniMap.Value
            };
            foreach ( var ctx in _codeContexts.Contexts )
                ctx.Options |= _overrideOptions;
        }

        public void ToggleDiagnostics() {
            _overrideOptions |= new EditorOptions {
                Diagnostics = !_overrideOptions.Diagnostics.HasValue || !_overrideOptions.Diagnostics.Value
            };
            foreach ( var ctx in _codeContexts.Contexts )
                ctx.Options |= _overrideOptions;
        }

        public void ToggleFormatting() {
            _overrideOptions |= new EditorOptions {
                Formatting = !_overrideOptions.Formatting.HasValue || !_overrideOptions.Formatting.Value
            };
            foreach ( var ctx in _codeContexts.Contexts )
                ctx.Options |= _overrideOptions;
        }
        
        public void ToggleHover() {
            _overrideOptions |= new EditorOptions {
                Hover = !_overrideOptions.Hover.HasValue || !_overrideOptions.Hover.Value
            };
            foreach ( var ctx in _codeContexts.Contexts )
                ctx.Options |= _overrideOptions;
        }
        
        public void ToggleCompletion() {
            _overrideOptions |= new EditorOptions {
                Completion = !_overrideOptions.Completion.HasValue || !_overrideOptions.Completion.Value
            };
            foreach ( var ctx in _codeContexts.Contexts )
                ctx.Options |= _overrideOptions;
        }

        /// <summary>
        /// Do a call to diagnose code when editor has matching code.
        /// </summary>
        /// <param name="code">The code to diagnose.</param>
        public void Diagnose(Code code) {
            var ctx = GetEditContext(code);
            if (ctx != null) {
                // The language's capability is checked before the call. A language without
                // diagnostics gets a plain Exception, and a code with no editor gets CodeNotOpen.
                // Format, Hover and Complete follow the same order of checks.
                if (ctx.Support.Capabilities.Diagnostics)
                    ctx.DiagnoseAsync();
                else
                    throw new Exception(code.Language.Id.PrettyName + " does not support diagnosing code");
            } else {
                throw new CodeNotOpen();
            }
        }

        /// <summary>
        /// Do a call to diagnose code with down from info in provided options.
        /// </summary>
        /// <param name="code">The code to diagnose.</param>
        /// <param name="options">The options to use while diagnosing.</param>
        public void Diagnose(Code code, EditorDiagnoseOptions options) {
            var ctx = GetEditContext(code);
            if (ctx != null) {
                // The options are passed through to the editor unchanged.
                if (ctx.Support.Capabilities.Diagnostics)
                    ctx.DiagnoseAsync(options);
                else
                    throw new Exception(code.Language.Id.PrettyName + " does not support diagnosing code");
            } else {
                throw new CodeNotOpen();
            }
        }
        
        /// <summary>
        /// Make a call to format code when editor has matching code.
        /// </summary>
        /// <param name="code">The code to format.</param>
        public void Format(Code code) {
            var ctx = GetEditContext(code);
            if (ctx != null) {
                if (ctx.Support.Capabilities.Formatting)
                    ctx.FormatAsync();
                else
                    throw new Exception(code.Language.Id.PrettyName + " does not support formatting code");
            } else {
                throw new CodeNotOpen();
            }
        }

        /// <summary>
        /// Make a call to format code with provided formatting options. 
        /// </summary>
        /// <param name="code">The code to format.</param>
        /// <param name="options">The options to use for formatting.</param>
        public void Format(Code code, EditorFormatOptions options) {
            var ctx = GetEditContext(code);
            if (ctx != null) {
                if (ctx.Support.Capabilities.Formatting)
                    ctx.FormatAsync(options);
                else
                    throw new Exception(code.Language.Id.PrettyName + " does not support formatting code");
            } else {
                throw new CodeNotOpen();
            }
        }
        
        /// <summary>
        /// Make a call to do a code hover at a specific position in code.
        /// </summary>
        /// <param name="code">The code to hover over.</param>
        /// <param name="position">The position to do hover at.</param>
        public void Hover(Code code, int position) {
            var ctx = GetEditContext(code);
            if (ctx != null) {
                // The position is handed to the editor as given. This method does no range check.
                if (ctx.Support.Capabilities.Hover)
                    ctx.HoverAsync(position);
                else
                    throw new Exception(code.Language.Id.PrettyName + " does not support hovering over code");
            } else {
                throw new CodeNotOpen();
            }
        }

        /// <summary>
        /// Make call to do a code completion at a specific position in code.
        /// </summary>
        /// <param name="code">The code to code.</param>
        /// <param name="position">The position to do completion at.</param>
        public void Complete(Code code, int position) {
            var ctx = GetEditContext(code);
            if (ctx != null) {
                if (ctx.Support.Capabilities.Completion)
                    ctx.CompleteAsync(position);
                else
                    throw new Exception(code.Language.Id.PrettyName + " does not support code completion");
            } else {
                throw new CodeNotOpen();
            }
        }
      
        /// <summary>
        /// Both Shown and SizeChanged land here, so the tabs and editors lay out again on first
        /// display as well as on every resize.
        /// </summary>
        private void OnSizeChanged(object sender, EventArgs e) {
            _codeTabs.Refresh();
            _codeContexts.Refresh();
        }
        
        /// <summary>
        /// Tab selection is only reported to listeners here. Focus changes arrive back through
        /// UpdateState.
        /// </summary>
        private void OnTabChange(object sender, Code.CodeIdEventArgs e) => CodeActivated?.Invoke(sender, e);

        /// <summary>
        /// Closing goes through the command, not CloseAndDispose. The editor is removed when the
        /// resulting state reaches UpdateState.
        /// </summary>
        private void OnTabClose(object sender, Code.CodeIdEventArgs e) => _closeCodeCmd.Execute(new CloseCodeCommand.CloseCodeArgs(e.Id));
        
        /// <summary>
        /// Carries a tab's index before and after a drag within the tab strip.
        /// </summary>
        public sealed class CodeReorderedEventArgs : Code.CodeIdEventArgs {
            
            /// <summary>
            /// Index before action.
            /// </summary>
            public int BeforeIndex { get; }

            /// <summary>
            /// Index after action.
            /// </summary>
            public int AfterIndex { get; }
            
            public CodeReorderedEventArgs(Guid tabId, int beforeIndex, int afterIndex) : base(tabId) {
                BeforeIndex = beforeIndex;
                AfterIndex = afterIndex;
            }
        }
        
        private void OnTabReorder(object sender, CodeReorderedEventArgs e) {
            // The editor order is moved first to match the tabs the user just dragged, then the
            // command records the same move with the same indices.
            _codeContexts.ReorderEditor(e.Id, e.BeforeIndex, e.AfterIndex);
            _codeReorderCmd.Execute(new CodeReorderCommand.CodeReorderArgs(e.Id, e.BeforeIndex, e.AfterIndex));
        }

        /// <summary>
        /// The same menu is shown for every tab. The code Id in the event is not used.
        /// </summary>
        private void OnContextMenu(object sender, Code.CodeIdEventArgs e) => _codeMenu.Show();

        private void OnCodeOptions(object sender, Code.CodeIdEventArgs e) => _codeOptsCmd.Execute();
        
        private void OnCodeCtxMenu(object sender, EditorContextMenuEventArgs e) => _editorMenu.Show();
    }

    /// <summary>
    /// Thrown by the text, navigation and language calls when the given code has no open editor in
    /// this panel.
    /// </summary>
    [Serializable]
    public class CodeNotOpen : Exception {
        
        public CodeNotOpen() { }
        
        public CodeNotOpen(string message) : base(message) { }
        
        public CodeNotOpen(string message, Exception inner) : base( message, inner ) { }
        
        protected CodeNotOpen( 
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context ) : base( info, context ) { }
    }
}
