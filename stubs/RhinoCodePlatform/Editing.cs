// Stand-in for the host application's scripting platform: what an editor needs from a language
// (completion, diagnostics, formatting) and the options an editor shows a code with.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Rhino.Runtime.Code.Diagnostics;

namespace Rhino.Runtime.Code.Editing
{
    public enum EditorTheme { Light, Dark }

    public struct EditorFont
    {
        public string Family { get; set; }
        public float Size { get; set; }
        public EditorFont(string family, float size) { Family = family; Size = size; }
    }

    /// <summary>
    /// Options an editor shows a code with; a null value is not set. "l | r" takes each value r
    /// sets over that of l, "l &amp; r" keeps the values both set alike, and "l - r" keeps the
    /// values of l that differ from r.
    /// </summary>
    public struct EditorOptions : IEquatable<EditorOptions>
    {
        public EditorTheme? Theme { get; set; }
        public EditorFont? Font { get; set; }
        public bool? WhiteSpaces { get; set; }
        public bool? MiniMap { get; set; }
        public bool? Diagnostics { get; set; }
        public bool? Formatting { get; set; }
        public bool? Hover { get; set; }
        public bool? Completion { get; set; }
        public EditorFormatOptions? FormatOptions { get; set; }

        public EditorOptions(EditorOptions other) => this = other;

        static EditorOptions Combine(EditorOptions l, EditorOptions r, Func<object, object, object> pick) => new EditorOptions
        {
            Theme = (EditorTheme?)pick(l.Theme, r.Theme),
            Font = (EditorFont?)pick(l.Font, r.Font),
            WhiteSpaces = (bool?)pick(l.WhiteSpaces, r.WhiteSpaces),
            MiniMap = (bool?)pick(l.MiniMap, r.MiniMap),
            Diagnostics = (bool?)pick(l.Diagnostics, r.Diagnostics),
            Formatting = (bool?)pick(l.Formatting, r.Formatting),
            Hover = (bool?)pick(l.Hover, r.Hover),
            Completion = (bool?)pick(l.Completion, r.Completion),
            FormatOptions = (EditorFormatOptions?)pick(l.FormatOptions, r.FormatOptions),
        };

        public static EditorOptions operator |(EditorOptions l, EditorOptions r) => Combine(l, r, (a, b) => b ?? a);
        public static EditorOptions operator &(EditorOptions l, EditorOptions r) => Combine(l, r, (a, b) => Equals(a, b) ? a : null);
        public static EditorOptions operator -(EditorOptions l, EditorOptions r) => Combine(l, r, (a, b) => Equals(a, b) ? null : a);

        (EditorTheme?, EditorFont?, bool?, bool?, bool?, bool?, bool?, bool?, EditorFormatOptions?) Values =>
            (Theme, Font, WhiteSpaces, MiniMap, Diagnostics, Formatting, Hover, Completion, FormatOptions);

        public bool Equals(EditorOptions other) => Values.Equals(other.Values);
        public override bool Equals(object obj) => obj is EditorOptions o && Equals(o);
        public override int GetHashCode() => Values.GetHashCode();
        public static bool operator ==(EditorOptions l, EditorOptions r) => l.Equals(r);
        public static bool operator !=(EditorOptions l, EditorOptions r) => !l.Equals(r);
    }

    /// <summary>
    /// "l &amp; r" keeps the values both set alike.
    /// </summary>
    public struct EditorFormatOptions : IEquatable<EditorFormatOptions>
    {
        public bool? IndentWithSpaces { get; set; }

        public static EditorFormatOptions operator &(EditorFormatOptions l, EditorFormatOptions r) =>
            new EditorFormatOptions { IndentWithSpaces = l.IndentWithSpaces == r.IndentWithSpaces ? l.IndentWithSpaces : null };

        public bool Equals(EditorFormatOptions other) => IndentWithSpaces == other.IndentWithSpaces;
        public override bool Equals(object obj) => obj is EditorFormatOptions o && Equals(o);
        public override int GetHashCode() => IndentWithSpaces.GetHashCode();
        public static bool operator ==(EditorFormatOptions l, EditorFormatOptions r) => l.Equals(r);
        public static bool operator !=(EditorFormatOptions l, EditorFormatOptions r) => !l.Equals(r);
    }

    public sealed class EditorDiagnoseOptions { }

    public sealed class EditorSupportCapabilities
    {
        public bool Diagnostics { get; set; }
        public bool Formatting { get; set; }
        public bool Hover { get; set; }
        public bool Completion { get; set; }
    }

    public interface IEditorSupport
    {
        EditorSupportCapabilities Capabilities { get; }
        IEnumerable<string> Complete(Code code, int position);
        IEnumerable<Diagnostic> Diagnose(Code code, EditorDiagnoseOptions options);
        string Format(Code code, EditorFormatOptions options);
        string Hover(Code code, int position);
    }

