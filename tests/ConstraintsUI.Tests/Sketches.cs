using System;
using System.IO;
using System.Linq;

using ConstraintsUI;
using ConstraintsUI.ConstraintsSDK;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.PlugIns;

using Xunit;

// The host has one document and one command line.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConstraintsUI.Tests
{
    /// <summary>
    /// The plug-in as the example host joins it: the native library gets its managed side, the
    /// document opens, the plug-in loads at start; commands read the typed words.
    /// </summary>
    static class Sketches
    {
        public static readonly RhinoDoc Doc;

        /// <summary>
        /// A named construction plane that no default plane shares a line with.
        /// </summary>
        public static readonly Plane Deck = new Plane(new Point3d(0, 0, 5), Vector3d.XAxis, Vector3d.YAxis);

        static Sketches()
        {
            ConstraintsStandIn.Library.Install();
            Doc = RhinoDoc.OpenDocument(null);
            PlugIn.LoadPlugIns(typeof(ConstraintsUIPlugIn).Assembly);
            Doc.NamedConstructionPlanes.Add("Deck", Deck);
        }

        public static Guid Line(double x0, double y0, double x1, double y1) => Doc.Objects.AddLine(Deck.PointAt(x0, y0), Deck.PointAt(x1, y1));

        public static Line LineOf(Guid id)
        {
            var curve = (Curve)Doc.Objects.Find(id).Geometry;
            return new Line(curve.PointAtStart, curve.PointAtEnd);
        }

        /// <summary>
        /// Runs the command as typed, with the lines that its prompts take after it.
        /// </summary>
        public static void Run(string command, params object[] typed)
        {
            RhinoApp.SetCommandLineInput(new StringReader(string.Join("\n", typed) + "\n"), false);
            Command.Run(command);
        }

        internal static DocumentConstraints Sets => new DocumentConstraints(Doc);

        /// <summary>
        /// A new sketch of its own, so that a test's constraints are solved apart from the others'.
        /// </summary>
        public static Constraints NewSketch(string name)
        {
            foreach (var set in Sets.ToList())
                Sets.RemoveById(set.Id);
            Run("-ConstraintSketch", name, "");
            return Sets.Single(s => s.Name == name);
        }
    }
}
