/*
 * Shows one language's name and initialization status as a list item. While the language is still
 * loading, a progress bar and message follow its status events. If loading ended in any state
 * other than ready, an error icon and a fixed message take the bar's place. The item subscribes
 * only while loading is incomplete, and it detaches on completion or in Dispose.
 */
using Eto.Forms;
using Rhino.Runtime.Code.Languages;
using RhinoCodePlugin.Editor.Controls;
using RhinoCodePlugin.Editor.Properties;

namespace RhinoCodePlugin.Editor.Panels;

class LanguageStatusItem : BaseListItem
{
  #region Properties

  public ILanguage Language { get; }

  public bool HasError { get; private set; }

  #endregion

  #region Private Members

  readonly Label _statusMessage;
  readonly ProgressBar _pbar;

  #endregion

  #region Ctor
  public LanguageStatusItem(ILanguage lang) : base(false)
  {
    _statusMessage = new Label();
    _pbar = new ProgressBar()
    {
      MaxValue = 100,
      Width = 400,
      Height = 6
    };

    Language = lang;
    // Progress is a fraction where 1 means finished, so an already finished language gets no
    // subscription at all.
    if (Language.Status.CurrentState.Progress == 1)
    {
      // is completed
      if (Language.Status.CurrentState is not LanguageReadyState)
        ShowError();
    }
    else
    {
      Language.Status.StatusChanged += LanguageStatusChanged;
      // The image slot only carries the error icon, so it stays hidden while loading is under way.
      _imageContainer.Visible = false;

      // Scales the fraction to the bar's 0–100 range; the cast truncates, so 0.425 shows as 42.
      _pbar.Value = (int)(Language.Status.CurrentState.Progress * 100);
      _statusMessage.Text = Language.Status.CurrentState.Message;
    }

    Content = new StackLayout
    {
      AlignLabels = true,
      HorizontalContentAlignment = HorizontalAlignment.Center,
      VerticalContentAlignment = VerticalAlignment.Top,
      Spacing = 6,
      Items =
      {
        new Label
        {
          Text = Language.Id.PrettyName
        },
        new StackLayout
        {
          Orientation = Orientation.Horizontal,
          AlignLabels = true,
          HorizontalContentAlignment = HorizontalAlignment.Center,
          VerticalContentAlignment = VerticalAlignment.Center,
          Items =
          {
            _imageContainer,
            _statusMessage
          }
        },
        _pbar,
      }
    };
  }
  #endregion

  #region Private Methods

  void LanguageStatusChanged(object sender, LanguageStatusChangedEventArgs e)
  {
    // On completion the handler detaches itself; a ready completion leaves the bar and message at
    // their last update.
    if (Language.Status.CurrentState.Progress == 1)
    {
      Language.Status.StatusChanged -= LanguageStatusChanged;
      if (Language.Status.CurrentState is not LanguageReadyState)
      {
        ShowError();
      }
    }
    else
    {
      _pbar.Value = (int)(Language.Status.CurrentState.Progress * 100);
      _statusMessage.Text = Language.Status.CurrentState.Message;
    }
  }

  void ShowError()
  {
    HasError = true;

    _pbar.Visible = !HasError;
    _imageContainer.Visible = HasError;
    _statusMessage.Text = "Error occured during initialization";
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      Language.Status.StatusChanged -= LanguageStatusChanged;
    }

    // call after, because this is what frees managed resources
    base.Dispose(disposing);
  }
  #endregion
}
