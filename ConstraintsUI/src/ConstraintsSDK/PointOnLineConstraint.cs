/*
 * Wraps a native constraint that keeps a point on a line. It holds identifiers for the point and
 * the line, plus a line parameter as a double. Each property is a direct native get or set on
 * CppPtr, so no value is held on the managed side.
 */
using ConstraintsNativeMethods;
using System;

using Rhino.Geometry;

namespace ConstraintsUI.ConstraintsSDK
{
    public class PointOnLineConstraint : SketchConstraint
    {
        public PointOnLineConstraint() : base(UnsafeNativeMethods.CreatePointOnLineConstraint(), true)
        {
        }

        /// <summary>
        /// Wraps an existing native object and passes false to the base, while the parameterless
        /// constructor creates one and passes true.
        /// </summary>
        internal PointOnLineConstraint(IntPtr ptr) : base(ptr, false)
        {
        }

        public ConstraintObjectIdentifier PointIdentifier
        {
            get
            {
                Guid id = Guid.Empty;
                ComponentIndex componentIndex = ComponentIndex.Unset;
                UnsafeNativeMethods.PointOnLineConstraintGetPointIdentifier(CppPtr, ref id, ref componentIndex);
                return new ConstraintObjectIdentifier(id, componentIndex);
            }
            set
            {
                // The ref points at the setter's own copy of the struct, so the caller's
                // identifier is not affected by the call.
                UnsafeNativeMethods.PointOnLineConstraintSetPointIdentifier(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }

        public ConstraintObjectIdentifier LineIdentifier
        {
            get
            {
                Guid id = Guid.Empty;
                ComponentIndex componentIndex = ComponentIndex.Unset;
                UnsafeNativeMethods.PointOnLineConstraintGetLineIdentifier(CppPtr, ref id, ref componentIndex);
                return new ConstraintObjectIdentifier(id, componentIndex);
            }
            set
            {
                UnsafeNativeMethods.PointOnLineConstraintSetLineIdentifier(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }

        public double LineParameter
        {
            get
            {
                return UnsafeNativeMethods.PointOnLineConstraintGetLineParameter(CppPtr);
            }
            set
            {
                UnsafeNativeMethods.PointOnLineConstraintSetLineParameter(CppPtr, value);
            }
        }
    }
}
