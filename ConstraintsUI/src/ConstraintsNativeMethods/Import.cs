/*
 * Holds the file name of the native plug-in library as a compile-time constant.
 */
using Rhino;
using Rhino.Geometry;
using Rhino.Runtime.InProcess;

namespace ConstraintsNativeMethods
{
  public class Import
  {
    public const string lib = "Constraints.rhp";
  }
}
