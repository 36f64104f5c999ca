/*
 * Lists the two objects that a perpendicular constraint relates, resolving each object id to a
 * display name in the constraint's document. Any other constraint type clears both labels; nothing
 * here can be edited.
 */
using ConstraintsUI.ConstraintsSDK;
using Eto.Forms;
using Rhino;

namespace ConstraintsUI
{
  class PerpendicularConstraintPanel : ConstraintPanel
  {
    Label objectOneLabel;
    Label objectTwoLabel;
    public PerpendicularConstraintPanel()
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

      // The null row soaks up the remaining height, so the two name rows stay top-aligned.
      layout.Rows.Add(null);

      Content = layout;
    }

    protected override void ConstraintToUi(Constraint constraint)
    {
      if (constraint is PerpendicularConstraint genericConstraint)
      {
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
