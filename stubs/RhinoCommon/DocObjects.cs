// Stand-in for the host application's SDK: document objects, references to them, layers, named
// construction planes and the object filters that a drop target (RhinoWindows) hands to native code.
using System;
using System.Collections.Generic;

using Rhino.Geometry;

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType : uint
    {
        None = 0,
        Point = 1,
        Curve = 4,
        Mesh = 32,
        AnyObject = 0xFFFFFFFF
    }

    public abstract class RhinoObject
    {
        public Guid Id { get; internal set; }

        public ObjectAttributes Attributes { get; } = new ObjectAttributes();

        public string Name => Attributes.Name;

        /// <summary>
        /// Keeps the attributes changed since the object was added; they are kept as they change.
        /// </summary>
        public bool CommitChanges() => Document?.Objects.Find(Id) == this;

        public GeometryBase Geometry { get; internal set; }

        public RhinoDoc Document { get; internal set; }

        public abstract ObjectType ObjectType { get; }
    }

    public class ObjectAttributes
    {
        public string Name { get; set; } = "";
    }

    public class CurveObject : RhinoObject
    {
        internal CurveObject(Curve curve)
        {
            Geometry = curve;
        }

        public override ObjectType ObjectType => ObjectType.Curve;
    }

    public class MeshObject : RhinoObject
    {
        internal MeshObject(Mesh mesh)
        {
            Geometry = mesh;
        }

        public override ObjectType ObjectType => ObjectType.Mesh;
    }

    /// <summary>
    /// A reference to a document object, or to a part of it (a poly-curve segment), by id.
    /// </summary>
    public class ObjRef
    {
        readonly RhinoDoc _doc;

        public ObjRef(RhinoDoc doc, Guid id) : this(doc, id, ComponentIndex.Unset)
        {
        }

        public ObjRef(RhinoDoc doc, Guid id, ComponentIndex componentIndex)
        {
            _doc = doc;
            ObjectId = id;
            GeometryComponentIndex = componentIndex;
        }

        public Guid ObjectId { get; }

        public ComponentIndex GeometryComponentIndex { get; }

        public RhinoObject Object() => _doc?.Objects.Find(ObjectId);

        public Curve Curve() => Object()?.Geometry as Curve;

        /// <summary>
        /// The curve and the parameter where it was picked: a typed id picks the curve at its start.
        /// </summary>
        public Curve CurveParameter(out double parameter)
        {
            var curve = Curve();
            parameter = curve?.Domain.T0 ?? RhinoMath.UnsetValue;
            return curve;
        }
    }

    public class Layer
    {
        internal Layer(string name, int index)
        {
            Name = name;
            Index = index;
        }

        public string Name { get; }

        public int Index { get; }
    }

    public class ConstructionPlane
    {
        public string Name { get; set; } = "";

        public Plane Plane { get; set; } = Plane.WorldXY;
    }
}

namespace Rhino.DocObjects.Tables
{
    /// <summary>
    /// A document's layers; a new document has one, "Default", at index 0.
    /// </summary>
    public class LayerTable
    {
        readonly List<Layer> _layers = new List<Layer> { new Layer("Default", 0) };

        internal LayerTable()
        {
        }

        public int Count => _layers.Count;

        public Layer this[int index] => _layers[index];
    }
}

namespace Rhino.Input.Custom
{
    public delegate bool GetObjectGeometryFilter(DocObjects.RhinoObject rhObject, Geometry.GeometryBase geometry, Geometry.ComponentIndex componentIndex);

    /// <summary>
    /// Geometry attributes as bit flags; values are handed to and from native code only.
    /// </summary>
    [Flags]
    public enum GeometryAttributeFilter : uint
    {
        None = 0,
    }
}
