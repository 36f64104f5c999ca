/*
 * Holds editor feature flags, all true by default; the workspace constructor also forwards shared
 * option changes as a trigger until Dispose.
 */
namespace RhinoCodePlugin.Editor
{
  using RhinoCodePlugin.Editor.Properties;

  sealed class RCEOptions : RCE.RCEStatefulProperty
  {
    public bool AllowPreferences { get; set; } = true;
    public bool AllowBrowse { get; set; } = true;
    public bool AllowCodeMenu { get; set; } = true;
    public bool AllowLanguageOptions { get; set; } = true;

    public RCEOptions() { }
    public RCEOptions(Workspace b)
      => RCE.SharedOptionsChanged += OnOptionsChanged;

    void OnOptionsChanged()
      => SetTrigger();

    public override void Dispose()
      => RCE.SharedOptionsChanged -= OnOptionsChanged;
  }
}
