/*
 * Marks a class with a major.minor language version held as a System.Version, exposes its parts
 * and prints it as, for example, 3.9.
 */
using System;
namespace RhinoCPython.Packages
{
  /// <summary>
  /// Defines a runtime language version
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
  internal sealed class ShippedRuntimeVersion : Attribute
  {
    public Version Version { get; }
    public int Major => Version.Major;
    public int Minor => Version.Minor;

    public ShippedRuntimeVersion(int major, int minor)
    {
      Version = new Version(major, minor);
    }

    public override string ToString() => Version.ToString();
  }
}
