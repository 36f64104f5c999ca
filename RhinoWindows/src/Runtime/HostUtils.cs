/*
 * Decides whether Rhino may run interactively on Windows Server by probing the environment. A
 * Windows remote session is accepted at once; otherwise GetVdiType checks, in a fixed order, for:
 * a Frame session confirmed over HTTPS; AppStream or WorkSpaces on an EC2 instance whose identity
 * document passes a PKCS#7 signature check; a registry override with a day countdown; and a Citrix
 * HDX session. The Server answer, the VDI type, the EC2 probe and the container probe are stored
 * in nullable static fields, so later reads reuse the first result. A few native calls fill a
 * StringWrapper to return registry and profile paths.
 */
using Rhino.PlugIns;
using Rhino.UI;
using RhinoWindows.Interop;
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;

namespace RhinoWindows.Runtime
{
  /// <summary>
  /// Contains static (Shared) methods for higher level Rhino features. For low-level utilities, see RhinoApp
  /// </summary>
  public static class HostUtils
  {
    internal static string _installationType;
    enum SystemMetric : int
    {
      /// <summary>
      /// Index for GetSystemMetrics; a nonzero result means the process is running in a Remote
      /// Desktop session.
      /// </summary>
      SM_REMOTESESSION = 0x1000,
    };
    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
    static extern int GetSystemMetrics(SystemMetric smIndex);

    /// <summary>
    /// This export lives in a Citrix library, so the call throws when that DLL is absent;
    /// IsRunningInCitrixXenDesktop catches that and reports no Citrix.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("wfapi64.dll", EntryPoint = "WFGetActiveProtocol")]
    static extern int WFGetActiveProtocol(int sessionId);

    /// <summary>
    /// Executes a Rhino Python script via RunRhinoScript()
    /// </summary>
    /// <param name="script">A Rhino Python script text</param>
    /// <returns>true on success</returns>
    public static bool RunRhinoScript(string script)
    {
      // Hands the script text to the native side and returns its success flag unchanged.
      return UnsafeNativeMethods.RHC_RhRunRhinoScript(script);
    }

    /// <summary>
    /// Returns the Rhino plug-ins registry path
    /// </summary>
    /// <param name="fullPath">
    /// Flag to indicate if the path should include
    /// the "Software\TelteRa\" prefix:
    /// true is the full path
    /// false is just the sub-registry name (e.g., "Rhinoceros\6.0")
    /// </param>
    /// <returns></returns>
    public static string GetRhinoPlugInsRegistryPath(bool fullPath)
    {
      // The native call writes into the wrapper's buffer through ConstPointer, so the result must
      // be read with ToString inside the using block, before the wrapper is disposed.
      using (var sh = new Rhino.Runtime.InteropWrappers.StringWrapper())
      {
        var pValue = sh.ConstPointer;
        UnsafeNativeMethods.CRhinoApp_GetRhinoPlugInsRegistryPath(fullPath, pValue);
        return sh.ToString();
      }
    }

    /// <summary>
    /// Returns the path for Rhino current language.
    /// The current language changes when a user goes to Tools->Options->View->Language
    /// and then restarts Rhino
    /// </summary>
    public static string RoamingProfileCurrentLanguageFolder
    {
      get
      {
        using (var sh = new Rhino.Runtime.InteropWrappers.StringWrapper())
        {
          // Same pattern as GetRhinoPlugInsRegistryPath: native code fills the wrapper, which is
          // read before disposal.
          UnsafeNativeMethods.CRhinoFileUtilities_GetRhinoRoamingProfileCurrentLanguageFolder(sh.ConstPointer);
          return sh.ToString();
        }
      }
    }

    /// <summary>
    /// Unknown means nothing was detected; Temporary marks the registry override rather than a real
    /// VDI, and it is the only value that triggers the expiry countdown.
    /// </summary>
    internal enum VdiType
    {
      Unknown,
      Temporary,
      NutanixFrame,
      AmazonAppStream,
      AmazonWorkSpaces,
      Citrix
    }

