/*
 * Builds the editor's welcome screen: a logo, a welcome text with a forum link and a hidden
 * release-notes link, and a lower utility area. That area shows either languages that are not yet
 * ready or a list of recent workspaces. UpdateState picks which of the two fills it from the
 * editor's state, and UpdateStyle caches icons that items created later pick up. On the first
 * Shown event the panel asks each pending language question in a message box. It also searches the
 * forum for release notes matching the plugin version, and a match reveals the link. Workspace
 * items route select, rename and delete to the editor's commands, and the list rebuilds when
 * shared workspaces change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;

using RhinoCodePlugin.Editor.Attributes;
using RhinoCodePlugin.Editor.Commands;
using RhinoCodePlugin.Editor.Controls;
using RhinoCodePlugin.Extensions;
using RhinoCodePlugin.Editor.Properties;

namespace RhinoCodePlugin.Editor.Panels;

/// <summary>
/// CodeEditor welcome panel.
/// </summary>
[Style("rhino.runtime.code.editor.panels.welcome")]
class WelcomePanel : BasePanel, IStatedControl
{
  #region Types

  /// <summary>
  /// Discourse post info type.
  /// </summary>
  struct DiscoursePostInfo
  {
    static readonly Regex s_versionFinder = new Regex(@"Release Notes \((?<version>\d+\.\d+\.\d+(\.\d+)?)\)");

    /// <summary>
    /// Gets or sets the unique Discourse id.
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets the posts' name.
    /// </summary>
    /// <remarks>This may be the same value as the user's name.</remarks>
    [JsonPropertyName("name")]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the unique Discourse username.
    /// </summary>
    [JsonPropertyName("username")]
    public string UserName { get; set; }

    /// <summary>
    /// Gets or sets a url for the avatar image associated with this user.
    /// </summary>
    [JsonPropertyName("avatar_template")]
    public string AvatarTemplate { get; set; }

    /// <summary>
    /// Gets or sets the unique date of topic creation.
    /// </summary>
    [JsonPropertyName("created_at")]
    public string CreatedAt { get; set; }

    /// <summary>
    /// Gets or sets the number of likes.
    /// </summary>
    [JsonPropertyName("like_count")]
    public int LikeCount { get; set; }

    /// <summary>
    /// Gets or sets a value indicting excerpt from the body of the topic.
    /// </summary>
    [JsonPropertyName("blurb")]
    public string Blurb { get; set; }

    /// <summary>
    /// Gets or sets a value indicating the post's post number.
    /// </summary>
    [JsonPropertyName("post_number")]
    public int PostNumber { get; set; }

    /// <summary>
    /// Gets or sets a value indicating the post's topic id.
    /// </summary>
    [JsonPropertyName("topic_id")]
    public int TopicId { get; set; }

    /// <summary>
    /// Gets a value indicating the release url.
    /// </summary>
    public string ReleaseUrl => $"https://discourse.example/t/{TopicId}/{PostNumber}";

    /// <summary>
    /// Gets a value indicating the release version.
    /// </summary>
    public Version ReleaseVersion
    {
      // Parsed on each access rather than stored; a blurb without the heading gives null, which
      // CheckUpdates uses to drop the post.
      get
      {
        var match = s_versionFinder.Match(Blurb);
        if (match.Success)
          return new Version(match.Groups["version"].Value);

        return null;
      }
    }
  }

  /// <summary>
  /// Discourse search results
  /// </summary>
  struct DiscourseSearchResults
  {
    /// <summary>
    /// Gets or sets a list of posts.
    /// </summary>
    [JsonPropertyName("posts")]
    public List<DiscoursePostInfo> Posts { get; set; }
  }

  #endregion

  #region Private Members

  readonly OpenRhinoCodeLogsCommand _openLogsCmd;
  readonly LinkButton _openLogs;

  readonly OpenWorkspaceCommand _openWorkspaceCmd;
  readonly RenameWorkspaceCommand _renameWorkspaceCmd;
  readonly DeleteWorkspaceCommand _deleteWorkspaceCmd;

  /// <summary>
  /// Question states gathered by InitLanguageStatusPanel, each listed once, and asked in RunQueries
  /// when the panel is first shown.
  /// </summary>
  private readonly List<ILanguageWaitState> _queries;

  // Controls that InitPanel lays out are created here, since it runs from the base constructor.
  readonly Panel _rhinocodeIconBox = new Panel { };

  /// <summary>
  /// Cached by UpdateStyle so items created later use the current style's icons; null until
  /// UpdateStyle has run.
  /// </summary>
  Icon _languageStatusIcon;
  Icon _workspaceIcon;

  StackLayout _welcomeMessagePanel;
  readonly LinkButton _forumLink = new LinkButton { Text = "Serengeti Forum", };
  readonly StackLayout _releaseNotes = new StackLayout
  {
    Orientation = Orientation.Horizontal,
    HorizontalContentAlignment = HorizontalAlignment.Center,
    VerticalContentAlignment = VerticalAlignment.Center,
    Visible = false,
    Items = {
      new Label { Text = "See recent changes on " },
      new LinkButton { Text = "Release Notes" }
    }
  };
  /// <summary>
  /// Backing value for ReleaseNotes; set it through the property so the link row's visibility
  /// follows it.
  /// </summary>
  string _releaseNotesUrl;
  readonly Panel _utilityPanel = new Panel { Height = RCEStyle.MinWelcomeLowerPanelHeight };
  readonly StackLayout _languageStatusPanel;
  StackLayout _workspacePanel;
  readonly BaseListBox<WorkspaceItem> _workspaceSelector = new BaseListBox<WorkspaceItem>
  {
    Height = RCEStyle.MinWelcomeLowerPanelHeight - 30
  };

  #endregion

  #region Ctor

  /// <summary>
  /// Initializes a new instance of the <see cref="WelcomePanel"/> class.
  /// </summary>
  public WelcomePanel(RCECommands cmds) : base(cmds)
  {
    _openLogs = new LinkButton { Text = "View Logs", };
    _queries = [];

    _languageStatusPanel = new StackLayout
    {
      AlignLabels = true,
      HorizontalContentAlignment = HorizontalAlignment.Center,
      VerticalContentAlignment = VerticalAlignment.Center,
      Height = RCEStyle.MinWelcomeLowerPanelHeight,
    };

    // init commands
    _openLogsCmd = cmds.Find<OpenRhinoCodeLogsCommand>() as OpenRhinoCodeLogsCommand;
    _openLogs.Click += (s, e) => _openLogsCmd.Execute();

    _openWorkspaceCmd = cmds.Find<OpenWorkspaceCommand>() as OpenWorkspaceCommand;
    _renameWorkspaceCmd = cmds.Find<RenameWorkspaceCommand>() as RenameWorkspaceCommand;
    _deleteWorkspaceCmd = cmds.Find<DeleteWorkspaceCommand>() as DeleteWorkspaceCommand;

    // init welcome work
    Shown += OnWelcome;

    // The event is reached through the type, so Dispose removes this handler to stop a disposed
    // panel from being kept reachable and rebuilt through it.
    RCE.SharedWorkspacesChanged += OnWorkspacesChanged;
  }

  #endregion

  #region Public Methods

  /// <inheritdoc/>
  void IStatedControl.UpdateState(RCE rce)
  {
    // Only two states change the utility area: NotSet shows language status, and Idling swaps in
    // recent workspaces without the one this editor has open. Other states leave the area as it
    // is.
    switch (rce.ActiveState.CurrentState)
    {
      case RCEState.State.NotSet:
        InitLanguageStatusPanel();
        break;
      case RCEState.State.Idling:
        InitWorkspacesPanel(rce.Id);
        break;
    }
  }

  /// <inheritdoc/>
  public override void UpdateStyle(RCE rce)
  {
    var style = rce.ActiveStyle;
    BackgroundColor = style.FieldColor;

    _rhinocodeIconBox.Content = style.GetIcon("RhinoCode.png", RCEStyle.ImageType.Default);
    _languageStatusIcon = style.GetIcon("ErrorButton.png", RCEStyle.ImageType.Highlighted);
    // Items already in the panels were created with the previous icon, so they are updated here
    // directly.
    foreach (var item in _languageStatusPanel.Items
      .Select(x => x.Control)
      .OfType<LanguageStatusItem>())
    {
      item.Image = _languageStatusIcon;
    }

    _workspaceIcon = style.GetIcon("OpenButton.png", RCEStyle.ImageType.Default);
    foreach (var item in _workspaceSelector.Items)
    {
      item.Image = _workspaceIcon;
    }
  }

  #endregion

  #region RCEPanel Overrides

  /// <inheritdoc/>
  protected override void InitPanel(RCECommands cmds)
  {
    // The release-notes link is the second item of _releaseNotes, hence the index and cast.
    _forumLink.Click += OnOpenForumClicked;
    ((LinkButton)_releaseNotes.Items[1].Control).Click += OnOpenReleaseNotesClicked;

    _welcomeMessagePanel = new StackLayout
    {
      Items =
      {
         new Label
        {
          Text = "Welcome!",
          Font = SystemFonts.Default(14)
        },
        new Label
        {
          Text = "\r\nThis code editor is under active development, so things can change\r\nquite a lot and bugs might be very annoying. Sorry for that!\r\n\r\nWe'd love to hear feedback on your experience using this code editor\r\nand features you might want to have. Please reach out at\r\n                "
        },
        _forumLink,
        new Panel { Height = 20 },
        new Panel
        {
          Height = 30,
          Content = _releaseNotes,
        }
      },
      AlignLabels = true,
      HorizontalContentAlignment = HorizontalAlignment.Center,
      VerticalContentAlignment = VerticalAlignment.Center,
    };

    _workspacePanel = new StackLayout
    {
      Items =
      {
        new Label
        {
          Text = "Recent Workspaces",
          Font = SystemFonts.Default(12)
        },
        new TableLayout
        {
          Rows =
          {
            new TableRow
            {
              Cells =
              {
                new Panel { Width = 1, BackgroundColor = SystemColors.DisabledText },
                _workspaceSelector,
                new Panel { Width = 1, BackgroundColor = SystemColors.DisabledText },
              }
            },
          },
          Spacing = new Size(10, 10),
        }
      },
      Spacing = 10,
      AlignLabels = true,
      HorizontalContentAlignment = HorizontalAlignment.Center,
      VerticalContentAlignment = VerticalAlignment.Center,
    };

    // Empty rows with ScaleHeight above and below take the spare height, keeping the content
    // vertically centred.
    Content = new TableLayout
    {
      Rows =
      {
        // vertical scaler
        new TableRow { ScaleHeight = true },
        new TableRow
        {
          Cells = {
            _rhinocodeIconBox
          }
        },
        new Panel { Height = 50 },
        new TableRow
        {
          Cells =
          {
            new TableCell
            {
              Control = _welcomeMessagePanel,
              ScaleWidth = true,
            }
          }
        },
        new Panel { Height = 50 },
        new TableRow
        {
          Cells =
          {
            new TableLayout
            {
              Rows =
              {
                new TableRow
                {
                  Cells =
                  {
                    null,
                    _utilityPanel,
                    null
                  }
                }
              }
            }
          }
        },
        // vertical scaler
        new TableRow { ScaleHeight = true },
      }
    };
  }

  void OnWelcome(object sender, EventArgs e)
  {
    // Detached first so the questions and the update check run once per panel, not on every show.
    Shown -= OnWelcome;

    RunQueries();

    CheckUpdates();
  }

  void RunQueries()
  {
    foreach (var query in _queries)
    {
      if (query is LanguageWaitQuestionState question)
      {
        // post using Async because the application.iteration messes with Grasshopper
        // and it crashes. Use invoke later instead of a loop
        Application.Instance.AsyncInvoke(() =>
        {
          // Each question is posted as its own call, so several questions appear as consecutive
          // modal boxes; Clear receives true only for a Yes answer.
          DialogResult result = MessageBox.Show(this, question.Message,
            MessageBoxButtons.YesNo, MessageBoxType.Question, MessageBoxDefaultButton.Yes);
          question.Clear(DialogResult.Yes == result);
        });
      }
    }
  }

  string ReleaseNotes
  {
    get => _releaseNotesUrl;
    set
    {
      _releaseNotesUrl = value;
      // A null or empty value hides the whole "See recent changes" row, and any other value shows
      // it.
      _releaseNotes.Visible = !string.IsNullOrEmpty(_releaseNotesUrl);
    }
  }

  /// <summary>
  /// The method is async void, so no caller can observe its exceptions; every failure is caught and
  /// handled inside.
  /// </summary>
  async void CheckUpdates()
  {
    // Get release Version
    var uri = "https://discourse.example/search/query?term=Release Notes&type_filter=topic&search_context[type]=topic&search_context[id]=128353";
    try
    {
      // The one-second timeout stops a slow or unreachable forum from holding the check open; a
      // timeout throws into the catch below.
      using var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(1000) };
      using var request = new HttpRequestMessage(HttpMethod.Get, uri);
      request.Headers.Add("Accept", "application/json");
      var response = await client.SendAsync(request);
      var jsonResponse = await response.Content.ReadAsStringAsync();
      var searchResponse = JsonSerializer.Deserialize<DiscourseSearchResults>(jsonResponse);
      // Keeps posts whose blurb carries a release version and takes the highest one, for example
      // 1.2.4 over 1.2.3.9.
      var releaseInfo = searchResponse.Posts
        .Where(pi => pi.ReleaseVersion is not null)
        .OrderByDescending(pi => pi.ReleaseVersion)
        .FirstOrDefault();

      if (new Version(releaseInfo.ReleaseVersion.Major, releaseInfo.ReleaseVersion.Minor, releaseInfo.ReleaseVersion.Build) == new Version(RhinoCodeCmdPlugIn.PluginVersion.Major, RhinoCodeCmdPlugIn.PluginVersion.Minor, RhinoCodeCmdPlugIn.PluginVersion.Build))
      {
        ReleaseNotes = releaseInfo.ReleaseUrl;
        RhinoCode.Logger.Info($"Release notes {releaseInfo.ReleaseVersion} found at {releaseInfo.ReleaseUrl}");
      }
      else
      {
        RhinoCode.Logger.Info($"Latest release notes {releaseInfo.ReleaseVersion} " +
          $"does not match {RhinoCodeCmdPlugIn.PluginVersion}");
      }
    }
    catch (Exception ex)
    {
      // Any failure in the request, the JSON parsing or the comparison ends here and hides the
      // link.
      RhinoCode.Logger.Error("Failed getting release notes | " + ex.Message);
      ReleaseNotes = null;
    }
  }

  void OnOpenForumClicked(object sender, EventArgs e)
  {
    RCE.OpenUrl("https://discourse.example/t/rhino-code-editor-wip/128353");
  }

  void OnOpenReleaseNotesClicked(object sender, EventArgs e)
  {
    // Opens whatever URL CheckUpdates stored; the link is visible only when that value is
    // non-empty.
    RCE.OpenUrl(ReleaseNotes);
  }

  void ClearUtilityPanel()
  {
    // Only hides the area; its content stays assigned until the next Init call replaces it.
    _utilityPanel.Visible = false;
  }

  void InitLanguageStatusPanel()
  {
    // Old status items are disposed before fresh ones are built, so earlier items stop listening
    // to language status events.
    ClearLanguageStatusItems();

    // add items
    var nonReadyLanguages = RhinoCode.Languages.Query()
      .Where(l => l.Status.CurrentState is not LanguageReadyState);
    foreach (var lang in nonReadyLanguages)
    {
      // check the languages current state
      if (lang.Status.CurrentState is LanguageWaitQuestionState question && !_queries.Contains(question))
      {
        // A language can remain in the same question state across several calls, and the Contains
        // check keeps that question listed once.
        _queries.Add(question);
      }

      _languageStatusPanel.Items.Add(new LanguageStatusItem(lang)
      {
        Image = _languageStatusIcon,
      });
    }

    // add items
    _languageStatusPanel.Items.Add(_openLogs);

    // update panel
    if (_languageStatusPanel.Items.Any())
    {
      // The utility area holds one layout at a time; this replaces the workspace list if it was
      // shown.
      _utilityPanel.Content = _languageStatusPanel;
      _utilityPanel.Visible = true;
    }
    else
    {
      ClearUtilityPanel();
    }
  }

  void InitWorkspacesPanel(Guid workspaceId)
  {
    var workspaces = RCE.GetWorkspaces();

    // filter
    var list = workspaces.Where(w => !string.IsNullOrEmpty(w.Title)).ToList();
    // Titled workspaces come first in their original order, followed by untitled ones.
    list.AddRange(workspaces.Where(w => string.IsNullOrEmpty(w.Title)));
    // With Guid.Empty, as OnWorkspacesChanged passes, only workspaces whose id is empty are
    // dropped.
    list = [.. list.Where(ws => ws.Id != workspaceId)];

    // add items
    ClearWorkspaceItems();
    // The selector is cleared first, so an empty result leaves no stale items, only a hidden area.
    if (list.Any())
    {
      foreach (var ws in list)
      {
        var item = new WorkspaceItem(ws)
        {
          Image = _workspaceIcon
        };
        item.Selected += OnWorkspaceSelected;
        item.Renamed += OnWorkspaceRenamed;
        item.Deleted += OnWorkspaceDeleted;
        _workspaceSelector.Items.Add(item);
      }

      // update panel
      _utilityPanel.Content = _workspacePanel;
      _utilityPanel.Visible = true;
    }
    else
    {
      ClearUtilityPanel();
    }
  }

  void OnWorkspacesChanged()
  {
    InitWorkspacesPanel(Guid.Empty);
  }

  void OnWorkspaceSelected(object sender, EventArgs e)
  {
    // The sender is the WorkspaceItem this handler was attached to in InitWorkspacesPanel.
    var item = (WorkspaceItem)sender;
    _openWorkspaceCmd.Execute(new OpenWorkspaceCommand.OpenWorkspaceArgs(item.Workspace));
  }

  void OnWorkspaceRenamed(object sender, EventArgs e)
  {
    var item = (WorkspaceItem)sender;
    // Passes the item's current Name as the new name for its workspace.
    _renameWorkspaceCmd.Execute(new RenameWorkspaceCommand.RenameWorkspaceArgs(item.Workspace, item.Name));
  }

  void OnWorkspaceDeleted(object sender, EventArgs e)
  {
    var item = (WorkspaceItem)sender;
    _deleteWorkspaceCmd.Execute(new DeleteWorkspaceCommand.DeleteWorkspaceArgs(item.Workspace));
  }

  void ClearLanguageStatusItems()
  {
    // Copied with ToList before disposing so the panel's items aren't enumerated while being torn
    // down. The logs link isn't a LanguageStatusItem, so it is only removed from the panel, not
    // disposed.
    var items = _languageStatusPanel.Items
      .Select(x => x.Control)
      .OfType<LanguageStatusItem>()
      .ToList();

    foreach (var item in items)
    {
      item.Dispose();
    }

    _languageStatusPanel.Items.Clear();
  }

  void ClearWorkspaceItems()
  {
    _workspaceSelector.Items.Clear();
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      // Unhooked before the base call, which frees the managed resources.
      RCE.SharedWorkspacesChanged -= OnWorkspacesChanged;
    }

    // call after, because this is what frees managed resources
    base.Dispose(disposing);
  }
  #endregion
}
