/*
 * Panel that shows the name of the object a vertical constraint applies to; any other constraint
 * clears the label.
 */
using ConstraintsUI.ConstraintsSDK;
using Eto.Drawing;
using Eto.Forms;

namespace ConstraintsUI
{
  class VerticalConstraintPanel : ConstraintPanel
  {
    Label objectNameLabel;

    public VerticalConstraintPanel()
    {
      objectNameLabel = new Label();

      var layout = new TableLayout { Padding = 2, Spacing = new Size(5, 5) };

      layout.Rows.Add(new TableRow(objectNameLabel));
      // The null row absorbs extra height so the label stays at the top.
      layout.Rows.Add(null);

      Content = layout;
    }

    protected override void ConstraintToUi(Constraint constraint)
    {
      if (constraint is VerticalConstraint vertical)
        objectNameLabel.Text = Utils.GetObjectName(vertical.Identifier.ObjectId, vertical.DocSerialNumber);
      else
        objectNameLabel.Text = "";
    }
  }
}
