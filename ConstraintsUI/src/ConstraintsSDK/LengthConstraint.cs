/*
 * Wraps a native length constraint that holds one object identifier and a target length. The
 * public constructor owns a new native constraint, and the internal one borrows an existing
 * pointer.
 */
using System;
using Rhino.Geometry;

namespace ConstraintsUI.ConstraintsSDK
{
  class LengthConstraint : SketchConstraint
  {
    public LengthConstraint()
      : base(
        ConstraintsNativeMethods.UnsafeNativeMethods.CreateLengthConstraint(),
        true)
    {
    }

    internal LengthConstraint(IntPtr ptr)
      : base(ptr, false)
    {
    }

    /// <summary>
    /// The getter seeds an empty id and an unset component index, which the native call fills by
    /// reference.
    /// </summary>
    public ConstraintObjectIdentifier Identifier
    {
      get
      {
        Guid objectId = Guid.Empty;
        ComponentIndex componentIndex = ComponentIndex.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.LengthConstraintGetObjectIdentifier(CppPtr, ref objectId,
          ref componentIndex);
        return new ConstraintObjectIdentifier(objectId, componentIndex);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.LengthConstraintSetObjectIdentifier(CppPtr, value.ObjectId,
          ref value.ComponentIndex);
      }
    }

    /// <summary>
    /// Stored and read directly on the native constraint with no range check on this side, so any
    /// double, including zero or a negative value, is passed through.
    /// </summary>
    public double TargetLength
    {
      get
      {
        return ConstraintsNativeMethods.UnsafeNativeMethods.LengthConstraintGetTargetLength(CppPtr);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.LengthConstraintSetTargetLength(CppPtr, value);
      }
    }
  }
}
