// Stand-in for the host's visual-programming SDK: the goo type that wraps a mesh, which the
// solver's mesh goals give as their output.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public class GH_Mesh
    {
        public GH_Mesh(Mesh mesh)
        {
            Value = mesh;
        }

        public Mesh Value { get; set; }
    }
}
