/*
 * Package specs read from a script's reference lines, split into assembly and NuGet kinds, each
 * keeping the script line it came from.
 */
using Rhino.Runtime.Code.Environments;

namespace RhinoRoslyn
{
    abstract class Reference : PackageSpec
    {
        public Reference(string spec) : base(spec) { }
        public int LineNumber { get; set; }
    }

    class AssemblyReference : Reference
    {
        public AssemblyReference(string spec) : base(spec) { }
    }

    class NuGetReference : Reference
    {
        public NuGetReference(string spec) : base(spec) { }
    }
}
