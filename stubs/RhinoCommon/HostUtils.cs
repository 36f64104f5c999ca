// Stand-in for the host application's SDK: facts about the running host.
using System;

namespace Rhino.Runtime
{
    public static partial class HostUtils
    {
        public static bool RunningOnWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;
    }
}
