/*
 * Panel for an on-line constraint. It shows the constrained object's name, and its Set line button
 * lets the user pick a new line that is written into the constraint through UpdateConstraint.
 */
using Eto.Drawing;
using Eto.Forms;
using ConstraintsUI.ConstraintsSDK;
using Rhino.Input;

namespace ConstraintsUI
{
  class OnLineConstraintPanel : ConstraintPanel
  {
    Label objectNameLabel;
    Button setLineButton;

    public OnLineConstraintPanel()
    {
      objectNameLabel = new Label();
      setLineButton = new Button { Text = "Set line" };
      setLineButton.Click += SetLineButton_Click;

      var layout = new TableLayout { Padding = 2, Spacing = new Size(5, 5) };

      layout.Rows.Add(new TableRow(objectNameLabel));
      layout.Rows.Add(new TableRow(setLineButton));
      layout.Rows.Add(null);

      Content = layout;
    }

    void SetLineButton_Click(object sender, System.EventArgs e)
    {
      // A cancelled or failed line pick leaves the constraint unchanged.
      if(RhinoGet.GetLine(out var line) == Rhino.Commands.Result.Success)
      {
        UpdateConstraint<OnLineConstraint>((x) =>
        {
          x.Line = line;
        });
      }
    }

    protected override void ConstraintToUi(Constraint constraint)
    {
      if (constraint is OnLineConstraint onLine)
        objectNameLabel.Text = Utils.GetObjectName(onLine.Identifier.ObjectId, onLine.DocSerialNumber);
      else
        objectNameLabel.Text = "";
    }
  }
}
