/*
 * Eto panel with an empty virtual Refresh that subclasses override.
 */
using Eto.Forms;

namespace ConstraintsUI
{
  public class ConstraintPanelBase : Panel
  {
    public virtual void Refresh()
    {
    }
  }
}
