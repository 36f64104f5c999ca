/*
 * Wraps a native length-ratio constraint that relates two object identifiers through a ratio.
 * Identifier getters seed Guid.Empty and ComponentIndex.Unset for the native call to fill by
 * reference, and setters send the id by value and the component index by reference. The public
 * constructor creates and owns a native constraint, while the internal one wraps a pointer from
 * ConstraintFromPtr without owning it.
 */
using System;
using Rhino.Geometry;

namespace ConstraintsUI.ConstraintsSDK
{
  class LengthRatioConstraint : SketchConstraint
  {
    public LengthRatioConstraint()
      : base(
        ConstraintsNativeMethods.UnsafeNativeMethods.CreateLengthRatioConstraint(),
        true)
    {
    }

    internal LengthRatioConstraint(IntPtr ptr)
      : base(ptr, false)
    {
    }

    public ConstraintObjectIdentifier IdentifierOne
    {
      get
      {
        Guid objectId = Guid.Empty;
        ComponentIndex componentIndex = ComponentIndex.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.LengthRatioConstraintGetIdentifierOne(CppPtr, ref objectId,
          ref componentIndex);
        return new ConstraintObjectIdentifier(objectId, componentIndex);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.LengthRatioConstraintSetIdentifierOne(CppPtr, value.ObjectId,
          ref value.ComponentIndex);
      }
    }

    public ConstraintObjectIdentifier IdentifierTwo
    {
      get
      {
        Guid objectId = Guid.Empty;
        ComponentIndex componentIndex = ComponentIndex.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.LengthRatioConstraintGetIdentifierTwo(CppPtr, ref objectId,
          ref componentIndex);
        return new ConstraintObjectIdentifier(objectId, componentIndex);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.LengthRatioConstraintSetIdentifierTwo(CppPtr, value.ObjectId,
          ref value.ComponentIndex);
      }
    }

    /// <summary>
    /// Passed straight to the native side with no check here, so zero or negative values reach it
    /// unchanged.
    /// </summary>
    public double Ratio
    {
      get
      {
        return ConstraintsNativeMethods.UnsafeNativeMethods.LengthRatioConstraintGetLengthRatio(CppPtr);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.LengthRatioConstraintSetLengthRatio(CppPtr, value);
      }
    }
  }
}
