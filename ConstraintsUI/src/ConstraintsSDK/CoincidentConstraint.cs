/*
 * Wraps a native coincident sketch constraint that links two objects or sub-objects, each read and
 * written as a ConstraintObjectIdentifier through native calls on CppPtr.
 */
using ConstraintsNativeMethods;
using System;

using Rhino.Geometry;

namespace ConstraintsUI.ConstraintsSDK
{
    public class CoincidentConstraint : SketchConstraint
    {
        /// <summary>
        /// Creates a new native constraint and passes true to the base, unlike the pointer
        /// constructor below, which wraps an existing object and passes false.
        /// </summary>
        public CoincidentConstraint() : base(UnsafeNativeMethods.CreateCoincidentConstraint(), true)
        {
        }

        internal CoincidentConstraint(IntPtr ptr) : base(ptr, false)
        {
        }

        public ConstraintObjectIdentifier IdentifierOne
        {
            get
            {
                // The defaults are Guid.Empty and ComponentIndex.Unset, so if the native side
                // leaves the component unset, IsSubObject of the result is false.
                Guid id = Guid.Empty;
                ComponentIndex componentIndex = ComponentIndex.Unset;
                UnsafeNativeMethods.CoincidentConstraintGetIdentifierOne(CppPtr, ref id, ref componentIndex);
                return new ConstraintObjectIdentifier(id, componentIndex);
            }
            set
            {
                UnsafeNativeMethods.CoincidentConstraintSetIdentifierOne(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }

        public ConstraintObjectIdentifier IdentifierTwo
        {
            get
            {
                Guid id = Guid.Empty;
                ComponentIndex componentIndex = ComponentIndex.Unset;
                UnsafeNativeMethods.CoincidentConstraintGetIdentifierTwo(CppPtr, ref id, ref componentIndex);
                return new ConstraintObjectIdentifier(id, componentIndex);
            }
            set
            {
                UnsafeNativeMethods.CoincidentConstraintSetIdentifierTwo(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }
    }
}
