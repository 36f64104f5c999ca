/*
 * Displays the two objects of a length-ratio constraint and edits the ratio between them. For a
 * matching constraint, ConstraintToUi loads the names and the ratio. For other types it blanks the
 * names, resets the box to 1 and disables it. Typed values go to UpdateConstraint inside an undo
 * record, and SetRatio detaches the change handler while assigning, so loading never writes back.
 */
using ConstraintsUI.ConstraintsSDK;
using Eto.Forms;
using Rhino.UI.Controls;

namespace ConstraintsUI
{
  class LengthRatioConstraintPanel : ConstraintPanel
  {
    Label objectOneLabel;
    Label objectTwoLabel;
    Label ratioLabel;

    NumericUpDownWithUnitParsing ratioInput;

    public LengthRatioConstraintPanel()
    {
      objectOneLabel = new Label();
      objectTwoLabel = new Label();

#pragma warning disable 618 
      ratioLabel = new Label { Text = "Ratio: " };
#pragma warning restore 618
      ratioInput = new NumericUpDownWithUnitParsing(true)
      {
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.TextChanged,
      };

      ratioInput.ValueChanged += RatioInput_ValueChanged;
      // Ratios below 0.001 are rejected, which keeps the ratio positive.
      ratioInput.MinValue = .001;
      ratioInput.DecimalPlaces = 3;

      var layout = new TableLayout();

      // Add Object names
      layout.Rows.Add(
          new TableRow(
            objectOneLabel,
            null
          )
      );

      layout.Rows.Add(
          new TableRow(
            objectTwoLabel,
            null
          )
      );

      layout.Rows.Add(
          new TableRow(
            ratioLabel,
            ratioInput
          )
      );

      layout.Rows.Add(null);

      Content = layout;
    }

    protected override void ConstraintToUi(Constraint constraint)
    {
      if (constraint is LengthRatioConstraint genericConstraint)
      {
        objectOneLabel.Text = Utils.GetObjectName(genericConstraint.IdentifierOne.ObjectId, genericConstraint.DocSerialNumber);
        objectTwoLabel.Text = Utils.GetObjectName(genericConstraint.IdentifierTwo.ObjectId, genericConstraint.DocSerialNumber);
        SetRatio(genericConstraint.Ratio);
        ratioInput.Enabled = true;
      }
      else
      {
        objectOneLabel.Text = "";
        objectTwoLabel.Text = "";
        // Showing 1 on the disabled box gives a neutral value instead of the previous constraint's
        // ratio; the handler is detached, so nothing is written.
        SetRatio(1);
        ratioInput.Enabled = false;
      }
    }

    private void SetRatio(double value)
    {
      ratioInput.ValueChanged -= RatioInput_ValueChanged;
      ratioInput.Value = value;
      ratioInput.ValueChanged += RatioInput_ValueChanged;
    }

    private void RatioInput_ValueChanged(object sender, System.EventArgs e)
    {
      UpdateConstraint<LengthRatioConstraint>((x) =>
      {
        // The box is read inside the lambda, at the moment UpdateConstraint runs it, within the
        // same event call.
        x.Ratio = ratioInput.Value;
      });
    }
  }
}
