using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Versioning;
using System.Windows.Forms;
using Eto.Wpf.CustomControls;
using Eto.Wpf.Forms;
using Eto.Wpf.Forms.Controls;
using Eto.Wpf.Forms.Menu;
using Mindscape.Raygun4Net;
using Microsoft.Win32;
using Rhino;
using Rhino.Runtime;
using RhinoWindows.Controls;
using Rhino.UI;
using Rhino.UI.PAL;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Eventing.Reader;

namespace RhinoWindows.Runtime
{
  /// <summary>
  /// Used to initialized Dot Net plug-ins
  /// </summary>
  public static class Initialization
  {
    #region members
    static bool g_runtime_initialized; // = false;
    static string _user_email;
    static RaygunClient g_raygun_client;
    static RaygunClient g_raygun_log_client;
    #endregion

    #region Initialize RhinoCommon
    /// <summary>
    /// Called from C++ whenver RhinoCommon.dll is being loaded
    /// </summary>
    /// <remarks>
    /// The function will be called multiple times in some Rhino-based products,
    /// but Initialization should only be run once.
    /// </remarks>
    public static int Start(string s)
    {
      // Returns 1 unless installing the UI exception handlers threw. Repeat calls return 1 without
      // doing any work.
      int done = 1;
      if (!g_runtime_initialized)
      {
        // The flag is set before the work runs, so a failure part way through is never retried by
        // a later call.
        g_runtime_initialized = true;
        bool headless = ("headless".Equals(s, StringComparison.Ordinal));
        if(!headless)
        {
          try
          {
            try
            {
              // Throws InvalidOperationException once any window has been created; in that case it
              // is ignored and the existing mode is kept.
              Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            }
            catch (InvalidOperationException) { }
            Application.ThreadException += Rhino.Runtime.HostUtils.UnhandledThreadException; // handle WinForm thread exceptions

            System.Windows.Threading.Dispatcher.CurrentDispatcher.UnhandledException += delegate (object sender, DispatcherUnhandledExceptionEventArgs args)
            {
              Rhino.Runtime.HostUtils.RhinoCommonExceptionHandler("System.Windows.Threading.Dispatcher.CurrentDispatcher.UnhandledException", sender, args.Exception);
            };
          }
          catch (Exception) { done = 0; }
          Rhino.Runtime.HostUtils.OnSendLogMessageToCloud += RaygunMessageReporter;
          Rhino.Runtime.HostUtils.OnExceptionReport += ExceptionReporter;
        }
        Rhino.Runtime.HostUtils.InitializeRhinoCommon();
        Rhino.UI.Runtime.Initialization.Initialize();
        // Little tweaks of some Eto styles so the Eto UI looks and feels native to Rhino for Windows
        Eto.Style.Add<Eto.Wpf.Forms.Controls.LabelHandler>(null, SetLabelStyle);
        // The empty delegate forces SystemEvents to create its event thread now, during
        // initialization.
        SystemEvents.InvokeOnEventsThread(new Action(() => { }));
        System.Diagnostics.PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Off;
        
        // A direct cast, so a non-WPF Eto platform instance would throw here. A null instance gets
        // a new WPF platform.
        Eto.Wpf.Platform platform = (Eto.Wpf.Platform)Eto.Platform.Instance;
        if (platform == null)
          platform = new Eto.Wpf.Platform();
        EtoStyles.Apply(platform);
        Rhino.UI.Runtime.EtoStyles.Apply(platform);

        HostedEtoCollapsibleSectionHolder.SetCppHooks();
        HostedEtoCollapsibleSection.SetCppHooks();

        // An Eto application that already exists is reused; otherwise one is created over the WPF
        // platform and attached.
        if (Eto.Forms.Application.Instance == null)
        {
          new Eto.Forms.Application(platform).Attach();
        }

        EtoStyles.SetDefaultFont();

        // Merge styles required for custom WPF controls
        Uri uri = new Uri("pack://application:,,,/RhinoWindows;component/themes/WpfStyles.xaml", UriKind.RelativeOrAbsolute);
        // Requires System.Windows.Application.Current to already exist when this runs.
        System.Windows.Application.Current.Resources.MergedDictionaries.Add(new System.Windows.ResourceDictionary { Source = uri });

        // Merge styles for WpfToolkit
        if (!headless)
        {
          // Creating an IconButton forces the WpfToolkit assembly and its styles to load. It is
          // skipped when headless.
          var d = new DockPanel();
          d.Children.Add(new Xceed.Wpf.Toolkit.IconButton());
        }
        WinPlatformService platformService = new WinPlatformService();
        Rhino.UI.Runtime.PlatformServiceProvider.Service = platformService;
        Rhino.UI.Runtime.PlatformServiceProviderExtension.Service = platformService;

        Rhino.Runtime.HostUtils.RegisterNamedCallback("CRhUiDockBarManagerWnd::OnActivateAppEx", CWinAppOnActivateApp);
      }

      // Registered on every call, not only the first.
      Rhino.Runtime.HostUtils.RegisterNamedCallback("RhinoInitializationComplete", CallsFromCpp.RhinoInitializationComplete);
      return done;
    }

