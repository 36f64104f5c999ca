using System.Reflection;
using System.Runtime.InteropServices;

[assembly: Guid("c009491a-9fa1-4aef-a29b-4a1395334b00")]

[assembly: AssemblyVersion(RhinoBuildConstants.VERSION_STRING)]
[assembly: AssemblyFileVersion(RhinoBuildConstants.VERSION_STRING)]
