// Stand-in for the host application's SDK: the user-interface services and controls that the
// Windows UI layer (RhinoWindows) implements, styles or registers handlers for: the appearance colours (a
// light theme), the application fonts, the dialog page classes and services, the platform service
// slots, and the host's Eto controls with only the members that RhinoWindows sets or reads.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace Rhino.ApplicationSettings
{
    public enum PaintColor
    {
        PanelBackground,
        EditBoxBackground,
        TextEnabled,
        TextDisabled,
        GridLinesVertical,
        MouseOverControlStart,
        MouseOverControlEnd,
        MouseOverControlBorder,
        PressedStart,
        PressedEnd,
        PressedBorder,
    }

    public static partial class AppearanceSettings
    {
        static readonly Dictionary<PaintColor, Color> s_colors = new Dictionary<PaintColor, Color>
        {
            [PaintColor.PanelBackground] = Color.FromArgb(240, 240, 240),
            [PaintColor.EditBoxBackground] = Color.White,
            [PaintColor.TextEnabled] = Color.Black,
            [PaintColor.TextDisabled] = Color.FromArgb(109, 109, 109),
            [PaintColor.GridLinesVertical] = Color.FromArgb(210, 210, 210),
            [PaintColor.MouseOverControlStart] = Color.FromArgb(229, 241, 251),
            [PaintColor.MouseOverControlEnd] = Color.FromArgb(229, 241, 251),
            [PaintColor.MouseOverControlBorder] = Color.FromArgb(0, 120, 215),
            [PaintColor.PressedStart] = Color.FromArgb(204, 228, 247),
            [PaintColor.PressedEnd] = Color.FromArgb(204, 228, 247),
            [PaintColor.PressedBorder] = Color.FromArgb(0, 84, 153),
        };

        public static Color GetPaintColor(PaintColor whichColor) => s_colors[whichColor];
    }
}

namespace Rhino.Resources
{
    public static class EtoFonts
    {
        public static Eto.Drawing.Font NormalFont => Eto.Drawing.SystemFonts.Default();
    }
}

namespace Rhino.UI
{
    public static class Fonts
    {
        public static Font NormalFont => SystemFonts.MessageBoxFont;
    }

    public static partial class EtoExtensions
    {
        public static Eto.Drawing.Color ToEto(this Color color) => Eto.Drawing.Color.FromArgb(color.R, color.G, color.B, color.A);

        public static Color ToSystemDrawing(this Eto.Drawing.Color color) => Color.FromArgb(color.Ab, color.Rb, color.Gb, color.Bb);
    }

    public static class DrawingUtilities
    {
        /// <summary>
        /// The image embedded under resourceName in the calling assembly, or null.
        /// </summary>
        public static Image ImageFromResource(string resourceName)
        {
            var stream = Assembly.GetCallingAssembly().GetManifestResourceStream(resourceName);
            return stream == null ? null : Image.FromStream(stream);
        }
    }

    public abstract class StackedDialogPage
    {
        /// <summary>
        /// The page's control: a WinForms control, a Win32 window, a WPF element or an Eto control.
        /// </summary>
        public virtual object PageControl => null;
    }

    public abstract class ObjectPropertiesPage
    {
        public virtual object PageControl => null;
    }

    /// <summary>
    /// Shows dialog pages whatever their UI toolkit: the platform layer gives each page control a
    /// native window.
    /// </summary>
    public interface IStackedDialogPageService
    {
        IntPtr GetImageHandle(Image image, bool canBeNull);
        IntPtr GetImageHandle(Icon icon, bool canBeNull);
        IntPtr GetNativePageWindow(object nativeObject, bool isRhinoPanel, bool applyPanelStyles, out object host);
        IntPtr GetNativePageWindow(object pageObject, bool isRhinoPanel, bool applyPanelStyles, out object nativeObject, out object host);
        void RedrawPageControl(object pageControl);
        bool TryGetControlMinimumSize(object controlObject, out SizeF size);
    }

    /// <summary>
    /// Gives Eto menus, panels and dialogs the application's colours.
    /// </summary>
    public interface IEtoStylePageService
    {
        void StyleEtoContextMenu(object etoContextMenu);
        object StyleEtoControls(object etoControl);
        void StyleEtoDialog(object etoDialog);
    }

    /// <summary>
    /// Lets a page opt its controls out of the panel colours; no page here sets it, so none is
    /// found.
    /// </summary>
    public static class RhinoLayout
    {
        [Flags]
        public enum DisablePanelColorStylingProperty
        {
            None = 0,
            ForeColor = 1,
            BackColor = 2,
            All = ForeColor | BackColor,
        }

        public static bool TryGetDisablePanelColorStyling(Eto.Forms.Control control, out DisablePanelColorStylingProperty value)
        {
            value = DisablePanelColorStylingProperty.None;
            return false;
        }
    }
}

namespace Rhino.UI.PAL
{
    /// <summary>
    /// The platform layer's services, set by the platform's UI start-up.
    /// </summary>
    public interface IPlatformService
    {
        IStackedDialogPageService StackedDialogPageService { get; }
        Rhino.Runtime.IOperatingSystemInformation OperatingSystemInformation { get; }
    }

    public interface IPlatformServiceExtension
    {
        IEtoStylePageService EtoStylePageService { get; }
    }
}

namespace Rhino.UI.Runtime
{
    public static class Initialization
    {
        /// <summary>
        /// The host UI's own start-up; nothing to set up in the stand-in.
        /// </summary>
        public static void Initialize()
        {
        }
    }

    public static class EtoStyles
    {
        /// <summary>
        /// The host UI's own styles for a platform; the stand-in adds none.
        /// </summary>
        public static void Apply(Eto.Platform platform)
        {
        }
    }

    public static class PlatformServiceProvider
    {
        public static PAL.IPlatformService Service { get; set; }
    }

    public static class PlatformServiceProviderExtension
    {
        public static PAL.IPlatformServiceExtension Service { get; set; }
    }
}
