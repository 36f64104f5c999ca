/*
 * Adds a parallel constraint between two lines chosen through GetTwoLines, which also supplies the
 * named construction plane they share. The constraint stores the plane name and one identifier per
 * picked line, then goes to AddConstraint. If picking fails, Run returns Failure and adds nothing.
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
    public class ParallelConstraintCmd : ConstraintsCreationCmd
    {
        public ParallelConstraintCmd()
        {
            // Each construction replaces the static Instance, whose setter is private, so only
            // this class can assign it.
            Instance = this;
        }

        ///<summary>The only instance of the ParallelConstraint command.</summary>
        public static ParallelConstraintCmd Instance { get; private set; }

        public override string EnglishName
        {
            get { return "ParallelConstraint"; }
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

            var constraint = new ParallelConstraint();
            constraint.NamedConstructionPlane = namedConstructionPlane;
            constraint.IdentifierOne = Utils.ConstraintIdentifierFromObjRef(refLineOne);
            constraint.IdentifierTwo = Utils.ConstraintIdentifierFromObjRef(refLineTwo);
            AddConstraint(constraint);
            
            return Result.Success;
        }
    }
}
