// Stand-in for the host's native constraints library: the store behind Constraints.c. Per
// document (by runtime serial number) it keeps the sketches (constraint sets) and their
// constraints; every pointer it hands out is a GCHandle pointer to one of its objects, and
// identifier arrays are lists. It raises the plug-in's event hooks as sets and constraints are
// added, removed and changed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using Rhino;
using Rhino.Display;
using Rhino.Geometry;

namespace ConstraintsStandIn
{
    public static partial class Library
    {
        [DllImport("Constraints.rhp", CallingConvention = CallingConvention.Cdecl)]
        static extern void ConstraintsStandInSetFunctions(IntPtr[] table, int count);

        /// <summary>
        /// Host entry point: hands the native library its managed functions, once, at start.
        /// </summary>
        public static void Install()
        {
            var table = s_exports.Select(Marshal.GetFunctionPointerForDelegate).ToArray();
            ConstraintsStandInSetFunctions(table, table.Length);
        }

        internal struct Identifier
        {
            public Guid Id;
            public ComponentIndex Index;
        }

        internal class DocSets
        {
            public uint Serial;
            public readonly List<SketchSet> Sets = new List<SketchSet>();
        }

        internal class SketchSet
        {
            public Guid Id = Guid.NewGuid();
            public string Name = "";
            public Color4f Color = Color4f.White;
            public readonly List<Guid> Additional = new List<Guid>();
            public readonly List<ConstraintData> Items = new List<ConstraintData>();
            public DocSets Doc;
        }

        internal class ConstraintData
        {
            public Guid Id = Guid.NewGuid();
            public Guid TypeId;
            public string TypeName;
            public string Name;
            public string CPlaneName = "";
            public Identifier[] Slots;
            public double Value;
            public Line Line = Line.Unset;
            public SketchSet Owner;

            public ConstraintData Copy(SketchSet owner)
            {
                var copy = (ConstraintData)MemberwiseClone();
                copy.Slots = (Identifier[])Slots.Clone();
                copy.Owner = owner;
                return copy;
            }
        }

        static readonly Dictionary<object, GCHandle> s_handles = new Dictionary<object, GCHandle>();
        static readonly Dictionary<uint, DocSets> s_docs = new Dictionary<uint, DocSets>();

        /// <summary>
        /// The one GCHandle pointer of obj; zero for null.
        /// </summary>
        internal static IntPtr Ptr(object obj)
        {
            if (obj == null)
            {
                return IntPtr.Zero;
            }
            if (!s_handles.TryGetValue(obj, out var handle))
            {
                handle = GCHandle.Alloc(obj);
                s_handles.Add(obj, handle);
            }
            return GCHandle.ToIntPtr(handle);
        }

        internal static T Obj<T>(IntPtr ptr) where T : class => ptr == IntPtr.Zero ? null : GCHandle.FromIntPtr(ptr).Target as T;

        static void Release(object obj)
        {
            if (obj != null && s_handles.TryGetValue(obj, out var handle))
            {
                s_handles.Remove(obj);
                handle.Free();
            }
        }

        internal static DocSets Doc(uint serial)
        {
            if (!s_docs.TryGetValue(serial, out var doc))
            {
                s_docs.Add(serial, doc = new DocSets { Serial = serial });
            }
            return doc;
        }

        // Event hooks of the plug-in: added, removed and changed, for a constraint (with its set)
        // and for a set. Mono hands back the plug-in's own delegate for a pointer made from one,
        // so they are kept as Delegate.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void ConstraintHook(IntPtr constraints, IntPtr constraint);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void SetHook(IntPtr constraints);
        static Delegate s_constraintAdded, s_constraintRemoved, s_constraintChanged, s_setAdded, s_setRemoved, s_setChanged;

