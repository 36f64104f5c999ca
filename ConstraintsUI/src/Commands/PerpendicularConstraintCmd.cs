/*
 * Records a perpendicular relationship between two lines picked with GetTwoLines, which also
 * yields the named construction plane both lie on. Only the plane name and the two object
 * identifiers go into the PerpendicularConstraint. The line geometry and the Plane value that come
 * back are not stored. A failure while picking returns Failure before anything is built.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ConstraintsUI.ConstraintsSDK;

namespace ConstraintsUI.Commands
{
    public class PerpendicularConstraintCmd : ConstraintsCreationCmd
    {
        public PerpendicularConstraintCmd()
        {
            // Instance always refers to the most recently constructed command, since each
            // constructor call overwrites it.
            Instance = this;
        }

        ///<summary>The only instance of the PerpendicularConstraint command.</summary>
        public static PerpendicularConstraintCmd Instance { get; private set; }

        public override string EnglishName
        {
            get { return "PerpendicularConstraint"; }
        }


        protected override Result Run(RhinoDoc doc, RunMode mode)
        {
            ObjRef refLineOne;
            Line lineOne;
            ObjRef refLineTwo;
            Line lineTwo;
            string namedConstructionPlane;
            Plane constructionPlane;
            if (!GetTwoLines(out refLineOne, out lineOne, out refLineTwo,
                             out lineTwo, out namedConstructionPlane, out constructionPlane))
                return Result.Failure;

            PerpendicularConstraint constraint = new PerpendicularConstraint();
            constraint.NamedConstructionPlane = namedConstructionPlane;
            constraint.IdentifierOne          = Utils.ConstraintIdentifierFromObjRef(refLineOne);
            constraint.IdentifierTwo          = Utils.ConstraintIdentifierFromObjRef(refLineTwo);
            AddConstraint(constraint);
            
            return Result.Success;
        }
    }
}