    static void CWinAppOnActivateApp(object sender, NamedParametersEventArgs args)
    {
      bool active;

      if (args.TryGetBool("active", out active))
        ApplicationHandler.Instance.IsActive = active;
    }

    static void SetLabelStyle(LabelHandler handler)
    {
      handler.VerticalAlignment = Eto.Forms.VerticalAlignment.Top;
      handler.TextAlignment = Eto.Forms.TextAlignment.Left;
    }
    #endregion

    /// <summary>
    /// Rhino provides the user's email address which is useful for reporting errors to us.
    /// </summary>
    static public string UserEmail
    {
      get
      {
        // Read once and cached. A missing key caches an empty string, so the registry is not read
        // again.
        if (_user_email == null)
        {
          using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\TelteRa"))
          {
            if (key != null)
              _user_email = key.GetValue("email") as string;
            else
              _user_email = "";
          }
        }
        return _user_email;
      }
    }

    static void RaygunMessageReporter(Rhino.Runtime.HostUtils.LogMessageType type, string s_class, string desc, string message)
    {
      // Nothing is created or sent while usage statistics are disabled.
      if (!Rhino.Runtime.Analytics.UsageStatisticsEnabled)
        return;

      // we're allowed to send messages, so.. lazy create the raygun client and cache it
      // so we don't have to construct it every time this gets called
      try
      {
        // The client is created once. ExceptionReporter keeps its own, which sends to the
        // exceptions project.
        if (g_raygun_log_client == null)
        {
          g_raygun_log_client = new RaygunClient("YOUR_RAYGUN_LOG_API_KEY");
          g_raygun_log_client.ApplicationVersion = Rhino.RhinoApp.Version.ToString();
          string email = Rhino.Runtime.Analytics.UserId.ToString();
          if (!string.IsNullOrWhiteSpace(email))
            g_raygun_log_client.User = email;
        }
      }
      catch (Exception ) { }
      if (g_raygun_log_client == null)
        return;

      try
      {
        var builder = Mindscape.Raygun4Net.RaygunMessageBuilder.New;
        builder.SetClientDetails();
        builder.SetEnvironmentDetails();
        builder.SetUser(new Mindscape.Raygun4Net.Messages.RaygunIdentifierMessage(Rhino.Runtime.Analytics.UserId.ToString()));
        builder.SetVersion(Rhino.RhinoApp.Version.ToString());
        builder.SetMachineName(Environment.MachineName);
        var m = builder.Build();
        m.ToString();
        m.Details.Error = new Mindscape.Raygun4Net.Messages.RaygunErrorMessage();
        // Example: desc "Load" and message "failed" give the message "Load failed".
        m.Details.Error.Message = desc + " " + message;
        m.Details.Error.ClassName = s_class;
        m.Details.MachineName = Environment.MachineName;
        List<string> tags = new List<string>();
        tags.Add(s_class);
        tags.Add(desc);
        m.Details.Tags = tags;

        Dictionary<string, string> userCustomData = new Dictionary<string, string>();
        try
        {
          RhinoDoc[] docs = RhinoDoc.OpenDocuments();
          int docnum = 0;
          foreach (RhinoDoc doc in docs)
          {
            // Keys run document0, document1, and so on; a document with a null name is reported as
            // Untitled. Errors while listing documents just leave the data partial.
            userCustomData.Add("document" + docnum.ToString(), (doc.Name == null) ? "Untitled" : doc.Name);
            docnum++;
          }
        }
        catch (Exception) { }
        m.Details.UserCustomData = userCustomData;

        g_raygun_log_client.Send(m);
      }
      catch (Exception)
      {
      }

    }
    static int g_exceptions_reported = 0;

    static void ExceptionReporter(string source, Exception ex)
    {
      // don't log exceptions if the debugger is attached or analytics are turned off
      if (Debugger.IsAttached || !Rhino.Runtime.Analytics.UsageStatisticsEnabled)
        return;

      if (!Rhino.Runtime.Analytics.UsageStatisticsEnabled)
        return;

      // an infinite exception loop has been noticed on some systems
      // before asking RaygunClient to send an exception, keep a count
      // of how many we have reported and return after a certain number
      // so that the app can continue. See RH-30154
      g_exceptions_reported++;
      // Once the count passes 100 exceptions, no more are sent for the rest of the process.
      if (g_exceptions_reported > 100)
        return;

      try
      {
        // we're allowed to send messages, so.. lazy create the raygun client and cache it
        // so we don't have to construct it every time this gets called
        if (g_raygun_client == null)
        {
          g_raygun_client = new RaygunClient("YOUR_RAYGUN_EXCEPTION_API_KEY");
          g_raygun_client.ApplicationVersion = Rhino.RhinoApp.Version.ToString();
          string email = Rhino.Runtime.Analytics.UserId.ToString();
          if (!string.IsNullOrWhiteSpace(email))
            g_raygun_client.User = email;
        }
        // Send failures are swallowed, so reporting never throws back to the caller.
        g_raygun_client.Send(ex);
      }
      catch (Exception ) { }
    }
  }
}
