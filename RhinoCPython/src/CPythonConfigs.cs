/*
 * Holds the CPython runtime settings (machine architecture, named environments and stub targets)
 * and moves them to and from a JSON file. LoadConfigs and StoreConfigs share one static lock, so a
 * read and a write in this process never overlap. Both methods log failures instead of throwing. A
 * loaded object keeps the path it was read from, and StoreConfigs writes back to that path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using Rhino.Runtime.Code;

namespace RhinoCPython;

internal class CPythonConfigs
{
  /// <summary>
  /// Static, so one lock covers every load and store across all instances.
  /// </summary>
  private static readonly object s_ioLock = new ();

  public CPythonConfigs()
  {
  }

  public CPythonConfigs(string cfgFile)
  {
    ConfigFile = cfgFile;
    // Only this constructor records the current process architecture. Deserialized configs keep
    // the value read from JSON, or X64 when the property is absent.
    MachineInfo.Architecture = RuntimeInformation.ProcessArchitecture;
  }

  [JsonIgnore]
  public string? ConfigFile { get; private set; }

  [JsonPropertyName("machine")]
  public MachineInfo MachineInfo { get; set; } = new ();

  [JsonPropertyName("envs")]
  public List<EnvInfo> Environs { get; set; } = new ();

  [JsonPropertyName("stubs")]
  public List<StubTarget> StubTargets { get; set; } = new ();

  public static CPythonConfigs? LoadConfigs(string cfgFile)
  {
    lock (s_ioLock)
    {
      try
      {
        // A missing file, unreadable JSON or a JSON literal null all give null, so callers must
        // handle a null result.
        if (File.Exists(cfgFile))
        {
          var json = File.ReadAllText(cfgFile);
          var configs = (CPythonConfigs?)JsonSerializer.Deserialize(json, typeof(CPythonConfigs));
          if (configs != null)
            configs.ConfigFile = cfgFile;

          return configs;
        }
      }
      catch (Exception e)
      {
        RhinoCode.Logger.Error($"Error reading python runtime configs from {cfgFile} | {e.Message}\n{e.StackTrace}");
      }

      return null;
    }
  }

  public static void StoreConfigs(CPythonConfigs configs)
  {
    lock (s_ioLock)
    {
      var jsonOptions = new JsonSerializerOptions
      {
        WriteIndented = true,
      };

      try
      {
        var json = JsonSerializer.Serialize(configs, typeof(CPythonConfigs), jsonOptions);
        File.WriteAllText(configs.ConfigFile ?? string.Empty, json);
      }
      catch (Exception e)
      {
        RhinoCode.Logger.Error($"Error writing python runtime configs to {configs.ConfigFile} | {e.Message}\n{e.StackTrace}");
      }
    }
  }
}

internal class MachineInfo
{
  /// <summary>
  /// Written as the enum name, such as "X64" or "Arm64", rather than its number.
  /// </summary>
  [JsonPropertyName("arch")]
  [JsonConverter(typeof(JsonStringEnumConverter))]
  public Architecture Architecture { get; set; } = Architecture.X64;
}

internal class EnvInfo
{
  [JsonPropertyName("name")]
  public string? Name { get; set; }

  [JsonPropertyName("id")]
  public string? Id { get; set; }
}

internal class StubTarget
{
  [JsonPropertyName("name")]
  public string? Name { get; set; }

  [JsonPropertyName("stubs")]
  public List<StubInfo> Stubs { get; set; } = new ();
}

internal class StubInfo
{
  [JsonPropertyName("name")]
  public string? Name { get; set; }

  [JsonPropertyName("version")]
  public string? Version { get; set; }
}
