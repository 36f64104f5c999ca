/*
 * Wraps a native anchor sketch constraint and exposes the one object it refers to as a
 * ConstraintObjectIdentifier, read and written through native calls on CppPtr.
 */
using ConstraintsNativeMethods;
using System;

using Rhino.Geometry;

namespace ConstraintsUI.ConstraintsSDK
{
    class AnchorConstraint : SketchConstraint
    {
        public AnchorConstraint() : base(UnsafeNativeMethods.CreateAnchorConstraint(), true)
        {
        }

        internal AnchorConstraint(IntPtr ptr) : base(ptr, false)
        {
        }

        public ConstraintObjectIdentifier Identifier
        {
            get
            {
                // These start as Guid.Empty and ComponentIndex.Unset, so the result has
                // IsSubObject false if the native call writes no component.
                Guid id = Guid.Empty;
                ComponentIndex componentIndex = ComponentIndex.Unset;
                UnsafeNativeMethods.AnchorConstraintGetIdentifier(CppPtr, ref id, ref componentIndex);
                return new ConstraintObjectIdentifier(id, componentIndex);
            }
            set
            {
                UnsafeNativeMethods.AnchorConstraintSetIdentifier(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }
    }
}
