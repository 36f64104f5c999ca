/*
 * Wraps a native equal-length constraint between two object identifiers, read and written through
 * native calls on CppPtr. Getters start from Guid.Empty and ComponentIndex.Unset, which the native
 * call fills by reference. The public constructor creates and owns a new native constraint, and
 * the internal one wraps an existing pointer without owning it.
 */
using System;
using Rhino.Geometry;

namespace ConstraintsUI.ConstraintsSDK
{
  class EqualLengthConstraint : SketchConstraint
  {
    public EqualLengthConstraint()
      : base(
        ConstraintsNativeMethods.UnsafeNativeMethods.CreateEqualLengthConstraint(),
        true)
    {
    }

    internal EqualLengthConstraint(IntPtr ptr)
      : base(ptr, false)
    {
    }

    /// <summary>
    /// Which identifier counts as One or Two is fixed only by which native getter and setter are
    /// called.
    /// </summary>
    public ConstraintObjectIdentifier IdentifierOne
    {
      get
      {
        Guid objectId = Guid.Empty;
        ComponentIndex componentIndex = ComponentIndex.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.EqualLengthConstraintGetIdentifierOne(CppPtr, ref objectId,
          ref componentIndex);
        return new ConstraintObjectIdentifier(objectId, componentIndex);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.EqualLengthConstraintSetIdentifierOne(CppPtr, value.ObjectId,
          ref value.ComponentIndex);
      }
    }

    public ConstraintObjectIdentifier IdentifierTwo
    {
      get
      {
        Guid objectId = Guid.Empty;
        ComponentIndex componentIndex = ComponentIndex.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.EqualLengthConstraintGetIdentifierTwo(CppPtr, ref objectId,
          ref componentIndex);
        return new ConstraintObjectIdentifier(objectId, componentIndex);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.EqualLengthConstraintSetIdentifierTwo(CppPtr, value.ObjectId,
          ref value.ComponentIndex);
      }
    }
  }
}
