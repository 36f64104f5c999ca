/*
 * Owns a native array of object identifiers and copies it into managed ConstraintObjectIdentifier
 * values. The constructor allocates the array, and Dispose frees it once. ToArray reads Count once
 * and then asks for each index, filling an empty id and an unset component index by reference, so
 * an empty native array gives an empty managed array.
 */
using System;
using Rhino.Geometry;

namespace ConstraintsUI.ConstraintsSDK
{
  class SimpleConstraintObjectIdentifierArray : CppBase, IDisposable
  {
    public IntPtr CppPtr { get; set; } = IntPtr.Zero;
    public bool CanDelete { get; set; } = true;

    public SimpleConstraintObjectIdentifierArray()
    {
      CppPtr = ConstraintsNativeMethods.UnsafeNativeMethods.NewIdentifierArray();
    }

    public int Count => ConstraintsNativeMethods.UnsafeNativeMethods.IdentifierArrayCount(CppPtr);

    public ConstraintObjectIdentifier[] ToArray()
    {
      int count = Count;
      ConstraintObjectIdentifier[] rc = new ConstraintObjectIdentifier[count];
      for (int i = 0; i < count; i++)
      {
        Guid id = Guid.Empty;
        ComponentIndex componentIndex = ComponentIndex.Unset;
        ConstraintsNativeMethods.UnsafeNativeMethods.IdentifierArrayAt(CppPtr, i, ref id, ref componentIndex);
        rc[i] = new ConstraintObjectIdentifier(id, componentIndex);
      }

      return rc;
    }

    public bool Disposed { get; set; }

    public void Dispose()
    {
      // CanDelete defaults to true here, so Dispose frees the array unless a caller clears that
      // flag; Disposed stops a second free.
      if (!Disposed && CanDelete)
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.DeleteIdentifierArray(CppPtr);
        CppPtr = IntPtr.Zero;
        Disposed = true;
      }
    }
  }
}
