/*
 * Lets the user view and edit the target angle of an angle constraint. The constructor builds two
 * name labels and a numeric box that shows degrees. ConstraintToUi fills these from a constraint.
 * Each edit is converted to radians and written back through UpdateConstraint, which records undo
 * and re-solves. Loading a value detaches the change handler first, so filling the box does not
 * write the value back.
 */
using ConstraintsUI.ConstraintsSDK;
using Eto.Forms;
using Rhino;
using Rhino.UI.Controls;

namespace ConstraintsUI
{
  public class AngleConstraintPanel : ConstraintPanel
  {
    private Label objectOneLabel;
    private Label objectTwoLabel;
    private Label targetAngleLabel;
    private NumericUpDownWithUnitParsing targetAngleInput;

    public AngleConstraintPanel()
    {
      objectOneLabel = new Label();
      objectTwoLabel = new Label();

      targetAngleLabel = new Label();
      targetAngleInput = new NumericUpDownWithUnitParsing(true);

      targetAngleInput.DecimalPlaces = 3;
      targetAngleInput.Suffix = "°";
      targetAngleInput.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.TextChanged;
      // Together with the maximum below, this keeps the value strictly between 0 and 360 degrees,
      // so a zero or full-turn angle cannot be entered.
      targetAngleInput.MinValue = 0.001;
      targetAngleInput.MaxValue = 359.999;
      targetAngleInput.ValueChanged += TargetAngleInput_ValueChanged;

#pragma warning disable 618 
      targetAngleLabel.Text = "Target angle: ";
#pragma warning restore 618

      var layout = new TableLayout { Padding = 2, Spacing = new Eto.Drawing.Size(5, 5) };

      layout.Rows.Add(
          new TableRow(
            objectOneLabel,
            objectTwoLabel
          )
      );

      layout.Rows.Add(
        new TableRow(
          targetAngleLabel,
          targetAngleInput
        )
      );

      layout.Rows.Add(null);

      Content = layout;
    }
    private void TargetAngleInput_ValueChanged(object sender, System.EventArgs e)
    {
      // The box holds degrees while the constraint stores radians; for example, an entry of 90
      // becomes about 1.5708.
      var targetAngle = RhinoMath.ToRadians(targetAngleInput.Value);

      UpdateConstraint<AngleConstraint>((angle) =>
      {
        angle.TargetAngle = targetAngle;
      });
    }

    protected override void ConstraintToUi(Constraint constraint)
    {
      if (constraint is AngleConstraint genericConstraint)
      {
        targetAngleInput.Enabled = true;

        objectOneLabel.Text = Utils.GetObjectName(genericConstraint.IdentifierOne.ObjectId, genericConstraint.DocSerialNumber);
        objectTwoLabel.Text = Utils.GetObjectName(genericConstraint.IdentifierTwo.ObjectId, genericConstraint.DocSerialNumber);

        // The stored radians are converted back to degrees for display, reversing the edit path.
        SetTargetAngleInput(RhinoMath.ToDegrees(genericConstraint.TargetAngle));
      }
      else
      {
        objectOneLabel.Text = "";
        objectTwoLabel.Text = "";
        // With no angle constraint, the box is disabled but keeps its last value.
        targetAngleInput.Enabled = false;
      }
    }

    private void SetTargetAngleInput(double targetAngle)
    {
      targetAngleInput.ValueChanged -= TargetAngleInput_ValueChanged;
      targetAngleInput.Value = targetAngle;
      targetAngleInput.ValueChanged += TargetAngleInput_ValueChanged;
    }
  }
}
