/*
 * Creates a LengthRatioConstraint between two picked lines that share a named construction plane,
 * after asking for the ratio of the second line's length to the first's. GetTwoLines gathers both
 * references and the plane, and the ratio prompt follows. Cancelling either step returns Failure
 * and adds nothing.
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
    public class LengthRatioConstraintCmd : ConstraintsCreationCmd
    {
        static LengthRatioConstraintCmd _instance;
        public LengthRatioConstraintCmd()
        {
            _instance = this;
        }

        ///<summary>The only instance of the LengthRatioConstraint command.</summary>
        public static LengthRatioConstraintCmd Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return "LengthRatioConstraint"; }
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
            
            double lineOneLength = lineOne.Length;
            // The default is the second length divided by the first. A first line of 4 and a
            // second of 6 give 1.5, so accepting the default keeps the present proportion.
            double ratio = lineTwo.Length / lineOneLength;
            if (RhinoGet.GetNumber("Enter desired ratio", false, ref ratio) != Result.Success)
                return Result.Failure;

            LengthRatioConstraint constraint = new LengthRatioConstraint();
            constraint.NamedConstructionPlane = namedConstructionPlane;
            constraint.IdentifierOne   = Utils.ConstraintIdentifierFromObjRef(refLineOne);
            // IdentifierOne is the line whose length was the divisor in the default ratio, and
            // IdentifierTwo the one that was the dividend.
            constraint.IdentifierTwo   = Utils.ConstraintIdentifierFromObjRef(refLineTwo);
            constraint.Ratio           = ratio;
            AddConstraint(constraint);
            
            return Result.Success;
        }
    }
}
