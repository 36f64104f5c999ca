/*
 * Shows the object a length constraint applies to and lets the user edit its target length. Edits
 * pass straight to UpdateConstraint, which wraps the change in an undo record and re-solves the
 * constraints. Values loaded from the constraint are set with the change handler detached, so
 * displaying them does not trigger a write. The box is disabled when the panel holds any other
 * constraint type.
 */
using ConstraintsUI.ConstraintsSDK;
using Eto.Forms;
using Rhino.UI.Controls;

namespace ConstraintsUI
{
  public class LengthConstraintPanel : ConstraintPanel
  {
    private Label objectNameLabel;
    private Label targetLengthLabel;
    private NumericUpDownWithUnitParsing targetLengthInput;

    public LengthConstraintPanel()
    {
      objectNameLabel = new Label();

      targetLengthLabel = new Label();
      targetLengthInput = new NumericUpDownWithUnitParsing(true);

      targetLengthInput.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.TextChanged;
      targetLengthInput.DecimalPlaces = 3;
      targetLengthInput.ValueChanged += this.TargetLengthInput_ValueChanged;
      // Only a lower bound is set, so any length of at least 0.001 is accepted.
      targetLengthInput.MinValue = .001;

#pragma warning disable 618
      targetLengthLabel.Text = "Target length: ";
#pragma warning restore 618

      var layout = new TableLayout { Padding = 2, Spacing = new Eto.Drawing.Size(5, 5) };

      // The empty second cell keeps the name in the first column, aligned with the label in the
      // row below.
      layout.Rows.Add(
          new TableRow(
            objectNameLabel,
            null
          )
      );

      layout.Rows.Add(
        new TableRow(
          targetLengthLabel,
          targetLengthInput
        )
      );

      layout.Rows.Add(null);

      Content = layout;
    }

    private void TargetLengthInput_ValueChanged(object sender, System.EventArgs e)
    {
      // Unlike in the angle panel, the value is passed on without any conversion.
      var targetLength = targetLengthInput.Value;

      UpdateConstraint<LengthConstraint>((length) =>
      {
        length.TargetLength = targetLength;
      });
    }

    protected override void ConstraintToUi(Constraint constraint)
    {
      if (constraint is LengthConstraint genericConstraint)
      {
        targetLengthInput.Enabled = true;

        objectNameLabel.Text = Utils.GetObjectName(genericConstraint.Identifier.ObjectId, genericConstraint.DocSerialNumber);

        SetTargetLengthInput(genericConstraint.TargetLength);
      }
      else
      {
        objectNameLabel.Text = "";
        targetLengthInput.Enabled = false;
      }
    }

    private void SetTargetLengthInput(double targetLength)
    {
      targetLengthInput.ValueChanged -= TargetLengthInput_ValueChanged;
      targetLengthInput.Value = targetLength;
      targetLengthInput.ValueChanged += TargetLengthInput_ValueChanged;
    }
  }
}
