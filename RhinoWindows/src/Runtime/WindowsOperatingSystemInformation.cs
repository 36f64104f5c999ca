using Microsoft.Win32;
using Rhino.Runtime;
using System;

namespace RhinoWindows.Runtime;

/// <summary>
/// Provides information about the host operating system.
/// </summary>
 internal class WindowsOperatingSystemInformation : IOperatingSystemInformation
 {
   private string GetOperatingSystemInfo(string key)
   {
     try
     {
       // Opens the 64-bit registry view, so these values are read from the native hive even in a
       // 32-bit process.
       using var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
       if (hklm == null) return "Unknown";
       
       using var sos = hklm.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");

       if (sos == null) return "Unknown";

       // A missing value or one that is not a string returns null, not "Unknown". Callers must
       // handle both.
       return sos.GetValue(key) as string;
     }
     catch (Exception)
     {
       return "Unknown";
     }
   }

   /// <summary>
   /// Computed once and cached in HostUtils. Any later change to the environment variable or the
   /// registry is not picked up.
   /// </summary>
   public string InstallationType => HostUtils._installationType ??= InstallationTypeHelper();

   private string InstallationTypeHelper()
   {
     var installationType = GetOperatingSystemInfo("InstallationType");

     // When RHINO_TOKEN is set, a server stays "Server" even if interactive use is allowed.
     var hasRunnerToken = !string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("RHINO_TOKEN"));

     // If the installation type is server but we're suitably permissive, let's consider that client.
     if (string.Compare(installationType, "server", true) == 0 &&
         !hasRunnerToken && HostUtils.IsRhinoAllowedToRunInteractivelyOnWindowsServer)
     {
       return "Client";
     }
     
     // If we're running in a Docker container, we always want to say we're "Server".
     if (HostUtils.RunningInWindowsContainer)
     {
       return "Server";
     }

     return installationType;
   }

   public string Edition => GetOperatingSystemInfo("EditionID");
   public string ProductName => GetOperatingSystemInfo("ProductName");
   public string Version => GetOperatingSystemInfo("CurrentVersion");
   public string BuildNumber => GetOperatingSystemInfo("CurrentBuildNumber");

   public bool IsRunningInWindowsContainer => HostUtils.RunningInWindowsContainer;
}
