/*
 * Names the two lines and the arc tied by a tangent-arc constraint, in three stacked rows filled
 * from the constraint in ConstraintToUi. When the constraint is of another type, the labels are
 * left as they were.
 */
using ConstraintsUI.ConstraintsSDK;
using Eto.Forms;

namespace ConstraintsUI
{
  class TangentArcConstraintPanel : ConstraintPanel
  {
    Label lineOneLabel;
    Label lineTwoLabel;
    Label arcLabel;

    public TangentArcConstraintPanel()
    {
      lineOneLabel = new Label { };
      lineTwoLabel = new Label { };
      arcLabel = new Label { };

      var layout = new TableLayout { Padding = 2, Spacing = new Eto.Drawing.Size(5, 5) };

      layout.Rows.Add(
          new TableRow(
            lineOneLabel
          )
      );

      layout.Rows.Add(
          new TableRow(
            lineTwoLabel
          )
      );

      layout.Rows.Add(
          new TableRow(
            arcLabel
          )
      );

      layout.Rows.Add(null);

      Content = layout;
    }

    protected override void ConstraintToUi(Constraint constraint)
    {
      if (constraint is TangentArcConstraint genericConstraint)
      {
        // Takes the serial number from the base constraint reference, which is the same object as
        // the cast variable.
        lineOneLabel.Text = Utils.GetObjectName(genericConstraint.LineOneIdentifier.ObjectId, constraint.DocSerialNumber);
        lineTwoLabel.Text = Utils.GetObjectName(genericConstraint.LineTwoIdentifier.ObjectId, constraint.DocSerialNumber);
        arcLabel.Text = Utils.GetObjectName(genericConstraint.ArcIdentifier.ObjectId, constraint.DocSerialNumber);
      }
    }
  }
}