        static void SetEventWatcherHooks(IntPtr constraintAdded, IntPtr constraintRemoved, IntPtr constraintChanged, IntPtr setAdded, IntPtr setRemoved, IntPtr setChanged)
        {
            Delegate Hook(IntPtr p, Type type) => p == IntPtr.Zero ? null : Marshal.GetDelegateForFunctionPointer(p, type);
            s_constraintAdded = Hook(constraintAdded, typeof(ConstraintHook));
            s_constraintRemoved = Hook(constraintRemoved, typeof(ConstraintHook));
            s_constraintChanged = Hook(constraintChanged, typeof(ConstraintHook));
            s_setAdded = Hook(setAdded, typeof(SetHook));
            s_setRemoved = Hook(setRemoved, typeof(SetHook));
            s_setChanged = Hook(setChanged, typeof(SetHook));
        }

        static void Raise(Delegate hook, params object[] pointers) => hook?.DynamicInvoke(pointers);

        static void SetChanged(SketchSet set)
        {
            if (set?.Doc != null)
            {
                Raise(s_setChanged, Ptr(set));
            }
        }

        static void ConstraintChanged(ConstraintData constraint)
        {
            if (constraint.Owner?.Doc != null)
            {
                Raise(s_constraintChanged, Ptr(constraint.Owner), Ptr(constraint));
            }
        }

        // Document sets

        static IntPtr GetDocConstraints(uint docSerialNumber) => Ptr(Doc(docSerialNumber));

        static int DocConstraintsCountSets(IntPtr doc) => Obj<DocSets>(doc)?.Sets.Count ?? 0;

        static IntPtr DocConstraintsAtIndex(IntPtr doc, int index)
        {
            var sets = Obj<DocSets>(doc)?.Sets;
            return sets != null && index >= 0 && index < sets.Count ? Ptr(sets[index]) : IntPtr.Zero;
        }

        static bool DocConstraintsSwap(IntPtr doc, int first, int second)
        {
            var sets = Obj<DocSets>(doc)?.Sets;
            return sets != null && Swap(sets, first, second);
        }

        static bool Swap<T>(List<T> items, int first, int second)
        {
            if (first < 0 || second < 0 || first >= items.Count || second >= items.Count)
            {
                return false;
            }
            var item = items[first];
            items[first] = items[second];
            items[second] = item;
            return true;
        }

        static IntPtr DocConstraintsConstraintsFromId(IntPtr doc, ref Guid id)
        {
            var setId = id;
            return Ptr(Obj<DocSets>(doc)?.Sets.FirstOrDefault(s => s.Id == setId));
        }

        static IntPtr DocConstraintsConstraintFromId(IntPtr doc, ref Guid id)
        {
            var constraintId = id;
            return Ptr(Obj<DocSets>(doc)?.Sets.SelectMany(s => s.Items).FirstOrDefault(c => c.Id == constraintId));
        }

        /// <summary>
        /// The document takes the set itself; a set already in a document is refused.
        /// </summary>
        static bool DocConstraintsAddConstraintSet(IntPtr doc, IntPtr constraints)
        {
            var docSets = Obj<DocSets>(doc);
            var set = Obj<SketchSet>(constraints);
            if (docSets == null || set == null || set.Doc != null)
            {
                return false;
            }
            set.Doc = docSets;
            docSets.Sets.Add(set);
            Raise(s_setAdded, Ptr(set));
            return true;
        }

        static bool DocConstraintsRemoveAtIndex(IntPtr doc, int index)
        {
            var sets = Obj<DocSets>(doc)?.Sets;
            return sets != null && index >= 0 && index < sets.Count && RemoveSet(sets[index]);
        }

        static bool DocConstraintsRemoveById(IntPtr doc, ref Guid id)
        {
            var setId = id;
            return RemoveSet(Obj<DocSets>(doc)?.Sets.FirstOrDefault(s => s.Id == setId));
        }

        static bool RemoveSet(SketchSet set)
        {
            if (set?.Doc == null)
            {
                return false;
            }
            Raise(s_setRemoved, Ptr(set));
            set.Doc.Sets.Remove(set);
            set.Doc = null;
            return true;
        }

