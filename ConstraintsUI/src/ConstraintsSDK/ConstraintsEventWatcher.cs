/*
 * Turns native change callbacks into managed static events for constraints and constraint sets.
 * Each OnXFunc receives raw pointers, wraps them in a new ConstraintEventArgs or
 * ConstraintsEventArgs and raises the matching private handler with a null sender, but only when
 * at least one subscriber is attached. The six public events add delegates to those private fields
 * and remove them. The internal Proc fields hold delegates to the OnXFunc methods, typed as the
 * native callback delegates, and as static fields they stay reachable for as long as the class is
 * loaded.
 */
using System;

namespace ConstraintsUI.ConstraintsSDK
{
  internal static class ConstraintsEventWatcher
  {
    /// <summary>
    /// The args are built once before the handlers run, so every handler sees the same wrapper
    /// objects.
    /// </summary>
    static void OnConstraintAddedFunc(IntPtr Constraints, IntPtr Constraint)
    {
      if (onConstraintAdded != null)
      {
        onConstraintAdded(null, new ConstraintEventArgs(Constraints, Constraint));
      }
    }

    static void OnConstraintRemovedFunc(IntPtr Constraints, IntPtr Constraint)
    {
      if (onConstraintRemoved != null)
      {
        onConstraintRemoved(null, new ConstraintEventArgs(Constraints, Constraint));
      }
    }

    static void OnConstraintChangedFunc(IntPtr Constraints, IntPtr Constraint)
    {
      if (onConstraintChanged != null)
      {
        onConstraintChanged(null, new ConstraintEventArgs(Constraints, Constraint));
      }
    }

    /// <summary>
    /// Set-level callbacks carry only the set pointer, so their args have no Constraint member.
    /// </summary>
    static void OnConstraintsChangedFunc(IntPtr Constraints)
    {
      if (onConstraintsChanged != null)
      {
        onConstraintsChanged(null, new ConstraintsEventArgs(Constraints));
      }
    }

    static void OnConstraintsAddedFunc(IntPtr Constraints)
    {
      if (onConstraintsAdded != null)
      {
        onConstraintsAdded(null, new ConstraintsEventArgs(Constraints));
      }
    }

    static void OnConstraintsRemovedFunc(IntPtr Constraints)
    {
      if (onConstraintsRemoved != null)
      {
        onConstraintsRemoved(null, new ConstraintsEventArgs(Constraints));
      }
    }

    /// <summary>
    /// Backing field for the event; the explicit add and remove accessors only combine and detach
    /// delegates on it.
    /// </summary>
    private static EventHandler<ConstraintEventArgs> onConstraintAdded;

    public static event EventHandler<ConstraintEventArgs> OnConstraintAdded
    {
      add
      {
        onConstraintAdded += value;
      }
      remove
      {
        onConstraintAdded -= value;
      }
    }

    private static EventHandler<ConstraintEventArgs> onConstraintRemoved;

    public static event EventHandler<ConstraintEventArgs> OnConstraintRemoved
    {
      add
      {
        onConstraintRemoved += value;
      }
      remove
      {
        onConstraintRemoved -= value;
      }
    }

    private static EventHandler<ConstraintEventArgs> onConstraintChanged;

    public static event EventHandler<ConstraintEventArgs> OnConstraintChanged
    {
      add
      {
        onConstraintChanged += value;
      }
      remove
      {
        onConstraintChanged -= value;
      }
    }

    private static EventHandler<ConstraintsEventArgs> onConstraintsChanged;

    public static event EventHandler<ConstraintsEventArgs> OnConstraintsChanged
    {
      add
      {
        onConstraintsChanged += value;
      }
      remove
      {
        onConstraintsChanged -= value;
      }
    }

    private static EventHandler<ConstraintsEventArgs> onConstraintsAdded;

    public static event EventHandler<ConstraintsEventArgs> OnConstraintsAdded
    {
      add
      {
        onConstraintsAdded += value;
      }
      remove
      {
        onConstraintsAdded -= value;
      }
    }

    private static EventHandler<ConstraintsEventArgs> onConstraintsRemoved;

    public static event EventHandler<ConstraintsEventArgs> OnConstraintsRemoved
    {
      add
      {
        onConstraintsRemoved += value;
      }
      remove
      {
        onConstraintsRemoved -= value;
      }
    }

    /// <summary>
    /// The three per-constraint callbacks share the two-pointer ConstraintChangedProc type; the
    /// three set-level ones below use ConstraintsChangedProc with one pointer.
    /// </summary>
    internal static ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintChangedProc ConstraintAddedProc =
      OnConstraintAddedFunc;

    internal static ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintChangedProc ConstraintRemovedProc =
      OnConstraintRemovedFunc;

    internal static ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintChangedProc ConstraintChangedProc =
      OnConstraintChangedFunc;

    internal static ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsChangedProc ConstraintsChangedProc =
      OnConstraintsChangedFunc;

    internal static ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsChangedProc ConstraintsAddedProc =
      OnConstraintsAddedFunc;

    internal static ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsChangedProc ConstraintsRemovedProc =
      OnConstraintsRemovedFunc;
  }

  /// <summary>
  /// Both wrappers are created with the args. The set goes through the non-owning constructor, and
  /// the constraint goes through ConstraintFromPtr, so Constraint is null when its type id is
  /// unknown.
  /// </summary>
  public class ConstraintEventArgs
  {
    public readonly Constraints Constraints;
    public readonly Constraint Constraint;

    public ConstraintEventArgs(IntPtr constraintsPtr, IntPtr constraintPtr)
    {
      Constraints = new Constraints(constraintsPtr);
      Constraint = ConstraintsUI.ConstraintsSDK.Constraints.ConstraintFromPtr(constraintPtr);
    }
  }

  /// <summary>
  /// Holds a non-owning wrapper of the set pointer passed to a set-level callback.
  /// </summary>
  public class ConstraintsEventArgs
  {
    public readonly Constraints Constraints;

    public ConstraintsEventArgs(IntPtr constraintsPtr)
    {
      Constraints = new Constraints(constraintsPtr);
    }
  }
}
