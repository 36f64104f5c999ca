// The drop target's jobs as native code drives them: native code calls the static hooks with a drop
// target id, and the hooks turn the Win32 key state and drop effects into WinForms values for the
// target's handlers. The tests play native code: a target is registered under an id as its
// constructor would after the native target was made (that call needs the host's native library),
// and the hooks are called as native code calls them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using RhinoWindows.Forms;
using RhinoWindows.Interop;
using Xunit;

namespace RhinoWindows.Tests
{
  public class DropTargetTests : IDisposable
  {
    const int MK_LBUTTON = 0x0001, MK_RBUTTON = 0x0002, MK_SHIFT = 0x0004, MK_CONTROL = 0x0008;
    const uint Id = 7;

    class Target : RhinoDropTarget
    {
      public List<string> Calls;
      public DragDropEffects Effect;
      public bool Throws;

      protected override bool SupportDataObject(DataObject data) => true;

      protected override DragDropEffects OnDragEnter(IWin32Window window, DataObject dataObject, Keys keyState, Point point)
      {
        Calls.Add($"enter {keyState} {point.X},{point.Y}");
        if (Throws)
          throw new InvalidOperationException("handler failed");
        return Effect;
      }

      protected override DragDropEffects OnDropEx(IWin32Window window, DataObject dataObject, DragDropEffects dropDefault, DragDropEffects dropList, Point point)
      {
        Calls.Add($"dropex {dropDefault} {dropList}");
        return Effect;
      }
    }

    static readonly FieldInfo s_targets = typeof(RhinoDropTarget).GetField("g_drop_targets", BindingFlags.NonPublic | BindingFlags.Static);
    readonly Target _target;

    public DropTargetTests()
    {
      // The constructor asks native code for a target id; the test registers the target as the
      // constructor does with the id it got. The finalizer would delete the native target.
      _target = (Target)FormatterServices.GetUninitializedObject(typeof(Target));
      _target.Calls = new List<string>();
      GC.SuppressFinalize(_target);
      Targets.Add(Id, _target);
    }

    public void Dispose()
    {
      Targets.Remove(Id);
    }

    static Dictionary<uint, RhinoDropTarget> Targets => (Dictionary<uint, RhinoDropTarget>)s_targets.GetValue(null);

    static int DragMode(uint id, UnsafeNativeMethods.CRhCmnDropTargetOnMode mode, int value1, int value2)
    {
      var hook = (RhinoDropTarget.OnDragModeHandler)typeof(RhinoDropTarget).GetField("g_on_drag_mode_handler", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
      return hook(id, mode, new IntPtr(5), IntPtr.Zero, IntPtr.Zero, value1, value2, 3, 4);
    }

    [Fact]
    public void DragEnterFromNativeCodeReachesTheTargetWithItsKeysAndReturnsItsEffect()
    {
      _target.Effect = DragDropEffects.Copy;

      int rc = DragMode(Id, UnsafeNativeMethods.CRhCmnDropTargetOnMode.Enter, MK_CONTROL | MK_LBUTTON, 0);

      Assert.Equal((int)DragDropEffects.Copy, rc);
      Assert.Equal(new[] { $"enter {Keys.Control | Keys.LButton} 3,4" }, _target.Calls);
    }

    [Fact]
    public void KeyStateRulesMapEachMouseButtonAndModifierToItsOwnKey()
    {
      _target.Effect = DragDropEffects.None;
      DragMode(Id, UnsafeNativeMethods.CRhCmnDropTargetOnMode.Enter, MK_RBUTTON | MK_SHIFT, 0);
      Assert.Equal($"enter {Keys.Shift | Keys.RButton} 3,4", _target.Calls[0]);

      // and back, as the base handlers hand the key state to native code
      var keysToInt = typeof(RhinoDropTarget).GetMethod("KeysToInt", BindingFlags.NonPublic | BindingFlags.Static);
      Assert.Equal(MK_RBUTTON | MK_CONTROL, (int)keysToInt.Invoke(null, new object[] { Keys.Control | Keys.RButton }));
    }

    [Fact]
    public void EffectRulesKeepSingleEffectsAndCombinations()
    {
      _target.Effect = DragDropEffects.Move;

      int rc = DragMode(Id, UnsafeNativeMethods.CRhCmnDropTargetOnMode.DropEx, (int)DragDropEffects.Move, (int)(DragDropEffects.Copy | DragDropEffects.Move));

      Assert.Equal((int)DragDropEffects.Move, rc);
      Assert.Equal(new[] { $"dropex {DragDropEffects.Move} {DragDropEffects.Copy | DragDropEffects.Move}" }, _target.Calls);
    }

    [Fact]
    public void AHandlerThatThrowsIsReportedAndRefusesTheDragWithoutLeavingItsPointersSet()
    {
      _target.Throws = true;
      var reported = new List<string>();
      Rhino.Runtime.HostUtils.ExceptionReportDelegate report = (source, ex) => reported.Add(ex.Message);
      Rhino.Runtime.HostUtils.OnExceptionReport += report;
      try
      {
        Assert.Equal(0, DragMode(Id, UnsafeNativeMethods.CRhCmnDropTargetOnMode.Enter, MK_LBUTTON, 0));
      }
      finally
      {
        Rhino.Runtime.HostUtils.OnExceptionReport -= report;
      }
      Assert.Equal(new[] { "handler failed" }, reported);
      Assert.Equal(IntPtr.Zero, (IntPtr)typeof(RhinoDropTarget).GetField("g_on_data_pointer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
    }

    [Fact]
    public void HooksForAnUnknownIdCallNoTargetAndReturnZero()
    {
      _target.Effect = DragDropEffects.Copy;

      Assert.Equal(0, DragMode(Id + 1, UnsafeNativeMethods.CRhCmnDropTargetOnMode.Enter, MK_CONTROL, 0));
      Assert.Empty(_target.Calls);
    }
  }
}