    /// <summary>
    /// Null until the first read; the helper, including any message boxes it shows, runs only once
    /// per process.
    /// </summary>
    private static bool? m_winserv;
    internal static bool IsRhinoAllowedToRunInteractivelyOnWindowsServer
    {
      get
      {
        if (!m_winserv.HasValue)
        {
          m_winserv = IsRhinoAllowedToRunOnWindowsServerHelper();
        }
        return m_winserv.Value;
      }
    }

    /// <summary>
    /// Headless always yields false, a remote session yields true, and otherwise the answer depends
    /// on the detected VdiType.
    /// </summary>
    static bool IsRhinoAllowedToRunOnWindowsServerHelper()
    {
      if (Rhino.RhinoApp.IsRunningHeadless) //super legacy use case
        return false;
      Rhino.Runtime.HostUtils.DebugString("Checking if Rhino is allowed to run on Windows Server...");
      // Are we running in a remote session?
      if (RunningInWindowsRemoteSession)
      {
        Rhino.Runtime.HostUtils.DebugString("Remote session detected");
        return true;
      }

      var vdi = GetVdiType();
      switch (vdi)
      {
        // No VDI breaks out of the switch to the final return false.
        case VdiType.Unknown:
          Rhino.Runtime.HostUtils.DebugString("No remote session or VDI detected");
          break;
        case VdiType.Temporary:
          // Days are floored, so any negative value means expired and Rhino is refused. Values 0
          // through 13 show a warning but still allow the run: for example, 5 shows "will expire
          // in 5 day(s)". Values of 14 or more pass silently.
          var days = GetWindowsServerBackdoorDaysLeft();
          if (days < 0)
          {
            System.Windows.Forms.MessageBox.Show("Temporary support for Windows Server has expired.\n\nPlease update Rhino!", "Rhinoceros: Platform Not Supported", System.Windows.Forms.MessageBoxButtons.OK);
            return false;
          }
          if (days < 14)
            System.Windows.Forms.MessageBox.Show(string.Format("Temporary support for Windows Server will expire in {0} day(s).\n\nPlease update Rhino!", days), "Rhinoceros: Platform Not Supported", System.Windows.Forms.MessageBoxButtons.OK);
          return true;
        // Every detected VDI type other than Temporary is allowed without further checks.
        default:
          return true;
      }
      return false;
    }

    private static VdiType? m_vdi;

    /// <summary>
    /// First match wins, so order matters. A machine that has the override set and also runs Citrix
    /// reports Temporary and gets the countdown. The Frame and EC2 probes make network calls, which
    /// is why the result is cached.
    /// </summary>
    internal static VdiType GetVdiType()
    {
      if (m_vdi.HasValue)
        return m_vdi.Value;

      if (RunningOnNutanixFrame)
        m_vdi = VdiType.NutanixFrame;
      else if (IsRunningOnAmazonAppStream())
        m_vdi = VdiType.AmazonAppStream;
      else if (IsRunningOnAmazonWorkSpaces())
        m_vdi = VdiType.AmazonWorkSpaces;
      else if (IsWindowsServerBackdoorRegistrySet())
        m_vdi = VdiType.Temporary;
      else if (IsRunningInCitrixXenDesktop())
        m_vdi = VdiType.Citrix;
      else
        m_vdi = VdiType.Unknown;

      return m_vdi.Value;
    }

    static bool IsWindowsServerBackdoorRegistrySet()
    {
      try
      {
        // Only a DWORD equal to 1 counts. A missing value yields the default 0, a non-int value
        // fails the type test, and registry errors are swallowed; all three return false.
        string key = "HKEY_LOCAL_MACHINE\\" + RhinoBuildConstants.RegistryRoot;
        string name = "9C5200FF-7921-449A-93FC-A5107762EF8C";
        var value = Microsoft.Win32.Registry.GetValue(key, name, 0);
        if (value is int)
        {
          int dwordValue = (int)value;
          return dwordValue == 1;
        }
      }
      catch
      {
      }

      return false;
    }

