// Stand-in for the host application's SDK: a polygon mesh that keeps its vertices, its faces
// (quads, or triangles as quads with C == D) and its vertex normals.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public class Mesh : GeometryBase
    {
        public Mesh()
        {
            Vertices = new MeshVertexList();
            Faces = new MeshFaceList();
            Normals = new MeshVertexNormalList(this);
        }

        public MeshVertexList Vertices { get; }

        public MeshFaceList Faces { get; }

        public MeshVertexNormalList Normals { get; }

        /// <summary>
        /// A mesh this small is one partition; an empty mesh has none.
        /// </summary>
        public int PartitionCount => Vertices.Count > 0 && Faces.Count > 0 ? 1 : 0;

        internal bool IsValid => Faces.Count > 0 && FaceIndicesInRange;

        bool FaceIndicesInRange => Faces.Items.All(f => f.Indices.All(i => i >= 0 && i < Vertices.Count));

        /// <summary>
        /// Removes the vertices that no face uses (and their normals) and renumbers the faces.
        /// False, and the mesh unchanged, when a face has an index out of range.
        /// </summary>
        public bool Compact()
        {
            if (!FaceIndicesInRange)
            {
                return false;
            }

            var used = new bool[Vertices.Count];
            foreach (var face in Faces.Items)
            {
                foreach (var i in face.Indices)
                {
                    used[i] = true;
                }
            }

            var newIndex = new int[Vertices.Count];
            var points = new List<Point3d>();
            var normals = new List<Vector3d>();
            var keepNormals = Normals.Items.Count == Vertices.Count;
            for (var i = 0; i < Vertices.Count; i++)
            {
                if (!used[i])
                {
                    continue;
                }
                newIndex[i] = points.Count;
                points.Add(Vertices.Items[i]);
                if (keepNormals)
                {
                    normals.Add(Normals.Items[i]);
                }
            }

            Vertices.Items.Clear();
            Vertices.Items.AddRange(points);
            Normals.Items.Clear();
            Normals.Items.AddRange(normals);
            for (var f = 0; f < Faces.Count; f++)
            {
                var face = Faces.Items[f];
                Faces.Items[f] = new FaceIndices(newIndex[face.A], newIndex[face.B], newIndex[face.C], newIndex[face.D]);
            }
            return true;
        }

        public Mesh DuplicateMesh() => (Mesh)Duplicate();

        public override GeometryBase Duplicate()
        {
            var copy = new Mesh();
            copy.Vertices.Items.AddRange(Vertices.Items);
            copy.Faces.Items.AddRange(Faces.Items);
            copy.Normals.Items.AddRange(Normals.Items);
            return copy;
        }
    }

    public class MeshVertexList
    {
        internal readonly List<Point3d> Items = new List<Point3d>();

        internal MeshVertexList()
        {
        }

        public int Count => Items.Count;

        public int Add(double x, double y, double z)
        {
            Items.Add(new Point3d(x, y, z));
            return Items.Count - 1;
        }

        public Point3d[] ToPoint3dArray() => Items.ToArray();

        public void SetVertex(int index, Point3d vertex) => Items[index] = vertex;
    }

    public class MeshFaceList
    {
        internal readonly List<FaceIndices> Items = new List<FaceIndices>();

        internal MeshFaceList()
        {
        }

        public int Count => Items.Count;

        public int AddFace(int vertex1, int vertex2, int vertex3, int vertex4)
        {
            Items.Add(new FaceIndices(vertex1, vertex2, vertex3, vertex4));
            return Items.Count - 1;
        }
    }

    public class MeshVertexNormalList
    {
        internal readonly List<Vector3d> Items = new List<Vector3d>();
        readonly Mesh _mesh;

        internal MeshVertexNormalList(Mesh mesh)
        {
            _mesh = mesh;
        }

        public int Count => Items.Count;

        /// <summary>
        /// One unit normal per vertex: the sum of the normals of the faces around it, each weighted
        /// by the face's area (the cross product of its diagonals); zero for a vertex no face
        /// uses. False when there are no faces or a face has an index out of range.
        /// </summary>
        public bool ComputeNormals()
        {
            if (!_mesh.IsValid)
            {
                return false;
            }

            var vertices = _mesh.Vertices.Items;
            var sums = new Vector3d[vertices.Count];
            foreach (var face in _mesh.Faces.Items)
            {
                var normal = Vector3d.CrossProduct(vertices[face.C] - vertices[face.A], vertices[face.D] - vertices[face.B]);
                foreach (var i in face.Indices.Distinct())
                {
                    sums[i] = sums[i] + normal;
                }
            }
            for (var i = 0; i < sums.Length; i++)
            {
                sums[i].Unitize();
            }

            Items.Clear();
            Items.AddRange(sums);
            return true;
        }
    }

    internal struct FaceIndices
    {
        public readonly int A;
        public readonly int B;
        public readonly int C;
        public readonly int D;

        public FaceIndices(int a, int b, int c, int d)
        {
            A = a;
            B = b;
            C = c;
            D = d;
        }

        public int[] Indices => new[] { A, B, C, D };
    }
}
