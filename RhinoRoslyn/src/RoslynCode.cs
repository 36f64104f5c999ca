/*
 * Code objects for the C# and Visual Basic Roslyn languages, each holding its Roslyn language
 * version, the reference specs last extracted from its text, and the last compiled assembly with
 * the text signature it was built from.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Languages;

namespace RhinoRoslyn
{
    /// <summary>
    /// Roslyn prompt.
    /// </summary>
    abstract class RoslynCode<TLangVersion> : Code
    {
        // Holds compilation details
        public RoslynCompileCache CompileCache { get; internal set; } = new();
        // Holds reference details
        public PackageSpecSet ReferenceCache { get; internal set; } = new();

        public RoslynCode(ILanguage lang, IEnviron env) : base(lang, env) { }

        public TLangVersion LanguageVersion { get; internal set; }
    }

    class RoslynCompileCache
    {
        /// <summary>
        /// Execute reuses CompiledAssembly only while this equals the code text's current signature
        /// and caching is allowed.
        /// </summary>
        public string Signature { get; set; }

        public System.Reflection.Assembly CompiledAssembly { get; set; }
    }


    class RoslynCodeCS : RoslynCode<Microsoft.CodeAnalysis.CSharp.LanguageVersion>
    {
        public RoslynCodeCS(ILanguage lang, IEnviron env) : base(lang, env) { }
    }

    class RoslynCodeVB : RoslynCode<Microsoft.CodeAnalysis.VisualBasic.LanguageVersion>
    {
        public RoslynCodeVB(ILanguage lang, IEnviron env) : base(lang, env) { }
    }
}
