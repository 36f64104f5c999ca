// The Windows version information, read from the registry values given for it. Mono keeps the
// registry in files, so the tests write the values that Windows would hold.
// The container probe's first source, the registry's ContainerType, decides it on its own here.
using System;
using System.Reflection;
using Microsoft.Win32;
using Rhino.Runtime;
using RhinoWindows.Runtime;
using HostUtils = RhinoWindows.Runtime.HostUtils;
using Xunit;

namespace RhinoWindows.Tests
{
  public class OperatingSystemTests : IDisposable
  {
    const string VersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
    const string ControlKey = @"System\CurrentControlSet\Control";

    /// <summary>
    /// Mono keeps the machine's registry in the folder that MONO_REGISTRY_PATH names, read at the
    /// first registry call: the tests' registry is a folder beside them, not the machine's.
    /// </summary>
    static OperatingSystemTests()
    {
      Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry"));
    }

    public void Dispose()
    {
      Environment.SetEnvironmentVariable("RHINO_TOKEN", null);
      ForgetCachedValues();
    }

    static IOperatingSystemInformation Given(string installationType, int containerType)
    {
      using (var key = Registry.LocalMachine.CreateSubKey(VersionKey))
      {
        key.SetValue("ProductName", "Windows 10 Pro");
        key.SetValue("EditionID", "Professional");
        key.SetValue("CurrentVersion", "6.3");
        key.SetValue("CurrentBuildNumber", "19045");
        key.SetValue("InstallationType", installationType);
      }
      using (var key = Registry.LocalMachine.CreateSubKey(ControlKey))
        key.SetValue("ContainerType", containerType, RegistryValueKind.DWord);
      ForgetCachedValues();
      return new WindowsOperatingSystemInformation();
    }

    /// <summary>
    /// The installation type and the container answer are kept for the process; each test starts
    /// from a fresh process's state.
    /// </summary>
    static void ForgetCachedValues()
    {
      HostUtils._installationType = null;
      typeof(HostUtils).GetField("m_docker", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    [Fact]
    public void VersionInformationComesFromTheRegistryValues()
    {
      var info = Given("Client", 0);

      Assert.Equal("Windows 10 Pro", info.ProductName);
      Assert.Equal("Professional", info.Edition);
      Assert.Equal("6.3", info.Version);
      Assert.Equal("19045", info.BuildNumber);
      Assert.Equal("Client", info.InstallationType);
      Assert.False(info.IsRunningInWindowsContainer);
    }

    [Fact]
    public void InstallationTypeIsServerInAContainerOrForAServerWithARunnerToken()
    {
      Assert.Equal("Server", Given("Client", 1).InstallationType);

      Environment.SetEnvironmentVariable("RHINO_TOKEN", "token");
      Assert.Equal("Server", Given("Server", 0).InstallationType);
    }
  }
}
