// Stand-in for the host application's scripting platform: a code (text, storage, diagnostics)
// and what identifies and describes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
    public abstract partial class Code : ICodeTemplate, IDisposable
    {
        public enum StorageStatus { None, Unstored, Unsaved, Stored }

        public enum RestoreStatus { None, Restored, Failed }

        public class CodePropertySetEventArgs<T> : CodeEventArgs
        {
            public T Previous { get; }
            public CodePropertySetEventArgs(Code code, T previous) : base(code) { Previous = previous; }
        }

        public class CodeEventArgs : EventArgs
        {
            public Code Code { get; }
            public CodeEventArgs(Code code) { Code = code; }
        }

        public class CodeIdEventArgs : EventArgs
        {
            public Guid Id { get; }
            public CodeIdEventArgs(Guid id) { Id = id; }
        }

        public class CodeDiagnosticsSetEventArgs : CodeEventArgs
        {
            public CodeDiagnosticsSetEventArgs(Code code) : base(code) { }
        }

        public class CodeStorageSetEventArgs : CodeEventArgs
        {
            public IStorage Previous { get; }
            public CodeStorageSetEventArgs(Code code, IStorage previous) : base(code) { Previous = previous; }
        }

        static bool s_running;
        string _title;
        IStorage _storage;
        List<Diagnostic> _diagnostics = new List<Diagnostic>();

        protected Code(ILanguage lang, IEnviron env)
        {
            Language = lang;
            Environ = env;
            Text = new CodeText(this);
        }

        public Guid Id { get; } = Guid.NewGuid();
        public ILanguage Language { get; }
        public IEnviron Environ { get; }
        public CodeText Text { get; }
        public LanguageIdentity LanguageId => Language.Id;
        string ICodeTemplate.Text => (string)Text;

        public string Title
        {
            get => _title;
            set
            {
                var previous = _title;
                _title = value;
                TitleSet?.Invoke(this, new CodePropertySetEventArgs<string>(this, previous));
            }
        }

        public IStorage Storage
        {
            get => _storage;
            set
            {
                var previous = _storage;
                _storage = value;
                StorageSet?.Invoke(this, new CodeStorageSetEventArgs(this, previous));
            }
        }

        public StorageStatus StoredStatus
        {
            get
            {
                if (_storage is null)
                    return StorageStatus.None;
                if (!_storage.Exists)
                    return StorageStatus.Unstored;
                return Text.Equals(_storage.Data) ? StorageStatus.Stored : StorageStatus.Unsaved;
            }
        }

        public RestoreStatus RestoredStatus { get; private set; }

        public List<Diagnostic> Diagnostics
        {
            get => _diagnostics;
            set { _diagnostics = value ?? new List<Diagnostic>(); DiagnosticsSet?.Invoke(this, new CodeDiagnosticsSetEventArgs(this)); }
        }

        public event EventHandler<CodePropertySetEventArgs<string>> TitleSet;
        public event EventHandler<CodeStorageSetEventArgs> StorageSet;
        public event EventHandler<CodeDiagnosticsSetEventArgs> DiagnosticsSet;

        public PackageSpecSet QueryPackageSpecs() => Environ.QueryPackageSpecs(this);

        public bool RestorePackages()
        {
            var ok = Environ.RestorePackages(this, QueryPackageSpecs());
            RestoredStatus = ok ? RestoreStatus.Restored : RestoreStatus.Failed;
            return ok;
        }

        /// <summary>
        /// Saves a changed stored code first, then hands the code to its language; one run at a
        /// time.
        /// </summary>
        public ExecResult Run(ExecConfigs configs)
        {
            if (s_running)
                return ExecResult.Running;

            if (StoredStatus == StorageStatus.Unsaved)
            {
                try { Store(); }
                catch (Exception) { return ExecResult.SaveError; }
            }

            s_running = true;
            try
            {
                return Language.Execute(configs, this) ? ExecResult.Ran : ExecResult.Error;
            }
            catch (Exception e)
            {
                RhinoCode.Logger.Error($"Error running {Title} | {e}");
                return ExecResult.Error;
            }
            finally
            {
                s_running = false;
            }
        }

        public void Store() => _storage.Store(new StorageData(Text.Bytes));

        public void Store(IStorage storage)
        {
            Title = storage.Title;
            Storage = storage;
            storage.Store(new StorageData(Text.Bytes));
        }

        /// <summary>
        /// Makes the code ready to be opened in an editor: its packages are looked up again, and
        /// its text is written to its stage file for tools that read files.
        /// </summary>
        public void Stage()
        {
            RestoredStatus = RestoreStatus.None;
            WriteStage();
        }

        public IEditContext<TControl> Edit<TControl>(EditorOptions options) => null;

        public IEditContext<TControl> Edit<TControl>(Editor editor, EditorOptions options) =>
            editor.CreateContext<TControl>(this, Language.EditorSupport, options);

        public void Dispose() { }

        /// <summary>
        /// Two codes are the same when they are one object or are stored at the same place.
        /// </summary>
        public static bool operator ==(Code l, Code r) => ReferenceEquals(l, r) || (l?.Storage is object && l.Storage.Uri == r?.Storage?.Uri);
        public static bool operator !=(Code l, Code r) => !(l == r);

        public override string ToString() => Title;
    }

    /// <summary>
    /// The text of a code, kept as lines; the signature changes whenever the text does.
    /// </summary>
    public sealed class CodeText
    {
        readonly Code _code;
        string _text = string.Empty;

        internal CodeText(Code code) { _code = code; }

        public event EventHandler<Code.CodeEventArgs> TextChanged;

        public IEnumerable<string> Lines => _text.Split('\n').Select(l => l.TrimEnd('\r'));

        public string Signature
        {
            get
            {
                using (var sha = SHA256.Create())
                    return Convert.ToBase64String(sha.ComputeHash(Bytes));
            }
        }

        internal byte[] Bytes => Encoding.UTF8.GetBytes(_text);

        public void Update(string text)
        {
            _text = text ?? string.Empty;
            TextChanged?.Invoke(this, new Code.CodeEventArgs(_code));
        }

        public void Update(StorageData data) => Update(Encoding.UTF8.GetString(data.Bytes));

        /// <summary>
        /// Applies an edit that replaces the range with the patch text.
        /// </summary>
        public void Update(CodePatch patch)
        {
            int start = OffsetOf(patch.Range.StartLine, patch.Range.StartCharacter);
            int end = OffsetOf(patch.Range.EndLine, patch.Range.EndCharacter);
            Update(_text.Substring(0, start) + patch.Text + _text.Substring(end));
        }

        int OffsetOf(int line, int character)
        {
            int offset = 0;
            for (int i = 0; i < line && offset <= _text.Length; i++)
            {
                int next = _text.IndexOf('\n', offset);
                offset = next < 0 ? _text.Length : next + 1;
            }
            return Math.Min(offset + character, _text.Length);
        }

        internal bool Equals(StorageData data) => _text == Encoding.UTF8.GetString(data.Bytes);

        public static implicit operator string(CodeText text) => text._text;

        public override string ToString() => _text;
    }

    public readonly struct CodeRange
    {
        public int StartCharacter { get; }
        public int StartLine { get; }
        public int EndCharacter { get; }
        public int EndLine { get; }

        public CodeRange(int startCharacter, int startLine, int endCharacter, int endLine)
        {
            StartCharacter = startCharacter;
            StartLine = startLine;
            EndCharacter = endCharacter;
            EndLine = endLine;
        }
    }

    public sealed class CodePatch
    {
        public CodeRange Range { get; }
        public string Text { get; }
        public CodePatch(CodeRange range, string text) { Range = range; Text = text; }
    }

    public interface ICodeTemplate
    {
        LanguageIdentity LanguageId { get; }
        string Title { get; }
        string Text { get; }
    }

    public sealed class CodeTemplate : ICodeTemplate
    {
        public LanguageIdentity LanguageId { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
    }
}
