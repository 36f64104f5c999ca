/*
 * Pairs a Rhino code object with its language and environment, and adds an optional cache that
 * holds a signature string.
 */
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Languages;

namespace RhinoCPython;

internal class CPythonCodeCache
{
    public string? Signature { get; set; }
}

internal class CPythonCode : Rhino.Runtime.Code.Code
{
    public CPythonCode(ILanguage lang, IEnviron env) : base(lang, env) { }

    public CPythonCodeCache? Cache { get; internal set; }
}
