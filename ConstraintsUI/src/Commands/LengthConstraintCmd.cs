/*
 * Lets the user select one line and type a target length, then stores a LengthConstraint tied to
 * that line and to the named construction plane it lies on. The steps run in a fixed order:
 * select, highlight, enter the length, then check the plane. A cancel or failure at any step
 * returns Failure and adds no constraint.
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
    public class LengthConstraintCmd : ConstraintsCreationCmd
    {
        static LengthConstraintCmd _instance;
        public LengthConstraintCmd()
        {
            _instance = this;
        }

        ///<summary>The only instance of the LengthConstraint command.</summary>
        public static LengthConstraintCmd Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return "LengthConstraint"; }
        }


        protected override Result Run(RhinoDoc doc, RunMode mode)
        {
            ObjRef refLine;
            Line line;
            if (!GetLine("Select line", out refLine, out line))
                return Result.Failure;

            // The redraw right after adding the feedback lets the picked line show while the
            // length prompt waits.
            AddFeedbackDraw(line);
            doc.Views.Redraw();
            
            // The current length is passed by ref as the prompt's default, and the number entered
            // replaces it.
            double targetLength = line.Length;
            if (RhinoGet.GetNumber("Enter desired length", false, ref targetLength) != Result.Success)
                return Result.Failure;
            
            string namedConstructionPlane;
            Plane constructionPlane;
            // Only the line's two endpoints are tested, and this check comes after the length has
            // already been entered.
            if (!FindNamedConstructionPlane(new Rhino.Geometry.Point3d[] {line.From, line.To}, out namedConstructionPlane, out constructionPlane))
            {
                Rhino.RhinoApp.WriteLine("Line must lie on a named CPlane");
                return Result.Failure;
            }

            LengthConstraint constraint = new LengthConstraint();
            constraint.NamedConstructionPlane = namedConstructionPlane;
            constraint.Identifier        = Utils.ConstraintIdentifierFromObjRef(refLine);
            constraint.TargetLength      = targetLength;
            AddConstraint(constraint);

            return Result.Success;
        }
    }
}
