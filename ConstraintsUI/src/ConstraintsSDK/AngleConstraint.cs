/*
 * Wraps a native angle sketch constraint between two objects, each given as a
 * ConstraintObjectIdentifier, plus a target angle as a double. Every property reads or writes the
 * native object through CppPtr, and nothing is kept on the managed side.
 */
using ConstraintsNativeMethods;
using System;

using Rhino.Geometry;

namespace ConstraintsUI.ConstraintsSDK
{
    class AngleConstraint : SketchConstraint
    {
        public AngleConstraint() : base(UnsafeNativeMethods.CreateAngleConstraint(), true)
        {
        }

        /// <summary>
        /// Wraps an existing native pointer and passes false to the base, while the parameterless
        /// constructor creates a new native object and passes true.
        /// </summary>
        internal AngleConstraint(IntPtr ptr) : base(ptr, false)
        {
        }

        public ConstraintObjectIdentifier IdentifierOne
        {
            get
            {
                Guid id = Guid.Empty;
                ComponentIndex componentIndex = ComponentIndex.Unset;
                UnsafeNativeMethods.AngleConstraintGetIdentifierOne(CppPtr, ref id, ref componentIndex);
                return new ConstraintObjectIdentifier(id, componentIndex);
            }
            set
            {
                // The ref refers to the ComponentIndex of the setter's own copy of the struct, so
                // the caller's identifier is not changed by the call.
                UnsafeNativeMethods.AngleConstraintSetIdentifierOne(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }

        public ConstraintObjectIdentifier IdentifierTwo
        {
            get
            {
                Guid id = Guid.Empty;
                ComponentIndex componentIndex = ComponentIndex.Unset;
                UnsafeNativeMethods.AngleConstraintGetIdentifierTwo(CppPtr, ref id, ref componentIndex);
                return new ConstraintObjectIdentifier(id, componentIndex);
            }
            set
            {
                UnsafeNativeMethods.AngleConstraintSetIdentifierTwo(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }

        public double TargetAngle
        {
            get
            {
                return UnsafeNativeMethods.AngleConstraintGetTargetAngle(CppPtr);
            }
            set
            {
                UnsafeNativeMethods.AngleConstraintSetTargetAngle(CppPtr, value);
            }
        }
    }
}