        /// <summary>
        /// The host stand-in keeps no undo history, so there is no step to record.
        /// </summary>
        static void CreateDocConstraintsUndoEvent(IntPtr doc)
        {
        }

        // Sets

        static IntPtr CreateNewConstraintsSet() => Ptr(new SketchSet());

        static void ConstraintsId(IntPtr constraints, ref Guid id) => id = Obj<SketchSet>(constraints)?.Id ?? Guid.Empty;

        static void ConstraintsGetName(IntPtr constraints, IntPtr name) => SetText(name, Obj<SketchSet>(constraints)?.Name);

        static void ConstraintsSetName(IntPtr constraints, IntPtr name) => ChangeSet(constraints, s => s.Name = Text(name));

        static void ConstraintsGetColor(IntPtr constraints, ref Color4f color) => color = Obj<SketchSet>(constraints)?.Color ?? color;

        static void ConstraintsSetColor(IntPtr constraints, ref Color4f color)
        {
            var value = color;
            ChangeSet(constraints, s => s.Color = value);
        }

        /// <summary>
        /// A bitmap of the set's colour, as a native bitmap (a GCHandle pointer that the caller
        /// releases).
        /// </summary>
        static IntPtr ConstraintsGetIcon(IntPtr constraints, int width, int height)
        {
            var set = Obj<SketchSet>(constraints);
            if (set == null || width <= 0 || height <= 0)
            {
                return IntPtr.Zero;
            }
            var bitmap = new Bitmap(width, height);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(set.Color.AsSystemColor());
            }
            return GCHandle.ToIntPtr(GCHandle.Alloc(bitmap));
        }

        static void ConstraintsGetAdditionalObjects(IntPtr constraints, IntPtr ids)
        {
            var list = Obj<List<Guid>>(ids);
            var set = Obj<SketchSet>(constraints);
            if (list != null && set != null)
            {
                list.AddRange(set.Additional);
            }
        }

        static void ConstraintsAddAdditionalObject(IntPtr constraints, ref Guid id)
        {
            var objectId = id;
            if (Obj<SketchSet>(constraints)?.Additional.Contains(objectId) == false)
            {
                ChangeSet(constraints, s => s.Additional.Add(objectId));
            }
        }

        static bool ConstraintsRemoveAdditionalObject(IntPtr constraints, ref Guid id)
        {
            var set = Obj<SketchSet>(constraints);
            var removed = set?.Additional.Remove(id) == true;
            if (removed)
            {
                SetChanged(set);
            }
            return removed;
        }

        static bool ConstraintsHasAdditionalObject(IntPtr constraints, ref Guid id) => Obj<SketchSet>(constraints)?.Additional.Contains(id) == true;

        /// <summary>
        /// The set takes a copy of the constraint, with the constraint's own id.
        /// </summary>
        static void AddConstraintCopy(IntPtr constraints, IntPtr constraint)
        {
            var set = Obj<SketchSet>(constraints);
            var source = Obj<ConstraintData>(constraint);
            if (set == null || source == null)
            {
                return;
            }
            var copy = source.Copy(set);
            set.Items.Add(copy);
            if (set.Doc != null)
            {
                Raise(s_constraintAdded, Ptr(set), Ptr(copy));
            }
        }

        static int CountConstraints(IntPtr constraints) => Obj<SketchSet>(constraints)?.Items.Count ?? 0;

        static IntPtr ConstraintsConstraintAtIndex(IntPtr constraints, int index)
        {
            var items = Obj<SketchSet>(constraints)?.Items;
            return items != null && index >= 0 && index < items.Count ? Ptr(items[index]) : IntPtr.Zero;
        }

        static uint ConstraintsDocSerialNumber(IntPtr constraints) => Obj<SketchSet>(constraints)?.Doc?.Serial ?? 0;

