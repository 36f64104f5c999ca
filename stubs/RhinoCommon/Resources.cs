// Stand-in for the host application's SDK: its image resources. The host's images are not here:
// each resource id gives a blank SVG, and no Eto icon can be made without an Eto platform.
using System.Reflection;

namespace Rhino.Resources
{
    public static class ResourceIds
    {
        public const string ConnectionsWindowsSvg = "Rhino.Resources.Connections.Windows.svg";
        public const string ConnectionsMacSvg = "Rhino.Resources.Connections.Mac.svg";
        public const string PointSvg = "Rhino.Resources.Point.svg";
        public const string LinesSvg = "Rhino.Resources.Lines.svg";
        public const string ArcSvg = "Rhino.Resources.Arc.svg";
        public const string LinesMainCurveDrawingPolylineSvg = "Rhino.Resources.Lines.MainCurveDrawing.Polyline.svg";
        public const string CurveSvg = "Rhino.Resources.Curve.svg";
        public const string UpSvg = "Rhino.Resources.Up.svg";
        public const string UpGraySvg = "Rhino.Resources.UpGray.svg";
        public const string DownSvg = "Rhino.Resources.Down.svg";
        public const string DownGraySvg = "Rhino.Resources.DownGray.svg";
        public const string DeleteSvg = "Rhino.Resources.Delete.svg";
        public const string DeleteGraySvg = "Rhino.Resources.DeleteGray.svg";
        public const string Svg_SketchConstraintsSvg = "Rhino.Resources.SketchConstraints.svg";
    }

    public static class Assets
    {
        public static class Rhino
        {
            public static class Eto
            {
                public static class Icons
                {
                    /// <summary>
                    /// The icon of a resource id at size: null, as no Eto platform is here to make one.
                    /// </summary>
                    public static global::Eto.Drawing.Icon TryGet(string resourceId, global::Eto.Drawing.Size size) => null;
                }
            }
        }
    }
}

namespace Rhino.UI
{
    public static class ImageResources
    {
        /// <summary>
        /// The SVG text of a resource id: a blank 16 by 16 image.
        /// </summary>
        public static string SvgFromResourceId(string resourceId, Assembly assembly) =>
            string.IsNullOrEmpty(resourceId) ? null : "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"16\" height=\"16\"/>";
    }
}
