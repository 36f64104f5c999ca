/*
 * Wraps a native on-line constraint that ties one object identifier to a Line; both are stored
 * natively and read or written through CppPtr. The public constructor owns a new native
 * constraint, and the internal one borrows an existing pointer.
 */
using System;
using Rhino.Geometry;

namespace ConstraintsUI.ConstraintsSDK
{
  class OnLineConstraint : SketchConstraint
  {
    public OnLineConstraint()
      : base(
        ConstraintsNativeMethods.UnsafeNativeMethods.CreateOnLineConstraint(),
        true)
    {
    }

    internal OnLineConstraint(IntPtr ptr)
      : base(ptr, false)
    {
    }

    public ConstraintObjectIdentifier Identifier
    {
      get
      {
        Guid objectId = Guid.Empty;
        ComponentIndex componentIndex = ComponentIndex.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.OnLineConstraintGetIdentifier(CppPtr, ref objectId,
          ref componentIndex);
        return new ConstraintObjectIdentifier(objectId, componentIndex);
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.OnLineConstraintSetIdentifier(CppPtr, value.ObjectId,
          ref value.ComponentIndex);
      }
    }

    public Line Line
    {
      get
      {
        // Starts from Line.Unset, which the native call overwrites by reference; the setter also
        // passes its Line by reference to the native call.
        Line line = Line.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.OnLineConstraintGetLine(CppPtr, ref line);
        return line;
      }
      set
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.OnLineConstraintSetLine(CppPtr, ref  value);
      }
    }
  }
}