        static bool ConstraintsRemoveConstraint(IntPtr constraints, ref Guid id)
        {
            var constraintId = id;
            var set = Obj<SketchSet>(constraints);
            var constraint = set?.Items.FirstOrDefault(c => c.Id == constraintId);
            if (constraint == null)
            {
                return false;
            }
            if (set.Doc != null)
            {
                Raise(s_constraintRemoved, Ptr(set), Ptr(constraint));
            }
            set.Items.Remove(constraint);
            constraint.Owner = null;
            return true;
        }

        static bool ConstraintsSwapPositions(IntPtr constraints, int first, int second)
        {
            var set = Obj<SketchSet>(constraints);
            var swapped = set != null && Swap(set.Items, first, second);
            if (swapped)
            {
                SetChanged(set);
            }
            return swapped;
        }

        /// <summary>
        /// Releases a set that no document holds; a document's set stays.
        /// </summary>
        static void DeleteConstraints(IntPtr constraints)
        {
            var set = Obj<SketchSet>(constraints);
            if (set != null && set.Doc == null)
            {
                Release(set);
            }
        }

        static void ChangeSet(IntPtr constraints, Action<SketchSet> change)
        {
            var set = Obj<SketchSet>(constraints);
            if (set != null)
            {
                change(set);
                SetChanged(set);
            }
        }

        // Constraints

        static IntPtr Create(string typeId, string typeName, int slots) => Ptr(new ConstraintData
        {
            TypeId = new Guid(typeId),
            TypeName = typeName,
            Name = typeName,
            Slots = Enumerable.Repeat(new Identifier { Id = Guid.Empty, Index = ComponentIndex.Unset }, slots).ToArray()
        });

        static void ConstraintId(IntPtr constraint, ref Guid id) => id = Obj<ConstraintData>(constraint)?.Id ?? Guid.Empty;

        static void ConstraintTypeId(IntPtr constraint, ref Guid id) => id = Obj<ConstraintData>(constraint)?.TypeId ?? Guid.Empty;

        static uint ConstraintDocAssociation(IntPtr constraint) => Obj<ConstraintData>(constraint)?.Owner?.Doc?.Serial ?? 0;

        /// <summary>
        /// Releases a constraint that no set holds; a set's constraint stays.
        /// </summary>
        static void DeleteConstraint(IntPtr constraint)
        {
            var c = Obj<ConstraintData>(constraint);
            if (c != null && c.Owner == null)
            {
                Release(c);
            }
        }

        static void ConstraintName(IntPtr constraint, IntPtr name) => SetText(name, Obj<ConstraintData>(constraint)?.Name);

        static void ConstraintSetName(IntPtr constraint, IntPtr name) => Change(constraint, c => c.Name = Text(name));

        static void ConstraintTypeName(IntPtr constraint, IntPtr name) => SetText(name, Obj<ConstraintData>(constraint)?.TypeName);

        /// <summary>
        /// Constraints here have no category or subcategory.
        /// </summary>
        static bool ConstraintCategory(IntPtr constraint, IntPtr category) => false;

        static bool ConstraintSubcategory(IntPtr constraint, IntPtr subcategory) => false;

        /// <summary>
        /// No constraint here has an on-screen widget.
        /// </summary>
        static bool ConstraintSupportsWidget(IntPtr constraint) => false;

        static void ConstraintShowWidget(IntPtr constraint)
        {
        }

