/*
 * Panel that shows the name of the object a horizontal constraint applies to; any other constraint
 * clears the label.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Controls;
using ConstraintsUI.ConstraintsSDK;

namespace ConstraintsUI
{
  class HorizontalConstraintPanel : ConstraintPanel
  {
    Label objectNameLabel;

    public HorizontalConstraintPanel()
    {
      objectNameLabel = new Label();

      var layout = new TableLayout { Padding = 2, Spacing = new Size(5, 5) };

      layout.Rows.Add(new TableRow(objectNameLabel));
      // The null row takes the spare height so the label stays at the top.
      layout.Rows.Add(null);

      Content = layout;
    }

    protected override void ConstraintToUi(Constraint constraint)
    {
      if (constraint is HorizontalConstraint horizontal)
        objectNameLabel.Text = Utils.GetObjectName(horizontal.Identifier.ObjectId, horizontal.DocSerialNumber);
      else
        objectNameLabel.Text = "";

    }
  }
}
