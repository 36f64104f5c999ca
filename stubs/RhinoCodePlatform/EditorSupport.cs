// Stand-in for the host application's scripting platform: the base of a language's editor
// support, whose services take the language's own code type and a cancellation token.
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Rhino.Runtime.Code.Diagnostics;

namespace Rhino.Runtime.Code.Editing
{
    public abstract class EditorSupport<TCode> : IEditorSupport<TCode> where TCode : Code
    {
        public abstract EditorSupportCapabilities Capabilities { get; }

        public virtual IEnumerable<string> Complete(TCode code, int position) => Enumerable.Empty<string>();

        public virtual IEnumerable<Diagnostic> Diagnose(TCode code, EditorDiagnoseOptions options, CancellationToken token) => Enumerable.Empty<Diagnostic>();

        public virtual string Format(TCode code, EditorFormatOptions options, CancellationToken token) => code.Text;

        public virtual string Hover(TCode code, int position) => null;

        IEnumerable<string> IEditorSupport.Complete(Code code, int position) => Complete((TCode)code, position);
        IEnumerable<Diagnostic> IEditorSupport.Diagnose(Code code, EditorDiagnoseOptions options) => Diagnose((TCode)code, options, CancellationToken.None);
        string IEditorSupport.Format(Code code, EditorFormatOptions options) => Format((TCode)code, options, CancellationToken.None);
        string IEditorSupport.Hover(Code code, int position) => Hover((TCode)code, position);
    }
}
