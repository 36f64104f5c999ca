// Stand-in for the host application's SDK: namespaces that the plug-in imports (using) without
// calling anything in them. A namespace exists for the compiler only when it holds a type.
namespace Rhino.FileIO
{
    internal static class NamespaceMarker
    {
    }
}

namespace Rhino.Runtime.InProcess
{
    internal static class NamespaceMarker
    {
    }
}
