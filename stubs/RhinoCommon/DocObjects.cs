// Stand-in for the host application's SDK: the document's objects and layers, object references,
// geometry kinds and the object filters that a drop target (005) reads and hands to native code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects
{
    public class RhinoObject
    {
        internal RhinoObject(RhinoDoc document, Guid id)
        {
            Document = document;
            Id = id;
        }

        public RhinoDoc Document { get; }

        public Guid Id { get; }
    }

    public class ObjRef
    {
        readonly RhinoDoc _doc;

        public ObjRef(RhinoDoc doc, Guid id)
        {
            _doc = doc;
            ObjectId = id;
        }

        public Guid ObjectId { get; }

        /// <summary>
        /// The referenced object, or null when the document is not there or has no such object.
        /// </summary>
        public RhinoObject Object() => _doc?.Objects.Find(ObjectId);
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

    /// <summary>
    /// Kinds of geometry as bit flags; values are handed to and from native code only.
    /// </summary>
    [Flags]
    public enum ObjectType : uint
    {
        None = 0,
    }
}

namespace Rhino.DocObjects.Tables
{
    public partial class ObjectTable
    {
        /// <summary>
        /// The object with that id, or null.
        /// </summary>
        public RhinoObject Find(Guid id)
        {
            if (!_meshes.ContainsKey(id))
            {
                return null;
            }
            return new RhinoObject(RhinoDoc.OpenDocuments().FirstOrDefault(doc => doc.Objects == this), id);
        }
    }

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

namespace Rhino.Geometry
{
    public abstract class GeometryBase
    {
    }

    /// <summary>
    /// Names a part of an object (a vertex, an edge, a face...); handed on to native code only.
    /// </summary>
    public struct ComponentIndex
    {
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
