using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.PAL;

namespace RhinoWindows.Runtime
{
  /// <summary>
  /// The Windows platform's services, which the UI start-up hands to the host: the dialog page
  /// service, the Eto style service and the operating system information.
  /// </summary>
  internal class WinPlatformService : IPlatformService, IPlatformServiceExtension
  {
    public IStackedDialogPageService StackedDialogPageService { get; } = new Forms.StackedDialogPageService();

    public IEtoStylePageService EtoStylePageService { get; } = new Forms.EtoStylePageService();

    public IOperatingSystemInformation OperatingSystemInformation { get; } = new WindowsOperatingSystemInformation();
  }
}
