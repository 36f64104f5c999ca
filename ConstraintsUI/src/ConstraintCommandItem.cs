/*
 * Plain data holder that pairs a command name with its icon, display name and tooltip.
 */
using Eto.Drawing;

namespace ConstraintsUI
{
  public class ConstraintCommandItem
  {
    public Image Icon;
    public string Name = "";
    public string CommandName = "";
    public string Tooltip = "";
  }
}
