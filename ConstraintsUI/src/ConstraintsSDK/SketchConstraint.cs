/*
 * Base for the sketch constraint wrappers. It stores the native pointer and ownership flag and
 * exposes the named construction plane and a plane lookup.
 */
using System;
using Rhino.Geometry;
using Rhino.Runtime.InteropWrappers;

namespace ConstraintsUI.ConstraintsSDK
{
  public class SketchConstraint : Constraint
  {
    internal SketchConstraint(IntPtr ptr, bool canDelete)
    {
      CppPtr = ptr;
      CanDelete = canDelete;
    }

    public string NamedConstructionPlane
    {
      get
      {
        using var sw = new StringWrapper();
        ConstraintsNativeMethods.UnsafeNativeMethods.SketchConstraintGetCPlaneName(CppPtr, sw.NonConstPointer);
        return sw.ToString();
      }
      set
      {
        using var sw = new StringWrapper(value);
        ConstraintsNativeMethods.UnsafeNativeMethods.SketchConstraintSetCPlaneName(CppPtr, sw.NonConstPointer);
      }
    }

    /// <summary>
    /// Plane.Unset assigns the out parameter before the native call; check the returned bool before
    /// using the plane.
    /// </summary>
    public bool TryGetPlane(out Plane plane)
    {
      plane = Plane.Unset;
      return ConstraintsNativeMethods.UnsafeNativeMethods.SketchConstraintTryGetPlane(CppPtr, ref plane);
    }
  }
}
