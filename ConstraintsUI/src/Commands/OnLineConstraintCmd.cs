/*
 * Constrains a selected line object to a line the user draws with picked points, provided both lie
 * on the same named construction plane. The selected object is stored by identifier, while the
 * drawn line is stored as geometry in the constraint's Line property. A cancel at either prompt or
 * a plane mismatch returns Failure, and nothing is added.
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
    public class OnLineConstraintCmd : ConstraintsCreationCmd
    {
        static OnLineConstraintCmd _instance;
        public OnLineConstraintCmd()
        {
            _instance = this;
        }

        ///<summary>The only instance of the OnLineConstraint command.</summary>
        public static OnLineConstraintCmd Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return "OnLineConstraint"; }
        }


        protected override Result Run(RhinoDoc doc, RunMode mode)
        {
            ObjRef refLine;
            Line line;
            if (!GetLine("Select line", out refLine, out line))
                return Result.Failure;

            AddFeedbackDraw(line);
            // The redraw makes the highlighted selection visible while the user draws the second
            // line.
            doc.Views.Redraw();

            Line onLine;
            // This line is entered interactively rather than selected, so it has no object
            // reference and is kept as a plain Line value.
            if (RhinoGet.GetLine(out onLine) != Result.Success)
                return Result.Failure;

            string namedConstructionPlane;
            Plane constructionPlane;
            if (!FindNamedConstructionPlane(line, onLine, out namedConstructionPlane, out constructionPlane))
            {
                Rhino.RhinoApp.WriteLine("Lines must lie on the same Named CPlane");
                return Result.Failure;
            }

            OnLineConstraint constraint = new OnLineConstraint();
            constraint.NamedConstructionPlane = namedConstructionPlane;
            constraint.Identifier = Utils.ConstraintIdentifierFromObjRef(refLine);
            constraint.Line       = onLine;
            AddConstraint(constraint);

            return Result.Success;
        }
    }
}
