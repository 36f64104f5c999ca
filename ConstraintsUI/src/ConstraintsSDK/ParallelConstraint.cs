/*
 * Wraps a native parallel constraint between two object identifiers. Each getter seeds Guid.Empty
 * and ComponentIndex.Unset for the native call to fill by reference. The public constructor
 * creates a native constraint that this wrapper owns, while the internal one wraps a pointer from
 * ConstraintFromPtr without owning it.
 */
using System;
using Rhino.Geometry;

namespace ConstraintsUI.ConstraintsSDK
{
  class ParallelConstraint : SketchConstraint
  {
    public ParallelConstraint()
      : base(
        ConstraintsNativeMethods.UnsafeNativeMethods.CreateParallelConstraint(),
        true)
    {
    }

    internal ParallelConstraint(IntPtr ptr)
      : base(ptr, false)
    {
    }

    /// <summary>
    /// The setter passes the object id by value and the component index by reference to the native
    /// call.
    /// </summary>
    public ConstraintObjectIdentifier IdentifierOne
    {
      get
      {
        Guid objectId = Guid.Empty;
        ComponentIndex componentIndex = ComponentIndex.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.ParallelConstraintGetIdentifierOne(CppPtr, ref objectId,
          ref componentIndex);
        return new ConstraintObjectIdentifier(objectId, componentIndex);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.ParallelConstraintSetIdentifierOne(CppPtr, value.ObjectId,
          ref value.ComponentIndex);
      }
    }

    public ConstraintObjectIdentifier IdentifierTwo
    {
      get
      {
        Guid objectId = Guid.Empty;
        ComponentIndex componentIndex = ComponentIndex.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.ParallelConstraintGetIdentifierTwo(CppPtr, ref objectId,
          ref componentIndex);
        return new ConstraintObjectIdentifier(objectId, componentIndex);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.ParallelConstraintSetIdentifierTwo(CppPtr, value.ObjectId,
          ref value.ComponentIndex);
      }
    }
  }
}
