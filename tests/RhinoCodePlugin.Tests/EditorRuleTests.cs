/*
 * Tests the editor's windowless rules against the shared RhinoCode runtime. They cover the code
 * list and active code kept by RCEState, the RCE workspace registry saved to editor.json, the |
 * and & combining of option sets, and the command collection. Every code is made through the one
 * registered TestLanguage, and an Eto application is ensured before each test. Workspace tests use
 * fresh Guids, so their entries in the shared file never collide. RCE and its shared command
 * options are static, and this assembly disables test parallelization, so the tests run one at a
 * time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;

using Eto.Forms;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Serialization.Json;
using Rhino.Runtime.Code.Storage;

using RhinoCodePlugin.Editor;
using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Commands;
using RhinoCodePlugin.Editor.Properties;

using Xunit;

namespace RhinoCodePlugin.Tests
{
    /// <summary>
    /// The editor's logic that needs no window: its state, workspaces, options and commands.
    /// </summary>
    public class EditorRuleTests
    {
        /// <summary>
        /// The tests read this file to see what RCE saved, and write it to check that RCE reloads
        /// edits made outside.
        /// </summary>
        static readonly string s_editorFile = Path.Combine(RhinoCode.StagingDirectory, "editor.json");

        /// <summary>
        /// xUnit builds a new instance for each test, so each one calls Ensure, which makes the Eto
        /// application only on the first call of the process.
        /// </summary>
        public EditorRuleTests() => EditorApp.Ensure();

        /// <summary>
        /// Single throws unless exactly one TestLanguage is registered with the runtime, so every
        /// test depends on that one registration.
        /// </summary>
        static TestLanguage Language => RhinoCode.Languages.OfType<TestLanguage>().Single();

        /// <summary>
        /// Codes are made through the test language, so each carries Language.Id as its LanguageId,
        /// which the template check in the persistence test compares.
        /// </summary>
        static Code NewCode(string title)
        {
            var code = Language.CreateCode();
            code.Title = title;
            return code;
        }

        [Fact]
        public void State_AddActivateReorderRemove()
        {
            var workspace = new Workspace { Id = Guid.NewGuid() };
            var state = new RCEState(workspace);
            // A fresh state holds no codes and so starts out idling.
            Assert.Equal(RCEState.State.Idling, state.CurrentState);

            Code a = NewCode("a"), b = NewCode("b"), c = NewCode("c");
            // Each added code becomes the active one, so after a, b, c the active code is c and
            // the state switches to EditingCode.
            state.AddCode(a);
            state.AddCode(b);
            state.AddCode(c);
            Assert.Same(c, state.ActiveCode);
            Assert.Equal(RCEState.State.EditingCode, state.CurrentState);

            // a code already open is activated again, not added twice
            state.AddCode(a);
            Assert.Equal(new[] { a, b, c }, state.Codes);
            Assert.Same(a, state.ActiveCode);
            // The workspace's ActiveCodeIndex follows the active code's position: a is at index 0.
            Assert.Equal(0, workspace.State.ActiveCodeIndex);

            // the active code keeps its place as the active one when moved
            state.ReorderCode(a.Id, 0, 2);
            Assert.Equal(new[] { b, c, a }, state.Codes);
            Assert.Same(a, state.ActiveCode);
            Assert.Equal(2, workspace.State.ActiveCodeIndex);
            // a stale index moves nothing
            state.ReorderCode(a.Id, 0, 1);
            Assert.Equal(new[] { b, c, a }, state.Codes);

            // removing the active code activates its previous neighbour, else the next one
            state.RemoveCode(a);
            Assert.Same(c, state.ActiveCode);
            state.ActiveCode = b;
            state.RemoveCode(b);
            Assert.Same(c, state.ActiveCode);
            state.RemoveCode(c);
            // Removing the last code leaves no active code, sends the state back to Idling and
            // empties the workspace's list.
            Assert.Null(state.ActiveCode);
            Assert.Equal(RCEState.State.Idling, state.CurrentState);
            Assert.Empty(workspace.State.Codes);
            state.Dispose();
        }

        [Fact]
        public void State_FollowsTheStorageOfItsCodes()
        {
            var state = new RCEState(new Workspace());
            var code = NewCode("new");
            state.AddCode(code);
            // The state is set by hand to something other than EditingCode, so the later switch
            // back shows that the storage event reached the state.
            state.CurrentState = RCEState.State.PlayingCode;

            // saved under a new storage, whose events the state then hears
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".test");
            code.Text.Update("saved");
            code.Store(new FileStorage(path));
            Assert.Equal(Code.StorageStatus.Stored, code.StoredStatus);
            Assert.Equal(RCEState.State.EditingCode, state.CurrentState);

            // a change made outside reaches the code's text
            File.WriteAllText(path, "changed outside");
            // The file change is picked up asynchronously, so the test polls for up to 10 seconds
            // for the reloaded text.
            Assert.True(SpinWait.SpinUntil(() => (string)code.Text == "changed outside", 10000));
            state.Dispose();
            File.Delete(path);
        }

        [Fact]
        public void Workspaces_PersistedToEditorFileAndReadBack()
        {
            var id = Guid.NewGuid();
            var workspace = RCE.CreateWorkspace(id);
            // Borrowing marks the workspace as open; until it is returned, RCE keeps it.
            RCE.BorrowWorkspace(id);
            Assert.True(RCE.IsBorrowed(id));
            var state = new RCEState(workspace);
            // One code is added so the workspace is not empty when returned; the next test shows
            // that an empty one is dropped.
            state.AddCode(NewCode("kept"));
            state.Dispose();

            RCE.RenameWorkspace(id, "renamed");
            // an open workspace is not deleted
            RCE.DeleteWorkspace(id);
            Assert.NotNull(RCE.GetWorkspace(id));
            // Returning clears the borrow, and because the workspace holds a code it stays
            // registered.
            RCE.ReturnWorkspace(id);
            Assert.False(RCE.IsBorrowed(id));

            var json = JsonDocument.Parse(File.ReadAllText(s_editorFile)).RootElement;
            // The saved layout is a "workspaces" array of entries with "id" and "title", each with
            // state.codes whose entries store "Title" capitalised.
            var stored = json.GetProperty("workspaces").EnumerateArray().Single(w => w.GetProperty("id").GetGuid() == id);
            Assert.Equal("renamed", stored.GetProperty("title").GetString());
            Assert.Equal("kept", stored.GetProperty("state").GetProperty("codes")[0].GetProperty("Title").GetString());

            // the file read back gives the same workspace, its codes as templates
            File.WriteAllText(s_editorFile, File.ReadAllText(s_editorFile).Replace("\"renamed\"", "\"edited\""));
            Assert.True(SpinWait.SpinUntil(() => RCE.GetWorkspace(id)?.Title == "edited", 10000));
            // the watcher may raise more than once for that one write
            Thread.Sleep(500);
            // After the reload, each code comes back as a template carrying only its language id
            // and title.
            var template = RCE.GetWorkspace(id).State.Codes.Single();
            Assert.Equal(Language.Id, template.LanguageId);
            Assert.Equal("kept", template.Title);

            // The workspace is no longer borrowed, so this delete removes it both from the
            // registry and from the file.
            RCE.DeleteWorkspace(id);
            Assert.Null(RCE.GetWorkspace(id));
            Assert.DoesNotContain(id.ToString(), File.ReadAllText(s_editorFile));
        }

        [Fact]
        public void Workspaces_WithoutCodesAreDroppedOnReturn()
        {
            var id = Guid.NewGuid();
            RCE.CreateWorkspace(id);
            RCE.BorrowWorkspace(id);
            RCE.ReturnWorkspace(id);
            // A workspace returned with no codes is removed at once, unlike the one in the
            // previous test.
            Assert.Null(RCE.GetWorkspace(id));
        }

        [Fact]
        public void SharedOptionsAndCommands_RoundTripThroughPlatformJson()
        {
            var options = new Options
            {
                ShowTerminal = true,
                EditorOptions = new EditorOptions { MiniMap = false },
            };
            options.LanguageOptions.Add(new LanguageOptions(Language.Id, new EditorOptions { WhiteSpaces = true }));
            var commands = new CommandsOptions();
            commands.Options.Add(new CommandOptions { Id = "rhinocode.editor.run", IsEnabled = false });

            // The deserialized object is a new instance, so this checks equality through Options'
            // own Equals, not through reference identity.
            var readOptions = RhinoCodeJson.Deserialize<Options>(RhinoCodeJson.Serialize(options));
            Assert.Equal(options, readOptions);
            Assert.True(readOptions.GetLanguageOptions(Language.Id).EditorOptions.WhiteSpaces);
            Assert.Equal(commands, RhinoCodeJson.Deserialize<CommandsOptions>(RhinoCodeJson.Serialize(commands)));

            // defaults, then shared, then per language: the most specific set value wins
            var merged = RCE.DefaultOptions | options;
            Assert.Equal(false, merged.ShowBrowser);
            Assert.Equal(true, merged.ShowTerminal);
            Assert.Equal(false, merged.EditorOptions.MiniMap);
            Assert.Equal(true, merged.EditorOptions.Completion);
        }

        [Fact]
        public void OptionSets_CombineTheEntriesOfOneCommandOrLanguage()
        {
            // Builds a set of two commands, a and b, that share one enabled value.
            CommandsOptions Commands(bool enabled)
            {
                var commands = new CommandsOptions();
                commands.Options.Add(new CommandOptions { Id = "a", IsEnabled = enabled });
                commands.Options.Add(new CommandOptions { Id = "b", IsEnabled = enabled });
                return commands;
            }
            // each command that both sets hold keeps its id and its own entry
            Assert.Equal(new[] { "a", "b" }, (Commands(false) & Commands(false)).Options.Select(o => o.Id).OrderBy(id => id));
            Assert.Equal(new[] { "a", "b" }, (Commands(true) | Commands(true)).Options.Select(o => o.Id).OrderBy(id => id));

            Options WithWhiteSpaces(bool whiteSpaces)
            {
                var options = new Options();
                options.LanguageOptions.Add(new LanguageOptions(Language.Id, new EditorOptions { WhiteSpaces = whiteSpaces }));
                return options;
            }
            // a language that both sets hold is one entry of the combined editor options
            var union = (WithWhiteSpaces(false) | WithWhiteSpaces(true)).LanguageOptions.Single();
            Assert.Equal(true, union.EditorOptions.WhiteSpaces);
            var common = (WithWhiteSpaces(false) & WithWhiteSpaces(true)).LanguageOptions.Single();
            Assert.Equal(Language.Id, common.LanguageId);
            // When the two sets disagree, & keeps the language entry but leaves the value unset
            // (null).
            Assert.Null(common.EditorOptions.WhiteSpaces);
        }

        [Fact]
        public void Commands_FoundOnceEachWithIdAndShortcut()
        {
            var commands = new RCECommands(new Workspace());
            // Language commands are left out of the uniqueness checks because each language gets
            // its own instances of the same command types.
            var general = commands.Where(c => c is not BaseLanguageCommand).ToList();
            Assert.Equal(general.Count, general.Select(c => c.GetType()).Distinct().Count());
            Assert.Equal(general.Count, general.Select(c => c.ID).Distinct().Count());
            Assert.DoesNotContain(general, c => c.IsTestCommand || string.IsNullOrEmpty(c.ID));

            // shared command options disable a command by its id
            RCE.SharedCommands.Options.Add(new CommandOptions { Id = "rhinocode.editor.saveCode", IsEnabled = false });
            // The shared list is applied to the commands only through this call, so it must follow
            // any change to the list.
            RCE.OnSharedCommandsChanged(false);
            var save = commands.Find<SaveCodeCommand>();
            Assert.False(save.Enabled);
            // SharedCommands is static, so it is cleared to keep later tests from seeing the save
            // command disabled.
            RCE.SharedCommands.Options.Clear();
            Assert.Equal(Keys.Control | Keys.S, save.Shortcut);
            // each language gets its own new and open commands
            Assert.Contains(commands.OfType<NewCodeOfLanguageCommand>(), c => c.LanguageId == Language.Id);
            commands.Dispose();
        }

        [Fact]
        public void CommandInfo_AddsControlToADeclaredKeyOnly()
        {
            // A declared Shift+Comma becomes Control+Shift+Comma. With no key declared, the
            // shortcut stays None, and no Control is added on its own.
            Assert.Equal(Keys.Control | Keys.Shift | Keys.Comma, new CommandInfoAttribute("a", "A", "A", Keys.Shift | Keys.Comma).Shortcut);
            Assert.Equal(Keys.None, new CommandInfoAttribute("b", "B", "B").Shortcut);
        }
    }
}
