/*
 * Declares the managed entry points into the native Constraints.rhp module, all using the cdecl
 * convention, with every bool result marshaled as a single byte. The calls form a chain of opaque
 * IntPtr handles: a document serial number yields a document-level handle, that handle yields
 * constraint-set handles by position or Guid, and each set yields individual constraint handles.
 * Each constraint kind has a Create function plus Get/Set pairs for its object identifiers (a Guid
 * with a ComponentIndex) and any numeric target. Identifier arrays have their own create, count,
 * read and delete calls. Six callback delegates can be registered so the native side can report
 * additions, removals and changes.
 */
using System;
using System.Runtime.InteropServices;
using Rhino.Display;
using Rhino.Geometry;
namespace ConstraintsNativeMethods
{
  /// <summary>
  /// Top-level class with no access modifier, so it is internal to the assembly; it only groups
  /// static extern declarations and two delegate types.
  /// </summary>
  class UnsafeNativeMethods
  {
    /// <summary>
    /// The private constructor stops anyone from creating an instance; every member is static or a
    /// nested type.
    /// </summary>
    private UnsafeNativeMethods() { }

    /// <summary>
    /// The document serial number is a uint, the same type returned by ConstraintsDocSerialNumber
    /// and ConstraintDocAssociation, so handles can be matched back to a document. The returned
    /// IntPtr is the first argument of every DocConstraints* call below.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr GetDocConstraints(uint docSerialNumber);

    /// <summary>
    /// Pairs with DocConstraintsAtIndex to walk the sets by position, e.g. a count of 3 gives
    /// positions 0, 1 and 2; nothing on the managed side checks an index against this count.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int DocConstraintsCountSets(IntPtr DocConstraints);

    /// <summary>
    /// Returns a set handle, the kind taken by the Constraints* functions, not a single constraint
    /// handle.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr DocConstraintsAtIndex(IntPtr DocConstraints, int Index);

    /// <summary>
    /// MarshalAs U1 reads the result as one byte to match a C++ bool; the default bool marshaling
    /// is a 4-byte Win32 BOOL and would also read bytes the native side never wrote.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool DocConstraintsSwap(IntPtr DocConstraints, int First, int Second);

    /// <summary>
    /// ConstraintsFromId (plural) looks up a whole set by Guid, while
    /// DocConstraintsConstraintFromId below looks up a single constraint; the names differ by one
    /// letter and both return IntPtr, so the compiler cannot catch a mix-up.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr DocConstraintsConstraintsFromId(IntPtr DocConstraints, Guid ConstraintsId);

    /// <summary>
    /// Takes a set handle such as one from CreateNewConstraintsSet; the bool result is the only
    /// feedback the signature offers.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool DocConstraintsAddConstraintSet(IntPtr DocConstraints, IntPtr Constraints);

    /// <summary>
    /// Returns a single-constraint handle, the kind taken by the Constraint* functions, even though
    /// the search starts from the document-level handle.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr DocConstraintsConstraintFromId(IntPtr DocConstraints, Guid ConstraintId);

    /// <summary>
    /// Two removal routes exist: by position here, and by the set's Guid in the next declaration.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool DocConstraintsRemoveAtIndex(IntPtr DocConstraints, int Index);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool DocConstraintsRemoveById(IntPtr DocConstraints, Guid ConstraintsId);

    /// <summary>
    /// Takes no arguments, so the new set is tied to no document handle at creation;
    /// DeleteConstraints takes the same kind of handle.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CreateNewConstraintsSet();

    /// <summary>
    /// Guid is a 16-byte struct returned by value across the cdecl boundary.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern Guid ConstraintsId(IntPtr Constraints);

    /// <summary>
    /// The name crosses as a raw pointer rather than a marshaled string, so the caller supplies
    /// whatever native string storage the library writes into and reads the text back itself.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void ConstraintsGetName(IntPtr Constraints, IntPtr NameOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void ConstraintsSetName(IntPtr Constraints, IntPtr Name);

    /// <summary>
    /// Color4f is passed by reference, so the native side writes straight into the caller's
    /// variable; its field layout must match the native struct exactly.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void ConstraintsGetColor(IntPtr Constraints, ref Color4f ColorOut);

    /// <summary>
    /// The setter also takes the color by ref, so a variable is required here, not a temporary
    /// expression.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void ConstraintsSetColor(IntPtr Constraints, ref Color4f Color);

    /// <summary>
    /// Width and height are plain ints passed unchanged; the returned IntPtr is opaque, and the
    /// declaration gives no hint of its type or who releases it.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr ConstraintsGetIcon(IntPtr Constraints, int width, int height);

    /// <summary>
    /// Results go into a caller-supplied native container passed as a raw pointer; nothing is
    /// returned.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void ConstraintsGetAdditionalObjects(IntPtr Constraints, IntPtr Ids);