    /// <summary>
    /// The deadline is a fixed date plus 90 days, compared with the time from ZooClient. Flooring
    /// turns 13.7 days left into 13, which triggers the warning, and -0.5 into -1, which counts as
    /// expired.
    /// </summary>
    static int GetWindowsServerBackdoorDaysLeft()
    {
      var currentTime = Rhino.PlugIns.LicenseUtils.ZooClient.GetCurrentTime();
      var v6Release = new DateTime(2022, 3, 1);
      var dateway = v6Release.AddDays(90);
      var diff = dateway - currentTime;
      return (int)Math.Floor(diff.TotalDays);
    }

    static bool RunningOnNutanixFrame
    {
      get
      {
        // Both variables are read from User scope, and both must be non-blank before any request
        // is sent.
        string appvToken = Environment.GetEnvironmentVariable("FRAME_SESSION_TOKEN", EnvironmentVariableTarget.User);
        string appvSessionId = Environment.GetEnvironmentVariable("FRAME_SESSION_ID", EnvironmentVariableTarget.User);

        if (string.IsNullOrWhiteSpace(appvToken))
          return false;
        if (string.IsNullOrWhiteSpace(appvSessionId))
          return false;

        // The session id is sent with this prefix rather than as read from the environment.
        appvSessionId = "gateway-prod." + appvSessionId;
        var json = "{ \"session_token\": \"" + appvToken + "\", \"session_id\": \"" + appvSessionId + "\" }";

        using (var client = new System.Net.Http.HttpClient())
        {
          // Bounds the wait to 5 seconds, because the post below is waited on synchronously with
          // Result.
          client.Timeout = TimeSpan.FromSeconds(5);
          var content = new System.Net.Http.StringContent(json, Encoding.UTF8, "application/json");
          try
          {
            // Sets the protocols ServicePointManager allows for the whole process, not just this
            // request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // A success status code is the only thing checked; the response body is not read.
            var response = client.PostAsync("https://messaging.console.nutanix.com/api/public/validate_session_token", content).Result;
            if (!response.IsSuccessStatusCode)
            {
              Rhino.Runtime.HostUtils.DebugString("Nutanix Frame session check failed");
              return false;
            }
            Rhino.Runtime.HostUtils.DebugString("VDI detected: Nutanix Frame");
            return true;
          }
          catch (Exception ex)
          {
            Rhino.Runtime.HostUtils.DebugString("Nutanix Frame session check errored");
            // Blocking on Result wraps failures in AggregateException, so the inner exception is
            // reported when there is one; any other exception is reported as is.
            var ae = ex as AggregateException;
            Rhino.Runtime.HostUtils.ExceptionReport("Nutanix Frame check", ae?.InnerException ?? ex);
            return false;
          }
        }
      }
    }
    static bool RunningInWindowsRemoteSession
    {
      get
      {
        // GetSystemMetrics returns 0 for a local console session.
        return GetSystemMetrics(SystemMetric.SM_REMOTESESSION) > 0;
      }
    }

    static bool IsRunningInCitrixXenDesktop()
    {
      try
      {
        // https://msdn.microsoft.com/en-us/library/aa383824%28v=vs.85%29.aspx
        const int WF_CURRENT_SESSION = -1;

        // Test if this session is a Citrix XenDesktop session
        int protocol = WFGetActiveProtocol(WF_CURRENT_SESSION);
        // Any other protocol value, including a local session, falls through to the "check failed"
        // path.
        if (protocol == 1 /*PROTOCOL_HDX*/) // HDX Citrix ICA session
        {
          Rhino.Runtime.HostUtils.DebugString("VDI detected: Citrix XenDesktop");
          return true;
        }
      }
      catch
      {
        Rhino.Runtime.HostUtils.DebugString("Citrix XenDesktop check errored");
        return false;
      }
      Rhino.Runtime.HostUtils.DebugString("Citrix XenDesktop check failed");
      return false;
    }

