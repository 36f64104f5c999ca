/*
 * Implements the script editor window: a form with a dashboard, a client area that shows either a
 * welcome panel or the code panel, and a collapsible consoles panel under a vertical splitter.
 * Each window borrows one workspace from a static list that is shared by every window and
 * persisted to a JSON file in the staging directory, which is reloaded whenever that file changes.
 * ChangeWorkspace builds per-window commands, options, state and style objects and binds their
 * Trigger properties, so a trigger change refreshes the menu, the window and, through named Eto
 * styles, each panel on the UI thread. The constructor must run ChangeWorkspace before
 * InitUIStyles and InitLayout, because the panels and style bindings read ActiveCommands and the
 * other Active objects.
 */
using Eto.Drawing;
using Eto.Forms;
using Eto.Wpf.Forms.Controls;
using Microsoft.Win32;
using Rhino;
using Rhino.Commands;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization.Json;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;
using RhinoCodePlugin.Editor.Properties;
using RhinoCodePlugin.Editor.Dialogs;
using RhinoCodePlugin.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Editor
{
    #region Dialog and Panels

    public sealed partial class RCE : BaseForm, ICommandsControl, IOptionsControl, IStatedControl, IStyledControl, INotifyPropertyChanged
    {
        #region members
        #region private
        // binding routines
        DualBinding<object> _commandsBinding;
        /// <summary>
        /// These four bindings, together with the commands binding above, tie this window's update
        /// routines to the Trigger of its current Active objects; each is kept so ChangeWorkspace
        /// can unbind it before binding the objects of the next workspace.
        /// </summary>
        DualBinding<object> _optionsBinding;
        DualBinding<object> _stateBinding;
        DualBinding<object> _styleBinding;

        // RCE events
        bool _editorSplitterLastPosIsRatio = false;
        /// <summary>
        /// Splitter position saved when the consoles collapse, stored either in pixels or as a
        /// ratio of splitter height depending on the flag above; 0 means nothing saved yet.
        /// </summary>
        double _editorSplitterLastPos = 0;
        /// <summary>
        /// Relative splitter position seen by the first position change after collapsing; 0 means
        /// none recorded, and a later different value is treated as a user drag.
        /// </summary>
        double _editorSplitterLastChangedPos = 0;
        /// <summary>
        /// Window height at the previous resize, used to shift the splitter by the height
        /// difference; 0 until the first resize is seen.
        /// </summary>
        int _lastWindowHeight;

        // View Controls
        internal Panels.DashboardPanel Dashboard;
        /// <summary>
        /// The four panels are created once in InitLayout, swapped in and out of the client area,
        /// and disposed when the window closes.
        /// </summary>
        internal Panels.WelcomePanel Welcome;
        internal Panels.CodesPanel Codes;
        internal Panels.ConsolesPanel Consoles;

        /// <summary>
        /// Top pane of the splitter; its Content is switched between Welcome and Codes by
        /// UpdateState.
        /// </summary>
        Panel _clientArea;
        /// <summary>
        /// Vertical splitter with the client area above and the consoles below; its Position is the
        /// height of the top pane.
        /// </summary>
        Splitter _editorSplitter;
        #endregion

        #region shared
        /// <summary>
        /// Static settings shared by every editor window; LoadEditor replaces them from the JSON
        /// file and StoreEditor writes them back.
        /// </summary>
        public static CommandsOptions SharedCommands { get; set; } = new CommandsOptions();
        /// <summary>
        /// Options that apply to every workspace; GetOptions layers them on top of DefaultOptions.
        /// </summary>
        public static Options SharedOptions { get; set; } = new Options();
        /// <summary>
        /// Base layer for option merging, so every option has a value even when the shared and
        /// workspace options leave it unset.
        /// </summary>
        public static Options DefaultOptions { get; set; } = new Options()
        {
            ShowBrowser = false,
            ShowTerminal = false,
            EditorOptions = new EditorOptions()
            {
                Font = new EditorFont("Consolas", 12F),
                WhiteSpaces = false,
                MiniMap = true,
                Diagnostics = true,
                Formatting = true,
                Hover = true,
                Completion = true
            }
        };
        /// <summary>
        /// Shared state and style, persisted with the other sections under the "state" and "style"
        /// keys.
        /// </summary>
        public static State SharedState { get; set; } = new State();
        /// <summary>
        /// Persisted under the "style" key alongside the other shared sections.
        /// </summary>
        public static Style SharedStyle { get; set; } = new Style();

        /// <summary>
        /// Every known workspace, open or not; only those that hold at least one code are written
        /// to disk.
        /// </summary>
        public static List<Workspace> SharedWorkspaces { get; set; } = new List<Workspace>();

        /// <summary>
        /// Ids of workspaces currently open in an editor window, which keeps the same workspace
        /// from being opened by two windows at once.
        /// </summary>
        static readonly HashSet<Guid> s_openWorkspaces = new HashSet<Guid>();
        #endregion

        #region UI styles
        /// <summary>
        /// JSON file holding the shared commands, options, state, style and workspaces.
        /// </summary>
        static readonly string s_editorFile = Path.Combine(RhinoCode.StagingDirectory, "editor.json");
        /// <summary>
        /// Written as the "$schema" value on store and compared exactly on load; a file with any
        /// other value is logged and left unread.
        /// </summary>
        private const string EditorSchemaV1 = "https://schemas.example/rhinocode/editor.schema.v1.json";
        /// <summary>
        /// Assigned once in the static constructor, which also hooks its change event to reload the
        /// file.
        /// </summary>
        static readonly FileStorage s_editorStorage;
        /// <summary>
        /// Shared serializer settings: the State converter handles the state section, output is
        /// indented, and null properties are left out of the file.
        /// </summary>
        static readonly JsonSerializerOptions s_jsonOptions = new JsonSerializerOptions()
        {
            Converters =
            {
                new State.StateConverter()
            },
            WriteIndented = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };
        #endregion

        /// <summary>
        /// When false, the OnShared*Changed methods still store the file but do not raise their
        /// events; set through SuspendSharedEvents and ResumeSharedEvents.
        /// </summary>
        static bool s_events = true;
        #endregion

        #region constructor

        /// <summary>
        /// Creating a window immediately borrows a new empty workspace and builds the layout; see
        /// InitRCE.
        /// </summary>
        public RCE()
        {
            // Does all setup, including borrowing a fresh workspace, so a window is ready to show
            // once constructed.
            InitRCE();
        }

        #endregion constructor

        #region overrides

        /// <summary>
        /// Writes a line to the Rhino command line when the garbage collector finalizes the window.
        /// </summary>
        ~RCE()
        {
            RhinoApp.WriteLine($"------- RCE free'd -------");
        }
        #endregion overrides

        #region events

        #region UI events

        /// <summary>
        /// Forwards the consoles panel's collapse toggle to SetConsoleState.
        /// </summary>
        private void OnConsolesToggle(object sender, Panels.PanelCollapseEventArgs e)
        {
            SetConsoleState(e.Collapsed);
        }

        /// <summary>
        /// Collapses the consoles by moving the splitter to the bottom and restores them to their
        /// earlier height on expand, converting the saved position to a ratio so it survives window
        /// resizes while collapsed.
        /// </summary>
        private void SetConsoleState(bool collapse)
        {
            // Collapse branch: remember where the splitter was before pushing it down.
            if (collapse)
            {
                _editorSplitterLastPos = _editorSplitter.Position;
                // Only a position above the minimum consoles height is kept as a ratio; a smaller
                // one is kept in pixels.
                if (_editorSplitterLastPos > RCEStyle.MinConsolesPanelHeight)
                {
                    // Example: position 600 in an 800 px high splitter is saved as 0.75; if the
                    // splitter is 1000 px high when expanded, the consoles return at 750.
                    _editorSplitterLastPos = _editorSplitterLastPos / _editorSplitter.Height;
                    _editorSplitterLastPosIsRatio = true;
                }
                // Lowering the bottom minimum to the status tray height plus 5 px lets the
                // splitter move far enough down to hide everything but the title bar.
                _editorSplitter.Panel2MinimumSize = RCEStyle.MinStatusTrayHeight + 5;
                // Asking for the full height leaves the splitter at the lowest spot the bottom
                // minimum allows.
                _editorSplitter.Position = _editorSplitter.Height;
                // Listen for moves only while collapsed, so dragging the splitter up can expand
                // the consoles again.
                _editorSplitter.PositionChanged += OnEditorSplitterPositionChanged;
            }
            else
            {
                // Stop listening first so the position changes made here are not taken as a user
                // drag.
                _editorSplitter.PositionChanged -= OnEditorSplitterPositionChanged;
                // Restores the normal minimum that the collapse branch lowered.
                _editorSplitter.Panel2MinimumSize = RCEStyle.MinConsolesPanelHeight;
                // Turns a saved ratio back into pixels against the current height, then clears the
                // flag so the value is not converted twice.
                if (_editorSplitterLastPosIsRatio)
                {
                    _editorSplitterLastPos = _editorSplitterLastPos * _editorSplitter.Height;
                    _editorSplitterLastPosIsRatio = false;
                }

                // Nothing was saved, as on the first expand, so open the consoles at their minimum
                // height.
                if (_editorSplitterLastPos == 0)
                {
                    _editorSplitter.Position = _editorSplitter.Height - RCEStyle.MinConsolesPanelHeight;
                }
                else
                {
                    // Pixel values are doubles after ratio conversion and are rounded to the
                    // nearest integer here.
                    _editorSplitter.Position = Convert.ToInt32(_editorSplitterLastPos);
                }
            }
        }

        /// <summary>
        /// Runs only while the consoles are collapsed; the first move after collapsing is recorded,
        /// and any later move to a different relative position is taken as a user drag that flips
        /// the consoles' collapsed state.
        /// </summary>
        private void OnEditorSplitterPositionChanged(object sender, EventArgs e)
        {
            // RelativePosition is compared instead of Position so the value stays comparable
            // between events.
            double pos = _editorSplitter.RelativePosition;
            // The first event after collapsing sets the baseline; the 0 sentinel means no baseline
            // has been taken yet.
            if (_editorSplitterLastChangedPos == 0)
            {
                _editorSplitterLastChangedPos = pos;
            }
            else
            {
                // Only a change from the baseline counts, so repeated events at the same spot are
                // ignored.
                if (_editorSplitterLastChangedPos != pos)
                {
                    // The baseline is reset so the next collapse starts over.
                    _editorSplitterLastChangedPos = 0;
                    // Flips the collapsed state of the consoles panel.
                    Consoles.Collapsed = !Consoles.Collapsed;
                }
            }
        }

        /// <summary>
        /// Keeps the consoles area steady when the window is resized: collapsed consoles stay
        /// pinned to the bottom, and expanded consoles keep their height while the code area
        /// absorbs the change.
        /// </summary>
        private void OnEditorSplitterPositionChangedOnWindowResize(object sender, EventArgs e)
        {
            // While collapsed, the splitter is pinned again to the new bottom with the drag
            // handler unhooked, so the move is not taken as a user drag.
            if (Consoles.Collapsed)
            {
                _editorSplitter.PositionChanged -= OnEditorSplitterPositionChanged;
                _editorSplitter.Position = _editorSplitter.Height;
                _editorSplitter.PositionChanged += OnEditorSplitterPositionChanged;
                // Height is still recorded here so the first resize after expanding measures from
                // the correct size.
                _lastWindowHeight = ((Form)sender).Height;
                return;
            }
            // The sender is the form, since only this form's SizeChanged is wired to this handler.
            Form form = (Form)sender;
            int windowHeight = form.Height;
            // Move the splitter by the window's height change so the console keeps its height and
            // the code area takes up the difference. For example, going from 800 to 900 px moves
            // the splitter down 100 px. The first resize has no height to compare with.
            int diffHeight = _lastWindowHeight == 0 ? 0 : windowHeight - _lastWindowHeight;
            // The splitter is clamped by the panel minimums set in InitLayout, so large shrinks
            // stop at those limits.
            _editorSplitter.Position += diffHeight;
            _lastWindowHeight = windowHeight;
        }

        /// <summary>
        /// Runs a command against this window; any exception is logged in full and shown as a short
        /// error in the consoles title bar instead of reaching the caller.
        /// </summary>
        private void OnCommandExecuted(object sender, CommandEventArgs e)
        {
            try
            {
                e.Command.ExecuteWith(this);
            }
            catch (Exception ex)
            {
                // The full exception goes to the log; the user sees only the command's menu text.
                RhinoCode.Logger.Error($"Error occured running command \"{e.Command.MenuText}\" | {ex}");
                ShowError($"Error occured running command \"{e.Command.MenuText}\"");
            }
        }
        /// <summary>
        /// Makes the code whose tab was activated the active code; an id not in the current state
        /// is ignored.
        /// </summary>
        private void OnCodeChanged(object sender, Code.CodeIdEventArgs e)
        {
            Code code = ActiveState.Codes.Find(c => c.Id == e.Id);
            if (code is object)
            {
                ActiveState.ActiveCode = code;
            }
        }
        /// <summary>
        /// Jumps the editor to the line and column of a diagnostic selected in the errors, warnings
        /// or info tray; diagnostics without a target are ignored.
        /// </summary>
        private void OnConsoleMessagesSelectionChanged(object sender, Panels.Consoles.Trays.MessageTraySelectionChangedArgs e)
        {
            if (e.Diagnostic.HasTarget)
            {
                DiagnosticTarget target = e.Diagnostic.Target;
                DiagnosticLocation location = target.Location;
                Code code = null;
                // An empty CodeId means the message names no code; a non-empty id may also not be
                // found.
                if (e.CodeId != Guid.Empty)
                {
                    code = ActiveState.Codes.Find(c => c.Id == e.CodeId);
                }
                // Either way, fall back to the active code so the jump still lands somewhere.
                if (code is null && ActiveState.ActiveCode is Code activeCode)
                {
                    code = activeCode;
                }
                // With no matching code and no active code there is nowhere to go, so nothing
                // happens.
                if (code is object)
                {
                    Codes.Goto(code, location.LineNumber, location.ColumnNumber);
                }
            }
        }

        /// <summary>
        /// Hides the window, drops the OS and resize subscriptions, and releases the workspace by
        /// switching to the empty id, which disposes the Active objects and returns the workspace
        /// to the shared list.
        /// </summary>
        private void OnRCEClosing(object sender, CancelEventArgs e)
        {
            // Hiding first keeps the user from seeing the panels update as the workspace objects
            // are torn down.
            Visible = false;
            // The OS preference event is static, so without removing the handler the closed window
            // would stay reachable and keep being called.
            SizeChanged -= OnEditorSplitterPositionChangedOnWindowResize;
            SystemEvents.UserPreferenceChanged -= OSAppearanceChanged;
            // Guid.Empty makes ChangeWorkspace set the state to idle, dispose the old objects and
            // return the workspace without borrowing a new one.
            ChangeWorkspace(Guid.Empty);
        }
        /// <summary>
        /// Disposes the four panels once the window has closed; they are disposed only here.
        /// </summary>
        private void OnRCEClosed(object sender, EventArgs e)
        {
            Dashboard.Dispose();
            Welcome.Dispose();
            Codes.Dispose();
            Consoles.Dispose();
        }

        #endregion UI events

        #endregion events
    }

    #endregion Dialog

    #region commands

    public sealed partial class RCE : ICommandsControl
    {
        #region props

        #endregion props

        #region interface Implementations
        void ICommandsControl.UpdateCommands(RCE rce)
        {
        }
        #endregion interface Implementations
    }

    #endregion Commands

    #region options

    public sealed partial class RCE : IOptionsControl
    {
        #region props
        /// <summary>
        /// Merged editor options per language, filled by GetEditorOptions and cleared whenever the
        /// options trigger fires.
        /// </summary>
        readonly Dictionary<LanguageIdentity, EditorOptions> _optionsCache = new Dictionary<LanguageIdentity, EditorOptions>();
        #endregion props

        #region interface Implementations

        /// <summary>
        /// Called through the options binding when the active options change; clearing the cache
        /// makes the next GetEditorOptions call merge again.
        /// </summary>
        void IOptionsControl.UpdateOptions(RCE rce)
        {
            _optionsCache.Clear();
        }

        /// <summary>
        /// Builds the window's options by layering default options, then shared options, then the
        /// current workspace's options with the Options | operator; without a workspace only the
        /// first two layers apply.
        /// </summary>
        public Options GetOptions()
        {
            // ensure the default value
            Options value = DefaultOptions | SharedOptions;
            // GetWorkspace returns null if the id is not in the shared list, as after the
            // workspace has been returned and removed.
            Workspace workspace = GetWorkspace(Id);
            if (workspace is object)
            {
                value |= workspace.Options;
            }
            return value;
        }

        /// <summary>
        /// Builds editor options for one language from up to five layers, applied in this order:
        /// defaults, shared, shared per language, workspace, workspace per language, with missing
        /// layers skipped. The result is cached per language until UpdateOptions clears the cache.
        /// </summary>
        public EditorOptions GetEditorOptions(LanguageIdentity langId)
        {
            EditorOptions value;
            // A cache hit returns the stored object as it is, so later edits to the option layers
            // show up only after the cache is cleared.
            if (_optionsCache.TryGetValue(langId, out EditorOptions tmp))
            {
                value = tmp;
            }
            else
            {
                // Same layering as GetOptions, but on the EditorOptions part, with the
                // language-specific layers added between.
                value = DefaultOptions.EditorOptions | SharedOptions.EditorOptions;
                // A language with no shared entry yields null, and that layer is skipped.
                LanguageOptions sharedLanguageOptions = SharedOptions.GetLanguageOptions(langId);
                if (sharedLanguageOptions is object)
                {
                    value |= sharedLanguageOptions.EditorOptions;
                }
                // Workspace layers come last; they are absent when this window's workspace is no
                // longer in the shared list.
                Workspace workspace = GetWorkspace(Id);
                if (workspace is object)
                {
                    value |= workspace.Options.EditorOptions;
                    LanguageOptions languageOptions = workspace.Options.GetLanguageOptions(langId);
                    if (languageOptions is object)
                    {
                        value |= languageOptions.EditorOptions;
                    }
                }
                // Both the merged result and the cache are keyed on the language identity.
                _optionsCache[langId] = value;
            }
            return value;
        }
        #endregion interface Implementations
    }

    #endregion options

    #region state

    public sealed partial class RCE : IStatedControl
    {
        #region props
        #endregion props

        #region interface Implementations
        /// <summary>
        /// Shows the code panel while the active state holds any code, otherwise the welcome panel
        /// with the consoles collapsed.
        /// </summary>
        void IStatedControl.UpdateState(RCE rce)
        {
            RCEState state = rce.ActiveState;
            // The client area is null until InitLayout runs, so state updates that arrive earlier
            // are skipped.
            if (_clientArea is object)
            {
                // Any code at all selects the code panel.
                if (state.Codes.Any())
                {
                    // Content is reassigned only when the panel type differs, so repeated triggers
                    // do not swap the same panel in again.
                    if (!(_clientArea.Content is Panels.CodesPanel))
                    {
                        _clientArea.Content = Codes;
                    }
                }
                else
                {
                    if (!(_clientArea.Content is Panels.WelcomePanel))
                    {
                        _clientArea.Content = Welcome;
                    }
                    // With no code open the consoles have nothing to show, so they are closed.
                    if (Consoles.Collapsed == false)
                        Consoles.Collapsed = true;
                }
            }
        }
        #endregion interface Implementations
    }

    #endregion State

    #region style
    public sealed partial class RCE : IStyledControl
    {
        #region props
        #endregion props

        #region interface Implementations
        void IStyledControl.UpdateStyle(RCE rce)
        {
        }
        #endregion interface Implementations
    }

    #endregion Styles

    #region Workspaces

    public sealed partial class RCE
    {
        /// <summary>
        /// Signature of the static shared-change events; handlers get no arguments and read the
        /// static properties themselves.
        /// </summary>
        public delegate void TriggerHandler();

        #region props
        /// <summary>
        /// Gets the <see cref="Guid"/> of the associated <see cref="Workspace"/> of this <see cref="RCE"/> instance.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Per-window objects built from the borrowed workspace; the bindings watch their Trigger,
        /// and styled panels watch the properties themselves.
        /// </summary>
        internal RCECommands ActiveCommands { get; private set; }
        internal RCEOptions ActiveOptions { get; private set; }
        internal RCEState ActiveState { get; private set; }
        internal RCEStyle ActiveStyle { get; private set; }
        #endregion props

        /// <summary>
        /// Moves this window to another workspace: an existing one is borrowed, an unknown id
        /// creates a new one, and Guid.Empty only releases the current one. Shared events are
        /// suspended while the Active objects are replaced and rebound; the old objects are
        /// disposed afterwards, and the previous workspace is returned last.
        /// </summary>
        public void ChangeWorkspace(Guid workspaceId)
        {
            // store the old RCE id and properties
            Guid oldId = Id;
            // The old objects are saved first, because the new ones replace the properties before
            // the old ones can be disposed.
            RCECommands oldCommands = ActiveCommands;
            RCEOptions oldOptions = ActiveOptions;
            RCEState oldState = ActiveState;
            RCEStyle oldStyle = ActiveStyle;

            // suspend events while we merge together the old and new properties
            SuspendSharedEvents();

            // Stays null on the empty-id path, where no new workspace is taken.
            Workspace workspace = null;
            if (Guid.Empty != workspaceId)
            {
                Workspace existing = GetWorkspace(workspaceId);
                if (existing is Workspace)
                {
                    // An id that is already borrowed, including this window's own current id, is
                    // refused; events are resumed before throwing so the static flag is not left
                    // off.
                    if (IsBorrowed(existing.Id))
                    {
                        // Resumed here because the throw skips the ResumeSharedEvents call at the
                        // end.
                        ResumeSharedEvents();
                        throw new Exception("Workspace is already open");
                    }
                    workspace = existing;
                }
                else
                {
                    // An id that is not in the shared list creates a new workspace, adds it to the
                    // list and stores the file.
                    workspace = CreateWorkspace(workspaceId);
                }
                Id = workspace.Id;
                // Marked as open before the bindings are built, so no other window can borrow the
                // same workspace meanwhile.
                BorrowWorkspace(workspace.Id);
                // rebind commands
                if (_commandsBinding is object)
                {
                    _commandsBinding.Unbind();
                }
                // Commands are created only for the first workspace and kept across later
                // switches; only the binding is rebuilt.
                if (ActiveCommands is null)
                {
                    ActiveCommands = new RCECommands(workspace);
                    ActiveCommands.CommandExecuted += OnCommandExecuted;
                }
                // When the commands Trigger changes, the menu and this window update their
                // commands and property listeners are told ActiveCommands changed.
                _commandsBinding = this.Bind(Binding.Delegate<RCE, object>(null,
                    (RCE rce, object t) =>
                    {
                        // do things to the UI in the same thread
                        (rce.Menu as ICommandsControl)?.UpdateCommands(rce);
                        (rce as ICommandsControl).UpdateCommands(rce);
                        rce.OnPropertyChanged(nameof(ActiveCommands));
                    }),
                Binding.Property(this, (RCE rce) => rce.ActiveCommands.Trigger), DualBindingMode.TwoWay);

                // rebind options
                if (_optionsBinding is object)
                {
                    _optionsBinding.Unbind();
                }
                // Options, state and style are rebuilt for every workspace, unlike the commands.
                ActiveOptions = new RCEOptions(workspace);
                _optionsBinding = this.Bind(Binding.Delegate<RCE, object>(null,
                    (RCE rce, object t) =>
                    {
                        // do things to the UI in the same thread
                        (rce as IOptionsControl).UpdateOptions(rce);
                        rce.OnPropertyChanged(nameof(ActiveOptions));
                    }),
                Binding.Property(this, (RCE rce) => rce.ActiveOptions.Trigger), DualBindingMode.TwoWay);

                // rebind the state
                if (_stateBinding is object)
                {
                    _stateBinding.Unbind();
                }
                ActiveState = new RCEState(workspace);
                _stateBinding = this.Bind(Binding.Delegate<RCE, object>(null,
                    (RCE rce, object t) =>
                    {
                        // do things to the UI in the same thread
                        (rce.ActiveCommands as IStatedControl)?.UpdateState(rce);
                        (rce as IStatedControl).UpdateState(rce);
                        rce.OnPropertyChanged(nameof(ActiveState));
                    }),
                Binding.Property(this, (RCE rce) => rce.ActiveState.Trigger), DualBindingMode.TwoWay);

                // rebind the style
                if (_styleBinding is object)
                {
                    _styleBinding.Unbind();
                }
                ActiveStyle = new RCEStyle(workspace);
                _styleBinding = this.Bind(Binding.Delegate<RCE, object>(null,
                    (RCE rce, object t) =>
                    {
                        // do things to the UI in the same thread
                        (rce.ActiveCommands as IStyledControl)?.UpdateStyle(rce);
                        (rce as IStyledControl).UpdateStyle(rce);
                        rce.OnPropertyChanged(nameof(ActiveStyle));
                    }),
                Binding.Property(this, (RCE rce) => rce.ActiveStyle.Trigger), DualBindingMode.TwoWay);

                // Sets the theme on the new style object to match the current appearance, since
                // the new object does not take it from the old one.
                ActiveStyle.ActiveTheme = IsDarkMode ? EditorTheme.Dark : EditorTheme.Light;
            }
            else
            {
                // The empty-id path marks the old state as idle and disposes the commands;
                // ActiveCommands still refers to the disposed object after this.
                oldState.CurrentState = RCEState.State.Idling;
                oldCommands?.Dispose();
            }
            // Old objects are disposed only after the new ones are in place and bound.
            oldOptions?.Dispose();
            oldState?.Dispose();
            oldStyle?.Dispose();

            // Events are resumed before the old workspace is returned, so that return raises its
            // workspaces-changed event.
            ResumeSharedEvents();
            // Returning after borrowing matters: the old workspace is stamped and, if it holds no
            // code, dropped from the shared list. An empty old id finds no workspace and does
            // nothing.
            ReturnWorkspace(oldId);
        }

        /// <summary>
        /// Static change notifications shared by all windows; each On* method stores the file first
        /// unless store is false.
        /// </summary>
        public static event TriggerHandler SharedCommandsChanged;
        /// <summary>
        /// Stores the file unless store is false, then raises SharedCommandsChanged on the UI
        /// thread if events are not suspended.
        /// </summary>
        public static void OnSharedCommandsChanged(bool store = true)
        {
            if (store) StoreEditor();
            // Suspended events skip only the notification, never the store above.
            if (s_events)
            {
                // make sure method is called only on main thread
                Application.Instance.Invoke(() =>
                {
                    SharedCommandsChanged?.Invoke();
                });
            }
        }

        /// <summary>
        /// Raised by OnSharedOptionsChanged, which stores and notifies like
        /// OnSharedCommandsChanged.
        /// </summary>
        public static event TriggerHandler SharedOptionsChanged;
        public static void OnSharedOptionsChanged(bool store = true)
        {
            if (store) StoreEditor();
            if (s_events)
            {
                // make sure method is called only on main thread
                Application.Instance.Invoke(() =>
                {
                    SharedOptionsChanged?.Invoke();
                });
            }
        }
        /// <summary>
        /// Raised by OnSharedStateChanged, which stores and notifies like OnSharedCommandsChanged.
        /// </summary>
        public static event TriggerHandler SharedStateChanged;
        public static void OnSharedStateChanged(bool store = true)
        {
            if (store) StoreEditor();
            if (s_events)
            {
                // make sure method is called only on main thread
                Application.Instance.Invoke(() =>
                {
                    SharedStateChanged?.Invoke();
                });
            }
        }
        /// <summary>
        /// Raised by OnSharedStyleChanged, which stores and notifies like OnSharedCommandsChanged.
        /// </summary>
        public static event TriggerHandler SharedStyleChanged;
        public static void OnSharedStyleChanged(bool store = true)
        {
            if (store) StoreEditor();
            if (s_events)
            {
                // make sure method is called only on main thread
                Application.Instance.Invoke(() =>
                {
                    SharedStyleChanged?.Invoke();
                });
            }
        }
        /// <summary>
        /// Raised after any workspace is created, borrowed, returned, renamed or deleted, and after
        /// a load.
        /// </summary>
        public static event TriggerHandler SharedWorkspacesChanged;
        public static void OnSharedWorkspacesChanged(bool store = true)
        {
            if (store) StoreEditor();
            if (s_events)
            {
                // make sure method is called only on main thread
                Application.Instance.Invoke(() =>
                {
                    SharedWorkspacesChanged?.Invoke();
                });
            }
        }

        /// <summary>
        /// Lists workspaces that hold at least one code, newest LastActive first; this is also the
        /// list StoreEditor persists.
        /// </summary>
        public static IEnumerable<Workspace> GetWorkspaces()
        {
            // A null State or Codes makes the count comparison false, so such workspaces are left
            // out; ToList takes a snapshot so later edits to the shared list do not change the
            // result.
            return SharedWorkspaces.Where(ws => ws.State?.Codes?.Count > 0).OrderBy(ws => ws.LastActive).Reverse().ToList();
        }

        /// <summary>
        /// Returns the first workspace with the id, or null if there is none.
        /// </summary>
        public static Workspace GetWorkspace(Guid workspaceId)
        {
            return SharedWorkspaces.Find(et => et.Id == workspaceId);
        }

        /// <summary>
        /// True while some editor window has the workspace open.
        /// </summary>
        public static bool IsBorrowed(Guid editorId)
        {
            return s_openWorkspaces.Contains(editorId);
        }
        /// <summary>
        /// Adds a new workspace stamped with the current UTC time and stores the file; the id is
        /// not checked against existing workspaces.
        /// </summary>
        public static Workspace CreateWorkspace(Guid workspaceId)
        {
            Workspace workspace = new Workspace()
            {
                Id = workspaceId,
                LastActive = DateTime.UtcNow
            };
            SharedWorkspaces.Add(workspace);
            OnSharedWorkspacesChanged();
            return workspace;
        }
        /// <summary>
        /// Adding an id that is already borrowed does nothing and raises no event.
        /// </summary>
        public static void BorrowWorkspace(Guid workspaceId)
        {
            if (!IsBorrowed(workspaceId))
            {
                s_openWorkspaces.Add(workspaceId);
                OnSharedWorkspacesChanged();
            }
        }
        /// <summary>
        /// Releases a borrowed workspace and stamps it with the current time; a workspace left
        /// without any code is removed so empty sessions do not pile up. Unknown or unborrowed ids
        /// are ignored.
        /// </summary>
        public static void ReturnWorkspace(Guid workspaceId)
        {
            Workspace workspace = GetWorkspace(workspaceId);
            if (workspace is object && IsBorrowed(workspaceId))
            {
                // This timestamp decides the order in GetWorkspaces.
                workspace.LastActive = DateTime.UtcNow;
                s_openWorkspaces.Remove(workspace.Id);
                // Null state, null code list and an empty list all count as having no code.
                if (workspace.State is null
                    || workspace.State.Codes is null
                    || workspace.State.Codes.Count == 0)
                {
                    // we won't keep this workspace as it has no codes information
                    SharedWorkspaces.Remove(workspace);
                }
                // Raised, and the file stored, whether or not the workspace was removed.
                OnSharedWorkspacesChanged();
            }
        }

        /// <summary>
        /// Sets the title of a known workspace and stores the file; unknown ids are ignored.
        /// </summary>
        public static void RenameWorkspace(Guid workspaceId, string title)
        {
            Workspace workspace = GetWorkspace(workspaceId);
            if (workspace is object)
            {
                workspace.Title = title;
                OnSharedWorkspacesChanged();
            }
        }
        /// <summary>
        /// Removes a workspace from the shared list unless a window has it open; unknown ids are
        /// ignored.
        /// </summary>
        public static void DeleteWorkspace(Guid workspaceId)
        {
            Workspace workspace = GetWorkspace(workspaceId);
            if (workspace is object && !IsBorrowed(workspaceId))
            {
                SharedWorkspaces.Remove(workspace);
                OnSharedWorkspacesChanged();
            }
        }

        /// <summary>
        /// Turns the shared events off or on by setting one static flag; calls do not nest, so one
        /// resume undoes any number of suspends.
        /// </summary>
        public static void SuspendSharedEvents() => s_events = false;
        public static void ResumeSharedEvents() => s_events = true;

        /// <summary>
        /// Reads the editor file and replaces each shared section present in it. An empty file does
        /// nothing, and a missing or different "$schema" is only logged. Sections absent from the
        /// file keep their current values, and any failure is logged instead of thrown.
        /// </summary>
        private static void LoadEditor()
        {
            try
            {
                // Bytes come from the storage object, which the static constructor made for the
                // editor file.
                byte[] bytes = s_editorStorage.Data.Bytes;
                string json = Encoding.UTF8.GetString(bytes);
                // A newly created file is empty and is skipped without logging an error.
                if (!string.IsNullOrEmpty(json))
                {
                    Dictionary<string, JsonElement> editor = RhinoCodeJson.Deserialize<Dictionary<string, JsonElement>>(json, s_jsonOptions);
                    // The file is read first as a map of raw JSON elements so the schema can be
                    // checked before any section is parsed.
                    if (editor.TryGetValue("$schema", out JsonElement schemaNode))
                    {
                        string schema = RhinoCodeJson.Deserialize<string>(schemaNode.GetRawText(), s_jsonOptions);
                        // Exact string match; any other schema value leaves every section
                        // untouched.
                        if (schema == EditorSchemaV1)
                        {
                            RhinoCode.Logger.Info($"Parsing editor schema \"{schemaNode}\" in {s_editorFile}");
                            // Each section is parsed from its raw JSON text with the shared
                            // serializer settings.
                            if (editor.TryGetValue("commands", out JsonElement commandsNode))
                            {
                                SharedCommands = RhinoCodeJson.Deserialize<CommandsOptions>(commandsNode.GetRawText(), s_jsonOptions);
                            }
                            if (editor.TryGetValue("options", out JsonElement optionsNode))
                            {
                                SharedOptions = RhinoCodeJson.Deserialize<Options>(optionsNode.GetRawText(), s_jsonOptions);
                            }
                            if (editor.TryGetValue("state", out JsonElement stateNode))
                            {
                                SharedState = RhinoCodeJson.Deserialize<State>(stateNode.GetRawText(), s_jsonOptions);
                            }
                            if (editor.TryGetValue("style", out JsonElement styleNode))
                            {
                                SharedStyle = RhinoCodeJson.Deserialize<Style>(styleNode.GetRawText(), s_jsonOptions);
                            }
                            if (editor.TryGetValue("workspaces", out JsonElement workspacesNode))
                            {
                                SharedWorkspaces = RhinoCodeJson.Deserialize<List<Workspace>>(workspacesNode.GetRawText(), s_jsonOptions);
                            }
                            // don't call store again
                            OnSharedCommandsChanged(store: false);
                            // Passing store: false notifies listeners without writing straight
                            // back the data that was just read.
                            OnSharedOptionsChanged(store: false);
                            OnSharedStateChanged(store: false);
                            OnSharedStyleChanged(store: false);
                            OnSharedWorkspacesChanged(store: false);
                        }
                        else
                        {
                            // Logged with the schema element's raw text and the file path.
                            RhinoCode.Logger.Error($"Unknown editor schema \"{schemaNode}\" in {s_editorFile}");
                        }
                    }
                    else
                    {
                        // Valid JSON without a "$schema" key is rejected.
                        RhinoCode.Logger.Error($"Can not detect editor schema in {s_editorFile}");
                    }
                }
            }
            catch (Exception e)
            {
                // Parse and read errors end up here, leaving the shared sections as they were
                // before the failing step.
                RhinoCode.Logger.Error($"Error reading editor from {s_editorFile} | {e}");
            }
        }

        /// <summary>
        /// Writes the schema and all shared sections to the editor file as indented JSON; errors
        /// are logged and never thrown.
        /// </summary>
        private static void StoreEditor()
        {
            try
            {
                // Only workspaces with code are written, since the "workspaces" entry uses
                // GetWorkspaces.
                Dictionary<string, object> data = new Dictionary<string, object>
                {
                    { "$schema", EditorSchemaV1 },
                    { "commands", SharedCommands },
                    { "options", SharedOptions },
                    { "state", SharedState },
                    { "style", SharedStyle },
                    { "workspaces", GetWorkspaces() }
                };
                // Null properties are left out through the shared serializer settings.
                string json = RhinoCodeJson.Serialize(data, writerOptions: s_jsonOptions);
                // The result of Store is discarded, so a failed write that does not throw goes
                // unnoticed here.
                _ = s_editorStorage.Store(new StorageData(Encoding.UTF8.GetBytes(json)));
            }
            catch (Exception e)
            {
                RhinoCode.Logger.Error($"Error writing editor to {s_editorFile} | {e}");
            }
        }

        /// <summary>
        /// Runs once before any static member is used: makes sure the editor file exists, loads it,
        /// and reloads it whenever the storage reports a change.
        /// </summary>
        static RCE()
        {
            // An empty file is created so the storage has something to watch; LoadEditor skips it
            // because it is empty.
            if (!File.Exists(s_editorFile))
            {
                File.Create(s_editorFile).Close();
            }
            // Created before LoadEditor, which reads its bytes.
            s_editorStorage = new FileStorage(s_editorFile);
            // initially load the data
            LoadEditor();
            // Reloads on every storage change, so values written elsewhere replace the in-memory
            // shared settings.
            s_editorStorage.StorageStateChanged += (s, e) =>
            {
                // load again because it was changed from outside
                LoadEditor();
            };
        }

        #endregion Workspaces

        #region helper statics

        /// <summary>
        /// Reads a flag from the control's property bag; an unset flag reads as false.
        /// </summary>
        internal static bool IsStyleApplied(Control c) => c.Properties.Get<bool>("is_style_applied");

        /// <summary>
        /// Sets the flag that ApplyStyleOnce checks.
        /// </summary>
        internal static void MarkStyleApplied(Control c) => c.Properties.Set<bool>("is_style_applied", true);

        /// <summary>
        /// Hands the url to the OS shell, which opens it with the default handler.
        /// </summary>
        static public void OpenUrl(string url)
        {
            System.Diagnostics.Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
        /// <summary>
        /// Opens Explorer at the target; for an existing file it opens the containing folder with
        /// the file selected.
        /// </summary>
        static public void OpenFileBrowser(string targetPath)
        {
            string fileUrl = "\"" + targetPath + "\"";
            // The path is quoted so spaces survive; a file gets the "/select," prefix, while a
            // folder or missing path is passed as it is.
            if (File.Exists(targetPath))
            {
                fileUrl = "/select," + fileUrl;
            }
            // Explorer is started through the shell with the built argument string.
            Process.Start(new ProcessStartInfo("explorer.exe", fileUrl) { UseShellExecute = true });
        }
        #endregion helper static

        #region helpers
        /// <summary>
        /// Runs a style handler only the first time a control is styled, so repeated style
        /// applications do not add duplicate bindings.
        /// </summary>
        void ApplyStyleOnce<T>(T control, Action<RCE, T> handler) where T : Control
        {
            if (IsStyleApplied(control) == false)
            {
                handler(this, control);
            }
            // Marked after running, so a handler that throws leaves the control unmarked and it is
            // tried again next time.
            MarkStyleApplied(control);
        }
        #endregion helpers

        #region UI styles
        /// <summary>
        /// Registers the named Eto styles this window uses; most handlers bind a control once to
        /// ActiveStyle, ActiveState, ActiveOptions or ActiveCommands, so replacing those objects in
        /// ChangeWorkspace calls the control's matching Update method.
        /// </summary>
        private void InitUIStyles()
        {
            // Empty style for the form itself; assigning it at the end applies it to this window.
            Styles.Add<RCE>("rhino.runtime.code.editor", rce => { });

            #region generic
            // Icon buttons update their style whenever ActiveStyle is replaced.
            Styles.Add<Controls.IconButton>("rhino.runtime.code.editor.generic.iconbutton", btn => ApplyStyleOnce(btn, (r, c) =>
                c.Bind(Binding.Delegate<IStyledControl, RCEStyle>(null, (sc, _) => sc.UpdateStyle(this)),
                    Binding.Property<RCE, RCEStyle>(r, rce => rce.ActiveStyle), DualBindingMode.OneWay)
                )
            );
            Styles.Add<TableLayout>("rhino.runtime.code.editor.generic.buttonbar.horiz", table => { });
            // The splitter background follows the active style's field color.
            Styles.Add<Splitter>("rhino.runtime.code.editor.generic.layout.splitter", splitter => ApplyStyleOnce(splitter, (r, c) =>
                c.Bind(x => x.BackgroundColor, r.ActiveStyle, t => t.FieldColor, DualBindingMode.TwoWay)
            ));
            #endregion generic

            #region dashboard
            // The dashboard reacts to new commands, state and style objects, and is the only panel
            // bound to ActiveCommands.
            Styles.Add<RhinoCodePlugin.Editor.Panels.DashboardPanel>("rhino.runtime.code.editor.panels.dashboard", dashboard => ApplyStyleOnce(dashboard, (r, c) =>
            {
                c.Bind(Binding.Delegate<ICommandsControl, RCECommands>(null, (m, _) => m.UpdateCommands(this)),
                    Binding.Property<RCE, RCECommands>(r, rce => rce.ActiveCommands), DualBindingMode.TwoWay);
                c.Bind(Binding.Delegate<IStatedControl, RCEState>(null, (m, _) => m.UpdateState(this)),
                    Binding.Property<RCE, RCEState>(r, rce => rce.ActiveState), DualBindingMode.TwoWay);
                c.Bind(Binding.Delegate<IStyledControl, RCEStyle>(null, (m, _) => m.UpdateStyle(this)),
                    Binding.Property<RCE, RCEStyle>(r, rce => rce.ActiveStyle), DualBindingMode.OneWay);
            }));
            #endregion dashboard

            #region Welcome
            Styles.Add<RhinoCodePlugin.Editor.Panels.WelcomePanel>("rhino.runtime.code.editor.panels.welcome", welcome => ApplyStyleOnce(welcome, (r, c) =>
            {
                c.Bind(Binding.Delegate<IStyledControl, RCEStyle>(null, (sc, _) => sc.UpdateStyle(this)),
                    Binding.Property<RCE, RCEStyle>(r, rce => rce.ActiveStyle), DualBindingMode.OneWay);
                c.Bind(Binding.Delegate<IStatedControl, RCEState>(null, (tc, _) => tc.UpdateState(this)),
                    Binding.Property<RCE, RCEState>(r, rce => rce.ActiveState), DualBindingMode.TwoWay);
            }));
            #endregion Welcome

            #region Codes
            Styles.Add<RhinoCodePlugin.Editor.Panels.CodesPanel>("rhino.runtime.code.editor.panels.codes", codes => ApplyStyleOnce(codes, (r, c) =>
            {
                c.Bind(Binding.Delegate<IOptionsControl, RCEOptions>(null, (oc, _) => oc.UpdateOptions(this)),
                    Binding.Property<RCE, RCEOptions>(r,rce => rce.ActiveOptions), DualBindingMode.TwoWay);
                c.Bind(Binding.Delegate<IStatedControl, RCEState>(null, (tc, _) => tc.UpdateState(this)),
                    Binding.Property<RCE, RCEState>(r,rce => rce.ActiveState), DualBindingMode.TwoWay);
                c.Bind(Binding.Delegate<IStyledControl, RCEStyle>(null, (sc, _) => sc.UpdateStyle(this)),
                    Binding.Property<RCE, RCEStyle>(r,rce => rce.ActiveStyle), DualBindingMode.OneWay);
            }));
            Styles.Add<RhinoCodePlugin.Editor.Panels.Codes.Controls.CodeTabs>("rhino.runtime.code.editor.panels.codes.controls.tabbar", codetabs => ApplyStyleOnce(codetabs, (r, c) =>
            {
                c.Bind(Binding.Delegate<IStyledControl, RCEStyle>(null, (sc, _) => sc.UpdateStyle(this)),
                    Binding.Property<RCE, RCEStyle>(r, rce => rce.ActiveStyle), DualBindingMode.OneWay);
            }));
            Styles.Add<RhinoCodePlugin.Editor.Panels.Codes.Controls.CodeContexts>("rhino.runtime.code.editor.panels.codes.controls.editorcontext", codectx => ApplyStyleOnce(codectx, (r,c) =>
            {
                c.Bind(Binding.Delegate<IStyledControl, RCEStyle>(null, (sc, _) => sc.UpdateStyle(this)),
                    Binding.Property<RCE, RCEStyle>(r, rce => rce.ActiveStyle), DualBindingMode.OneWay);
            }));
            #endregion Codes

            #region Consoles

            // The consoles panel reacts to new state and style objects; the tray and title bar
            // styles below handle its children.
            Styles.Add<RhinoCodePlugin.Editor.Panels.ConsolesPanel>("rhino.runtime.code.editor.panels.consoles", consoles => ApplyStyleOnce(consoles, (r, c) =>
            {
                c.Bind(Binding.Delegate<IStatedControl, RCEState>(null, (tc, _) => tc.UpdateState(this)),
                    Binding.Property<RCE, RCEState>(r, rce => rce.ActiveState), DualBindingMode.TwoWay);
                c.Bind(Binding.Delegate<IStyledControl, RCEStyle>(null, (sc, _) => sc.UpdateStyle(this)),
                    Binding.Property<RCE, RCEStyle>(r, rce => rce.ActiveStyle), DualBindingMode.TwoWay);
            }));
            // Title bar labels take their text color from the status tray text color of the active
            // style.
            Styles.Add<Label>("rhino.runtime.code.editor.panels.consoles.titlebar.label", label => ApplyStyleOnce(label, (r, c) =>
                c.Bind(l=>l.TextColor, r.ActiveStyle, t => t.StatusTrayTextColor, DualBindingMode.OneWay)
            ));
            Styles.Add<Label>("rhino.runtime.code.editor.panels.consoles.titlebar.langid", langId => ApplyStyleOnce(langId, (r, c) =>
                c.Bind(l=>l.TextColor, r.ActiveStyle, t => t.StatusTrayTextColor, DualBindingMode.OneWay)
            ));
            Styles.Add<Label>("rhino.runtime.code.editor.panels.consoles.titlebar.message", message => { });
            Styles.Add<Panels.ConsolesPanel.TrayMarker>("rhino.runtime.code.editor.panels.consoles.titlebar.tabmarker", marker => ApplyStyleOnce(marker, (r, c) =>
                c.Bind(m=>m.MarkerColor, r.ActiveStyle, t => t.StatusTrayTextColor, DualBindingMode.OneWay)
            ));

            Styles.Add<RhinoCodePlugin.Editor.Panels.Consoles.Trays.TerminalTray>("rhino.runtime.code.editor.panels.consoles.trays.terminal", tray => ApplyStyleOnce(tray, (r, c) =>
                c.Bind(Binding.Delegate<IStyledControl, RCEStyle>(null, (sc, _) => sc.UpdateStyle(this)),
                    Binding.Property<RCE, RCEStyle>(r, rce => rce.ActiveStyle), DualBindingMode.OneWay)
            ));

            Styles.Add<RhinoCodePlugin.Editor.Panels.Consoles.Trays.ErrorsTray>("rhino.runtime.code.editor.panels.consoles.trays.errors", tray => ApplyStyleOnce(tray, (r, c) =>
                c.Bind(Binding.Delegate<IStyledControl, RCEStyle>(null, (sc, _) => sc.UpdateStyle(this)),
                    Binding.Property<RCE, RCEStyle>(r, rce => rce.ActiveStyle), DualBindingMode.OneWay)
            ));
            Styles.Add<RhinoCodePlugin.Editor.Panels.Consoles.Trays.WarningsTray>("rhino.runtime.code.editor.panels.consoles.trays.warnings", tray => ApplyStyleOnce(tray, (r, c) =>
                c.Bind(Binding.Delegate<IStyledControl, RCEStyle>(null, (sc, _) => sc.UpdateStyle(this)),
                    Binding.Property<RCE, RCEStyle>(r, rce => rce.ActiveStyle), DualBindingMode.OneWay)
            ));
            Styles.Add<RhinoCodePlugin.Editor.Panels.Consoles.Trays.InfoTray>("rhino.runtime.code.editor.panels.consoles.trays.infos", tray => ApplyStyleOnce(tray, (r, c) =>
                c.Bind(Binding.Delegate<IStyledControl, RCEStyle>(null, (sc, _) => sc.UpdateStyle(this)),
                    Binding.Property<RCE, RCEStyle>(r, rce => rce.ActiveStyle), DualBindingMode.OneWay)
            ));

            #endregion Consoles

            // Assigned last, after every style name above has been registered.
            Style = "rhino.runtime.code.editor";
        }

        #endregion UI styles

        #region layout
        /// <summary>
        /// Sizes the window, hooks OS appearance changes, borrows a new workspace, and then
        /// registers styles and builds the layout, which both need the Active objects.
        /// </summary>
        private void InitRCE()
        {
            // Convert.ToInt16 throws OverflowException for a working area wider or taller than
            // 32767 px.
            short screenWidth = Convert.ToInt16(Screen.WorkingArea.Width);
            short screenHeight = Convert.ToInt16(Screen.WorkingArea.Height);
            // Start and minimum sizes are clamped to the working area; for example, a 1200×900
            // start size on a 1024×768 screen becomes 1024×768.
            Size startSize = new Size(Math.Min(RCEStyle.StartSize.Width, screenWidth), Math.Min(RCEStyle.StartSize.Height, screenHeight));
            Size minSize = new Size(Math.Min(RCEStyle.MinSize.Width, screenWidth), Math.Min(RCEStyle.MinSize.Height, screenHeight));
            ClientSize = startSize;
            MinimumSize = minSize;
            Resizable = RCEStyle.Resizable;
            Title = RCEStyle.Title;
            SystemEvents.UserPreferenceChanged += OSAppearanceChanged;
            // A fresh id always creates a new empty workspace, so a new window starts with no code
            // and shows the welcome panel.
            ChangeWorkspace(Guid.NewGuid());
            // Styles are registered before the layout is built, so the controls created next find
            // their named styles.
            InitUIStyles();
            // The layout is built with the commands object ChangeWorkspace just created.
            InitLayout(ActiveCommands);
        }

        /// <summary>
        /// Builds the menu, the four panels and the splitter layout, sets the initial consoles
        /// state from the options, and hooks the window events.
        /// </summary>
        private void InitLayout(RCECommands cmds)
        {
            // Every panel and the menu get the same commands object.
            Menu = new Menus.MainMenuBar(cmds);

            Dashboard = new(cmds);
            Welcome = new(cmds);
            Codes = new(cmds);
            // Tab activation in the code panel and selection in the message trays are routed to
            // handlers that update the active code or move the caret.
            Codes.CodeActivated += OnCodeChanged;
            Consoles = new(cmds);
            Consoles.OnToggle += OnConsolesToggle;
            Consoles.Errors.SelectionChanged += OnConsoleMessagesSelectionChanged;
            Consoles.Warnings.SelectionChanged += OnConsoleMessagesSelectionChanged;
            Consoles.Infos.SelectionChanged += OnConsoleMessagesSelectionChanged;

            // The welcome panel is shown first; UpdateState switches to the code panel once the
            // state holds code.
            _clientArea = new Panel()
            {
                Content = Welcome
            };
            // Both minimum sizes keep either pane from being dragged to nothing; SetConsoleState
            // lowers the bottom one while the consoles are collapsed.
            _editorSplitter = new Splitter()
            {
                Panel1 = _clientArea,
                Panel2 = Consoles,
                Orientation = Orientation.Vertical,
                Panel1MinimumSize = RCEStyle.MinCodeEditorHeight,
                Panel2MinimumSize = RCEStyle.MinConsolesPanelHeight,
                Style = "rhino.runtime.code.editor.generic.layout.splitter",
            };

            // The dashboard takes the first row, and the splitter takes the rest of the window.
            Content = new TableLayout()
            {
                BackgroundColor = SystemColors.ControlBackground,
                Style = "rhino.runtime.code.editor.generic.layout",
                Rows =
                {
                    this.Dashboard,
                    _editorSplitter
                }
            };

            // Consoles start open only when the merged options explicitly set ShowTerminal to
            // true; an unset value leaves them collapsed.
            Options options = GetOptions();
            if (options.ShowTerminal is bool showTerminal)
            {
                Consoles.Collapsed = !showTerminal;
            }
            else
            {
                Consoles.Collapsed = true;
            }

            // Hooked last, after every control they touch exists.
            Closing += OnRCEClosing;
            Closed += OnRCEClosed;
            SizeChanged += OnEditorSplitterPositionChangedOnWindowResize;
        }

        #endregion layout

        #region properties
        public bool IsDarkMode
        {
            get => false;
        }
        #endregion properties

        #region methods
        /// <summary>
        /// Picks the theme again when the OS reports a preference change and applies it only if it
        /// differs, so unrelated preference changes do not trigger a style update.
        /// </summary>
        private void OSAppearanceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            EditorTheme theme = IsDarkMode ? EditorTheme.Dark : EditorTheme.Light;
            if (theme != ActiveStyle.ActiveTheme)
            {
                ActiveStyle.ActiveTheme = theme;
            }
        }
        #endregion methods

        #region editor UI helpers
        #region notifications

        /// <summary>
        /// Show* put a message of the given type in the consoles title bar; Notify* pass notify:
        /// true to ShowTitleBarMessage as well.
        /// </summary>
        internal void ShowOk(string message) => Consoles.ShowTitleBarMessage(message, Panels.ConsoleMessageType.Ok);
        internal void ShowInfo(string message) => Consoles.ShowTitleBarMessage(message, Panels.ConsoleMessageType.Information);
        internal void ShowWarning(string message) => Consoles.ShowTitleBarMessage(message, Panels.ConsoleMessageType.Warning);
        internal void ShowError(string message) => Consoles.ShowTitleBarMessage(message, Panels.ConsoleMessageType.Error);

        internal void NotifyOk(string message) => Consoles.ShowTitleBarMessage(message, Panels.ConsoleMessageType.Ok, notify: true);
        internal void NotifyInfo(string message) => Consoles.ShowTitleBarMessage(message, Panels.ConsoleMessageType.Information, notify: true);
        internal void NotifyWarning(string message) => Consoles.ShowTitleBarMessage(message, Panels.ConsoleMessageType.Warning, notify: true);
        internal void NotifyError(string message) => Consoles.ShowTitleBarMessage(message, Panels.ConsoleMessageType.Error, notify: true);
        /// <summary>
        /// The prefix goes before the text; for example "Debug" gives "Debug Work in progress", and
        /// a null prefix leaves a leading space.
        /// </summary>
        internal void NotifyWIP(string prefix = null) => NotifyInfo($"{prefix} Work in progress");
        #endregion notifications

        /// <summary>
        /// Asks a modal yes/no question over this window; true only when the answer is Yes.
        /// </summary>
        internal bool PromptQuestion(string message) => MessageBox.Show(this, message, MessageBoxButtons.YesNo, MessageBoxType.Question) == DialogResult.Yes;
        #endregion editor UI helpers

        /// <summary>
        /// The assembly that contains this window's code.
        /// </summary>
        internal static System.Reflection.Assembly ExecutingAssembly => System.Reflection.Assembly.GetExecutingAssembly();

        #region INotifyPropertyChanged
        /// <summary>
        /// Raised with the name of the Active property that was replaced or triggered, which is
        /// what the style bindings listen for.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the caller's name when none is passed; the binding lambdas
        /// always pass the property name.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string memberName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
        #endregion INotifyPropertyChanged

        /// <summary>
        /// Base for the per-window commands, options, state and style objects; subclasses call
        /// SetTrigger to report a change, which fires the bindings watching Trigger.
        /// </summary>
        internal abstract class RCEStatefulProperty : INotifyPropertyChanged, IDisposable
        {
            /// <summary>
            /// Trigger's value never changes; only its change notification matters, since the
            /// bindings are built on this property.
            /// </summary>
            public object Trigger { get; private set; } = new object();

            protected RCEStatefulProperty() { }

            public abstract void Dispose();
            /// <summary>
            /// Raises a change of Trigger without replacing the object.
            /// </summary>
            protected void SetTrigger() => OnPropertyChanged(nameof(Trigger));

            #region INotifyPropertyChanged
            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged([CallerMemberName] string memberName = null)
            {
                // Marshalled through the application's UI thread dispatcher, so bound UI code runs
                // on the UI thread even when a change is raised from another thread.
                Application.Instance.Invoke(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName)));
            }
            #endregion INotifyPropertyChanged
        }
    }
}
