/*
 * Shows the four objects behind an equal-angle constraint in four stacked rows: the two that form
 * the first angle and the two that form the second. The labels are filled from the constraint when
 * it matches the type and are all cleared otherwise; the panel offers no editing.
 */
using ConstraintsUI.ConstraintsSDK;
using Eto.Forms;

namespace ConstraintsUI
{
  class EqualAngleConstraintPanel : ConstraintPanel
  {
    Label objectOneLabel;
    Label objectTwoLabel;
    Label objectThreeLabel;
    Label objectFourLabel;

    public EqualAngleConstraintPanel()
    {
      objectOneLabel = new Label();
      objectTwoLabel = new Label();
      objectThreeLabel = new Label();
      objectFourLabel = new Label();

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

      layout.Rows.Add(
          new TableRow(
            objectThreeLabel
          )
      );

      layout.Rows.Add(
          new TableRow(
            objectFourLabel
          )
      );

      // A null row absorbs the extra height, keeping the labels at the top.
      layout.Rows.Add(null);

      Content = layout;
    }

    protected override void ConstraintToUi(Constraint constraint)
    {
      if (constraint is EqualAngleConstraint genericConstraint)
      {
        // Rows one and two show the first angle's pair and rows three and four the second's, so
        // the row order mirrors how the constraint groups them.
        objectOneLabel.Text = Utils.GetObjectName(genericConstraint.AngleOneIdentifierOne.ObjectId, genericConstraint.DocSerialNumber);
        objectTwoLabel.Text = Utils.GetObjectName(genericConstraint.AngleOneIdentifierTwo.ObjectId, genericConstraint.DocSerialNumber);
        objectThreeLabel.Text = Utils.GetObjectName(genericConstraint.AngleTwoIdentifierOne.ObjectId, genericConstraint.DocSerialNumber);
        objectFourLabel.Text = Utils.GetObjectName(genericConstraint.AngleTwoIdentifierTwo.ObjectId, genericConstraint.DocSerialNumber);
      }
      else
      {
        objectOneLabel.Text = "";
        objectTwoLabel.Text = "";
        objectThreeLabel.Text = "";
        objectFourLabel.Text = "";
      }
    }
  }
}
