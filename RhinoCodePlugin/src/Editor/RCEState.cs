/*
 * Tracks the editor's open codes, the active one and the editor state, and mirrors the code list
 * and active index into the workspace state. On construction it rebuilds live codes from the
 * workspace's saved templates through their languages. It holds the state at NotSet until every
 * language reports full progress. Each code's edit, diagnostics and storage events are subscribed,
 * so the state returns to EditingCode and the title or text follow storage changes. Every state
 * assignment calls SetTrigger, and every active-code change raises the shared workspaces-changed
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RhinoCodePlugin.Editor.Properties;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlugin.Editor
{
  sealed class RCEState : RCE.RCEStatefulProperty
  {
    public enum State
    {
      NotSet = 0,
      Idling,
      EditingCode,
      RestoringCode,
      PlayingCode,
      PlayingForeverCode,
      DebuggingCode,
    }

    readonly List<Code> _codes = new List<Code>();
    State _state;
    int _activeCodeIndex = -1;
    readonly RhinoCodePlugin.Editor.Properties.State _wsState;

    internal RCEState(Workspace workspace)
    {
      _wsState = workspace.State;

      // Snapshot before Clear because the loop re-adds each recreated code to the same collection;
      // templates whose language is not found are dropped from the workspace.
      var prevCodeTemplates = _wsState.Codes.ToList();
      _wsState.Codes.Clear();
      foreach (var template in prevCodeTemplates)
      {
        // try to get the language of the template
        var language = RhinoCode.Languages.OfIdentity(template.LanguageId);
        if (language is object)
        {
          // create an actual code from the template
          var code = language.CreateCode(template);
          AddCodeAndSubscribe(code);
          AddCodeToWorkspace(code);
        }
      }

      // With no saved index the last restored code becomes active: three restored codes give index
      // 2, and none gives -1, meaning no active code.
      _activeCodeIndex = _wsState.ActiveCodeIndex ?? _wsState.Codes.Count - 1;

      // if languages are not registered
      var notRegisteredLanguages = RhinoCode.Languages.Where(l => l.Status.CurrentState.Progress != 1f);
      if (notRegisteredLanguages is object && notRegisteredLanguages.Any())
      {
        // wait for registering
        foreach (var language in notRegisteredLanguages)
          language.Status.StatusChanged += OnLanguageStatusChanged;

        CurrentState = State.NotSet;
      }
      // if any language is not ready
      else if (RhinoCode.Languages.Any(l => l.Status.CurrentState is not LanguageReadyState))
      {
        // stall
        CurrentState = State.NotSet;
      }
      else
      {
        CurrentState = _codes.Count > 0 ? State.EditingCode : State.Idling;
      }

      RCE.SharedStateChanged += OnStateChanged;
    }

    void OnStateChanged()
      => SetTrigger();

    public override void Dispose()
    {
      RCE.SharedStateChanged -= OnStateChanged;
      // Detaches from every language, not only those subscribed, since removing a handler that was
      // never attached does nothing.
      foreach (var language in RhinoCode.Languages)
        language.Status.StatusChanged -= OnLanguageStatusChanged;

      // Iterates the copy returned by Codes because RemoveCodeAndUnsubscribe removes from _codes
      // and disposes each code; the workspace list is left untouched.
      foreach (var code in Codes)
        RemoveCodeAndUnsubscribe(code);
    }

    #region Interface

    /// <summary>
    /// The setter calls SetTrigger even when the value is unchanged.
    /// </summary>
    public State CurrentState
    {
      get => _state;
      set
      {
        _state = value;
        SetTrigger();
      }
    }

    /// <summary>
    /// Returns a copy, so callers can change it without altering the tracked list.
    /// </summary>
    public List<Code> Codes
      => new List<Code>(_codes);

    /// <summary>
    /// Stages the code first; if an equal code is already tracked by IndexOf's equality, that
    /// tracked instance becomes active instead of adding a second entry.
    /// </summary>
    public void AddCode(Code code)
    {
      code.Stage();

      var newActiveCode = code;
      var codeIdx = _codes.IndexOf(code);
      if (codeIdx > -1)
      {
        newActiveCode = _codes.ElementAt(codeIdx);
      }
      else
      {
        _ = AddCodeAndSubscribe(code);
      }
      // Runs for duplicates too; the workspace keeps its codes in a set, so it holds each once.
      AddCodeToWorkspace(code);

      SetActiveCode(newActiveCode);

      // A code was just added or found, so the count is above zero and this ends in EditingCode.
      CurrentState = _codes.Count > 0 ? State.EditingCode : State.Idling;
    }
    /// <summary>
    /// Untracked codes are ignored. When the active code is removed, the code before it becomes
    /// active, else the one now at its old index, else none; removing active A from [A,B,C] leaves
    /// [B,C], index -1 yields null, so B becomes active.
    /// </summary>
    public void RemoveCode(Code code)
    {
      var activeCode = ActiveCode;

      var rmIdx = RemoveCodeAndUnsubscribe(code);
      if (rmIdx > -1)
      {
        RemoveCodeFromWorkspace(code);

        if (activeCode is object && activeCode == code)
        {
          Code nextCode = null;
          var prevCd = _codes.ElementAtOrDefault(rmIdx - 1);
          if (prevCd is object)
          {
            nextCode = prevCd;
          }
          else
          {
            var nextCd = _codes.ElementAtOrDefault(rmIdx);
            if (nextCd is object)
              nextCode = nextCd;
          }
          SetActiveCode(nextCode);
        }

        CurrentState = _codes.Count > 0 ? State.EditingCode : State.Idling;
      }
    }
    /// <summary>
    /// Moves only when the code with this ID currently sits at beforeIdx. The workspace list is
    /// rewritten in the new order and the active code is located again by identity; moving A from 0
    /// to 2 in [A,B,C] with C active gives [B,C,A] and active index 1.
    /// </summary>
    public void ReorderCode(Guid id, int beforeIdx, int afterIdx)
    {
      var activeCode = ActiveCode;

      var idx = _codes.FindIndex(c => c.Id == id);
      if (idx == beforeIdx)
      {
        var code = _codes[beforeIdx];
        _codes.RemoveAt(beforeIdx);
        _codes.Insert(afterIdx, code);

        SetWorkspaceCodes(_codes);
        SetActiveCode(activeCode);
      }
    }

    // Note - these set the code *not* the index!
    public Code ActiveCode
    {
      // An out-of-range index, including -1, yields null.
      get => _codes.ElementAtOrDefault(_activeCodeIndex);
      set
      {
        SetActiveCode(value);

        CurrentState = _codes.Count > 0 ? State.EditingCode : State.Idling;
      }
    }

    #endregion Interface

    #region Subs

    /// <summary>
    /// Returns the index of the new code, which is the last position.
    /// </summary>
    int AddCodeAndSubscribe(Code code)
    {
      _codes.Add(code);
      SubscribeCode(code);
      return _codes.Count - 1;
    }

    void SubscribeCode(Code code)
    {
      code.StorageSet += OnCodeStorageSet;
      code.DiagnosticsSet += OnCodeDiagsSet;
      code.Text.TextChanged += OnCodeEdited;

      // Storage events are subscribed only when StoredStatus is above None, and UnsubscribeCode
      // applies the same test.
      if (code.StoredStatus > Code.StorageStatus.None)
        SubscribeCodeStorage(code.Storage);
    }
    void SubscribeCodeStorage(IStorage storage)
    {
      storage.StorageStateChanged += OnCodeStorageChanged;
      storage.StorageLoaded += OnCodeStorageChanged;
      storage.StorageStored += OnCodeStorageChanged;
      storage.StorageRenamed += OnCodeStorageChanged;
      storage.StorageDeleted += OnCodeStorageChanged;
    }

    void AddCodeToWorkspace(Code code)
      => _wsState.Codes.Add(code);

    int RemoveCodeAndUnsubscribe(Code code)
    {
      var idx = _codes.IndexOf(code);
      if (idx > -1)
      {
        _ = _codes.Remove(code);
        UnsubscribeCode(code);
        code.Dispose();
        return idx;
      }
      return -1;
    }
    void UnsubscribeCode(Code code)
    {
      code.StorageSet -= OnCodeStorageSet;
      code.DiagnosticsSet -= OnCodeDiagsSet;
      code.Text.TextChanged -= OnCodeEdited;

      if (code.StoredStatus > Code.StorageStatus.None)
        UnsubscribeCodeStorage(code.Storage);
    }
    void UnsubscribeCodeStorage(IStorage storage)
    {
      storage.StorageStateChanged -= OnCodeStorageChanged;
      storage.StorageLoaded -= OnCodeStorageChanged;
      storage.StorageStored -= OnCodeStorageChanged;
      storage.StorageRenamed -= OnCodeStorageChanged;
      storage.StorageDeleted -= OnCodeStorageChanged;
    }
    void RemoveCodeFromWorkspace(Code code)
      => _ = _wsState.Codes.Remove(code);

    void SetWorkspaceCodes(List<Code> codes)
    {
      _wsState.Codes.Clear();
      foreach (var c in codes)
        _wsState.Codes.Add(c);
    }

    /// <summary>
    /// A code not in _codes gives IndexOf -1, the same as passing null. Every call writes the index
    /// to the workspace state and raises the shared workspaces-changed notification.
    /// </summary>
    void SetActiveCode(Code code)
    {
      if (code is object)
        _activeCodeIndex = _codes.IndexOf(code);
      else
        _activeCodeIndex = -1;

      _wsState.ActiveCodeIndex = _activeCodeIndex;

      RCE.OnSharedWorkspacesChanged(true);
    }

    void OnCodeEdited(object sender, Code.CodeEventArgs e)
      => CurrentState = State.EditingCode;
    void OnCodeDiagsSet(object sender, Code.CodeDiagnosticsSetEventArgs e)
      => CurrentState = State.EditingCode;
    /// <summary>
    /// On a storage swap, handlers move from the previous storage to the new one so events from the
    /// old one stop; the code then becomes active.
    /// </summary>
    void OnCodeStorageSet(object sender, Code.CodeStorageSetEventArgs e)
    {
      var c = (Code)sender;
      if (c.StoredStatus > Code.StorageStatus.None)
      {
        var prev = e.Previous;
        if (prev is object)
          UnsubscribeCodeStorage(prev);
        SubscribeCodeStorage(c.Storage);
      }

      SetActiveCode(c);
    }

    /// <summary>
    /// Finds the tracked code bound to the storage that raised the event. Load and store return to
    /// EditingCode, rename copies the storage title to the code, a state change reloads the text
    /// from the storage data, and delete does nothing.
    /// </summary>
    void OnCodeStorageChanged(object sender, StorageEventArgs e)
    {
      var s = (IStorage)sender;
      var code = _codes.Find(c => c.StoredStatus > Code.StorageStatus.None && c.Storage == s);
      if (code is object)
      {
        if (e is StorageLoadedEventArgs or StorageStoredEventArgs)
          CurrentState = State.EditingCode;
        else if (e is StorageDeletedEventArgs) { }
        else if (e is StorageRenamedEventArgs)
          code.Title = s.Title;
        else if (e is StorageStateChangedEventArgs)
          code.Text.Update(s.Data);
      }
    }

    /// <summary>
    /// Each language detaches itself once it reaches full progress, and the state leaves NotSet
    /// only when the last one finishes.
    /// </summary>
    void OnLanguageStatusChanged(object sender, EventArgs args)
    {
      if (sender is ILanguage language)
      {
        if (language.Status.CurrentState.Progress == 1f)
        {
          language.Status.StatusChanged -= OnLanguageStatusChanged;

          // if all languages are registered
          if (RhinoCode.Languages.All(l => l.Status.CurrentState.Progress == 1f))
            CurrentState = _codes.Count > 0 ? State.EditingCode : State.Idling;
        }
      }
    }

    #endregion Subs
  }
}
