// Stand-in for UnityEngine's Mesh and MeshFilter: vertex data only (nothing is drawn). As in Unity,
// the array properties hand out and take copies.

namespace UnityEngine
{
    public class Mesh : Object
    {
        internal Vector3[] vertexArray = new Vector3[0];
        internal int[] triangleArray = new int[0];
        private Vector2[] _uv = new Vector2[0];
        private Vector3[] _normals = new Vector3[0];
        // Counts vertex and triangle changes (MeshCollider caches world vertices by it).
        internal int version;

        public Vector3[] vertices
        {
            get => (Vector3[])vertexArray.Clone();
            set
            {
                vertexArray = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                version++;
            }
        }

        public int[] triangles
        {
            get => (int[])triangleArray.Clone();
            set
            {
                triangleArray = value == null ? new int[0] : (int[])value.Clone();
                version++;
            }
        }

        public Vector2[] uv
        {
            get => (Vector2[])_uv.Clone();
            set => _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone();
        }

        public Vector3[] normals
        {
            get => (Vector3[])_normals.Clone();
            set => _normals = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }

        // Bounds are not exposed (nothing reads them); MeshCollider computes its own.
        public void RecalculateBounds()
        {
        }

        // Tangents are not exposed (nothing reads them).
        public void RecalculateTangents()
        {
        }

        // Per-vertex normals: the normalized sum of the (area-weighted) normals of its triangles.
        public void RecalculateNormals()
        {
            var result = new Vector3[vertexArray.Length];
            for (int i = 0; i + 2 < triangleArray.Length; i += 3)
            {
                int a = triangleArray[i], b = triangleArray[i + 1], c = triangleArray[i + 2];
                if (a >= result.Length || b >= result.Length || c >= result.Length)
                {
                    continue;
                }
                Vector3 n = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
                result[a] += n;
                result[b] += n;
                result[c] += n;
            }
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = result[i].normalized;
            }
            _normals = result;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        // The mesh of this filter, created empty when there is none (no per-object instancing).
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null)
                {
                    sharedMesh = new Mesh();
                }
                return sharedMesh;
            }
            set => sharedMesh = value;
        }
    }
}
