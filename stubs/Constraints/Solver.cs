// Stand-in for the host's native constraints library: solving a document's constraints.
namespace ConstraintsStandIn
{
    public static partial class Library
    {
        /// <summary>
        /// Not solved here yet: the geometry stays as it is.
        /// </summary>
        static bool SolverSolveConstraints(uint docSerialNumber) => false;
    }
}
