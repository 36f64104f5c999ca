using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Editing;

namespace RhinoRoslyn
{
    /// <summary>
    /// Editor support shared by the C# and Visual Basic languages: completion from the completion
    /// provider, diagnostics from the compiler as a run reads them. Formatting and hover are not
    /// offered.
    /// </summary>
    abstract class RoslynServer<TCode, TLangVersion> : EditorSupport<TCode> where TCode : RoslynCode<TLangVersion>
    {
        /// <summary>
        /// Created on first completion; it references the host SDK besides the runtime
        /// assemblies.
        /// </summary>
        CompletionProvider<TCode, TLangVersion> _completionProvider;

        public override EditorSupportCapabilities Capabilities { get; } = new EditorSupportCapabilities
        {
            Completion = true,
            Diagnostics = true,
            Formatting = false,
            Hover = false,
        };

        public override IEnumerable<string> Complete(TCode code, int position)
        {
            _completionProvider ??= new CompletionProvider<TCode, TLangVersion>(new[] { typeof(Rhino.RhinoDoc).Assembly }, null);
            return _completionProvider.GetCompletion(code, position);
        }

        /// <summary>
        /// Builds the code: the reference specs that do not parse (left on the code by the
        /// reference query), the references it cannot resolve and, when the build fails, the
        /// compiler's messages.
        /// </summary>
        public override IEnumerable<Diagnostic> Diagnose(TCode code, EditorDiagnoseOptions options, CancellationToken token)
        {
            var diagnostics = new List<Diagnostic>();
            RoslynCodeBuilder<TCode, TLangVersion>.Build(code, ref diagnostics);
            return code.Diagnostics.Concat(diagnostics).ToList();
        }
    }

    class RoslynServerCS : RoslynServer<RoslynCodeCS, Microsoft.CodeAnalysis.CSharp.LanguageVersion> { }

    class RoslynServerVB : RoslynServer<RoslynCodeVB, Microsoft.CodeAnalysis.VisualBasic.LanguageVersion> { }
}
