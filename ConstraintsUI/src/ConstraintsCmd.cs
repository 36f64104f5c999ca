/*
 * Shows or hides the constraints panel. Run interactively, the command only opens the panel. In
 * any other run mode it offers a ShowPanel list of Yes, No and Toggle and applies each choice at
 * once. It keeps prompting until Enter ends it with success or Escape cancels it.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace ConstraintsUI
{
  public class ConstraintsCmd : Command
  {
    /// <summary>
    /// Stores the instance Rhino creates so that other code can reach the command through Instance.
    /// </summary>
    public ConstraintsCmd()
    {
      Instance = this;
    }

    public static ConstraintsCmd Instance { get; private set; }

    public override string EnglishName => "Constraints";

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (mode == RunMode.Interactive)
      {
        Panels.OpenPanel(typeof(ConstraintsPanel));
        return Rhino.Commands.Result.Success;
      }
      else
      {
        bool alreadyOpen = Panels.IsPanelVisible(typeof(ConstraintsPanel), false);

        var getOption = new GetOption();

        getOption.SetCommandPrompt("Choose constraints option");
        getOption.AcceptNothing(true);

        // The default shows the panel's current state: 0 (Yes) when it is already visible, 1 (No)
        // when it is not.
        int optionIndex = alreadyOpen ? 0 : 1;
        getOption.AddOptionList("ShowPanel", new string[] { "Yes", "No", "Toggle" }, optionIndex);


        while (true)
        {
          var res = getOption.Get();
          // Enter with no option picked ends the command and leaves the panel as it is now.
          if (res == GetResult.Nothing)
            return Rhino.Commands.Result.Success;
          if (res == GetResult.Cancel)
            return Rhino.Commands.Result.Cancel;

          if (res == GetResult.Option)
          {
            var option = getOption.Option();
            if (option != null)
              optionIndex = option.CurrentListOptionIndex;
            if (optionIndex == 0)
              Panels.OpenPanel(typeof(ConstraintsPanel));
            else if (optionIndex == 1)
              Panels.ClosePanel(typeof(ConstraintsPanel));
            else if (optionIndex == 2)
            {
              // alreadyOpen is read once, before the loop, so Toggle acts on the visibility found
              // when the command started.
              if (alreadyOpen)
                Panels.ClosePanel(typeof(ConstraintsPanel));
              else
                Panels.OpenPanel(typeof(ConstraintsPanel));
            }
          }
        }
      }
    }
  }
}
