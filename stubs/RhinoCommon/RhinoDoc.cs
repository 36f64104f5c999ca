// Stand-in for the host application's SDK: the document, its object table, named construction
// planes and views. The host opens one document at start; it keeps the objects added to it in
// memory.
using System;
using System.Collections.Generic;

using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
    public partial class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; private set; }

        /// <summary>
        /// Host entry point: opens the one document, at path, or as "Untitled" in the temp folder
        /// when path is null. The file is not read.
        /// </summary>
        public static RhinoDoc OpenDocument(string path)
        {
            path = System.IO.Path.GetFullPath(path ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Untitled.3dm"));
            ActiveDoc = new RhinoDoc(path);
            return ActiveDoc;
        }

        static uint s_serialNumbers;
        static readonly List<RhinoDoc> s_docs = new List<RhinoDoc>();

        RhinoDoc(string path)
        {
            Path = path;
            Name = System.IO.Path.GetFileNameWithoutExtension(path);
            RuntimeSerialNumber = ++s_serialNumbers;
            Objects = new ObjectTable(this);
            Views = new ViewTable(this);
            s_docs.Add(this);
        }

        public uint RuntimeSerialNumber { get; }

        public static RhinoDoc FromRuntimeSerialNumber(uint serialNumber) => s_docs.Find(d => d.RuntimeSerialNumber == serialNumber);

        public static RhinoDoc[] OpenDocuments() => s_docs.ToArray();

        public double ModelAbsoluteTolerance => 0.001;

        public double ModelAngleToleranceRadians => RhinoMath.ToRadians(1.0);

        public NamedConstructionPlaneTable NamedConstructionPlanes { get; } = new NamedConstructionPlaneTable();

        /// <summary>
        /// Undo records are numbered; what is done between Begin and End is one undo step. The
        /// host keeps no undo history here.
        /// </summary>
        public uint BeginUndoRecord(string description) => ++_undoRecords;

        public bool EndUndoRecord(uint undoRecordSerialNumber) => undoRecordSerialNumber == _undoRecords;

        uint _undoRecords;

        public string Name { get; }

        public string Path { get; }

        public ObjectTable Objects { get; }

        public ViewTable Views { get; }
    }
}

namespace Rhino.DocObjects.Tables
{
    public partial class ObjectTable
    {
        readonly RhinoDoc _doc;
        readonly Dictionary<Guid, RhinoObject> _objects = new Dictionary<Guid, RhinoObject>();

        internal ObjectTable(RhinoDoc doc)
        {
            _doc = doc;
        }

        /// <summary>
        /// Stores a copy of mesh under a new id; Guid.Empty when the mesh is not valid.
        /// </summary>
        public Guid AddMesh(Geometry.Mesh mesh)
        {
            if (mesh == null || !mesh.IsValid)
            {
                return Guid.Empty;
            }
            return Add(new MeshObject((Mesh)mesh.Duplicate()));
        }

        public Guid AddLine(Line line) => line.IsValid ? Add(new CurveObject(new LineCurve(line))) : Guid.Empty;

        public Guid AddLine(Point3d from, Point3d to) => AddLine(new Line(from, to));

        public Guid AddArc(Arc arc) => arc.IsValid ? Add(new CurveObject(new ArcCurve(arc))) : Guid.Empty;

        Guid Add(RhinoObject obj)
        {
            obj.Id = Guid.NewGuid();
            obj.Document = _doc;
            _objects.Add(obj.Id, obj);
            return obj.Id;
        }

        public RhinoObject Find(Guid id) => _objects.TryGetValue(id, out var obj) ? obj : null;

        public RhinoObject FindId(Guid id) => Find(id);

        /// <summary>
        /// Puts a copy of curve in place of the curve object with that id; false when there is none.
        /// </summary>
        public bool Replace(Guid id, Curve curve)
        {
            if (curve == null || !(Find(id) is CurveObject obj))
            {
                return false;
            }
            obj.Geometry = curve.Duplicate();
            return true;
        }

        public bool Replace(Guid id, Line line) => Replace(id, new LineCurve(line));

        public bool Replace(Guid id, Arc arc) => Replace(id, new ArcCurve(arc));

        public bool Delete(Guid id, bool quiet) => _objects.Remove(id);

        /// <summary>
        /// Nothing is selected in this host, so there is nothing to unselect.
        /// </summary>
        public int UnselectAll() => 0;
    }

    public class NamedConstructionPlaneTable : IEnumerable<ConstructionPlane>
    {
        readonly List<ConstructionPlane> _planes = new List<ConstructionPlane>();

        internal NamedConstructionPlaneTable()
        {
        }

        public int Count => _planes.Count;

        /// <summary>
        /// Adds the plane under name, or replaces the plane of that name; returns its index.
        /// </summary>
        public int Add(string name, Plane plane)
        {
            var index = _planes.FindIndex(p => p.Name == name);
            if (index < 0)
            {
                _planes.Add(new ConstructionPlane { Name = name, Plane = plane });
                return _planes.Count - 1;
            }
            _planes[index].Plane = plane;
            return index;
        }

        public IEnumerator<ConstructionPlane> GetEnumerator() => _planes.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ViewTable
    {
        readonly RhinoDoc _doc;

        internal ViewTable(RhinoDoc doc)
        {
            _doc = doc;
        }

        public RhinoView ActiveView { get; } = new RhinoView("Perspective");

        /// <summary>
        /// Nothing is drawn here: there is no display, but the enabled conduits run.
        /// </summary>
        public void Redraw()
        {
            DisplayConduit.Draw(_doc);
        }
    }
}

namespace Rhino.Display
{
    public partial class RhinoView
    {
        internal RhinoView(string viewportName)
        {
            MainViewport = new RhinoViewport(viewportName);
        }

        public RhinoViewport MainViewport { get; }
    }

    public class RhinoViewport
    {
        internal RhinoViewport(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
