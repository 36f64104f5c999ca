/*
 * Builds a constraint that ties an arc to two lines it should join tangentially. The user picks
 * the arc, then two distinct lines, and each is highlighted as it is picked. A native check is
 * tried with the lines in both orders, and then all seven key points must fit one named
 * construction plane. The arc identifier and both line identifiers, ordered to match the order
 * that passed the native check, go to AddConstraint.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ConstraintsUI.ConstraintsSDK;
using ConstraintsNativeMethods;

namespace ConstraintsUI.Commands
{
    public class TangentArcConstraintCmd : ConstraintsCreationCmd
    {
        static TangentArcConstraintCmd _instance;
        public TangentArcConstraintCmd()
        {
            _instance = this;
        }

        ///<summary>The only instance of the TangentArcConstraint command.</summary>
        public static TangentArcConstraintCmd Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return "TangentArcConstraint"; }
        }


        protected override Result Run(RhinoDoc doc, RunMode mode)
        {
            ObjRef refArc;
            Arc arc;
            if (!GetArc("Select arc", out refArc, out arc))
                return Result.Failure;

            AddFeedbackDraw(arc);

            ObjRef refLineOne;
            Line lineOne;
            if (!GetLine("Select first line", out refLineOne, out lineOne))
                return Result.Failure;

            AddFeedbackDraw(lineOne);

            ObjRef refLineTwo;
            Line lineTwo;
            if (!GetLine("Select second line", out refLineTwo, out lineTwo))
                return Result.Failure;

            AddFeedbackDraw(lineTwo);

            // Two picks count as the same line only when both the object id and the component
            // index match, so two different components of one object are accepted.
            if (refLineOne.ObjectId == refLineTwo.ObjectId && refLineOne.GeometryComponentIndex.Equals(refLineTwo.GeometryComponentIndex))
            {
                Rhino.RhinoApp.WriteLine("Lines must be different");
                return Result.Failure;
            }

            bool valid = false;
            bool doSwap = false;
            // The native check runs first in picked order. Only if that fails is the reversed
            // order tried, and doSwap records that the reversed order was the one that passed.
            if (UnsafeNativeMethods.ValidTangentArc(ref lineOne, ref lineTwo, ref arc))
            {
                valid = true;
            }
            else if (UnsafeNativeMethods.ValidTangentArc(ref lineTwo, ref lineOne, ref arc))
            {
                valid = true;
                doSwap = true;
            }

            if (!valid)
            {
                Rhino.RhinoApp.WriteLine("Arc and lines must connect");
                return Result.Failure;
            }

            // All seven points must lie on a single named CPlane: the four line endpoints plus the
            // arc's center, start and end.
            Point3d[] points    = { lineOne.From, lineOne.To, lineTwo.From, lineTwo.To, arc.Center, arc.StartPoint, arc.EndPoint };
            string namedConstructionPlane;
            Plane constructionPlane;
            if (!FindNamedConstructionPlane(points, out namedConstructionPlane, out constructionPlane))
            {
                Rhino.RhinoApp.WriteLine("Arc and lines must lie on the same Named CPlane");
                return Result.Failure;
            }

            var constraint = new TangentArcConstraint();
            constraint.NamedConstructionPlane = namedConstructionPlane;
            constraint.ArcIdentifier = Utils.ConstraintIdentifierFromObjRef(refArc);
            // The stored order matches the argument order that passed ValidTangentArc. For
            // example, if A is picked before B and only (B, A) passes, B is stored as
            // LineOneIdentifier and A as LineTwoIdentifier.
            if (doSwap)
            {
                constraint.LineTwoIdentifier = Utils.ConstraintIdentifierFromObjRef(refLineOne);
                constraint.LineOneIdentifier = Utils.ConstraintIdentifierFromObjRef(refLineTwo);
            }
            else
            {
                constraint.LineOneIdentifier = Utils.ConstraintIdentifierFromObjRef(refLineOne);
                constraint.LineTwoIdentifier = Utils.ConstraintIdentifierFromObjRef(refLineTwo);
            }

            AddConstraint(constraint);

            return Result.Success;
        }
    }
}
