/*
 * Registers a Rhino command that has the user pick two lines and records an equal-length
 * constraint between them. GetTwoLines from the base class collects both line references and the
 * named construction plane they share. The plane name and one identifier per picked object go into
 * an EqualLengthConstraint, which is then handed to AddConstraint.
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
    public class EqualLengthConstraintCmd : ConstraintsCreationCmd
    {
        /// <summary>
        /// Every constructor call overwrites this, so Instance returns the most recently
        /// constructed command.
        /// </summary>
        static EqualLengthConstraintCmd _instance;
        public EqualLengthConstraintCmd()
        {
            _instance = this;
        }

        ///<summary>The only instance of the EqualLengthConstraint command.</summary>
        public static EqualLengthConstraintCmd Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return "EqualLengthConstraint"; }
        }


        protected override Result Run(RhinoDoc doc, RunMode mode)
        {
            ObjRef refLineOne;
            Line lineOne;
            ObjRef refLineTwo;
            Line lineTwo;
            string namedConstructionPlane;
            Plane constructionPlane;
            // If GetTwoLines reports failure, the command ends with Failure before any constraint
            // is built.
            if (!GetTwoLines(out refLineOne, out lineOne, out refLineTwo,
                             out lineTwo, out namedConstructionPlane, out constructionPlane))
                return Result.Failure;

            EqualLengthConstraint constraint = new EqualLengthConstraint();
            constraint.NamedConstructionPlane = namedConstructionPlane;
            constraint.IdentifierOne = Utils.ConstraintIdentifierFromObjRef(refLineOne);
            constraint.IdentifierTwo = Utils.ConstraintIdentifierFromObjRef(refLineTwo);
            AddConstraint(constraint);
            
            return Result.Success;
        }
    }
}
