/*
 * Wraps a native collinear sketch constraint over two objects given as ConstraintObjectIdentifier
 * values. Each getter and setter is a direct native call on CppPtr, with no managed state.
 */
using ConstraintsNativeMethods;
using System;

using Rhino.Geometry;

namespace ConstraintsUI.ConstraintsSDK
{
    class CollinearConstraint : SketchConstraint
    {
        public CollinearConstraint() : base(UnsafeNativeMethods.CreateCollinearConstraint(), true)
        {
        }

        /// <summary>
        /// Unlike the pointer constructors of the other constraint wrappers shown, this one is
        /// public; it wraps an existing native object and passes false to the base.
        /// </summary>
        public CollinearConstraint(IntPtr ptr) : base(ptr, false)
        {
        }

        public ConstraintObjectIdentifier IdentifierOne
        {
            get
            {
                Guid id = Guid.Empty;
                ComponentIndex componentIndex = ComponentIndex.Unset;
                UnsafeNativeMethods.CollinearConstraintGetIdentifierOne(CppPtr, ref id, ref componentIndex);
                return new ConstraintObjectIdentifier(id, componentIndex);
            }
            set
            {
                // The ref passes the ComponentIndex of the setter's own copy, so a native write to
                // it does not reach the caller.
                UnsafeNativeMethods.CollinearConstraintSetIdentifierOne(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }

        public ConstraintObjectIdentifier IdentifierTwo
        {
            get
            {
                Guid id = Guid.Empty;
                ComponentIndex componentIndex = ComponentIndex.Unset;
                UnsafeNativeMethods.CollinearConstraintGetIdentifierTwo(CppPtr, ref id, ref componentIndex);
                return new ConstraintObjectIdentifier(id, componentIndex);
            }
            set
            {
                UnsafeNativeMethods.CollinearConstraintSetIdentifierTwo(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }
    }
}
