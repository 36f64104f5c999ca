// Stand-in for the host's native constraints library: the managed side of each export of
// Constraints.c, in the same order as its function table.
using System;
using System.Runtime.InteropServices;

using Rhino.Display;
using Rhino.Geometry;

namespace ConstraintsStandIn
{
    static partial class Library
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr PtrFnUInt(uint a0);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int IntFnPtr(IntPtr a0);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr PtrFnPtrInt(IntPtr a0, int a1);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] delegate bool BoolFnPtrIntInt(IntPtr a0, int a1, int a2);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr PtrFnPtrRefGuid(IntPtr a0, ref Guid a1);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] delegate bool BoolFnPtrPtr(IntPtr a0, IntPtr a1);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] delegate bool BoolFnPtrInt(IntPtr a0, int a1);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] delegate bool BoolFnPtrRefGuid(IntPtr a0, ref Guid a1);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr PtrFn();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void VoidFnPtrRefGuid(IntPtr a0, ref Guid a1);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void VoidFnPtrPtr(IntPtr a0, IntPtr a1);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void VoidFnPtrRefColor4f(IntPtr a0, ref Color4f a1);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr PtrFnPtrIntInt(IntPtr a0, int a1, int a2);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate uint UIntFnPtr(IntPtr a0);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void VoidFnPtr(IntPtr a0);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] delegate bool BoolFnPtr(IntPtr a0);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr PtrFnPtr(IntPtr a0);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] delegate bool BoolFnPtrRefPlane(IntPtr a0, ref Plane a1);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void VoidFnPtrRefGuidRefComponentIndex(IntPtr a0, ref Guid a1, ref ComponentIndex a2);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate double DoubleFnPtr(IntPtr a0);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void VoidFnPtrDouble(IntPtr a0, double a1);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void VoidFnPtrRefLine(IntPtr a0, ref Line a1);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] delegate bool BoolFnUInt(uint a0);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] delegate bool BoolFnRefLineRefLineRefPlaneRefArc(ref Line a0, ref Line a1, ref Plane a2, ref Arc a3);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] delegate bool BoolFnRefLineRefLineRefArc(ref Line a0, ref Line a1, ref Arc a2);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr PtrFnPtrRefComponentIndex(IntPtr a0, ref ComponentIndex a1);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] delegate bool BoolFnPtrPtrDouble(IntPtr a0, IntPtr a1, double a2);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void VoidFnPtrIntRefGuidRefComponentIndex(IntPtr a0, int a1, ref Guid a2, ref ComponentIndex a3);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void VoidFnPtrPtrPtrPtrPtrPtr(IntPtr a0, IntPtr a1, IntPtr a2, IntPtr a3, IntPtr a4, IntPtr a5);

        static readonly Delegate[] s_exports =
        {
            new PtrFnUInt(GetDocConstraints),
            new IntFnPtr(DocConstraintsCountSets),
            new PtrFnPtrInt(DocConstraintsAtIndex),
            new BoolFnPtrIntInt(DocConstraintsSwap),
            new PtrFnPtrRefGuid(DocConstraintsConstraintsFromId),
            new BoolFnPtrPtr(DocConstraintsAddConstraintSet),
            new PtrFnPtrRefGuid(DocConstraintsConstraintFromId),
            new BoolFnPtrInt(DocConstraintsRemoveAtIndex),
            new BoolFnPtrRefGuid(DocConstraintsRemoveById),
            new PtrFn(CreateNewConstraintsSet),
            new VoidFnPtrRefGuid(ConstraintsId),
            new VoidFnPtrPtr(ConstraintsGetName),
            new VoidFnPtrPtr(ConstraintsSetName),
            new VoidFnPtrRefColor4f(ConstraintsGetColor),
            new VoidFnPtrRefColor4f(ConstraintsSetColor),
            new PtrFnPtrIntInt(ConstraintsGetIcon),
            new VoidFnPtrPtr(ConstraintsGetAdditionalObjects),
            new VoidFnPtrRefGuid(ConstraintsAddAdditionalObject),
            new BoolFnPtrRefGuid(ConstraintsRemoveAdditionalObject),
            new BoolFnPtrRefGuid(ConstraintsHasAdditionalObject),
            new VoidFnPtrPtr(AddConstraintCopy),
            new IntFnPtr(CountConstraints),
            new PtrFnPtrInt(ConstraintsConstraintAtIndex),
            new UIntFnPtr(ConstraintsDocSerialNumber),
            new BoolFnPtrRefGuid(ConstraintsRemoveConstraint),
            new BoolFnPtrIntInt(ConstraintsSwapPositions),
            new VoidFnPtr(DeleteConstraints),
            new VoidFnPtrRefGuid(ConstraintId),
            new VoidFnPtrRefGuid(ConstraintTypeId),
            new UIntFnPtr(ConstraintDocAssociation),
            new VoidFnPtr(DeleteConstraint),
            new VoidFnPtrPtr(ConstraintName),
            new VoidFnPtrPtr(ConstraintSetName),
            new VoidFnPtrPtr(ConstraintGetAssociatedObjects),
            new BoolFnPtr(ConstraintSupportsWidget),
            new VoidFnPtr(ConstraintShowWidget),
            new VoidFnPtrPtr(ConstraintTypeName),
            new BoolFnPtrPtr(ConstraintCategory),
            new BoolFnPtrPtr(ConstraintSubcategory),
            new PtrFnPtrIntInt(ConstraintGetIcon),
            new PtrFnPtr(ConstraintOwner),
            new VoidFnPtrPtr(SketchConstraintGetCPlaneName),
            new VoidFnPtrPtr(SketchConstraintSetCPlaneName),
            new BoolFnPtrRefPlane(SketchConstraintTryGetPlane),
            new PtrFn(CreateLengthConstraint),
            new VoidFnPtrRefGuidRefComponentIndex(LengthConstraintGetObjectIdentifier),
            new VoidFnPtrRefGuidRefComponentIndex(LengthConstraintSetObjectIdentifier),
            new DoubleFnPtr(LengthConstraintGetTargetLength),
            new VoidFnPtrDouble(LengthConstraintSetTargetLength),
            new PtrFn(CreateAngleConstraint),
            new VoidFnPtrRefGuidRefComponentIndex(AngleConstraintGetIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(AngleConstraintSetIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(AngleConstraintGetIdentifierTwo),
            new VoidFnPtrRefGuidRefComponentIndex(AngleConstraintSetIdentifierTwo),
            new DoubleFnPtr(AngleConstraintGetTargetAngle),
            new VoidFnPtrDouble(AngleConstraintSetTargetAngle),
            new PtrFn(CreateAnchorConstraint),
            new VoidFnPtrRefGuidRefComponentIndex(AnchorConstraintGetIdentifier),
            new VoidFnPtrRefGuidRefComponentIndex(AnchorConstraintSetIdentifier),
            new PtrFn(CreateEqualLengthConstraint),
            new VoidFnPtrRefGuidRefComponentIndex(EqualLengthConstraintGetIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(EqualLengthConstraintSetIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(EqualLengthConstraintGetIdentifierTwo),
            new VoidFnPtrRefGuidRefComponentIndex(EqualLengthConstraintSetIdentifierTwo),
            new PtrFn(CreateEqualAngleConstraint),
            new VoidFnPtrRefGuidRefComponentIndex(EqualAngleConstraintGetAngleOneIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(EqualAngleConstraintSetAngleOneIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(EqualAngleConstraintGetAngleOneIdentifierTwo),
            new VoidFnPtrRefGuidRefComponentIndex(EqualAngleConstraintSetAngleOneIdentifierTwo),
            new VoidFnPtrRefGuidRefComponentIndex(EqualAngleConstraintGetAngleTwoIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(EqualAngleConstraintSetAngleTwoIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(EqualAngleConstraintGetAngleTwoIdentifierTwo),
            new VoidFnPtrRefGuidRefComponentIndex(EqualAngleConstraintSetAngleTwoIdentifierTwo),
            new PtrFn(CreateTangentArcConstraint),
            new VoidFnPtrRefGuidRefComponentIndex(TangentArcConstraintGetLineOneIdentifier),
            new VoidFnPtrRefGuidRefComponentIndex(TangentArcConstraintSetLineOneIdentifier),
            new VoidFnPtrRefGuidRefComponentIndex(TangentArcConstraintGetLineTwoIdentifier),
            new VoidFnPtrRefGuidRefComponentIndex(TangentArcConstraintSetLineTwoIdentifier),
            new VoidFnPtrRefGuidRefComponentIndex(TangentArcConstraintGetArcIdentifier),
            new VoidFnPtrRefGuidRefComponentIndex(TangentArcConstraintSetArcIdentifier),
            new PtrFn(CreateCollinearConstraint),
            new VoidFnPtrRefGuidRefComponentIndex(CollinearConstraintGetIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(CollinearConstraintSetIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(CollinearConstraintGetIdentifierTwo),
            new VoidFnPtrRefGuidRefComponentIndex(CollinearConstraintSetIdentifierTwo),
            new PtrFn(CreateLengthRatioConstraint),
            new VoidFnPtrRefGuidRefComponentIndex(LengthRatioConstraintGetIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(LengthRatioConstraintSetIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(LengthRatioConstraintGetIdentifierTwo),
            new VoidFnPtrRefGuidRefComponentIndex(LengthRatioConstraintSetIdentifierTwo),
            new DoubleFnPtr(LengthRatioConstraintGetLengthRatio),
            new VoidFnPtrDouble(LengthRatioConstraintSetLengthRatio),
            new PtrFn(CreateParallelConstraint),
            new VoidFnPtrRefGuidRefComponentIndex(ParallelConstraintGetIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(ParallelConstraintSetIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(ParallelConstraintGetIdentifierTwo),
            new VoidFnPtrRefGuidRefComponentIndex(ParallelConstraintSetIdentifierTwo),
            new PtrFn(CreatePerpendicularConstraint),
            new VoidFnPtrRefGuidRefComponentIndex(PerpendicularConstraintGetIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(PerpendicularConstraintSetIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(PerpendicularConstraintGetIdentifierTwo),
            new VoidFnPtrRefGuidRefComponentIndex(PerpendicularConstraintSetIdentifierTwo),
            new PtrFn(CreateOnLineConstraint),
            new VoidFnPtrRefGuidRefComponentIndex(OnLineConstraintGetIdentifier),
            new VoidFnPtrRefGuidRefComponentIndex(OnLineConstraintSetIdentifier),
            new VoidFnPtrRefLine(OnLineConstraintGetLine),
            new VoidFnPtrRefLine(OnLineConstraintSetLine),
            new PtrFn(CreateVerticalConstraint),
            new VoidFnPtrRefGuidRefComponentIndex(VerticalConstraintGetIdentifier),
            new VoidFnPtrRefGuidRefComponentIndex(VerticalConstraintSetIdentifier),
            new PtrFn(CreateHorizontalConstraint),
            new VoidFnPtrRefGuidRefComponentIndex(HorizontalConstraintGetIdentifier),
            new VoidFnPtrRefGuidRefComponentIndex(HorizontalConstraintSetIdentifier),
            new PtrFn(CreateCoincidentConstraint),
            new VoidFnPtrRefGuidRefComponentIndex(CoincidentConstraintGetIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(CoincidentConstraintSetIdentifierOne),
            new VoidFnPtrRefGuidRefComponentIndex(CoincidentConstraintGetIdentifierTwo),
            new VoidFnPtrRefGuidRefComponentIndex(CoincidentConstraintSetIdentifierTwo),
            new PtrFn(CreatePointOnLineConstraint),
            new VoidFnPtrRefGuidRefComponentIndex(PointOnLineConstraintGetPointIdentifier),
            new VoidFnPtrRefGuidRefComponentIndex(PointOnLineConstraintSetPointIdentifier),
            new VoidFnPtrRefGuidRefComponentIndex(PointOnLineConstraintGetLineIdentifier),
            new VoidFnPtrRefGuidRefComponentIndex(PointOnLineConstraintSetLineIdentifier),
            new DoubleFnPtr(PointOnLineConstraintGetLineParameter),
            new VoidFnPtrDouble(PointOnLineConstraintSetLineParameter),
            new BoolFnUInt(SolverSolveConstraints),
            new BoolFnRefLineRefLineRefPlaneRefArc(GetArc),
            new BoolFnRefLineRefLineRefArc(ValidTangentArc),
            new PtrFnPtrRefComponentIndex(CurveFromPolyCurveComponentIndex),
            new BoolFnPtrPtrDouble(TryGetCurveParticlePoints),
            new PtrFn(NewIdentifierArray),
            new IntFnPtr(IdentifierArrayCount),
            new VoidFnPtrIntRefGuidRefComponentIndex(IdentifierArrayAt),
            new VoidFnPtr(DeleteIdentifierArray),
            new VoidFnPtr(CreateDocConstraintsUndoEvent),
            new VoidFnPtrPtrPtrPtrPtrPtr(SetEventWatcherHooks),
        };
    }
}
