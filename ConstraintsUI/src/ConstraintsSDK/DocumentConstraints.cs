/*
 * Wraps the native collection of constraint sets for one Rhino document, found by the document's
 * runtime serial number. Sets are looked up by index or id, added, removed, swapped and enumerated
 * in index order. Each lookup returns a fresh Constraints wrapper. This wrapper never frees the
 * native collection, because CanDelete is always false and Dispose only sets Disposed.
 */
using Rhino;
using System;
using System.Collections;
using System.Collections.Generic;
using ConstraintsNativeMethods;

namespace ConstraintsUI.ConstraintsSDK
{
    internal class DocumentConstraints : CppBase, IDisposable, IEnumerable<Constraints>
    {
        public IntPtr CppPtr { get; set; } = IntPtr.Zero;

        public DocumentConstraints(RhinoDoc doc)
        {
            // A null document leaves CppPtr as IntPtr.Zero, and that value then goes to every
            // later native call.
            if (doc != null)
                CppPtr = UnsafeNativeMethods.GetDocConstraints(doc.RuntimeSerialNumber);
        }

        public DocumentConstraints(uint docSerial)
        {
            CppPtr = UnsafeNativeMethods.GetDocConstraints(docSerial);
        }

        public Constraints ConstraintsFromId(Guid id)
        {
            IntPtr ptr = UnsafeNativeMethods.DocConstraintsConstraintsFromId(CppPtr, id);

            if (ptr != IntPtr.Zero)
                return new Constraints(ptr);

            return null;
        }

        public Constraint ConstraintFromId(Guid id)
        {
            IntPtr ptr = UnsafeNativeMethods.DocConstraintsConstraintFromId(CppPtr, id);

            if (ptr != IntPtr.Zero)
                return Constraints.ConstraintFromPtr(ptr);

            return null;
        }

        public int Count => UnsafeNativeMethods.DocConstraintsCountSets(CppPtr);

        public Constraints AtIndex(int index)
        {
            IntPtr pConst = UnsafeNativeMethods.DocConstraintsAtIndex(CppPtr, index);
            if (pConst == IntPtr.Zero)
                return null;

            return new Constraints(pConst);
        }

        public bool SwapPositions(int first, int second)
        {
            return UnsafeNativeMethods.DocConstraintsSwap(CppPtr, first, second);
        }

        public bool AddSet(Constraints constraints)
        {
            // A null set returns false without calling native code.
            return constraints != null && UnsafeNativeMethods.DocConstraintsAddConstraintSet(CppPtr, constraints.CppPtr);
        }

        public bool RemoveAtIndex(int index)
        {
            return UnsafeNativeMethods.DocConstraintsRemoveAtIndex(CppPtr, index);
        }

        public bool RemoveById(Guid constraintsId)
        {
            return UnsafeNativeMethods.DocConstraintsRemoveById(CppPtr, constraintsId);
        }

        /// <summary>
        /// Always false, and assignments are ignored, so this wrapper never takes ownership of the
        /// native collection.
        /// </summary>
        public bool CanDelete { get => false; set { } }

        public bool Disposed { get; set; }
        public void Dispose()
        {
            Disposed = true;
        }

        public IEnumerator<Constraints> GetEnumerator()
        {
            // Count is read again on each pass, so adding or removing sets during enumeration
            // moves where the loop stops. An index whose pointer is zero is skipped rather than
            // yielded as null.
            for (int index = 0; index < Count; index++)
            {
                var constraints = AtIndex(index);
                if (constraints != null)
                    yield return constraints;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Records an undo event on the native collection behind CppPtr.
        /// </summary>
        public void AddUndo()
        {
            UnsafeNativeMethods.CreateDocConstraintsUndoEvent(CppPtr);
        }
    }
}
