/*
 * Holds fixed version numbers as constants: a runtime version 1.13 and a Python version 3.9.10.
 */
namespace RhinoCPython
{
  internal static class CPythonVersions
  {
    public const int RuntimeMajorVersion = 1;
    public const int RuntimeMinorVersion = 13;
    public const int PythonMajorVersion = 3;
    public const int PythonMinorVersion = 9;
    public const int PythonPatchVersion = 10;
  }
}
