/*
 * Wraps a native constraint set behind a pointer and exposes its name, colour, icon, extra object
 * ids, document serial number, member constraints and solving. Every member forwards CppPtr to a
 * native call. Enumeration reads the count, fetches each constraint pointer by index and turns it
 * into a typed wrapper through ConstraintFromPtr, which matches the native type id against the
 * static Guid fields. Ownership rests on CanDelete: Dispose frees a set made with the public
 * constructor, but never one wrapped from an existing pointer. After Dispose CppPtr is zero, so no
 * other member should be called on that wrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Runtime.InteropWrappers;

namespace ConstraintsUI.ConstraintsSDK
{
  public class Constraints : CppBase, IDisposable, IEnumerable<Constraint>
  {
    /// <summary>
    /// Wraps a pointer owned elsewhere, as ConstraintEventArgs does for sets reported by native
    /// callbacks; CanDelete false makes Dispose leave the native set alone.
    /// </summary>
    internal Constraints(IntPtr ptr)
    {
      CppPtr = ptr;
      CanDelete = false;
    }
    /// <summary>
    /// Creates a new native set that this wrapper owns, so it must be disposed to free it.
    /// </summary>
    public Constraints()
    {
      IntPtr pPtr = ConstraintsNativeMethods.UnsafeNativeMethods.CreateNewConstraintsSet();
      CppPtr = pPtr;
      CanDelete = true;
    }

    public IntPtr CppPtr { get; set; }
    public bool CanDelete { get; set; }

    /// <summary>
    /// Set by Dispose so that a second call does not free the native set again.
    /// </summary>
    public bool Disposed { get; set; }

    public Guid Id => ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsId(CppPtr);

    /// <summary>
    /// The native side reads from or writes into a temporary StringWrapper, which the using
    /// declaration frees after the text has been passed in or copied out.
    /// </summary>
    public string Name
    {
      get
      {
        using StringWrapper sw = new StringWrapper();
        ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsGetName(CppPtr, sw.NonConstPointer);
        return sw.ToString();
      }
      set
      {
        using StringWrapper sw = new StringWrapper(value);
        ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsSetName(CppPtr, sw.NonConstPointer);
      }
    }

    /// <summary>
    /// Converted through Color4f in both directions; the getter hands White to the native call by
    /// reference and converts whatever that value holds afterwards.
    /// </summary>
    public System.Drawing.Color Color
    {
      get
      {
        Color4f rc = Color4f.White;
        ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsGetColor(CppPtr, ref rc);
        return rc.AsSystemColor();
      }
      set
      {
        Color4f rc = new Color4f(value);
        ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsSetColor(CppPtr, ref rc);
      }
    }

    /// <summary>
    /// Asks the native side for an icon of the given pixel size. A zero pointer means no icon and
    /// yields null; otherwise the native bitmap is converted into a managed Bitmap.
    /// </summary>
    public Bitmap GetIcon(Size size)
    {
      IntPtr pBitmap = ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsGetIcon(CppPtr, size.Width, size.Height);
      if (pBitmap != IntPtr.Zero)
        return RhinoDib.ToBitmap(pBitmap, true);
      
      return null;
    }

    /// <summary>
    /// Type ids that ConstraintFromPtr compares with the native type id to pick a wrapper class; a
    /// constraint whose id is not in this list is never wrapped.
    /// </summary>
    public static readonly Guid AngleConstraintId = new Guid("CD4BBE35-8C28-4AC4-B560-9630CBCD3928");
    public static readonly Guid LengthConstraintId = new Guid("C9F91DF8-B2C4-41C7-BA98-9BE1D6067259");
    public static readonly Guid AnchorConstraintId = new Guid("8AE0DDFE-9A52-486F-82DA-CCB02CCC2873");
    public static readonly Guid EqualLengthConstraintId = new Guid("47961ACC-2FC3-44C2-BA34-2F061968DAEB");
    public static readonly Guid EqualAngleConstraintId = new Guid("D94AA751-ECC5-4E73-B592-488CE6E58AEE");
    public static readonly Guid TangentArcConstraintId = new Guid("E0543DF1-53EF-41BF-9B8B-F9F5EAB1C163");
    public static readonly Guid CollinearConstraintId = new Guid("2BB7A223-0D62-48F9-B9BC-1ACC487E9E28");
    public static readonly Guid LengthRatioConstraintId = new Guid("9538963F-A0C1-4468-9D95-0979E9550A2E");
    public static readonly Guid ParallelConstraintId = new Guid("883160BD-7F9B-4C98-ADE5-8FE2A2ACD36E");
    public static readonly Guid PerpendicularConstraintId = new Guid("CF5F7865-9E77-4458-AC64-84ABA46B5B89");
    public static readonly Guid OnLineConstraintId = new Guid("F7C6E72A-0373-4145-B1EC-268FFEDCC5B6");
    public static readonly Guid VerticalConstraintId = new Guid("55F20AA0-00DB-4179-A083-04D1348E9B42");
    public static readonly Guid HorizontalConstraintId = new Guid("4434582B-96D6-4190-88BD-FAE53A938AF1");
    public static readonly Guid CoincidentConstraintId = new Guid("F84D4D10-4824-4C57-B337-1C21728096E5");
    public static readonly Guid PointOnLineConstraintId = new Guid("B0F6B951-7973-43A0-9DA8-F2FC53283E8F");

    /// <summary>
    /// Builds a fresh array on each read: the native side fills a temporary SimpleArrayGuid, which
    /// is copied into a managed array and then freed, so changing the returned array does not
    /// change the set.
    /// </summary>
    public Guid[] AdditionalObjects
    {
      get
      {
        using SimpleArrayGuid rc = new SimpleArrayGuid();
        ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsGetAdditionalObjects(CppPtr, rc.NonConstPointer());
        return rc.ToArray();
      }
    }

    /// <summary>
    /// Forwards the id to the native set; HasAdditionalObject and RemoveAdditionalObject query and
    /// undo this by the same id.
    /// </summary>
    public void AddAddtionalObject(Guid objectId)
    {
      ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsAddAdditionalObject(CppPtr, objectId);
    }

    public bool RemoveAdditionalObject(Guid objectId)
    {
      return ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsRemoveAdditionalObject(CppPtr, objectId);
    }

    public bool HasAdditionalObject(Guid objectId)
    {
      return ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsHasAdditionalObject(CppPtr, objectId);
    }

    /// <summary>
    /// Returns the Serial number of the Rhino document containing the
    /// constraints sketch
    /// </summary>
    public uint DocSerialNumber => ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsDocSerialNumber(CppPtr);

    /// <summary>
    /// Returns a Constraint with the matching Id or null if not found
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Constraint FromId(Guid id)
    {
      // Linear scan over the enumerator, so each call wraps every constraint up to the match. It
      // returns the first with an equal Id, and a constraint of unknown type can never be found
      // because the enumerator skips it.
      foreach (var c in this)
      {
        if (c.Id == id)
          return c;
      }
      return null;
    }

    /// <summary>
    /// Adds a copy of the constraint to this sketch.
    /// </summary>
    /// <param name="constraint">Constraint to copy and insert into this sketch</param>
    public void Add(Constraint constraint)
    {
      // Only the argument's native pointer is passed; the argument's wrapper keeps its own
      // ownership flag.
      ConstraintsNativeMethods.UnsafeNativeMethods.AddConstraintCopy(CppPtr, constraint.CppPtr);
    }

    /// <summary>
    /// Removes by constraint id rather than by index; the bool is the native result.
    /// </summary>
    public bool Remove(Guid constraintId)
    {
      return ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsRemoveConstraint(CppPtr, constraintId);
    }

    /// <summary>
    /// Frees the native set and clears the pointer, only when this wrapper owns it; a wrapper built
    /// from a borrowed pointer leaves that set alone.
    /// </summary>
    public void Dispose()
    {
      if (CanDelete && !Disposed)
      {
        ConstraintsNativeMethods.UnsafeNativeMethods.DeleteConstraints(CppPtr);
        CppPtr = IntPtr.Zero;
        Disposed = true;
      }
    }

    /// <summary>
    /// Returns an enumerator that iterates through the collection.
    /// </summary>
    /// <returns> A System.Collections.Generic.IEnumerator that can be used to iterate through the collection. </returns>
    public IEnumerator<Constraint> GetEnumerator()
    {
      // The count is read once before the loop. Entries with a zero pointer and entries whose type
      // ConstraintFromPtr does not know are skipped, so fewer constraints than the count can be
      // yielded, and each one yielded is a new wrapper. Example: a count of 3 whose middle entry
      // has an unknown type yields two constraints.
      int count = ConstraintsNativeMethods.UnsafeNativeMethods.CountConstraints(CppPtr);
      for (int i = 0; i < count; i++)
      {
        IntPtr ptrConstraint = ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsConstraintAtIndex(CppPtr, i);
        if (ptrConstraint != IntPtr.Zero)
        {
          Constraint constraint = ConstraintFromPtr(ptrConstraint);
          if (constraint != null)
            yield return constraint;
        }
      }
    }

    /// <summary>
    /// Swaps two entries by index, which changes the order in which GetEnumerator visits them.
    /// </summary>
    public bool SwapPositions(int first, int second)
    {
      return ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintsSwapPositions(CppPtr, first, second);
    }

    public bool Solve()
    {
      // Passes the document serial number rather than this set's pointer, so the solve is chosen
      // by the document the set belongs to.
      return ConstraintsNativeMethods.UnsafeNativeMethods.SolverSolveConstraints(DocSerialNumber);
    }

    /// <summary>
    /// Picks the wrapper class by comparing the native type id with each static id in turn. An id
    /// not in the list returns null, which GetEnumerator skips.
    /// </summary>
    public static Constraint ConstraintFromPtr(IntPtr ptr)
    {
      Guid constraintId = ConstraintsNativeMethods.UnsafeNativeMethods.ConstraintTypeId(ptr);
      if (constraintId == LengthConstraintId)
        return new LengthConstraint(ptr);
      if (constraintId == AngleConstraintId)
        return new AngleConstraint(ptr);
      if (constraintId == AnchorConstraintId)
        return new AnchorConstraint(ptr);
      if (constraintId == EqualLengthConstraintId)
        return new EqualLengthConstraint(ptr);
      if (constraintId == EqualAngleConstraintId)
        return new EqualAngleConstraint(ptr);
      if (constraintId == TangentArcConstraintId)
        return new TangentArcConstraint(ptr);
      if (constraintId == CollinearConstraintId)
        return new CollinearConstraint(ptr);
      if (constraintId == LengthRatioConstraintId)
        return new LengthRatioConstraint(ptr);
      if (constraintId == ParallelConstraintId)
        return new ParallelConstraint(ptr);
      if (constraintId == PerpendicularConstraintId)
        return new PerpendicularConstraint(ptr);
      if (constraintId == OnLineConstraintId)
        return new OnLineConstraint(ptr);
      if (constraintId == VerticalConstraintId)
        return new VerticalConstraint(ptr);
      if (constraintId == HorizontalConstraintId)
        return new HorizontalConstraint(ptr);
      if (constraintId == CoincidentConstraintId)
        return new CoincidentConstraint(ptr);
      if (constraintId == PointOnLineConstraintId)
        return new PointOnLineConstraint(ptr);
      return null;
    }

    /// <summary>
    /// Non-generic form that IEnumerable requires; it returns the same lazy generic enumerator.
    /// </summary>
    System.Collections.IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
