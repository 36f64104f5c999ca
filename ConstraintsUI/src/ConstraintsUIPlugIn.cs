/*
 * Registers the plug-in with Rhino at startup and wires up its services. On load it binds a long
 * list of string-named host callbacks to static KangarooWrapper methods and two UI handlers, hands
 * six ConstraintsEventWatcher procedures to native code, registers a per-document Constraints
 * panel, and creates a display conduit. All of this happens inside OnLoad, so none of these
 * callbacks exist until Rhino has loaded the plug-in. Because LoadTime returns AtStartup, that
 * load happens when Rhino starts. The static Instance is set in the constructor, before OnLoad
 * runs.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI;
using ConstraintsUI.KangarooWrapper;
using Rhino.Runtime;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using ConstraintsUI.ConstraintsSDK;
using Eto.Forms;
using Rhino.Display;
using Eto.Drawing;
using Rhino.Runtime.InProcess;
using System.Runtime.CompilerServices;

namespace ConstraintsUI
{
    /// <summary>
    /// Rhino identifies the plug-in by this Guid, so changing it makes Rhino treat the assembly as
    /// a different plug-in.
    /// </summary>
    [System.Runtime.InteropServices.Guid("dd3ea510-f4d8-447c-aced-3b47403641b7")]
    public class ConstraintsUIPlugIn : Rhino.PlugIns.PlugIn
    {
        /// <summary>
        /// Shared 16x16 icon for other UI code. Each get picks the Windows or Mac SVG resource, the
        /// same choice OnLoad makes for the panel, and returns whatever TryGet yields for that
        /// resource and size.
        /// </summary>
        public static Icon ConstraintsIcon 
        { 
            get 
            { 
                var svgSource = HostUtils.RunningOnWindows ? Rhino.Resources.ResourceIds.ConnectionsWindowsSvg : Rhino.Resources.ResourceIds.ConnectionsMacSvg;
                return Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(svgSource, new Eto.Drawing.Size(16, 16));
            } 
        }

        /// <summary>
        /// Assigning Instance here makes the static accessor usable as soon as the object exists,
        /// ahead of OnLoad.
        /// </summary>
        public ConstraintsUIPlugIn()
        {
            Instance = this;
        }

        /// <summary>
        /// Keeps the conduit created in OnLoad referenced by the plug-in; it is null until OnLoad
        /// runs.
        /// </summary>
        ConstraintsDisplayConduit conduit;
        static public ConstraintsUIPlugIn Instance { get; private set; }

        /// <summary>
        /// Sets up callbacks, the panel and the conduit in that order, then returns the base
        /// class's result unchanged.
        /// </summary>
        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            SetKangarooFunctions();
            SetUiFunctions();

            var svgSource = HostUtils.RunningOnWindows ? Rhino.Resources.ResourceIds.ConnectionsWindowsSvg : Rhino.Resources.ResourceIds.ConnectionsMacSvg;
            // PerDoc makes Rhino keep a separate ConstraintsPanel instance for each open document.
            Rhino.UI.Panels.RegisterPanel(this, typeof(ConstraintsPanel), "Constraints", null, svgSource, PanelType.PerDoc);

            conduit = new ConstraintsDisplayConduit();

            return base.OnLoad(ref errorMessage);
        }

        /// <summary>
        /// Binds the two UI-facing callbacks: one shows the constraint-removal dialog, the other
        /// returns SVG text for a resource id.
        /// </summary>
        void SetUiFunctions()
        {
            // The string is the key callers use to invoke the handler, so renaming it breaks any
            // caller that still uses the old name; the same holds for every registration below.
            HostUtils.RegisterNamedCallback("ConstraintsUI.ShowRemoveConstraintsDlg", RemoveConstraintsDlg.ShowRemovedConstraintsDialog);
            HostUtils.RegisterNamedCallback("ConstraintsUI.GetSvgString", GetSvgString);
        }

        /// <summary>
        /// AtStartup loads the plug-in when Rhino starts, so the named callbacks and event hooks
        /// are in place before any command asks for them.
        /// </summary>
        public override PlugInLoadTime LoadTime
        {
            get
            {
                return PlugInLoadTime.AtStartup;
            }
        }

        /// <summary>
        /// Exposes the KangarooWrapper entry points by name, grouped by goal kind. Distance, Angle,
        /// Anchor, Equal Length, Tangent Arc, Collinear and Length Ratio each get a Create, a
        /// Create...PIndex and a getter. Equal Angle, Unsigned Angle, Parallel, OnLine, Direction
        /// and Point On Line get a Create and a getter only, and On Plane and Coincident register
        /// just a Create.
        /// </summary>
        void SetKangarooFunctions()
        {
            // The first twelve names are not tied to any one goal kind; the per-kind groups follow
            // them.
            HostUtils.RegisterNamedCallback("Kangaroo.CreatePhysicalSystem", KangarooWrapper.KangarooWrapper.CreatePhysicalSystem);
            HostUtils.RegisterNamedCallback("Kangaroo.ReleasePhysicalSystem", KangarooWrapper.KangarooWrapper.ReleasePhysicalSystem);
            HostUtils.RegisterNamedCallback("Kangaroo.ReleaseGoal", KangarooWrapper.KangarooWrapper.ReleaseGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.AddGoalToPhysicalSystem", KangarooWrapper.KangarooWrapper.AddGoalToPhysicalSystem);
            HostUtils.RegisterNamedCallback("Kangaroo.AddGoalToPhysicalSystemUnique", KangarooWrapper.KangarooWrapper.AddGoalToPhysicalSystemUnique);
            HostUtils.RegisterNamedCallback("Kangaroo.AddGoalNoPIndexAssignment", KangarooWrapper.KangarooWrapper.AddGoalNoPIndexAssignment);
            HostUtils.RegisterNamedCallback("Kangaroo.SolvePhysicalSystem", KangarooWrapper.KangarooWrapper.SolvePhysicalSystem);
            HostUtils.RegisterNamedCallback("Kangaroo.PhysicalSystemIsSolved", KangarooWrapper.KangarooWrapper.PhysicalSystemIsSolved);
            HostUtils.RegisterNamedCallback("Kangaroo.PhysicalSystemAddParticle", KangarooWrapper.KangarooWrapper.PhysicalSystemAddParticle);
            HostUtils.RegisterNamedCallback("Kangaroo.GoalGetPPos", KangarooWrapper.KangarooWrapper.GoalGetPPos);
            HostUtils.RegisterNamedCallback("Kangaroo.GoalGetPIndex", KangarooWrapper.KangarooWrapper.GoalGetPIndex);
            HostUtils.RegisterNamedCallback("Kangaroo.GoalSetPIndex", KangarooWrapper.KangarooWrapper.GoalSetPIndex);

            // Distance
            HostUtils.RegisterNamedCallback("Kangaroo.CreateLengthGoal", KangarooWrapper.KangarooWrapper.CreateLengthGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateLengthGoalPIndex", KangarooWrapper.KangarooWrapper.CreateLengthGoalPIndex);
            HostUtils.RegisterNamedCallback("Kangaroo.GetLengthGoalLine", KangarooWrapper.KangarooWrapper.GetLengthGoalLine);

            // Angle
            HostUtils.RegisterNamedCallback("Kangaroo.CreateAngleGoal", KangarooWrapper.KangarooWrapper.CreateAngleGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateAngleGoalPIndex", KangarooWrapper.KangarooWrapper.CreateAngleGoalPIndex);
            HostUtils.RegisterNamedCallback("Kangaroo.GetAngleGoalLines", KangarooWrapper.KangarooWrapper.GetAngleGoalLines);

            // Anchor
            HostUtils.RegisterNamedCallback("Kangaroo.CreateAnchorGoal", KangarooWrapper.KangarooWrapper.CreateAnchorGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateAnchorGoalPIndex", KangarooWrapper.KangarooWrapper.CreateAnchorGoalPIndex);
            HostUtils.RegisterNamedCallback("Kangaroo.AnchorGoalGetPoint", KangarooWrapper.KangarooWrapper.AnchorGoalGetPoint);

            // Locators
            HostUtils.RegisterNamedCallback("Kangaroo.CreatePolylineLocatorGoal", KangarooWrapper.KangarooWrapper.CreatePolylineLocatorGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateLineLocatorGoal", KangarooWrapper.KangarooWrapper.CreateLineLocatorGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateArcLocatorGoal", KangarooWrapper.KangarooWrapper.CreateArcLocatorGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateMeshLocatorGoal", KangarooWrapper.KangarooWrapper.CreateMeshLocatorGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetLocatorGoalPolyline", KangarooWrapper.KangarooWrapper.GetLocatorGoalPolyline);
            HostUtils.RegisterNamedCallback("Kangaroo.GetLocatorGoalLine", KangarooWrapper.KangarooWrapper.GetLocatorGoalLine);
            HostUtils.RegisterNamedCallback("Kangaroo.GetLocatorGoalArc", KangarooWrapper.KangarooWrapper.GetLocatorGoalArc);
            HostUtils.RegisterNamedCallback("Kangaroo.GetLocatorGoalMesh", KangarooWrapper.KangarooWrapper.GetLocatorGoalMesh);
            HostUtils.RegisterNamedCallback("Kangaroo.GetLocatorGoalPIndexForPosition", KangarooWrapper.KangarooWrapper.GetLocatorGoalPIndexForPosition);

            // Equal Length
            HostUtils.RegisterNamedCallback("Kangaroo.CreateEqualLengthGoal", KangarooWrapper.KangarooWrapper.CreateEqualLengthGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateEqualLengthGoalPIndex", KangarooWrapper.KangarooWrapper.CreateEqualLengthGoalPIndex);
            HostUtils.RegisterNamedCallback("Kangaroo.GetEqualLengthGoalLines", KangarooWrapper.KangarooWrapper.GetEqualLengthGoalLines);

            // Equal Angle
            HostUtils.RegisterNamedCallback("Kangaroo.CreateEqualAngleGoal", KangarooWrapper.KangarooWrapper.CreateEqualAngleGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetEqualAngleGoalLines", KangarooWrapper.KangarooWrapper.GetEqualAngleGoalLines);

            // Tangent Arc
            HostUtils.RegisterNamedCallback("Kangaroo.CreateTangentArcGoal", KangarooWrapper.KangarooWrapper.CreateTangentArcGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateTangentArcGoalPIndex", KangarooWrapper.KangarooWrapper.CreateTangentArcGoalPIndex);
            HostUtils.RegisterNamedCallback("Kangaroo.GetTangentArcGoalOutput", KangarooWrapper.KangarooWrapper.GetTangentArcGoalOutput);

            //Collinear
            HostUtils.RegisterNamedCallback("Kangaroo.CreateCollinearGoal", KangarooWrapper.KangarooWrapper.CreateCollinearGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateCollinearGoalPIndex", KangarooWrapper.KangarooWrapper.CreateCollinearGoalPIndex);
            HostUtils.RegisterNamedCallback("Kangaroo.GetCollinearGoalOutput", KangarooWrapper.KangarooWrapper.GetCollinearGoalOutput);

            //Length Ratio
            HostUtils.RegisterNamedCallback("Kangaroo.CreateLengthRatioGoal", KangarooWrapper.KangarooWrapper.CreateLengthRatioGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.CreateLengthRatioGoalPIndex", KangarooWrapper.KangarooWrapper.CreateLengthRatioGoalPIndex);
            HostUtils.RegisterNamedCallback("Kangaroo.GetLengthRatioGoalOutput", KangarooWrapper.KangarooWrapper.GetLengthRatioGoalOutput);

            //Unsigned Angle
            HostUtils.RegisterNamedCallback("Kangaroo.CreateUnsignedAngleGoal", KangarooWrapper.KangarooWrapper.CreateUnsignedAngleGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetUnsignedAngleGoalOutput", KangarooWrapper.KangarooWrapper.GetUnsignedAngleGoalOutput);

            //Parallel
            HostUtils.RegisterNamedCallback("Kangaroo.CreateParallelGoal", KangarooWrapper.KangarooWrapper.CreateParallelGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetParallelGoalOutput", KangarooWrapper.KangarooWrapper.GetParallelGoalOutput);

            //OnLine
            HostUtils.RegisterNamedCallback("Kangaroo.CreateOnLineGoal", KangarooWrapper.KangarooWrapper.CreateOnLineGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetOnLineGoalOutput", KangarooWrapper.KangarooWrapper.GetOnLineGoalOutput);

            //Direction
            HostUtils.RegisterNamedCallback("Kangaroo.CreateDirectionGoal", KangarooWrapper.KangarooWrapper.CreateDirectionGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetDirectionGoalOutput", KangarooWrapper.KangarooWrapper.GetDirectionGoalOutput);

            // On Plane
            HostUtils.RegisterNamedCallback("Kangaroo.CreateOnPlaneGoal", ConstraintsUI.KangarooWrapper.KangarooWrapper.CreateOnPlaneGoal);

            // Coincident
            HostUtils.RegisterNamedCallback("Kangaroo.CreateCoincidentGoal", ConstraintsUI.KangarooWrapper.KangarooWrapper.CreateCoincidentGoal);


            // Point On Line
            HostUtils.RegisterNamedCallback("Kangaroo.CreatePointOnLineGoal", ConstraintsUI.KangarooWrapper.KangarooWrapper.CreatePointOnLineGoal);
            HostUtils.RegisterNamedCallback("Kangaroo.GetPointOnLineGoalOutput", ConstraintsUI.KangarooWrapper.KangarooWrapper.GetPointOnLineGoalOutput);

            // Passes six static ConstraintsEventWatcher procedures to native code in one call. The
            // arguments are positional, so their order must match the native declaration. Since
            // this sits at the end of SetKangarooFunctions, it runs during OnLoad before the panel
            // is registered.
            ConstraintsNativeMethods.UnsafeNativeMethods.SetEventWatcherHooks(
                ConstraintsEventWatcher.ConstraintAddedProc,
                ConstraintsEventWatcher.ConstraintRemovedProc,
                ConstraintsEventWatcher.ConstraintChangedProc,
                ConstraintsEventWatcher.ConstraintsAddedProc,
                ConstraintsEventWatcher.ConstraintsRemovedProc,
                ConstraintsEventWatcher.ConstraintsChangedProc
            );
        }

        /// <summary>
        /// Named-callback handler: it reads the resourceId string, loads the matching SVG from the
        /// assembly that defines ImageResources, and writes the result back as svg. If resourceId
        /// is absent nothing is set, so the caller finds no svg parameter.
        /// </summary>
        public static void GetSvgString(object sender, NamedParametersEventArgs args)
        {
            string resourceId;
            if (args.TryGetString("resourceId", out resourceId))
            {
                var svg = ImageResources.SvgFromResourceId(resourceId, typeof(ImageResources).Assembly);
                args.Set("svg", svg);
            }
        }
    }
}
