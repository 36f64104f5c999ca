// Stand-in for the host application's scripting platform: messages about a code.
namespace Rhino.Runtime.Code.Diagnostics
{
    public enum DiagnosticSeverity { Log, Info, Warning, Error }

    public readonly struct DiagnosticLocation
    {
        public int LineNumber { get; }
        public int ColumnNumber { get; }
        public DiagnosticLocation(int lineNumber, int columnNumber) { LineNumber = lineNumber; ColumnNumber = columnNumber; }
        public override string ToString() => $"({LineNumber},{ColumnNumber})";
    }

    public readonly struct DiagnosticTarget
    {
        public string Path { get; }
        public DiagnosticLocation Location { get; }
        public DiagnosticTarget(string path, int lineNumber, int columnNumber)
        {
            Path = path;
            Location = new DiagnosticLocation(lineNumber, columnNumber);
        }
        public DiagnosticTarget(string path, DiagnosticLocation location)
        {
            Path = path;
            Location = location;
        }
    }

    public class Diagnostic
    {
        public string Id { get; protected set; }
        public DiagnosticSeverity Severity { get; protected set; }
        public string Message { get; protected set; }
        DiagnosticTarget? _target;
        public bool HasTarget => _target.HasValue;
        public DiagnosticTarget Target { get => _target.GetValueOrDefault(); protected set => _target = value; }

        public Diagnostic(string id, DiagnosticSeverity severity, string message, DiagnosticTarget? target = null)
        {
            Id = id;
            Severity = severity;
            Message = message;
            _target = target;
        }

        public override string ToString() =>
            HasTarget ? $"{Target.Path}({Target.Location.LineNumber},{Target.Location.ColumnNumber}): {Severity} {Id}: {Message}" : $"{Severity} {Id}: {Message}";
    }
}
