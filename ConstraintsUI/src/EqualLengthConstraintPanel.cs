/*
 * Read-only view of an equal-length constraint. Two rows show the names of the objects whose
 * lengths are tied; they are set from the constraint, or blanked when a different constraint type
 * arrives.
 */
using ConstraintsUI.ConstraintsSDK;
using Eto.Forms;

namespace ConstraintsUI
{
  class EqualLengthConstraintPanel : ConstraintPanel
  {
    Label objectOneLabel;
    Label objectTwoLabel;

    public EqualLengthConstraintPanel()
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
      if (constraint is EqualLengthConstraint genericConstraint)
      {
        objectOneLabel.Text = Utils.GetObjectName(genericConstraint.IdentifierOne.ObjectId, genericConstraint.DocSerialNumber);
        objectTwoLabel.Text = Utils.GetObjectName(genericConstraint.IdentifierTwo.ObjectId, genericConstraint.DocSerialNumber);
      }
      else
      {
        // Blanking both labels keeps names from a previous constraint from staying on screen.
        objectOneLabel.Text = "";
        objectTwoLabel.Text = "";
      }
    }
  }
}
