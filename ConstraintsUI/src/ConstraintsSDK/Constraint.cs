/*
 * Defines the identifier that points a constraint at a document object or at one of its
 * components, and the base wrapper around a native constraint pointer. Every Constraint member
 * forwards to a native call on CppPtr. Text crosses the boundary in StringWrapper buffers that are
 * disposed at the end of each call. CanDelete and Disposed track ownership, and a wrapper frees
 * the native object only when CanDelete is set.
 */
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime.InteropWrappers;

using System;
using System.Drawing;
using System.Runtime.InteropServices;

using ConstraintsNativeMethods;

namespace ConstraintsUI.ConstraintsSDK
{
    public struct ConstraintObjectIdentifier
    {
        public Guid ObjectId;
        public ComponentIndex ComponentIndex;

        public ConstraintObjectIdentifier(Guid objectId, ComponentIndex componentIndex)
        {
            ObjectId = objectId;
            ComponentIndex = componentIndex;
        }

        /// <summary>
        /// True when ComponentIndex is set, which means the identifier names a component of the
        /// object rather than the whole object.
        /// </summary>
        public bool IsSubObject
        {
            get { return !ComponentIndex.IsUnset(); } 
        }
    }

    public class Constraint : CppBase, IDisposable
    {
        public bool CanDelete { get; set; } = false;
        public bool Disposed { get; set; }

        public IntPtr CppPtr { get; set; } = IntPtr.Zero;

        public Guid Id => UnsafeNativeMethods.ConstraintId(CppPtr);
        public string Name
        {
            get
            {
                using var sw = new StringWrapper();
                UnsafeNativeMethods.ConstraintName(CppPtr, sw.NonConstPointer);
                return sw.ToString();
            }
            set
            {
                using var sw = new StringWrapper(value);
                UnsafeNativeMethods.ConstraintSetName(CppPtr, sw.NonConstPointer);
            }
        }

        /// <summary>
        /// Returns the native result and passes out whatever text the native side wrote; the text
        /// is read even when the result is false.
        /// </summary>
        public bool GetCategory(out string category)
        {
            using var sw = new StringWrapper();
            var retVal = UnsafeNativeMethods.ConstraintCategory(CppPtr, sw.NonConstPointer);
            category = sw.ToString();
            return retVal;
        }

        public bool GetSubcategory(out string subcategory)
        {
            using var sw = new StringWrapper();
            var retVal = UnsafeNativeMethods.ConstraintSubcategory(CppPtr, sw.NonConstPointer);
            subcategory = sw.ToString();
            return retVal;
        }

        public ConstraintObjectIdentifier[] AssociatedIdentifiers
        {
            get
            {
                // The native call fills the array behind identifiers.CppPtr, and it is copied to a
                // managed array before the using block disposes it.
                using var identifiers = new SimpleConstraintObjectIdentifierArray();
                UnsafeNativeMethods.ConstraintGetAssociatedObjects(CppPtr, identifiers.CppPtr);
                return identifiers.ToArray();
            }
        }

        public bool SupportsWidget => UnsafeNativeMethods.ConstraintSupportsWidget(CppPtr);
        public void ShowWidget() => UnsafeNativeMethods.ConstraintShowWidget(CppPtr);

        public Guid TypeId => UnsafeNativeMethods.ConstraintTypeId(CppPtr);

        public string TypeName
        {
            get
            {
                using var sw = new StringWrapper();
                UnsafeNativeMethods.ConstraintTypeName(CppPtr, sw.NonConstPointer);
                return sw.ToString();
            }
        }

        public uint DocSerialNumber => UnsafeNativeMethods.ConstraintDocAssociation(CppPtr);
        /// <summary>
        /// Returns null when the native side gives no icon for the requested width and height.
        /// </summary>
        public Bitmap GetIcon(Size size)
        {
            var pIcon = UnsafeNativeMethods.ConstraintGetIcon(CppPtr, size.Width, size.Height);
            if (pIcon != IntPtr.Zero)
                return RhinoDib.ToBitmap(pIcon, true);
            return null;
        }

        /// <summary>
        /// Each read builds a new Constraints wrapper around the owning set's pointer, or returns
        /// null when there is no owner.
        /// </summary>
        public Constraints Constraints
        {
            get
            {
                var ptr = UnsafeNativeMethods.ConstraintOwner(CppPtr);
                if (ptr != IntPtr.Zero)
                    return new Constraints(ptr);
                return null;
            }
        }

        /// <summary>
        /// Does nothing when CanDelete is false, and does not even set Disposed. Otherwise it frees
        /// the native object once and zeroes CppPtr, so any later member call passes IntPtr.Zero to
        /// native code.
        /// </summary>
        public void Dispose()
        {
            if (CanDelete && !Disposed)
            {
                UnsafeNativeMethods.DeleteConstraint(CppPtr);
                CppPtr = IntPtr.Zero;
                Disposed = true;
            }
        }

    }
}
