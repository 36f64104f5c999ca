// Stand-in for the host's native constraints library (Constraints.rhp). Each export forwards to
// the managed function at its index in the table that the host's part sets once at start
// (ConstraintsStandIn.Library.Install); the logic is C#. A Guid passed or returned by value goes
// to the managed side by pointer.
#define EXPORT __attribute__((visibility("default")))

typedef struct { unsigned char b[16]; } guid_t;

static void* fns[136];

EXPORT void ConstraintsStandInSetFunctions(void** table, int count)
{
  for (int i = 0; i < count && i < 136; i++)
    fns[i] = table[i];
}

EXPORT void* GetDocConstraints(unsigned int a0) { return ((void* (*)(unsigned int))fns[0])(a0); }
EXPORT int DocConstraintsCountSets(void* a0) { return ((int (*)(void*))fns[1])(a0); }
EXPORT void* DocConstraintsAtIndex(void* a0, int a1) { return ((void* (*)(void*, int))fns[2])(a0, a1); }
EXPORT unsigned char DocConstraintsSwap(void* a0, int a1, int a2) { return ((unsigned char (*)(void*, int, int))fns[3])(a0, a1, a2); }
EXPORT void* DocConstraintsConstraintsFromId(void* a0, guid_t a1) { return ((void* (*)(void*, const guid_t*))fns[4])(a0, &a1); }
EXPORT unsigned char DocConstraintsAddConstraintSet(void* a0, void* a1) { return ((unsigned char (*)(void*, void*))fns[5])(a0, a1); }
EXPORT void* DocConstraintsConstraintFromId(void* a0, guid_t a1) { return ((void* (*)(void*, const guid_t*))fns[6])(a0, &a1); }
EXPORT unsigned char DocConstraintsRemoveAtIndex(void* a0, int a1) { return ((unsigned char (*)(void*, int))fns[7])(a0, a1); }
EXPORT unsigned char DocConstraintsRemoveById(void* a0, guid_t a1) { return ((unsigned char (*)(void*, const guid_t*))fns[8])(a0, &a1); }
EXPORT void* CreateNewConstraintsSet(void) { return ((void* (*)(void))fns[9])(); }
EXPORT guid_t ConstraintsId(void* a0) { guid_t r; ((void (*)(void*, guid_t*))fns[10])(a0, &r); return r; }
EXPORT void ConstraintsGetName(void* a0, void* a1) { ((void (*)(void*, void*))fns[11])(a0, a1); }
EXPORT void ConstraintsSetName(void* a0, void* a1) { ((void (*)(void*, void*))fns[12])(a0, a1); }
EXPORT void ConstraintsGetColor(void* a0, void* a1) { ((void (*)(void*, void*))fns[13])(a0, a1); }
EXPORT void ConstraintsSetColor(void* a0, void* a1) { ((void (*)(void*, void*))fns[14])(a0, a1); }
EXPORT void* ConstraintsGetIcon(void* a0, int a1, int a2) { return ((void* (*)(void*, int, int))fns[15])(a0, a1, a2); }
EXPORT void ConstraintsGetAdditionalObjects(void* a0, void* a1) { ((void (*)(void*, void*))fns[16])(a0, a1); }
EXPORT void ConstraintsAddAdditionalObject(void* a0, guid_t a1) { ((void (*)(void*, const guid_t*))fns[17])(a0, &a1); }
EXPORT unsigned char ConstraintsRemoveAdditionalObject(void* a0, guid_t a1) { return ((unsigned char (*)(void*, const guid_t*))fns[18])(a0, &a1); }
EXPORT unsigned char ConstraintsHasAdditionalObject(void* a0, guid_t a1) { return ((unsigned char (*)(void*, const guid_t*))fns[19])(a0, &a1); }
EXPORT void AddConstraintCopy(void* a0, void* a1) { ((void (*)(void*, void*))fns[20])(a0, a1); }
EXPORT int CountConstraints(void* a0) { return ((int (*)(void*))fns[21])(a0); }
EXPORT void* ConstraintsConstraintAtIndex(void* a0, int a1) { return ((void* (*)(void*, int))fns[22])(a0, a1); }
EXPORT unsigned int ConstraintsDocSerialNumber(void* a0) { return ((unsigned int (*)(void*))fns[23])(a0); }
EXPORT unsigned char ConstraintsRemoveConstraint(void* a0, guid_t a1) { return ((unsigned char (*)(void*, const guid_t*))fns[24])(a0, &a1); }
EXPORT unsigned char ConstraintsSwapPositions(void* a0, int a1, int a2) { return ((unsigned char (*)(void*, int, int))fns[25])(a0, a1, a2); }
EXPORT void DeleteConstraints(void* a0) { ((void (*)(void*))fns[26])(a0); }
EXPORT guid_t ConstraintId(void* a0) { guid_t r; ((void (*)(void*, guid_t*))fns[27])(a0, &r); return r; }
EXPORT guid_t ConstraintTypeId(void* a0) { guid_t r; ((void (*)(void*, guid_t*))fns[28])(a0, &r); return r; }
EXPORT unsigned int ConstraintDocAssociation(void* a0) { return ((unsigned int (*)(void*))fns[29])(a0); }
EXPORT void DeleteConstraint(void* a0) { ((void (*)(void*))fns[30])(a0); }
EXPORT void ConstraintName(void* a0, void* a1) { ((void (*)(void*, void*))fns[31])(a0, a1); }
EXPORT void ConstraintSetName(void* a0, void* a1) { ((void (*)(void*, void*))fns[32])(a0, a1); }
EXPORT void ConstraintGetAssociatedObjects(void* a0, void* a1) { ((void (*)(void*, void*))fns[33])(a0, a1); }
EXPORT unsigned char ConstraintSupportsWidget(void* a0) { return ((unsigned char (*)(void*))fns[34])(a0); }
EXPORT void ConstraintShowWidget(void* a0) { ((void (*)(void*))fns[35])(a0); }
EXPORT void ConstraintTypeName(void* a0, void* a1) { ((void (*)(void*, void*))fns[36])(a0, a1); }
EXPORT unsigned char ConstraintCategory(void* a0, void* a1) { return ((unsigned char (*)(void*, void*))fns[37])(a0, a1); }
EXPORT unsigned char ConstraintSubcategory(void* a0, void* a1) { return ((unsigned char (*)(void*, void*))fns[38])(a0, a1); }
EXPORT void* ConstraintGetIcon(void* a0, int a1, int a2) { return ((void* (*)(void*, int, int))fns[39])(a0, a1, a2); }
EXPORT void* ConstraintOwner(void* a0) { return ((void* (*)(void*))fns[40])(a0); }
EXPORT void SketchConstraintGetCPlaneName(void* a0, void* a1) { ((void (*)(void*, void*))fns[41])(a0, a1); }
EXPORT void SketchConstraintSetCPlaneName(void* a0, void* a1) { ((void (*)(void*, void*))fns[42])(a0, a1); }
EXPORT unsigned char SketchConstraintTryGetPlane(void* a0, void* a1) { return ((unsigned char (*)(void*, void*))fns[43])(a0, a1); }
EXPORT void* CreateLengthConstraint(void) { return ((void* (*)(void))fns[44])(); }
EXPORT void LengthConstraintGetObjectIdentifier(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[45])(a0, a1, a2); }
EXPORT void LengthConstraintSetObjectIdentifier(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[46])(a0, &a1, a2); }
EXPORT double LengthConstraintGetTargetLength(void* a0) { return ((double (*)(void*))fns[47])(a0); }
EXPORT void LengthConstraintSetTargetLength(void* a0, double a1) { ((void (*)(void*, double))fns[48])(a0, a1); }
EXPORT void* CreateAngleConstraint(void) { return ((void* (*)(void))fns[49])(); }
EXPORT void AngleConstraintGetIdentifierOne(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[50])(a0, a1, a2); }
EXPORT void AngleConstraintSetIdentifierOne(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[51])(a0, &a1, a2); }
EXPORT void AngleConstraintGetIdentifierTwo(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[52])(a0, a1, a2); }
EXPORT void AngleConstraintSetIdentifierTwo(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[53])(a0, &a1, a2); }
EXPORT double AngleConstraintGetTargetAngle(void* a0) { return ((double (*)(void*))fns[54])(a0); }
EXPORT void AngleConstraintSetTargetAngle(void* a0, double a1) { ((void (*)(void*, double))fns[55])(a0, a1); }
EXPORT void* CreateAnchorConstraint(void) { return ((void* (*)(void))fns[56])(); }
EXPORT void AnchorConstraintGetIdentifier(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[57])(a0, a1, a2); }
EXPORT void AnchorConstraintSetIdentifier(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[58])(a0, &a1, a2); }
EXPORT void* CreateEqualLengthConstraint(void) { return ((void* (*)(void))fns[59])(); }
EXPORT void EqualLengthConstraintGetIdentifierOne(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[60])(a0, a1, a2); }
EXPORT void EqualLengthConstraintSetIdentifierOne(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[61])(a0, &a1, a2); }
EXPORT void EqualLengthConstraintGetIdentifierTwo(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[62])(a0, a1, a2); }
EXPORT void EqualLengthConstraintSetIdentifierTwo(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[63])(a0, &a1, a2); }
EXPORT void* CreateEqualAngleConstraint(void) { return ((void* (*)(void))fns[64])(); }
EXPORT void EqualAngleConstraintGetAngleOneIdentifierOne(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[65])(a0, a1, a2); }
EXPORT void EqualAngleConstraintSetAngleOneIdentifierOne(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[66])(a0, &a1, a2); }
EXPORT void EqualAngleConstraintGetAngleOneIdentifierTwo(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[67])(a0, a1, a2); }
EXPORT void EqualAngleConstraintSetAngleOneIdentifierTwo(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[68])(a0, &a1, a2); }
EXPORT void EqualAngleConstraintGetAngleTwoIdentifierOne(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[69])(a0, a1, a2); }
EXPORT void EqualAngleConstraintSetAngleTwoIdentifierOne(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[70])(a0, &a1, a2); }
EXPORT void EqualAngleConstraintGetAngleTwoIdentifierTwo(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[71])(a0, a1, a2); }
EXPORT void EqualAngleConstraintSetAngleTwoIdentifierTwo(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[72])(a0, &a1, a2); }
EXPORT void* CreateTangentArcConstraint(void) { return ((void* (*)(void))fns[73])(); }
EXPORT void TangentArcConstraintGetLineOneIdentifier(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[74])(a0, a1, a2); }
EXPORT void TangentArcConstraintSetLineOneIdentifier(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[75])(a0, &a1, a2); }
EXPORT void TangentArcConstraintGetLineTwoIdentifier(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[76])(a0, a1, a2); }
EXPORT void TangentArcConstraintSetLineTwoIdentifier(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[77])(a0, &a1, a2); }
EXPORT void TangentArcConstraintGetArcIdentifier(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[78])(a0, a1, a2); }
EXPORT void TangentArcConstraintSetArcIdentifier(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[79])(a0, &a1, a2); }
EXPORT void* CreateCollinearConstraint(void) { return ((void* (*)(void))fns[80])(); }
EXPORT void CollinearConstraintGetIdentifierOne(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[81])(a0, a1, a2); }
EXPORT void CollinearConstraintSetIdentifierOne(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[82])(a0, &a1, a2); }
EXPORT void CollinearConstraintGetIdentifierTwo(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[83])(a0, a1, a2); }
EXPORT void CollinearConstraintSetIdentifierTwo(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[84])(a0, &a1, a2); }
EXPORT void* CreateLengthRatioConstraint(void) { return ((void* (*)(void))fns[85])(); }
EXPORT void LengthRatioConstraintGetIdentifierOne(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[86])(a0, a1, a2); }
EXPORT void LengthRatioConstraintSetIdentifierOne(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[87])(a0, &a1, a2); }
EXPORT void LengthRatioConstraintGetIdentifierTwo(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[88])(a0, a1, a2); }
EXPORT void LengthRatioConstraintSetIdentifierTwo(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[89])(a0, &a1, a2); }
EXPORT double LengthRatioConstraintGetLengthRatio(void* a0) { return ((double (*)(void*))fns[90])(a0); }
EXPORT void LengthRatioConstraintSetLengthRatio(void* a0, double a1) { ((void (*)(void*, double))fns[91])(a0, a1); }
EXPORT void* CreateParallelConstraint(void) { return ((void* (*)(void))fns[92])(); }
EXPORT void ParallelConstraintGetIdentifierOne(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[93])(a0, a1, a2); }
EXPORT void ParallelConstraintSetIdentifierOne(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[94])(a0, &a1, a2); }
EXPORT void ParallelConstraintGetIdentifierTwo(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[95])(a0, a1, a2); }
EXPORT void ParallelConstraintSetIdentifierTwo(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[96])(a0, &a1, a2); }
EXPORT void* CreatePerpendicularConstraint(void) { return ((void* (*)(void))fns[97])(); }
EXPORT void PerpendicularConstraintGetIdentifierOne(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[98])(a0, a1, a2); }
EXPORT void PerpendicularConstraintSetIdentifierOne(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[99])(a0, &a1, a2); }
EXPORT void PerpendicularConstraintGetIdentifierTwo(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[100])(a0, a1, a2); }
EXPORT void PerpendicularConstraintSetIdentifierTwo(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[101])(a0, &a1, a2); }
EXPORT void* CreateOnLineConstraint(void) { return ((void* (*)(void))fns[102])(); }
EXPORT void OnLineConstraintGetIdentifier(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[103])(a0, a1, a2); }
EXPORT void OnLineConstraintSetIdentifier(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[104])(a0, &a1, a2); }
EXPORT void OnLineConstraintGetLine(void* a0, void* a1) { ((void (*)(void*, void*))fns[105])(a0, a1); }
EXPORT void OnLineConstraintSetLine(void* a0, void* a1) { ((void (*)(void*, void*))fns[106])(a0, a1); }
EXPORT void* CreateVerticalConstraint(void) { return ((void* (*)(void))fns[107])(); }
EXPORT void VerticalConstraintGetIdentifier(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[108])(a0, a1, a2); }
EXPORT void VerticalConstraintSetIdentifier(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[109])(a0, &a1, a2); }
EXPORT void* CreateHorizontalConstraint(void) { return ((void* (*)(void))fns[110])(); }
EXPORT void HorizontalConstraintGetIdentifier(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[111])(a0, a1, a2); }
EXPORT void HorizontalConstraintSetIdentifier(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[112])(a0, &a1, a2); }
EXPORT void* CreateCoincidentConstraint(void) { return ((void* (*)(void))fns[113])(); }
EXPORT void CoincidentConstraintGetIdentifierOne(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[114])(a0, a1, a2); }
EXPORT void CoincidentConstraintSetIdentifierOne(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[115])(a0, &a1, a2); }
EXPORT void CoincidentConstraintGetIdentifierTwo(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[116])(a0, a1, a2); }
EXPORT void CoincidentConstraintSetIdentifierTwo(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[117])(a0, &a1, a2); }
EXPORT void* CreatePointOnLineConstraint(void) { return ((void* (*)(void))fns[118])(); }
EXPORT void PointOnLineConstraintGetPointIdentifier(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[119])(a0, a1, a2); }
EXPORT void PointOnLineConstraintSetPointIdentifier(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[120])(a0, &a1, a2); }
EXPORT void PointOnLineConstraintGetLineIdentifier(void* a0, void* a1, void* a2) { ((void (*)(void*, void*, void*))fns[121])(a0, a1, a2); }
EXPORT void PointOnLineConstraintSetLineIdentifier(void* a0, guid_t a1, void* a2) { ((void (*)(void*, const guid_t*, void*))fns[122])(a0, &a1, a2); }
EXPORT double PointOnLineConstraintGetLineParameter(void* a0) { return ((double (*)(void*))fns[123])(a0); }
EXPORT void PointOnLineConstraintSetLineParameter(void* a0, double a1) { ((void (*)(void*, double))fns[124])(a0, a1); }
EXPORT unsigned char SolverSolveConstraints(unsigned int a0) { return ((unsigned char (*)(unsigned int))fns[125])(a0); }
EXPORT unsigned char GetArc(void* a0, void* a1, void* a2, void* a3) { return ((unsigned char (*)(void*, void*, void*, void*))fns[126])(a0, a1, a2, a3); }
EXPORT unsigned char ValidTangentArc(void* a0, void* a1, void* a2) { return ((unsigned char (*)(void*, void*, void*))fns[127])(a0, a1, a2); }
EXPORT void* CurveFromPolyCurveComponentIndex(void* a0, void* a1) { return ((void* (*)(void*, void*))fns[128])(a0, a1); }
EXPORT unsigned char TryGetCurveParticlePoints(void* a0, void* a1, double a2) { return ((unsigned char (*)(void*, void*, double))fns[129])(a0, a1, a2); }
EXPORT void* NewIdentifierArray(void) { return ((void* (*)(void))fns[130])(); }
EXPORT int IdentifierArrayCount(void* a0) { return ((int (*)(void*))fns[131])(a0); }
EXPORT void IdentifierArrayAt(void* a0, int a1, void* a2, void* a3) { ((void (*)(void*, int, void*, void*))fns[132])(a0, a1, a2, a3); }
EXPORT void DeleteIdentifierArray(void* a0) { ((void (*)(void*))fns[133])(a0); }
EXPORT void CreateDocConstraintsUndoEvent(void* a0) { ((void (*)(void*))fns[134])(a0); }
EXPORT void SetEventWatcherHooks(void* a0, void* a1, void* a2, void* a3, void* a4, void* a5) { ((void (*)(void*, void*, void*, void*, void*, void*))fns[135])(a0, a1, a2, a3, a4, a5); }
