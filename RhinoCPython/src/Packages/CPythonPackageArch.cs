/*
 * Target architectures for packages, stored as int values.
 */
namespace RhinoCPython.Packages
{
  public enum CPythonPackageArch : int
  {
    Any = 0,
    X64 = 1,
    Arm64 = 3,
  }
}