    private static bool? m_ec2;
    /// <summary>
    /// Three-step metadata flow: a PUT obtains a session token, then the identity document and its
    /// PKCS#7 signature are fetched with that token. Both outcomes are cached.
    /// </summary>
    private static bool IsRunningOnEC2()
    {
      if (m_ec2.HasValue)
        return m_ec2.Value;

      // Each of the three requests uses this limit for both the connect and read timeouts, so on a
      // non-EC2 machine the probe fails within about a second per request.
      const int TIMEOUT = 1000; // Lets us not get stuck for 30 seconds while waiting for the webrequest to fail
      try
      {
        // https://docs.aws.amazon.com/AWSEC2/latest/UserGuide/ec2-instance-metadata.html
        // https://docs.aws.amazon.com/AWSEC2/latest/UserGuide/iam-roles-for-amazon-ec2.html
        // What we want is this JSON doc: http://169.254.169.254/latest/dynamic/instance-identity/document
        // What we want to confirm is signed by Amazon (see http://169.254.169.254/latest/dynamic/instance-identity/pkcs7)
        // Use an AWS token for enhanced security: https://aws.amazon.com/blogs/security/defense-in-depth-open-firewalls-reverse-proxies-ssrf-vulnerabilities-ec2-instance-metadata-service/
        var request = (HttpWebRequest)WebRequest.Create("http://169.254.169.254/latest/api/token");
        request.Method = "PUT";
        // Requests a token valid for 21600 seconds, which is six hours.
        request.Headers.Add("X-aws-ec2-metadata-token-ttl-seconds", "21600");
        request.Timeout = TIMEOUT;
        request.ReadWriteTimeout = TIMEOUT;
        string token;
        using (var reader = new System.IO.StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()))
        {
          token = reader.ReadToEnd().Trim();
        }
        var request2 = (HttpWebRequest)WebRequest.Create("http://169.254.169.254/latest/dynamic/instance-identity/document");
        request2.Headers.Add("X-aws-ec2-metadata-token", token);
        request2.Timeout = TIMEOUT;
        request2.ReadWriteTimeout = TIMEOUT;
        string doc;
        using (var reader = new System.IO.StreamReader(((HttpWebResponse)request2.GetResponse()).GetResponseStream()))
        {
          doc = reader.ReadToEnd();
        }
        var request3 = (HttpWebRequest)WebRequest.Create("http://169.254.169.254/latest/dynamic/instance-identity/pkcs7");
        request3.Headers.Add("X-aws-ec2-metadata-token", token);
        request3.Timeout = TIMEOUT;
        request3.ReadWriteTimeout = TIMEOUT;
        string pkcs7Content;
        using (var reader = new System.IO.StreamReader(((HttpWebResponse)request3.GetResponse()).GetResponseStream()))
        {
          pkcs7Content = reader.ReadToEnd();
        }

        // The signature endpoint returns base64 CMS data. The document text is re-encoded as UTF-8
        // so it can be compared byte for byte with the signed content.
        var cmsBytes = Convert.FromBase64String(pkcs7Content);
        var content = System.Text.Encoding.UTF8.GetBytes(doc);

        const string used_cert = "-----BEGIN CERTIFICATE-----\r\n" +
"MIIC7TCCAq0CCQCWukjZ5V4aZzAJBgcqhkjOOAQDMFwxCzAJBgNVBAYTAlVTMRkw\r\n" +
"FwYDVQQIExBXYXNoaW5ndG9uIFN0YXRlMRAwDgYDVQQHEwdTZWF0dGxlMSAwHgYD\r\n" +
"VQQKExdBbWF6b24gV2ViIFNlcnZpY2VzIExMQzAeFw0xMjAxMDUxMjU2MTJaFw0z\r\n" +
"ODAxMDUxMjU2MTJaMFwxCzAJBgNVBAYTAlVTMRkwFwYDVQQIExBXYXNoaW5ndG9u\r\n" +
"IFN0YXRlMRAwDgYDVQQHEwdTZWF0dGxlMSAwHgYDVQQKExdBbWF6b24gV2ViIFNl\r\n" +
"cnZpY2VzIExMQzCCAbcwggEsBgcqhkjOOAQBMIIBHwKBgQCjkvcS2bb1VQ4yt/5e\r\n" +
"ih5OO6kK/n1Lzllr7D8ZwtQP8fOEpp5E2ng+D6Ud1Z1gYipr58Kj3nssSNpI6bX3\r\n" +
"VyIQzK7wLclnd/YozqNNmgIyZecN7EglK9ITHJLP+x8FtUpt3QbyYXJdmVMegN6P\r\n" +
"hviYt5JH/nYl4hh3Pa1HJdskgQIVALVJ3ER11+Ko4tP6nwvHwh6+ERYRAoGBAI1j\r\n" +
"k+tkqMVHuAFcvAGKocTgsjJem6/5qomzJuKDmbJNu9Qxw3rAotXau8Qe+MBcJl/U\r\n" +
"hhy1KHVpCGl9fueQ2s6IL0CaO/buycU1CiYQk40KNHCcHfNiZbdlx1E9rpUp7bnF\r\n" +
"lRa2v1ntMX3caRVDdbtPEWmdxSCYsYFDk4mZrOLBA4GEAAKBgEbmeve5f8LIE/Gf\r\n" +
"MNmP9CM5eovQOGx5ho8WqD+aTebs+k2tn92BBPqeZqpWRa5P/+jrdKml1qx4llHW\r\n" +
"MXrs3IgIb6+hUIB+S8dz8/mmO0bpr76RoZVCXYab2CZedFut7qc3WUH9+EUAH5mw\r\n" +
"vSeDCOUMYQR7R9LINYwouHIziqQYMAkGByqGSM44BAMDLwAwLAIUWXBlk40xTwSw\r\n" +
"7HX32MxXYruse9ACFBNGmdX2ZBrVNGrN9N2f6ROk0k9K\r\n" +
"-----END CERTIFICATE-----";

        // The embedded PEM certificate becomes the only extra certificate supplied for checking
        // the signature.
        X509Certificate2Collection certificateCollection =
                new X509Certificate2Collection(new X509Certificate2(Encoding.ASCII.GetBytes(used_cert)));
        var signedCms = new SignedCms();
        // Decode throws on malformed data, which ends in the catch and caches false.
        signedCms.Decode(cmsBytes);
        // This is an Amazon cert, so we're checking the CA and not the root (otherwise, this would return False)
        signedCms.CheckSignature(certificateCollection, true);
        // A valid signature alone is not enough: the signed content must equal the fetched
        // document exactly, or the result is false.
        bool contentMatches = content.SequenceEqual(signedCms.ContentInfo.Content);
        m_ec2 = contentMatches;
      }
      catch
      {
        // Timeouts, HTTP errors, bad base64 and failed signature checks all cache false, so the
        // probe is not retried.
        m_ec2 = false;
      }
      return m_ec2.Value;
    }
    /// <summary>
    /// Requires a verified EC2 instance first, then all four AppStream environment variables to be
    /// non-blank.
    /// </summary>
    private static bool IsRunningOnAmazonAppStream()
    {
      if (!IsRunningOnEC2())
        return false;
      // https://docs.aws.amazon.com/appstream2/latest/developerguide/external-session.html
      if (string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("AppStream_Image_Arn")))
        return false;
      if (string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("AppStream_Instance_Type")))
        return false;
      if (string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("AppStream_Resource_Name")))
        return false;
      if (string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("AppStream_Resource_Type")))
        return false;
      Rhino.Runtime.HostUtils.DebugString("VDI detected: Amazon AppStream");
      return true;
    }
    /// <summary>
    /// Requires verified EC2, then either an image name that starts with "workspaces" or a running
    /// pcoip_agent process; either one is sufficient.
    /// </summary>
    private static bool IsRunningOnAmazonWorkSpaces()
    {
      if (!IsRunningOnEC2())
        return false;

      try
      {
        // GetValue returns "" when the value is missing and null when the key is missing; "as
        // string" turns a non-string value into null.
        var value = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Amazon\\MachineImage", "WS_AMIName", "") as string;
        if (value != null)
        {
          Console.WriteLine(value);
          // ToLower makes the prefix test case-insensitive, so "WorkSpaces..." also matches.
          if (value.ToLower().StartsWith("workspaces"))
          {
            Rhino.Runtime.HostUtils.DebugString("VDI detected: Amazon WorkSpaces");
            return true;
          }
        }

        var pcoipProcess = System.Diagnostics.Process.GetProcessesByName("pcoip_agent");
        if (pcoipProcess.Length > 0)
        {
          Rhino.Runtime.HostUtils.DebugString("VDI detected: Amazon WorkSpaces");
          return true;
        }
      }
      catch { }

      return false;
    }

    /// <summary>
    /// Cached in m_docker after the first evaluation.
    /// </summary>
    internal static bool RunningInWindowsContainer
    {
      get
      {
        if (!m_docker.HasValue)
        {
          m_docker = RunningInWindowsContainerHelper();
        }
        return m_docker.Value;
      }
    }

    private static bool? m_docker;
    /// <summary>
    /// Checks run in order and the first hit returns true: ContainerType, the container user names,
    /// a Kubernetes variable, a cexecsvc process, a cexecsvc service key, and finally a license
    /// file mentioning "container".
    /// </summary>
    private static bool RunningInWindowsContainerHelper()
    {
      // https://docs.microsoft.com/en-us/virtualization/windowscontainers/deploy-containers/version-compatibility
      // https://support.microsoft.com/en-us/help/3205504/hpc-pack-cluster-service-or-cexecsvc-service-was-not-able-to-connect
      try
      {
        var value = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Control", "ContainerType", null);
        // If ContainerType exists as a DWORD, its value decides the result outright. Any value
        // other than 1 or 2 returns false without running the later checks.
        if (value is int)
        {
          int dwordValue = (int)value;
          return dwordValue == 1 || //windows container
                 dwordValue == 2; //hyper-v container
        }
      }
      catch { }

      if (string.Equals(Environment.UserName, "ContainerAdministrator") ||
          string.Equals(Environment.UserName, "ContainerUser"))
        return true;

      try
      {
        var envvariable = Environment.GetEnvironmentVariable("KUBERNETES_SERVICE_HOST");
        if (!string.IsNullOrWhiteSpace(envvariable))
          return true;
      }
      catch { }

      var processes = System.Diagnostics.Process.GetProcessesByName("cexecsvc");
      if (processes.Length > 0)
        return true;

      try
      {
        // The key is opened read-only, and its existence alone counts as a container.
        using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services\cexecsvc", false);
        if (key != null)
          return true;
      }
      catch { }

      // Now check C:\License.txt for Docker confirmation
      // https://docs.microsoft.com/en-us/virtualization/windowscontainers/deploy-containers/version-compatibility#windows-server-host-os-compatibility
      var path = @"C:\License.txt";
      if (System.IO.File.Exists(path))
      {
        try
        {
          var text = System.IO.File.ReadAllText(path);
          // A case-insensitive substring match anywhere in the file is enough.
          if (Regex.IsMatch(text, "container", RegexOptions.IgnoreCase))
            return true;
        }
        catch { }
      }

      return false;
    }

  }
}
