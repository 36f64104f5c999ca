/*
 * Read-only panel that names the two objects held parallel by a parallel constraint, one per row;
 * both labels are cleared when the constraint is of another type.
 */
using Eto.Forms;
using ConstraintsUI.ConstraintsSDK;

namespace ConstraintsUI
{
  class ParallelConstraintPanel : ConstraintPanel
  {
    Label objectOneLabel;
    Label objectTwoLabel;
    public ParallelConstraintPanel()
    {
      objectOneLabel = new Label();
      objectTwoLabel = new Label();

      var layout = new TableLayout { Padding = 2, Spacing = new Eto.Drawing.Size(5, 5) };

      layout.Rows.Add(
          new TableRow(
            objectOneLabel
          )
      );

      layout.Rows.Add(
          new TableRow(
            objectTwoLabel
          )
      );

      // The trailing null row takes up the spare height.
      layout.Rows.Add(null);

      Content = layout;
    }

    protected override void ConstraintToUi(Constraint constraint)
    {
      if (constraint is ParallelConstraint genericConstraint)
      {
        // Names are looked up in the document the constraint belongs to, identified by its serial
        // number.
        objectOneLabel.Text = Utils.GetObjectName(genericConstraint.IdentifierOne.ObjectId, genericConstraint.DocSerialNumber);
        objectTwoLabel.Text = Utils.GetObjectName(genericConstraint.IdentifierTwo.ObjectId, genericConstraint.DocSerialNumber);
      }
      else
      {
        objectOneLabel.Text = "";
        objectTwoLabel.Text = "";
      }
    }
  }
}
