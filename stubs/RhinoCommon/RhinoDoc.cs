// Stand-in for the host application's SDK: the document, its object table and its views. The
// host opens one document at start; it keeps the objects added to it in memory.
using System;
using System.Collections.Generic;

using Rhino.Display;
using Rhino.DocObjects.Tables;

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

        RhinoDoc(string path)
        {
            Path = path;
            Name = System.IO.Path.GetFileNameWithoutExtension(path);
        }

        public string Name { get; }

        public string Path { get; }

        public ObjectTable Objects { get; } = new ObjectTable();

        public ViewTable Views { get; } = new ViewTable();
    }
}

namespace Rhino.DocObjects.Tables
{
    public partial class ObjectTable
    {
        readonly Dictionary<Guid, Geometry.Mesh> _meshes = new Dictionary<Guid, Geometry.Mesh>();

        internal ObjectTable()
        {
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

            var id = Guid.NewGuid();
            _meshes.Add(id, mesh.Duplicate());
            return id;
        }
    }

    public class ViewTable
    {
        internal ViewTable()
        {
        }

        public RhinoView ActiveView { get; } = new RhinoView("Perspective");

        /// <summary>
        /// Nothing is drawn here: there is no display.
        /// </summary>
        public void Redraw()
        {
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
