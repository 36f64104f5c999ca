/*
 * Lets the user view and change the display color of one constraint set, which is found by id in a
 * given document. Refresh reads the set's color into the picker while the change handler is
 * detached. Picking a color looks the set up again and writes the color back, doing nothing if the
 * id no longer resolves.
 */
using System;
using System.Drawing;
using ConstraintsUI.ConstraintsSDK;
using Eto.Forms;
using Rhino.UI;

namespace ConstraintsUI
{
  public class ConstraintSetPanel : ConstraintPanelBase
  {

    Guid constraintsId = Guid.Empty;
    uint docSerialNumber;

    ColorPicker picker = new ColorPicker();
    Label colorLabel = new Label { Text = "Display color" };

    public ConstraintSetPanel(Guid constraintsId, uint docSerialNumber)
    {
      this.constraintsId = constraintsId;
      this.docSerialNumber = docSerialNumber;

      var layout = new TableLayout();

      layout.Rows.Add(new TableRow(colorLabel, null, picker));

      layout.Rows.Add(null);

      Content = layout;

      Refresh();
    }

    public override void Refresh()
    {
      // Need to disable the event callbacks here so we don't write back the color
      // that the user just set
      picker.ValueChanged -= Picker_ValueChanged;

      var documentConstraints = new DocumentConstraints(docSerialNumber);

      var constraints = documentConstraints.ConstraintsFromId(constraintsId);

      if (constraints != null)
      {
        picker.Value = constraints.Color.ToEto();
      }

      picker.ValueChanged += Picker_ValueChanged;
    }

    private void Picker_ValueChanged(object sender, System.EventArgs e)
    {
      var documentConstraints = new DocumentConstraints(docSerialNumber);

      var constraints = documentConstraints.ConstraintsFromId(constraintsId);

      if (constraints != null)
      {
        // Converts the Eto color to a System.Drawing color through its packed ARGB value.
        constraints.Color = Color.FromArgb(picker.Value.ToArgb());
      }
    }
  }
}