    /// <summary>
    /// Adding reports nothing back, while the matching remove and has calls below return a bool.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void ConstraintsAddAdditionalObject(IntPtr Constraints, Guid ObjectId);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool ConstraintsRemoveAdditionalObject(IntPtr Constraints, Guid ObjectId);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool ConstraintsHasAdditionalObject(IntPtr Constraints, Guid ObjectId);

    /// <summary>
    /// The set handle comes first and the constraint handle second; both are IntPtr, so swapping
    /// them compiles but passes the wrong kind of object.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void AddConstraintCopy(IntPtr Constraints, IntPtr Constraint);

    /// <summary>
    /// CountConstraints and ConstraintsConstraintAtIndex repeat the document-level count/at-index
    /// pair one level down, over the constraints inside one set.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CountConstraints(IntPtr Constraints);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr ConstraintsConstraintAtIndex(IntPtr Constraints, int Index);

    /// <summary>
    /// Gives back the uint serial number that GetDocConstraints takes, so a set handle can lead
    /// back to its document handle.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern uint ConstraintsDocSerialNumber(IntPtr Constraints);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool ConstraintsRemoveConstraint(IntPtr Constraints, Guid ConstraintId);

    /// <summary>
    /// Reorders two constraints inside one set by int position; DocConstraintsSwap does the same
    /// for whole sets.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool ConstraintsSwapPositions(IntPtr Constraints, int First, int Second);

    /// <summary>
    /// DeleteConstraints takes a set handle and DeleteConstraint takes a single-constraint handle;
    /// the names differ by one letter.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void DeleteConstraints(IntPtr Constraints);

    /// <summary>
    /// From here down, the Constraint* functions take a single-constraint handle, as returned by
    /// ConstraintsConstraintAtIndex, DocConstraintsConstraintFromId or a Create* call.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern Guid ConstraintId(IntPtr Constraint);

    /// <summary>
    /// The kind is reported as a Guid, not an enum, so a caller compares Guids to decide which
    /// type-specific Get/Set functions below apply to a handle.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern Guid ConstraintTypeId(IntPtr Constraint);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern uint ConstraintDocAssociation(IntPtr Constraint);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void DeleteConstraint(IntPtr Constraint);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void ConstraintName(IntPtr Constraint, IntPtr NameOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void ConstraintSetName(IntPtr Constraint, IntPtr Name);

    /// <summary>
    /// The Identifiers pointer has the same raw shape as a handle from NewIdentifierArray, whose
    /// contents are read with IdentifierArrayCount and IdentifierArrayAt.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void ConstraintGetAssociatedObjects(IntPtr Constraint, IntPtr Identifiers);

    /// <summary>
    /// ConstraintShowWidget takes no flag of its own, so this check is the only way the signatures
    /// give to see whether a widget applies before calling it.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool ConstraintSupportsWidget(IntPtr Constraint);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void ConstraintShowWidget(IntPtr Constraint);

    /// <summary>
    /// Type name, category and subcategory all write through an output pointer; only category and
    /// subcategory also return a bool to check before the output is read.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void ConstraintTypeName(IntPtr Constraint, IntPtr TypeNameOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool ConstraintCategory(IntPtr Constraint, IntPtr CategoryOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool ConstraintSubcategory(IntPtr Constraint, IntPtr SubcategoryOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr ConstraintGetIcon(IntPtr Constraint, int width, int height);

    /// <summary>
    /// Returns another opaque IntPtr from a constraint handle; its kind is not stated in the
    /// signature.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr ConstraintOwner(IntPtr Constraint);

    /// <summary>
    /// The three Sketch* calls take a generic constraint handle, so the managed side does no check
    /// that the handle is really a sketch constraint.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void SketchConstraintGetCPlaneName(IntPtr Constraint, IntPtr NameOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void SketchConstraintSetCPlaneName(IntPtr Constraint, IntPtr Name);

    /// <summary>
    /// A Try-style call: check the bool before using PlaneOut, because a by-ref Plane keeps
    /// whatever the caller put in it unless the native side overwrites it.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool SketchConstraintTryGetPlane(IntPtr Constraint, ref Plane PlaneOut);

    /// <summary>
    /// Each constraint kind starts with a Create call that returns a fresh handle, followed by
    /// identifier setters; an identifier is an object Guid plus a ComponentIndex naming a sub-part
    /// of that object.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CreateLengthConstraint();

    /// <summary>
    /// Getters take both the Guid and the ComponentIndex by ref as outputs. Setters take the Guid
    /// by value but the ComponentIndex by ref, so a setter call needs a ComponentIndex variable
    /// rather than an inline value.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void LengthConstraintGetObjectIdentifier(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void LengthConstraintSetObjectIdentifier(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    /// <summary>
    /// The target is a plain double with no unit or range stated in the signature.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern double LengthConstraintGetTargetLength(IntPtr Constraint);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void LengthConstraintSetTargetLength(IntPtr Constraint, double Length);

