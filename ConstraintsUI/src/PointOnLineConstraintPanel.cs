/*
 * Panel for a point-on-line constraint. It shows the line and point object names and edits the
 * constraint's line parameter with a slider from 0 to 1 at three decimals. ConstraintToUi loads
 * the constraint's values into the controls, and slider changes flow back through
 * UpdateConstraint.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Controls;
using Slider = Rhino.UI.Controls.Slider;
using ConstraintsUI.ConstraintsSDK;
using System.ComponentModel;

namespace ConstraintsUI
{
  class PointOnLineConstraintPanel : ConstraintPanel
  {
    Label parameterLabel;
    Slider parameterSlider;
    Label lineLabel;
    Label pointLabel;

    public PointOnLineConstraintPanel()
    {
      parameterLabel = new Label { Text = "Line parameter" };
      lineLabel = new Label();
      pointLabel = new Label();

      parameterSlider = new Slider(this, false) { MultipleValues = false };
      parameterSlider.SetMinMax(0.0, 1.0);
      parameterSlider.Decimals = 3;
      parameterSlider.DrawTextLabels = true;
      parameterSlider.Height = 25;

      var layout = new TableLayout { Padding = 2, Spacing = new Size(5, 5) };

      layout.Rows.Add(new TableRow(lineLabel, pointLabel));
      layout.Rows.Add(new TableRow(parameterLabel, parameterSlider));
      layout.Rows.Add(null);

      Content = layout;
    }

    protected override void ConstraintToUi(Constraint constraint)
    {
      if (constraint is PointOnLineConstraint pointOnLine)
      {
        lineLabel.Text = Utils.GetObjectName(pointOnLine.LineIdentifier.ObjectId, constraint.DocSerialNumber);
        pointLabel.Text = Utils.GetObjectName(pointOnLine.PointIdentifier.ObjectId, constraint.DocSerialNumber);

        // Detaching the handler while the value is set stops a freshly loaded constraint from
        // writing its own parameter back through UpdateConstraint. On the first call no handler is
        // attached yet, and removing it does nothing.
        parameterSlider.PropertyChanged -= ParameterSlider_PropertyChanged;
        parameterSlider.Value1 = pointOnLine.LineParameter;
        parameterSlider.PropertyChanged += ParameterSlider_PropertyChanged;
        parameterSlider.Enabled = true;
      }
      else
      {
        lineLabel.Text = "";
        pointLabel.Text = "";
        // A constraint of another type disables the slider until a point-on-line one is shown.
        parameterSlider.Enabled = false;
      }
    }

    private void ParameterSlider_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // A slider with no value makes no update.
      if(parameterSlider.Value1.HasValue)
      {
        double parameter = parameterSlider.Value1.Value;
        UpdateConstraint<PointOnLineConstraint>((x) =>
        {
          x.LineParameter = parameter;
        });
      }
    }
  }
}
