// Stand-in for UnityEngine's Physics, Collider, MeshCollider, Ray, RaycastHit, Plane and LayerMask:
// sphere casts against the triangles of mesh colliders in world space. No rigid bodies, no simulation.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Sweeps a sphere against the triangles of meshes in world space. Physics.SphereCast walks the
    /// active components, keeps enabled MeshColliders that have a mesh and a layer in the mask, and
    /// passes each the nearest distance found so far, so a later collider reports only a nearer
    /// contact. Each collider rebuilds its cached world vertices and bounds only when its mesh, the
    /// mesh version or its transform matrix changes. It then rejects the cast with a bounds test
    /// grown by the radius, or tests each triangle's face, edge cylinders and corner spheres,
    /// keeping the smallest travel distance.
    /// </summary>
    public struct LayerMask
    {
        private int _mask;

        public int value
        {
            get => _mask;
            set => _mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask._mask;
        public static implicit operator LayerMask(int value) => new LayerMask { _mask = value };
    }

    public struct Ray
    {
        private Vector3 _direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            _direction = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get => _direction;
            set => _direction = value.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public struct Plane
    {
        private Vector3 _normal;
        private float _distance;

        // The plane through three points (normal = (b - a) x (c - a), normalized).
        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            _normal = Vector3.Cross(b - a, c - a).normalized;
            _distance = -Vector3.Dot(_normal, a);
        }

        // enter: the distance along the ray to the plane; false (enter 0) when parallel, false with
        // a negative enter when the plane is behind the origin.
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, _normal);
            float toPlane = -Vector3.Dot(ray.origin, _normal) - _distance;
            if (Mathf.Approximately(along, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = toPlane / along;
            return enter > 0f;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        // World-space vertices and bounds, recomputed when the mesh or the transform changes.
        [NonSerialized] private Mesh _cachedMesh;
        [NonSerialized] private int _cachedVersion = -1;
        [NonSerialized] private Matrix4x4 _cachedMatrix;
        [NonSerialized] private Vector3[] _worldVertices;
        [NonSerialized] private Vector3 _min;
        [NonSerialized] private Vector3 _max;

        private void UpdateWorldVertices()
        {
            Matrix4x4 matrix = transform.localToWorldMatrix;
            Mesh mesh = sharedMesh;
            if (mesh == _cachedMesh && mesh.version == _cachedVersion && matrix.Equals(_cachedMatrix))
            {
                return;
            }
            _cachedMesh = mesh;
            _cachedVersion = mesh.version;
            _cachedMatrix = matrix;

            Vector3[] local = mesh.vertexArray;
            if (_worldVertices == null || _worldVertices.Length != local.Length)
            {
                _worldVertices = new Vector3[local.Length];
            }
            var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0; i < local.Length; i++)
            {
                Vector3 v = matrix.MultiplyPoint3x4(local[i]);
                _worldVertices[i] = v;
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            _min = min;
            _max = max;
        }

        // The first contact of a sphere of the given radius swept along the ray with a triangle
        // (either face, an edge or a corner) within maxDistance; triangles the sphere already
        // overlaps at the origin are not detected. distance is how far the centre travelled.
        internal bool SphereCast(Ray ray, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            UpdateWorldVertices();
            if (!HitsBounds(ray, radius, maxDistance))
            {
                return false;
            }

            Vector3[] v = _worldVertices;
            int[] triangles = sharedMesh.triangleArray;
            Vector3 origin = ray.origin;
            Vector3 direction = ray.direction;
            float best = maxDistance;
            bool found = false;
            Vector3 bestPoint = Vector3.zero;

            void Consider(float t, Vector3 point)
            {
                if (t >= 0f && t <= best)
                {
                    best = t;
                    bestPoint = point;
                    found = true;
                }
            }

            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int i0 = triangles[i], i1 = triangles[i + 1], i2 = triangles[i + 2];
                if (i0 >= v.Length || i1 >= v.Length || i2 >= v.Length)
                {
                    continue;
                }
                Vector3 a = v[i0], b = v[i1], c = v[i2];

                // The face: the centre reaches the plane moved towards the origin by the radius.
                Vector3 normal = Vector3.Cross(b - a, c - a).normalized;
                float height = Vector3.Dot(origin - a, normal);
                if (height < 0f)
                {
                    normal = -normal;
                    height = -height;
                }
                float approach = -Vector3.Dot(direction, normal);
                if (height >= radius && approach > 1e-9f)
                {
                    float t = (height - radius) / approach;
                    Vector3 contact = origin + direction * t - normal * radius;
                    if (InTriangle(contact, a, b, c, normal))
                    {
                        Consider(t, contact);
                    }
                }

                // The edges (cylinders) and the corners (spheres).
                for (int edge = 0; edge < 3; edge++)
                {
                    Vector3 p = edge == 0 ? a : edge == 1 ? b : c;
                    Vector3 q = edge == 0 ? b : edge == 1 ? c : a;
                    Vector3 e = q - p;
                    Vector3 m = origin - p;
                    float ee = Vector3.Dot(e, e);
                    float me = Vector3.Dot(m, e);
                    float de = Vector3.Dot(direction, e);
                    float qa = ee - de * de;
                    float qb = ee * Vector3.Dot(m, direction) - me * de;
                    float qc = ee * (Vector3.Dot(m, m) - radius * radius) - me * me;
                    float discriminant = qb * qb - qa * qc;
                    if (qa > 1e-9f && qc > 0f && discriminant >= 0f)
                    {
                        float t = (-qb - (float)Math.Sqrt(discriminant)) / qa;
                        float along = (me + t * de) / ee;
                        if (along >= 0f && along <= 1f)
                        {
                            Consider(t, p + e * along);
                        }
                    }

                    float mb = Vector3.Dot(m, direction);
                    float mc = Vector3.Dot(m, m) - radius * radius;
                    if (mc > 0f && mb * mb - mc >= 0f)
                    {
                        Consider(-mb - (float)Math.Sqrt(mb * mb - mc), p);
                    }
                }
            }

            if (!found)
            {
                return false;
            }
            Vector3 centre = origin + direction * best;
            hit.point = bestPoint;
            hit.normal = (centre - bestPoint).normalized;
            hit.distance = best;
            hit.collider = this;
            return true;
        }

        private static bool InTriangle(Vector3 point, Vector3 a, Vector3 b, Vector3 c, Vector3 normal)
        {
            float s0 = Vector3.Dot(Vector3.Cross(b - a, point - a), normal);
            float s1 = Vector3.Dot(Vector3.Cross(c - b, point - b), normal);
            float s2 = Vector3.Dot(Vector3.Cross(a - c, point - c), normal);
            return (s0 >= 0f && s1 >= 0f && s2 >= 0f) || (s0 <= 0f && s1 <= 0f && s2 <= 0f);
        }

        // Slab test of the ray segment [0, maxDistance] against the world bounds grown by the radius.
        private bool HitsBounds(Ray ray, float radius, float maxDistance)
        {
            float near = 0f;
            float far = maxDistance;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = axis == 0 ? ray.origin.x : axis == 1 ? ray.origin.y : ray.origin.z;
                float d = axis == 0 ? ray.direction.x : axis == 1 ? ray.direction.y : ray.direction.z;
                float lo = axis == 0 ? _min.x : axis == 1 ? _min.y : _min.z;
                float hi = axis == 0 ? _max.x : axis == 1 ? _max.y : _max.z;
                float margin = radius + 1e-4f;
                lo -= margin;
                hi += margin;
                if (Math.Abs(d) < 1e-12f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d;
                float t2 = (hi - o) / d;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                near = Math.Max(near, t1);
                far = Math.Min(far, t2);
                if (near > far)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public static class Physics
    {
        // Sweeps a sphere against enabled MeshColliders on active objects whose layer is in the mask;
        // the first contact within maxDistance.
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            float best = maxDistance;
            foreach (Component component in EngineHost.ActiveComponents())
            {
                // Only MeshColliders are swept here, whereas Unity's SphereCast also hits box,
                // sphere, capsule and other collider types.
                if (component is MeshCollider collider && collider.enabled && collider.sharedMesh != null
                    && (layerMask & (1 << collider.gameObject.layer)) != 0
                    && collider.SphereCast(ray, radius, best, out RaycastHit hit))
                {
                    best = hit.distance;
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }
    }
}
