/*
 * Shows the name of the single object that an anchor constraint refers to. It fills one label from
 * the constraint passed in through the base panel and blanks the label for any other constraint
 * type.
 */
using ConstraintsUI.ConstraintsSDK;
using Eto.Forms;

namespace ConstraintsUI
{
  class AnchorConstraintPanel : ConstraintPanel
  {
    Label objectLabel;

    public AnchorConstraintPanel()
    {
      objectLabel = new Label();

      var layout = new TableLayout { Padding = 2, Spacing = new Eto.Drawing.Size(5, 5) };

      layout.Rows.Add(
          new TableRow(
            objectLabel
          )
      );

      // The null row takes up the leftover height, so the label row stays at the top.
      layout.Rows.Add(null);

      Content = layout;
    }

    protected override void ConstraintToUi(Constraint constraint)
    {
      if (constraint is AnchorConstraint genericConstraint)
      {
        objectLabel.Text = Utils.GetObjectName(genericConstraint.Identifier.ObjectId, genericConstraint.DocSerialNumber);
      }
      else
      {
        objectLabel.Text = "";
      }
    }
  }
}
