// Test helpers for the editor's logic that needs no window: an Eto platform that has only an
// application, whose Invoke runs the action at once (the editor raises every change through
// Application.Instance), and a language whose codes the editor state can hold.
using System;

using Eto.Forms;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlugin.Tests
{
    static class EditorApp
    {
        static readonly object s_lock = new object();

        /// <summary>
        /// Makes the one application of the test process on first call.
        /// </summary>
        public static void Ensure()
        {
            lock (s_lock)
                if (Application.Instance is null)
                    new Application(new Platform());
        }

        sealed class Platform : Eto.Platform
        {
            public override string ID => "test";
            public Platform() => Add<Application.IHandler>(() => new Handler());
        }

        sealed class Handler : Application.IHandler
        {
            public string ID { get; set; }
            public Eto.Widget Widget { get; set; }
            public IntPtr NativeHandle => IntPtr.Zero;
            public void Initialize() { }
            public void HandleEvent(string id, bool defaultEvent = false) { }
            public void UnhandleEvent(string id) { }
            public void Attach(object context) { }
            public void Run() { }
            public void Quit() { }
            public bool QuitIsSupported => false;
            public Keys CommonModifier => Keys.Control;
            public Keys AlternateModifier => Keys.Alt;
            public void Open(string url) { }
            public void Invoke(Action action) => action();
            public void AsyncInvoke(Action action) => action();
            public string BadgeLabel { get; set; }
            public void OnMainFormChanged() { }
            public void Restart() { }
            public void RunIteration() { }
            public bool IsActive => true;
            public Theme Theme { get; set; }
        }
    }

    public sealed class TestCode : Code
    {
        public TestCode(ILanguage language) : base(language, null) { }
    }

    public sealed class TestLanguage : Language<TestCode>
    {
        public override LanguageIdentity Id { get; } = new LanguageIdentity("Test", "test.test", new Version(1, 0));
        public override IEnvirons Environs => null;
        public override IExecutor<TestCode> Executor => null;
        public override IStorageFilter StorageFilter { get; } = new StorageExtensionFilter("test", new[] { "test" });
        public override TestCode CreateCode() => new TestCode(this);
    }
}