        /// <summary>
        /// A blank bitmap of that size (a GCHandle pointer that the caller releases).
        /// </summary>
        static IntPtr ConstraintGetIcon(IntPtr constraint, int width, int height) =>
            Obj<ConstraintData>(constraint) == null || width <= 0 || height <= 0 ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(new Bitmap(width, height)));

        static IntPtr ConstraintOwner(IntPtr constraint) => Ptr(Obj<ConstraintData>(constraint)?.Owner);

        static void ConstraintGetAssociatedObjects(IntPtr constraint, IntPtr identifiers)
        {
            var list = Obj<List<Identifier>>(identifiers);
            var c = Obj<ConstraintData>(constraint);
            if (list != null && c != null)
            {
                list.AddRange(c.Slots.Where(s => s.Id != Guid.Empty));
            }
        }

        static void SketchConstraintGetCPlaneName(IntPtr constraint, IntPtr name) => SetText(name, Obj<ConstraintData>(constraint)?.CPlaneName);

        static void SketchConstraintSetCPlaneName(IntPtr constraint, IntPtr name) => Change(constraint, c => c.CPlaneName = Text(name));

        /// <summary>
        /// The plane of the constraint's construction plane: a default plane, or a named one of the
        /// constraint's document.
        /// </summary>
        static bool SketchConstraintTryGetPlane(IntPtr constraint, ref Plane plane)
        {
            var c = Obj<ConstraintData>(constraint);
            if (c == null || !TryGetNamedPlane(c.Owner?.Doc?.Serial ?? 0, c.CPlaneName, out var found))
            {
                return false;
            }
            plane = found;
            return true;
        }

        internal static bool TryGetNamedPlane(uint docSerial, string name, out Plane plane)
        {
            switch (name)
            {
                case "*World Top*":
                    plane = Plane.WorldXY;
                    return true;
                case "*World Front*":
                    plane = new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.ZAxis);
                    return true;
                case "*World Right*":
                    plane = new Plane(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis);
                    return true;
            }
            var named = RhinoDoc.FromRuntimeSerialNumber(docSerial)?.NamedConstructionPlanes.FirstOrDefault(p => p.Name == name);
            plane = named?.Plane ?? Plane.Unset;
            return named != null;
        }

        static void Change(IntPtr constraint, Action<ConstraintData> change)
        {
            var c = Obj<ConstraintData>(constraint);
            if (c != null)
            {
                change(c);
                ConstraintChanged(c);
            }
        }

        static void GetSlot(IntPtr constraint, int slot, ref Guid id, ref ComponentIndex index)
        {
            var c = Obj<ConstraintData>(constraint);
            if (c != null)
            {
                id = c.Slots[slot].Id;
                index = c.Slots[slot].Index;
            }
        }

        static void SetSlot(IntPtr constraint, int slot, ref Guid id, ref ComponentIndex index)
        {
            var value = new Identifier { Id = id, Index = index };
            Change(constraint, c => c.Slots[slot] = value);
        }

        static double GetValue(IntPtr constraint) => Obj<ConstraintData>(constraint)?.Value ?? 0;

        static void SetValue(IntPtr constraint, double value) => Change(constraint, c => c.Value = value);

        static IntPtr CreateLengthConstraint() => Create("C9F91DF8-B2C4-41C7-BA98-9BE1D6067259", "Length", 1);
        static void LengthConstraintGetObjectIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 0, ref id, ref ci);
        static void LengthConstraintSetObjectIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 0, ref id, ref ci);
        static double LengthConstraintGetTargetLength(IntPtr c) => GetValue(c);
        static void LengthConstraintSetTargetLength(IntPtr c, double value) => SetValue(c, value);

        static IntPtr CreateAngleConstraint() => Create("CD4BBE35-8C28-4AC4-B560-9630CBCD3928", "Angle", 2);
        static void AngleConstraintGetIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 0, ref id, ref ci);
        static void AngleConstraintSetIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 0, ref id, ref ci);
        static void AngleConstraintGetIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 1, ref id, ref ci);
        static void AngleConstraintSetIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 1, ref id, ref ci);
        static double AngleConstraintGetTargetAngle(IntPtr c) => GetValue(c);
        static void AngleConstraintSetTargetAngle(IntPtr c, double value) => SetValue(c, value);

        static IntPtr CreateAnchorConstraint() => Create("8AE0DDFE-9A52-486F-82DA-CCB02CCC2873", "Anchor", 1);
        static void AnchorConstraintGetIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 0, ref id, ref ci);
        static void AnchorConstraintSetIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 0, ref id, ref ci);

        static IntPtr CreateEqualLengthConstraint() => Create("47961ACC-2FC3-44C2-BA34-2F061968DAEB", "Equal Length", 2);
        static void EqualLengthConstraintGetIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 0, ref id, ref ci);
        static void EqualLengthConstraintSetIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 0, ref id, ref ci);
        static void EqualLengthConstraintGetIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 1, ref id, ref ci);
        static void EqualLengthConstraintSetIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 1, ref id, ref ci);

        static IntPtr CreateEqualAngleConstraint() => Create("D94AA751-ECC5-4E73-B592-488CE6E58AEE", "Equal Angle", 4);
        static void EqualAngleConstraintGetAngleOneIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 0, ref id, ref ci);
        static void EqualAngleConstraintSetAngleOneIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 0, ref id, ref ci);
        static void EqualAngleConstraintGetAngleOneIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 1, ref id, ref ci);
        static void EqualAngleConstraintSetAngleOneIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 1, ref id, ref ci);
        static void EqualAngleConstraintGetAngleTwoIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 2, ref id, ref ci);
        static void EqualAngleConstraintSetAngleTwoIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 2, ref id, ref ci);
        static void EqualAngleConstraintGetAngleTwoIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 3, ref id, ref ci);
        static void EqualAngleConstraintSetAngleTwoIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 3, ref id, ref ci);

        static IntPtr CreateTangentArcConstraint() => Create("E0543DF1-53EF-41BF-9B8B-F9F5EAB1C163", "Tangent Arc", 3);
        static void TangentArcConstraintGetLineOneIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 0, ref id, ref ci);
        static void TangentArcConstraintSetLineOneIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 0, ref id, ref ci);
        static void TangentArcConstraintGetLineTwoIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 1, ref id, ref ci);
        static void TangentArcConstraintSetLineTwoIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 1, ref id, ref ci);
        static void TangentArcConstraintGetArcIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 2, ref id, ref ci);
        static void TangentArcConstraintSetArcIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 2, ref id, ref ci);

        static IntPtr CreateCollinearConstraint() => Create("2BB7A223-0D62-48F9-B9BC-1ACC487E9E28", "Collinear", 2);
        static void CollinearConstraintGetIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 0, ref id, ref ci);
        static void CollinearConstraintSetIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 0, ref id, ref ci);
        static void CollinearConstraintGetIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 1, ref id, ref ci);
        static void CollinearConstraintSetIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 1, ref id, ref ci);

        static IntPtr CreateLengthRatioConstraint() => Create("9538963F-A0C1-4468-9D95-0979E9550A2E", "Length Ratio", 2);
        static void LengthRatioConstraintGetIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 0, ref id, ref ci);
        static void LengthRatioConstraintSetIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 0, ref id, ref ci);
        static void LengthRatioConstraintGetIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 1, ref id, ref ci);
        static void LengthRatioConstraintSetIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 1, ref id, ref ci);
        static double LengthRatioConstraintGetLengthRatio(IntPtr c) => GetValue(c);
        static void LengthRatioConstraintSetLengthRatio(IntPtr c, double value) => SetValue(c, value);

        static IntPtr CreateParallelConstraint() => Create("883160BD-7F9B-4C98-ADE5-8FE2A2ACD36E", "Parallel", 2);
        static void ParallelConstraintGetIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 0, ref id, ref ci);
        static void ParallelConstraintSetIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 0, ref id, ref ci);
        static void ParallelConstraintGetIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 1, ref id, ref ci);
        static void ParallelConstraintSetIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 1, ref id, ref ci);

        static IntPtr CreatePerpendicularConstraint() => Create("CF5F7865-9E77-4458-AC64-84ABA46B5B89", "Perpendicular", 2);
        static void PerpendicularConstraintGetIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 0, ref id, ref ci);
        static void PerpendicularConstraintSetIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 0, ref id, ref ci);
        static void PerpendicularConstraintGetIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 1, ref id, ref ci);
        static void PerpendicularConstraintSetIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 1, ref id, ref ci);

        static IntPtr CreateOnLineConstraint() => Create("F7C6E72A-0373-4145-B1EC-268FFEDCC5B6", "On Line", 1);
        static void OnLineConstraintGetIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 0, ref id, ref ci);
        static void OnLineConstraintSetIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 0, ref id, ref ci);
        static void OnLineConstraintGetLine(IntPtr c, ref Line line) => line = Obj<ConstraintData>(c)?.Line ?? line;

        static void OnLineConstraintSetLine(IntPtr c, ref Line line)
        {
            var value = line;
            Change(c, data => data.Line = value);
        }

        static IntPtr CreateVerticalConstraint() => Create("55F20AA0-00DB-4179-A083-04D1348E9B42", "Vertical", 1);
        static void VerticalConstraintGetIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 0, ref id, ref ci);
        static void VerticalConstraintSetIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 0, ref id, ref ci);

        static IntPtr CreateHorizontalConstraint() => Create("4434582B-96D6-4190-88BD-FAE53A938AF1", "Horizontal", 1);
        static void HorizontalConstraintGetIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 0, ref id, ref ci);
        static void HorizontalConstraintSetIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 0, ref id, ref ci);

        static IntPtr CreateCoincidentConstraint() => Create("F84D4D10-4824-4C57-B337-1C21728096E5", "Coincident", 2);
        static void CoincidentConstraintGetIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 0, ref id, ref ci);
        static void CoincidentConstraintSetIdentifierOne(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 0, ref id, ref ci);
        static void CoincidentConstraintGetIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 1, ref id, ref ci);
        static void CoincidentConstraintSetIdentifierTwo(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 1, ref id, ref ci);

        static IntPtr CreatePointOnLineConstraint() => Create("B0F6B951-7973-43A0-9DA8-F2FC53283E8F", "Point On Line", 2);
        static void PointOnLineConstraintGetPointIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 0, ref id, ref ci);
        static void PointOnLineConstraintSetPointIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 0, ref id, ref ci);
        static void PointOnLineConstraintGetLineIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => GetSlot(c, 1, ref id, ref ci);
        static void PointOnLineConstraintSetLineIdentifier(IntPtr c, ref Guid id, ref ComponentIndex ci) => SetSlot(c, 1, ref id, ref ci);
        static double PointOnLineConstraintGetLineParameter(IntPtr c) => GetValue(c);
        static void PointOnLineConstraintSetLineParameter(IntPtr c, double value) => SetValue(c, value);

        // Identifier arrays

        static IntPtr NewIdentifierArray() => Ptr(new List<Identifier>());

        static int IdentifierArrayCount(IntPtr array) => Obj<List<Identifier>>(array)?.Count ?? 0;

        static void IdentifierArrayAt(IntPtr array, int index, ref Guid id, ref ComponentIndex componentIndex)
        {
            var list = Obj<List<Identifier>>(array);
            if (list != null && index >= 0 && index < list.Count)
            {
                id = list[index].Id;
                componentIndex = list[index].Index;
            }
        }

        static void DeleteIdentifierArray(IntPtr array) => Release(Obj<List<Identifier>>(array));

        // Strings: a string wrapper's pointer is a GCHandle pointer to a StringBuilder.

        static string Text(IntPtr wrapper) => Obj<StringBuilder>(wrapper)?.ToString() ?? "";

        static void SetText(IntPtr wrapper, string text)
        {
            var builder = Obj<StringBuilder>(wrapper);
            if (builder != null && text != null)
            {
                builder.Clear().Append(text);
            }
        }
    }
}
