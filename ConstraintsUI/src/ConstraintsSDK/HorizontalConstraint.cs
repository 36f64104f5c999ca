/*
 * Wraps a native horizontal sketch constraint on one object or component, exposed as a single
 * ConstraintObjectIdentifier that is read and written through native calls.
 */
using ConstraintsNativeMethods;
using System;

using Rhino.Geometry;

namespace ConstraintsUI.ConstraintsSDK
{
    public class HorizontalConstraint : SketchConstraint
    {
        public HorizontalConstraint() : base(UnsafeNativeMethods.CreateHorizontalConstraint(), true)
        {
        }

        internal HorizontalConstraint(IntPtr ptr) : base(ptr, false)
        {
        }

        public ConstraintObjectIdentifier Identifier
        {
            get
            {
                // These defaults give an identifier with IsSubObject false whenever the native
                // call writes no component.
                Guid id = Guid.Empty;
                ComponentIndex componentIndex = ComponentIndex.Unset;
                UnsafeNativeMethods.HorizontalConstraintGetIdentifier(CppPtr, ref id, ref componentIndex);
                return new ConstraintObjectIdentifier(id, componentIndex);
            }
            set
            {
                UnsafeNativeMethods.HorizontalConstraintSetIdentifier(CppPtr, value.ObjectId, ref value.ComponentIndex);
            }
        }
    }
}
