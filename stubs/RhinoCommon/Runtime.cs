// Stand-in for the host application's SDK: what the Windows UI layer (RhinoWindows) calls at start and when
// it reports errors: error and debug reports (written to
// standard error and the debug listeners), the analytics settings, the data folder, the document
// lookups by runtime serial number.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Rhino
{
    public static partial class RhinoApp
    {
        /// <summary>
        /// The example host runs with its command line and its windows, not headless.
        /// </summary>
        public static bool IsRunningHeadless => false;

        /// <summary>
        /// The folder where the application keeps its data: the user's local application data
        /// (localUser) or the machine's shared one, under "Rhino".
        /// </summary>
        public static string GetDataDirectory(bool localUser, bool forceDirectoryCreation)
        {
            var root = Environment.GetFolderPath(localUser ? Environment.SpecialFolder.LocalApplicationData : Environment.SpecialFolder.CommonApplicationData);
            var path = Path.Combine(root, "Rhino");
            if (forceDirectoryCreation)
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }
    }

    public partial class RhinoDoc
    {
        public DocObjects.Tables.LayerTable Layers { get; } = new DocObjects.Tables.LayerTable();
    }
}

namespace Rhino.Display
{
    public partial class RhinoView
    {
        static uint s_lastSerialNumber;

        public uint RuntimeSerialNumber { get; } = ++s_lastSerialNumber;

        /// <summary>
        /// The open document's view with that serial number, or null.
        /// </summary>
        public static RhinoView FromRuntimeSerialNumber(uint serialNumber)
        {
            var view = RhinoDoc.ActiveDoc?.Views.ActiveView;
            return view?.RuntimeSerialNumber == serialNumber ? view : null;
        }
    }
}

namespace Rhino.Runtime
{
    public static partial class HostUtils
    {
        public enum LogMessageType
        {
            Unknown,
            Information,
            Warning,
            Error,
        }

        public delegate void SendLogMessageToCloudDelegate(LogMessageType msgType, string classname, string desc, string message);

        /// <summary>
        /// Raised for each message that the host sends to its error-reporting service.
        /// </summary>
        public static event SendLogMessageToCloudDelegate OnSendLogMessageToCloud;

        public delegate void ExceptionReportDelegate(string source, Exception ex);

        /// <summary>
        /// Raised for each exception that the host reports.
        /// </summary>
        public static event ExceptionReportDelegate OnExceptionReport;

        /// <summary>
        /// Host start: the SDK's own start-up. Nothing to set up in the stand-in.
        /// </summary>
        public static void InitializeRhinoCommon()
        {
        }

        public static void DebugString(string msg)
        {
            System.Diagnostics.Debug.WriteLine(msg);
        }

        public static void ExceptionReport(Exception ex)
        {
            ExceptionReport(null, ex);
        }

        public static void ExceptionReport(string source, Exception ex)
        {
            Console.Error.WriteLine(source == null ? ex.ToString() : source + ": " + ex);
            OnExceptionReport?.Invoke(source, ex);
        }

        public static void UnhandledThreadException(object sender, ThreadExceptionEventArgs e)
        {
            ExceptionReport("UnhandledThreadException", e.Exception);
        }

        public static void RhinoCommonExceptionHandler(string source, object sender, Exception ex)
        {
            ExceptionReport(source, ex);
        }
    }

    /// <summary>
    /// Facts about the operating system, which the host's platform layer provides.
    /// </summary>
    public interface IOperatingSystemInformation
    {
        string InstallationType { get; }
        string Edition { get; }
        string ProductName { get; }
        string Version { get; }
        string BuildNumber { get; }
        bool IsRunningInWindowsContainer { get; }
    }

    public partial class Analytics
    {
        /// <summary>
        /// The example host sends no usage statistics.
        /// </summary>
        public static bool UsageStatisticsEnabled => false;

        public static Guid UserId { get; } = Guid.Empty;
    }
}

namespace Rhino.PlugIns
{
    public static class LicenseUtils
    {
        public static class ZooClient
        {
            /// <summary>
            /// The licence service's current time; here, the machine's clock.
            /// </summary>
            public static DateTime GetCurrentTime() => DateTime.Now;
        }
    }
}
