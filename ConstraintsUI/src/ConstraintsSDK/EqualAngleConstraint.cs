/*
 * Wraps a native equal-angle constraint that refers to four object identifiers, a pair for each of
 * two angles. Each getter seeds an empty Guid and an unset ComponentIndex, lets the native call
 * fill both by reference and packs them into a ConstraintObjectIdentifier. Each setter passes the
 * object id by value and the component index by reference. The public constructor creates and owns
 * a new native constraint, while the internal one wraps a pointer from ConstraintFromPtr without
 * owning it.
 */
using System;
using Rhino.Geometry;

namespace ConstraintsUI.ConstraintsSDK
{
  class EqualAngleConstraint : SketchConstraint
  {
    /// <summary>
    /// canDelete true makes this wrapper responsible for the native constraint it creates.
    /// </summary>
    public EqualAngleConstraint()
      : base(
        ConstraintsNativeMethods.UnsafeNativeMethods.CreateEqualAngleConstraint(),
        true)
    {
    }

    /// <summary>
    /// Used by Constraints.ConstraintFromPtr for constraints already in a set; canDelete false
    /// means this wrapper never frees them.
    /// </summary>
    internal EqualAngleConstraint(IntPtr ptr)
      : base(ptr, false)
    {
    }

    /// <summary>
    /// The four identifier properties each call their own native getter and setter, so setting one
    /// does not touch the other three on this side.
    /// </summary>
    public ConstraintObjectIdentifier AngleOneIdentifierOne
    {
      get
      {
        Guid objectId = Guid.Empty;
        ComponentIndex componentIndex = ComponentIndex.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.EqualAngleConstraintGetAngleOneIdentifierOne(CppPtr, ref objectId,
          ref componentIndex);
        return new ConstraintObjectIdentifier(objectId, componentIndex);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.EqualAngleConstraintSetAngleOneIdentifierOne(CppPtr, value.ObjectId,
          ref value.ComponentIndex);
      }
    }

    public ConstraintObjectIdentifier AngleOneIdentifierTwo
    {
      get
      {
        Guid objectId = Guid.Empty;
        ComponentIndex componentIndex = ComponentIndex.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.EqualAngleConstraintGetAngleOneIdentifierTwo(CppPtr, ref objectId,
          ref componentIndex);
        return new ConstraintObjectIdentifier(objectId, componentIndex);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.EqualAngleConstraintSetAngleOneIdentifierTwo(CppPtr, value.ObjectId,
          ref value.ComponentIndex);
      }
    }

    public ConstraintObjectIdentifier AngleTwoIdentifierOne
    {
      get
      {
        Guid objectId = Guid.Empty;
        ComponentIndex componentIndex = ComponentIndex.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.EqualAngleConstraintGetAngleTwoIdentifierOne(CppPtr, ref objectId,
          ref componentIndex);
        return new ConstraintObjectIdentifier(objectId, componentIndex);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.EqualAngleConstraintSetAngleTwoIdentifierOne(CppPtr, value.ObjectId,
          ref value.ComponentIndex);
      }
    }

    public ConstraintObjectIdentifier AngleTwoIdentifierTwo
    {
      get
      {
        Guid objectId = Guid.Empty;
        ComponentIndex componentIndex = ComponentIndex.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.EqualAngleConstraintGetAngleTwoIdentifierTwo(CppPtr, ref objectId,
          ref componentIndex);
        return new ConstraintObjectIdentifier(objectId, componentIndex);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.EqualAngleConstraintSetAngleTwoIdentifierTwo(CppPtr, value.ObjectId,
          ref value.ComponentIndex);
      }
    }
  }
}
