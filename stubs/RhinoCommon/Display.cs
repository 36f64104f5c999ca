// Stand-in for the host application's SDK: display conduits, the display pipeline and colours.
// There is no display here: a redraw runs the enabled conduits with a pipeline that draws nothing.
using System;
using System.Collections.Generic;
using System.Drawing;

using Rhino.Geometry;

namespace Rhino.Display
{
    public enum PointStyle
    {
        Simple,
        RoundActivePoint,
        Asterisk,
        Tetrahedron
    }

    public struct Color4f
    {
        public Color4f(Color color)
        {
            R = color.R / 255f;
            G = color.G / 255f;
            B = color.B / 255f;
            A = color.A / 255f;
        }

        public float R { get; set; }
        public float G { get; set; }
        public float B { get; set; }
        public float A { get; set; }

        public static Color4f White => new Color4f(Color.White);

        public Color AsSystemColor() => Color.FromArgb((int)Math.Round(A * 255), (int)Math.Round(R * 255), (int)Math.Round(G * 255), (int)Math.Round(B * 255));
    }

    /// <summary>
    /// Draws nothing: there is no display.
    /// </summary>
    public class DisplayPipeline
    {
        internal DisplayPipeline()
        {
        }

        /// <summary>
        /// Each drawing method of this pipeline has an empty body and draws nothing, whereas
        /// Rhino's DisplayPipeline draws into the viewport being redrawn.
        /// </summary>
        public void DrawLine(Line line, Color color, int thickness)
        {
        }

        public void DrawArc(Arc arc, Color color, int thickness)
        {
        }

        public void DrawCurve(Curve curve, Color color, int thickness)
        {
        }

        public void DrawPoint(Point3d point, PointStyle style, int radius, Color color)
        {
        }

        public void DrawDirectionArrow(Point3d location, Vector3d direction, Color color)
        {
        }
    }

    public class DrawEventArgs : EventArgs
    {
        internal DrawEventArgs(RhinoDoc doc)
        {
            RhinoDoc = doc;
        }

        public RhinoDoc RhinoDoc { get; }

        public DisplayPipeline Display { get; } = new DisplayPipeline();
    }

    public abstract class DisplayConduit
    {
        static readonly List<DisplayConduit> s_enabled = new List<DisplayConduit>();

        public bool Enabled
        {
            get => s_enabled.Contains(this);
            set
            {
                s_enabled.Remove(this);
                if (value)
                {
                    s_enabled.Add(this);
                }
            }
        }

        protected virtual void PostDrawObjects(DrawEventArgs e)
        {
        }

        /// <summary>
        /// A redraw of doc's views: each enabled conduit draws after the objects.
        /// </summary>
        internal static void Draw(RhinoDoc doc)
        {
            foreach (var conduit in s_enabled.ToArray())
            {
                conduit.PostDrawObjects(new DrawEventArgs(doc));
            }
        }
    }
}

namespace Rhino.ApplicationSettings
{
    public static partial class AppearanceSettings
    {
        /// <summary>
        /// These colours are fixed here, whereas Rhino's AppearanceSettings return the colours
        /// currently set in the application's options.
        /// </summary>
        public static Color SelectedObjectColor => Color.Yellow;
        public static Color GridXAxisLineColor => Color.FromArgb(150, 75, 75);
        public static Color GridYAxisLineColor => Color.FromArgb(75, 150, 75);
        public static Color GridZAxisLineColor => Color.FromArgb(0, 0, 150);
    }
}
