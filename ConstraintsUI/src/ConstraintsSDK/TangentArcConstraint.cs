/*
 * Wraps a native tangent-arc constraint that links two line identifiers and one arc identifier.
 * Each getter seeds Guid.Empty and ComponentIndex.Unset for the native call to fill by reference,
 * and each setter sends the object id by value and the component index by reference. The public
 * constructor creates a native constraint that this wrapper owns, while the internal one wraps a
 * pointer from ConstraintFromPtr without owning it.
 */
using System;
using Rhino.Display;
using Rhino.Geometry;

namespace ConstraintsUI.ConstraintsSDK
{
  class TangentArcConstraint : SketchConstraint
  {
    public TangentArcConstraint()
      : base(
        ConstraintsNativeMethods.UnsafeNativeMethods.CreateTangentArcConstraint(),
        true)
    {
    }

    internal TangentArcConstraint(IntPtr ptr)
      : base(ptr, false)
    {
    }

    /// <summary>
    /// LineOne, LineTwo and Arc each use their own native getter and setter, so assigning one does
    /// not change another on this side.
    /// </summary>
    public ConstraintObjectIdentifier LineOneIdentifier
    {
      get
      {
        Guid objectId = Guid.Empty;
        ComponentIndex componentIndex = ComponentIndex.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.TangentArcConstraintGetLineOneIdentifier(CppPtr, ref objectId,
          ref componentIndex);
        return new ConstraintObjectIdentifier(objectId, componentIndex);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.TangentArcConstraintSetLineOneIdentifier(CppPtr, value.ObjectId,
          ref value.ComponentIndex);
      }
    }

    public ConstraintObjectIdentifier LineTwoIdentifier
    {
      get
      {
        Guid objectId = Guid.Empty;
        ComponentIndex componentIndex = ComponentIndex.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.TangentArcConstraintGetLineTwoIdentifier(CppPtr, ref objectId,
          ref componentIndex);
        return new ConstraintObjectIdentifier(objectId, componentIndex);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.TangentArcConstraintSetLineTwoIdentifier(CppPtr, value.ObjectId,
          ref value.ComponentIndex);
      }
    }

    public ConstraintObjectIdentifier ArcIdentifier
    {
      get
      {
        Guid objectId = Guid.Empty;
        ComponentIndex componentIndex = ComponentIndex.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.TangentArcConstraintGetArcIdentifier(CppPtr, ref objectId,
          ref componentIndex);
        return new ConstraintObjectIdentifier(objectId, componentIndex);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.TangentArcConstraintSetArcIdentifier(CppPtr, value.ObjectId,
          ref value.ComponentIndex);
      }
    }
  }
}
