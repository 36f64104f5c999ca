/*
 * Displays the names of the two objects that a collinear constraint links, one per row, and clears
 * both rows when the panel receives any other kind of constraint. There is nothing to edit, so the
 * panel only reads the constraint.
 */
using ConstraintsUI.ConstraintsSDK;
using Eto.Forms;

namespace ConstraintsUI
{
  class CollinearConstraintPanel : ConstraintPanel
  {
    Label objectOneLabel;
    Label objectTwoLabel;

    public CollinearConstraintPanel()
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

      layout.Rows.Add(null);

      Content = layout;
    }

    protected override void ConstraintToUi(Constraint constraint)
    {
      if (constraint is CollinearConstraint genericConstraint)
      {
        // Both names are resolved against the constraint's own document serial number.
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
