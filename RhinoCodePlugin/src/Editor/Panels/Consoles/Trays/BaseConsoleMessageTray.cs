/*
 * Lists code diagnostics as selectable rows in a console tray. AddMessage wraps each diagnostic in
 * a MessageTrayListItem, gives it the current tray icon and calls ContentUpdated so HasContent
 * listeners refresh. Only diagnostics that have a target subscribe to selection, and selecting one
 * raises SelectionChanged with the tray type, code id and diagnostic. UpdateStyle fetches the icon
 * named by the subclass's TrayIconName and reapplies it to every existing row.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime.Code.Diagnostics;
using RhinoCodePlugin.Editor.Controls;
using Ed.Eto.Drawing;
using System.ComponentModel;

namespace RhinoCodePlugin.Editor.Panels.Consoles.Trays
{
  internal sealed class MessageTraySelectionChangedArgs : EventArgs
  {
    public MessageTraySelectionChangedArgs(ConsoleTray tray, MessageTrayListItem item)
    {
      TrayType = tray;
      CodeId = item.CodeId;
      Diagnostic = item.Diagnostic;
    }

    public ConsoleTray TrayType { get; }
    public Guid CodeId { get; }
    public Diagnostic Diagnostic { get; }
  }

  internal class MessageTrayListItem : BaseListItem
  {
    /// <summary>
    /// Rows made with this constructor carry Guid.Empty as their code id.
    /// </summary>
    public MessageTrayListItem(Diagnostic diag) : this(Guid.Empty, diag) { }
    public MessageTrayListItem(Guid codeId, Diagnostic diag)
    {
      // A diagnostic with message "x" and id E1 is named "x (E1)". With a target, a space and the
      // target's location are appended after that.
      if(diag.HasTarget)
        Name = $"{diag.Message} ({diag.Id}) {diag.Target.Location}";
      else Name = $"{diag.Message} ({diag.Id})";

      CodeId = codeId;
      Diagnostic = diag;

      Content = new TableLayout
      {
        Rows =
        {
          new TableRow
          {
            Cells =
            {
              _imageContainer,
              new Label
              {
                Text = Name,
                Height = 20,
                VerticalAlignment = VerticalAlignment.Top
              }
            }
          }
        }
      };
    }

    public Guid CodeId { get; set; }
    public Diagnostic Diagnostic { get; set; }
  }

  internal abstract class BaseConsoleMessageTray : BaseConsoleTray
  {
    Icon _itemIcon;

    public BaseConsoleMessageTray(RCECommands cmds) : base(cmds) { }

    public override bool HasContent => _trayItems.Items.Count > 0;

    /// <summary>
    /// Created in the field initialiser because InitPanel runs from the base constructor and places
    /// this list as the Content.
    /// </summary>
    protected BaseListBox<MessageTrayListItem> _trayItems = new BaseListBox<MessageTrayListItem>
    {
      BackgroundColor = Colors.Transparent
    };

    protected override void InitPanel(RCECommands cmds)
    {
      Content = _trayItems;
    }

    public event EventHandler<MessageTraySelectionChangedArgs> SelectionChanged;

    public void AddMessage(Rhino.Runtime.Code.Code code, Diagnostic diag)
    {
      // _itemIcon stays unset until UpdateStyle first runs, so rows added before then get no icon
      // until the next UpdateStyle.
      var item = new MessageTrayListItem(code.Id, diag)
      {
        Image = _itemIcon
      };

      // Rows without a target never raise SelectionChanged when selected.
      if (diag.HasTarget)
        item.Selected += OnMessageSelected;

      _trayItems.Items.Add(item);
      ContentUpdated();
    }

    public override void UpdateStyle(RCE rce)
    {
      var style = rce.ActiveStyle;
      _itemIcon = style.GetIcon(TrayIconName, RCEStyle.ImageType.Highlighted);

      foreach (var item in _trayItems.Items)
      {
        item.Image = _itemIcon;
      }

      BackgroundColor = style.ConsolesTrayDefaultBackgroundColor;
    }

    public override void ClearContents()
    {
      _trayItems.Items.Clear();
      ContentUpdated();
    }

    private void OnMessageSelected(object sender, EventArgs e)
    {
      if (sender is MessageTrayListItem item)
        SelectionChanged?.Invoke(this, new MessageTraySelectionChangedArgs(TrayType, item));
    }
  }
}