    public interface IEditorSupport<TCode> : IEditorSupport where TCode : Code { }

    public sealed class EditorContextMenuEventArgs : EventArgs
    {
        public CodeRange Range { get; }
        public int X { get; }
        public int Y { get; }
        public EditorContextMenuEventArgs(CodeRange range, int x, int y) { Range = range; X = x; Y = y; }
    }

    /// <summary>
    /// Makes edit contexts: the view of one code in a control.
    /// </summary>
    public abstract class Editor
    {
        public abstract IEditContext<TControl> CreateContext<TControl>(Code code, IEditorSupport support, EditorOptions options);
    }

    public interface IEditContext<out TControl> : IDisposable
    {
        Code Code { get; }
        TControl Control { get; }
        IEditorSupport Support { get; }
        EditorOptions Options { get; set; }
        event EventHandler<EditorContextMenuEventArgs> ContextMenu;
        Task SetTextAsync(string text);
        Task GotoAsync(int lineNo, int colNo);
        Task FindAsync(Regex regex);
        Task<string> FormatAsync();
        Task<string> FormatAsync(EditorFormatOptions options);
        Task<IEnumerable<Diagnostic>> DiagnoseAsync();
        Task<IEnumerable<Diagnostic>> DiagnoseAsync(EditorDiagnoseOptions options);
        Task<string> HoverAsync(int position);
        Task<IEnumerable<string>> CompleteAsync(int position);
    }

    /// <summary>
    /// Keeps a control and a code in step: edits made in the control patch the code, options
    /// set on the context reach the control, and the language's editor support answers
    /// completion, diagnostics and formatting.
    /// </summary>
    public abstract class EditContext<TControl> : IEditContext<TControl>
    {
        EditorOptions _options;

        protected EditContext(Code code, IEditorSupport support, EditorOptions options)
        {
            Code = code;
            Support = support;
            Options = options;
        }

        public Code Code { get; }
        public TControl Control { get; protected set; }
        public IEditorSupport Support { get; }

        public EditorOptions Options
        {
            get => _options;
            set
            {
                _options = value;
                if (value.Theme.HasValue) _ = SetThemeAsync(value.Theme.Value);
                if (value.Font.HasValue) _ = SetFontAsync(value.Font.Value);
                if (value.WhiteSpaces.HasValue) _ = SetWhiteSpacesAsync(value.WhiteSpaces.Value);
                if (value.MiniMap.HasValue) _ = SetMiniMapAsync(value.MiniMap.Value);
            }
        }

        public abstract event EventHandler<EditorContextMenuEventArgs> ContextMenu;

        public abstract Task SetTextAsync(string text);
        public abstract Task GotoAsync(int lineNo, int colNo);
        public abstract Task FindAsync(Regex regex);
        protected abstract Task SetThemeAsync(EditorTheme theme);
        protected abstract Task SetFontAsync(EditorFont font);
        protected abstract Task SetWhiteSpacesAsync(bool whitespaces);
        protected abstract Task SetMiniMapAsync(bool minimap);
        protected abstract void DisposeControl();

        public Task<string> FormatAsync() => FormatAsync(new EditorFormatOptions());

        /// <summary>
        /// The formatted text goes to the code, whose change the control follows. A service that
        /// the options switch off gives nothing.
        /// </summary>
        public virtual Task<string> FormatAsync(EditorFormatOptions options) => Task.Run(() =>
        {
            var text = Options.Formatting == false ? (string)Code.Text : Support.Format(Code, options);
            Code.Text.Update(text);
            return text;
        });

        public Task<IEnumerable<Diagnostic>> DiagnoseAsync() => DiagnoseAsync(new EditorDiagnoseOptions());

        public virtual Task<IEnumerable<Diagnostic>> DiagnoseAsync(EditorDiagnoseOptions options) => Task.Run(() =>
        {
            var diagnostics = Options.Diagnostics == false ? new List<Diagnostic>() : Support.Diagnose(Code, options).ToList();
            Code.Diagnostics = diagnostics;
            return (IEnumerable<Diagnostic>)diagnostics;
        });

        public virtual Task<string> HoverAsync(int position) => Task.Run(() => Options.Hover == false ? null : Support.Hover(Code, position));

        public virtual Task<IEnumerable<string>> CompleteAsync(int position) => Task.Run(() => Options.Completion == false ? Enumerable.Empty<string>() : Support.Complete(Code, position));

        /// <summary>
        /// An edit made in the control.
        /// </summary>
        protected void ControlContentChanged(CodePatch patch) => Code.Text.Update(patch);

        /// <summary>
        /// The text was set on the control from the code.
        /// </summary>
        protected void CodeContentChanged() { }

        public void Dispose() => DisposeControl();
    }
}