    /// <summary>
    /// An angle constraint holds two identifier slots, One and Two, each with its own Get/Set pair,
    /// plus a double target angle.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CreateAngleConstraint();

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void AngleConstraintGetIdentifierOne(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void AngleConstraintSetIdentifierOne(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void AngleConstraintGetIdentifierTwo(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void AngleConstraintSetIdentifierTwo(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern double AngleConstraintGetTargetAngle(IntPtr Constraint);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void AngleConstraintSetTargetAngle(IntPtr Constraint, double Angle);

    /// <summary>
    /// An anchor constraint holds one identifier slot and no numeric target.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CreateAnchorConstraint();

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void AnchorConstraintGetIdentifier(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void AnchorConstraintSetIdentifier(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    /// <summary>
    /// Equal-length holds two identifier slots and no target value, since the constraint relates
    /// the two referenced items to each other.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CreateEqualLengthConstraint();

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void EqualLengthConstraintGetIdentifierOne(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void EqualLengthConstraintSetIdentifierOne(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void EqualLengthConstraintGetIdentifierTwo(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void EqualLengthConstraintSetIdentifierTwo(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    /// <summary>
    /// Equal-angle holds four identifier slots, two per angle (AngleOne and AngleTwo, each with
    /// IdentifierOne and IdentifierTwo), so eight accessor functions follow.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CreateEqualAngleConstraint();  

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void EqualAngleConstraintGetAngleOneIdentifierOne(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void EqualAngleConstraintSetAngleOneIdentifierOne(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void EqualAngleConstraintGetAngleOneIdentifierTwo(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void EqualAngleConstraintSetAngleOneIdentifierTwo(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void EqualAngleConstraintGetAngleTwoIdentifierOne(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void EqualAngleConstraintSetAngleTwoIdentifierOne(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void EqualAngleConstraintGetAngleTwoIdentifierTwo(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void EqualAngleConstraintSetAngleTwoIdentifierTwo(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);       

    /// <summary>
    /// A tangent-arc constraint holds three slots: two lines and one arc. GetArc and
    /// ValidTangentArc below work on the matching Line and Arc geometry structs.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CreateTangentArcConstraint();

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void TangentArcConstraintGetLineOneIdentifier(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void TangentArcConstraintSetLineOneIdentifier(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void TangentArcConstraintGetLineTwoIdentifier(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void TangentArcConstraintSetLineTwoIdentifier(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void TangentArcConstraintGetArcIdentifier(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void TangentArcConstraintSetArcIdentifier(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    /// <summary>
    /// Collinear, like parallel and perpendicular below, holds exactly two identifier slots and no
    /// numeric target.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CreateCollinearConstraint();

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CollinearConstraintGetIdentifierOne(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CollinearConstraintSetIdentifierOne(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CollinearConstraintGetIdentifierTwo(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CollinearConstraintSetIdentifierTwo(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    /// <summary>
    /// Length-ratio holds two identifier slots plus a double ratio; the signature does not say
    /// which slot is the numerator.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CreateLengthRatioConstraint();

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void LengthRatioConstraintGetIdentifierOne(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void LengthRatioConstraintSetIdentifierOne(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void LengthRatioConstraintGetIdentifierTwo(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void LengthRatioConstraintSetIdentifierTwo(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern double LengthRatioConstraintGetLengthRatio(IntPtr Constraint);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void LengthRatioConstraintSetLengthRatio(IntPtr Constraint, double Ratio);

    /// <summary>
    /// Parallel constraint: two identifier slots, One and Two.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CreateParallelConstraint();

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void ParallelConstraintGetIdentifierOne(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void ParallelConstraintSetIdentifierOne(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void ParallelConstraintGetIdentifierTwo(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void ParallelConstraintSetIdentifierTwo(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    /// <summary>
    /// Perpendicular constraint: two identifier slots, One and Two.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CreatePerpendicularConstraint();

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void PerpendicularConstraintGetIdentifierOne(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void PerpendicularConstraintSetIdentifierOne(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void PerpendicularConstraintGetIdentifierTwo(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void PerpendicularConstraintSetIdentifierTwo(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    /// <summary>
    /// On-line holds one identifier plus a Line struct; the line is stored geometry passed by ref,
    /// not a reference to another object.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CreateOnLineConstraint();

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void OnLineConstraintGetIdentifier(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void OnLineConstraintSetIdentifier(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    /// <summary>
    /// Line is passed by ref in both directions, so its layout must match the native struct, and
    /// the setter needs a variable.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void OnLineConstraintGetLine(IntPtr Constraint, ref Line LineOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void OnLineConstraintSetLine(IntPtr Constraint, ref Line Line);

    /// <summary>
    /// Vertical and horizontal constraints each hold a single identifier slot and no target.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CreateVerticalConstraint();

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void VerticalConstraintGetIdentifier(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void VerticalConstraintSetIdentifier(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CreateHorizontalConstraint();

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void HorizontalConstraintGetIdentifier(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void HorizontalConstraintSetIdentifier(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    /// <summary>
    /// Coincident holds two identifier slots with no numeric target.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CreateCoincidentConstraint();

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CoincidentConstraintGetIdentifierOne(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CoincidentConstraintSetIdentifierOne(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CoincidentConstraintGetIdentifierTwo(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CoincidentConstraintSetIdentifierTwo(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    /// <summary>
    /// Point-on-line holds a point slot, a line slot and a double line parameter T, three separate
    /// values set one by one.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CreatePointOnLineConstraint();

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void PointOnLineConstraintGetPointIdentifier(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void PointOnLineConstraintSetPointIdentifier(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void PointOnLineConstraintGetLineIdentifier(IntPtr Constraint, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void PointOnLineConstraintSetLineIdentifier(IntPtr Constraint, Guid ObjectId, ref ComponentIndex ComponentIndex);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern double PointOnLineConstraintGetLineParameter(IntPtr Constraint);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void PointOnLineConstraintSetLineParameter(IntPtr Constraint, double T);

    /// <summary>
    /// Takes the same uint document serial number as GetDocConstraints, not a handle, so it works
    /// on a whole document at a time; the result is a one-byte bool.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool SolverSolveConstraints(uint docSerialNumber);

    /// <summary>
    /// Every argument is by ref, the input lines and plane as well as ArcOut, so all four must be
    /// variables; the bool result says whether ArcOut holds a usable arc.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool GetArc(ref Line LineOne, ref Line LineTwo, ref Plane PlaneStruct, ref Arc ArcOut);

    /// <summary>
    /// Takes the same two lines and an arc, with no plane, and returns a one-byte bool.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool ValidTangentArc(ref Line LineOne, ref Line LineTwo, ref Arc Arc);

    /// <summary>
    /// The first argument is a raw pointer to a native curve, not a managed object; the
    /// ComponentIndex picks the piece and must be passed as a variable.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CurveFromPolyCurveComponentIndex(IntPtr PolyCurve, ref ComponentIndex ComponentIndex);

    /// <summary>
    /// Tolerance is passed straight through; check the bool before reading the points written
    /// through PointsOut.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool TryGetCurveParticlePoints(IntPtr Curve, IntPtr PointsOut, double Tolerance);

    /// <summary>
    /// Identifier arrays follow a create, count, read, delete cycle: e.g. a count of 2 means
    /// reading positions 0 and 1 with IdentifierArrayAt, then calling DeleteIdentifierArray once on
    /// the same handle.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr NewIdentifierArray();

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int IdentifierArrayCount(IntPtr Array);

    /// <summary>
    /// Each read copies one identifier into the caller's Guid and ComponentIndex variables through
    /// ref parameters.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void IdentifierArrayAt(IntPtr Array, int Index, ref Guid ObjectIdOut, ref ComponentIndex ComponentIndexOut);

    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void DeleteIdentifierArray(IntPtr Array);

    /// <summary>
    /// Takes the document-level handle, the same one the DocConstraints* functions use.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CreateDocConstraintsUndoEvent(IntPtr DocConstraints);

    /// <summary>
    /// Callback shape for events about one constraint: the native side passes the containing set
    /// handle and the constraint handle.
    /// </summary>
    internal delegate void ConstraintChangedProc(IntPtr Constraints, IntPtr Constraint);
    /// <summary>
    /// Callback shape for events about a whole set: only the set handle is passed.
    /// </summary>
    internal delegate void ConstraintsChangedProc(IntPtr Constraints);
    /// <summary>
    /// The six delegates are positional: three per-constraint callbacks (added, removed, changed)
    /// come first, then three per-set callbacks in the same order. The native side keeps plain
    /// function pointers that the garbage collector cannot see, so the caller must keep every
    /// delegate instance referenced for as long as the hooks stay registered, or a later callback
    /// could run into freed code.
    /// </summary>
    [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void SetEventWatcherHooks(
      ConstraintChangedProc ConstraintAdded,
      ConstraintChangedProc ConstraintRemoved,
      ConstraintChangedProc ConstraintChanged,
      ConstraintsChangedProc ConstraintsAdded,
      ConstraintsChangedProc ConstraintsRemoved,
      ConstraintsChangedProc constraintsChanged
      );

    internal enum LocatorType : int
    {
      /// <summary>
      /// Unknown is 0, so it is also the value of any LocatorType field that has not been assigned.
      /// </summary>
      Unknown,
      PolylineCurve,
      Line,
      Arc,
      Mesh,
    }
  }
}
