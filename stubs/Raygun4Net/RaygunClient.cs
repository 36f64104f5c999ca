// Stand-in for the crash-reporting service's client library, which the Windows UI layer (RhinoWindows)
// reports errors and log messages to. The service is not rebuilt: the builder assembles a message
// from what it is given, and Send hands nothing on (no reporting service is reached from here).
using System;
using System.Collections.Generic;
using Mindscape.Raygun4Net.Messages;

namespace Mindscape.Raygun4Net
{
  public class RaygunClient
  {
    /// <summary>
    /// The API key is dropped in this stub; the real client keeps it to authenticate the reports it
    /// sends.
    /// </summary>
    public RaygunClient(string apiKey)
    {
    }

    public string ApplicationVersion { get; set; }

    public string User { get; set; }

    /// <summary>
    /// Both Send overloads return without doing anything here, whereas the real client posts the
    /// exception or message to the Raygun service.
    /// </summary>
    public void Send(Exception exception)
    {
    }

    public void Send(RaygunMessage message)
    {
    }
  }

  public class RaygunMessageBuilder
  {
    readonly RaygunMessage _message = new RaygunMessage();

    public static RaygunMessageBuilder New => new RaygunMessageBuilder();

    public RaygunMessageBuilder SetClientDetails()
    {
      _message.Details.Client = typeof(RaygunMessageBuilder).Assembly.GetName().Name;
      return this;
    }

    public RaygunMessageBuilder SetEnvironmentDetails()
    {
      _message.Details.Environment = Environment.OSVersion.VersionString;
      return this;
    }

    public RaygunMessageBuilder SetUser(RaygunIdentifierMessage user)
    {
      _message.Details.User = user;
      return this;
    }

    public RaygunMessageBuilder SetVersion(string version)
    {
      _message.Details.Version = version;
      return this;
    }

    public RaygunMessageBuilder SetMachineName(string machineName)
    {
      _message.Details.MachineName = machineName;
      return this;
    }

    public RaygunMessage Build() => _message;
  }
}

namespace Mindscape.Raygun4Net.Messages
{
  public class RaygunMessage
  {
    public RaygunMessageDetails Details { get; set; } = new RaygunMessageDetails();
  }

  public class RaygunMessageDetails
  {
    public string Client { get; set; }
    public string Environment { get; set; }
    public RaygunIdentifierMessage User { get; set; }
    public string Version { get; set; }
    public string MachineName { get; set; }
    public RaygunErrorMessage Error { get; set; }
    public IList<string> Tags { get; set; }
    public IDictionary<string, string> UserCustomData { get; set; }
  }

  public class RaygunIdentifierMessage
  {
    public RaygunIdentifierMessage(string user)
    {
      Identifier = user;
    }

    public string Identifier { get; }
  }

  public class RaygunErrorMessage
  {
    public string Message { get; set; }
    public string ClassName { get; set; }
  }
}
