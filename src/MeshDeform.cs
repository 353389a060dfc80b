/*
 * Deforms a runtime copy of a mesh whose vertices are grouped into rings by rounded height, moving
 * whole rings toward the local vertical axis where a sphere reaches them, and compares the result
 * with a target set of one vertex per ring. CopyInitialMeshToMeshCopy must run first, since it
 * builds the working vertex array, the ring tables and the per-vertex XZ directions that the other
 * methods read. Edits go into _vertices and are then pushed to MeshCopy, while the collider is
 * refreshed after a delay. Comparisons read one sample vertex per ring from a buffer filled by
 * GetRingVertices.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshDeform : MonoBehaviour
{
    public MeshFilter MeshFilter;
    public MeshFilter ReferenceMeshFilter;

    public bool UseMeshCollider;

    [Header("Transforming Scale Shadow")]
    public Transform ScaleShadowTransform;

    /// <summary>
    /// Runtime-created mesh shared by the filters and the collider; vertex edits reach it only when
    /// its vertices are reassigned from _vertices.
    /// </summary>
    public Mesh MeshCopy;

    [Header("Runtime")]
    public Mesh InitialMesh;
    public bool DidInit;

    /// <summary>
    /// Working vertex array in local space; Mesh.vertices hands out and takes copies, so edits here
    /// only show once assigned back to MeshCopy.vertices. InflateToReference reads another
    /// instance's array directly.
    /// </summary>
    [HideInInspector] public Vector3[] _vertices;
    /// <summary>
    /// One flag per ring, cleared at the start of every ApplyDeform so that each ring moves at most
    /// once per call.
    /// </summary>
    private bool[] _deformedRingIndices;
    /// <summary>
    /// Buffer holding the first vertex of each ring; GetRingVertices overwrites it, and the
    /// comparison methods read it as the last call left it.
    /// </summary>
    private Vector3[] _reusedOnePerRingVertices;
    private MeshCollider _meshCollider;
    /// <summary>
    /// Transform position captured once in Start and subtracted from world-space sphere positions,
    /// so later moves of the object are not reflected.
    /// </summary>
    private Vector3 _positionOffset;
    private Transform _transform;
    /// <summary>
    /// Ring vertices received before the ring tables existed, applied once in Start.
    /// </summary>
    private Vector3[] _ringVerticesToApply;
    /// <summary>
    /// Target ring samples from SetTargetVerticesForComparison; ApplyDeform indexes this by ring,
    /// so it must be set with an entry per ring before a deform reaches the life check.
    /// </summary>
    private Vector3[] _targetRingVertices;
    /// <summary>
    /// First vertex of every ring right after initialization, used by MaxAbsInitDifference.
    /// </summary>
    private Vector3[] _initialRingVertices;
    /// <summary>
    /// Set when initialization was requested while InitialMesh was null, so that OnEnable retries
    /// it.
    /// </summary>
    private bool _shouldInitOnEnable;
    public bool RecalculateNormals;

    [Header("Dummy DIsplay RadiusSprite")]
    public Transform DeformDisplayRadiusSpriteTransform;
    private float lastApplyRadius;
    /// <summary>
    /// True while a delayed collider refresh is pending; further requests are dropped until it
    /// finishes.
    /// </summary>
    private bool _isApplyingNewMeshCollider;
    public float MinimumDeformedRadius = 0.2f;
    public float RadiusEpsilon = 0.01f;
    public float ColliderUpdateDelay = 0.25f;
    public float MaxVertexRadius = 0.981f;
    public float MinVertexRadius = 0.1f;
    public float MaxShadowScale = 1f;
    private Vector3 _newScaleShadow = new Vector3(1f, 1f, 1f);

    [Header("New 3x")] 
    public float DeformMinRadiusSqrToCheck = 0.1f;

    [Header("Radius")] 
    public float RadiusFactor = 1.05f;
    
    public void SetTargetVerticesForComparison(Vector3[] targetRingVertices)
    {
        _targetRingVertices = targetRingVertices;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.black;
        Gizmos.DrawWireSphere(transform.position, Mathf.Sqrt(DeformMinRadiusSqrToCheck));
    }

    private void Awake()
    {
        _transform = this.transform;
        if (UseMeshCollider)
        {
            _meshCollider = GetComponent<MeshCollider>();
            if (_meshCollider == null)
            {
                _meshCollider = gameObject.AddComponent<MeshCollider>();
            }
        }

        // Captured before any init so CopyInitialMeshToMeshCopy can clone it; if the filter has no
        // mesh yet, init is deferred.
        InitialMesh = MeshFilter.sharedMesh;
    }

    private void OnEnable()
    {
        // Retries an initialization that was requested while InitialMesh was null.
        if (_shouldInitOnEnable)
        {
            Debug.Log("Inited mesh on enable", gameObject);
            CopyInitialMeshToMeshCopy();
        }
        // Resumes a pending collider refresh whose coroutine stopped before clearing its flag, as
        // when the object is deactivated; without this no later refresh could ever start.
        if (_isApplyingNewMeshCollider)
        {
            StartCoroutine(ApplyMeshColliderMesh());
        }
    }

    private void Start()
    {
        _positionOffset = _transform.position;
        // Ring vertices queued before init are applied here, once the position offset is known.
        if (_ringVerticesToApply != null)
        {
            ApplyDeformationFromRingVertices(_ringVerticesToApply);
            _ringVerticesToApply = null;
        }
    }

    public void CopyInitialMeshToMeshCopy()
    {
        if (InitialMesh == null)
        {
            _shouldInitOnEnable = true;
            return;
        }

        DidInit = true;
        _shouldInitOnEnable = false;

        MeshCopy = new Mesh();
        // Both the mesh and _vertices receive the vertex data; the working array is the one edited
        // from now on.
        _vertices = MeshCopy.vertices = InitialMesh.vertices;

        int vertexCount = _vertices.Length;
        // Each vertex's horizontal direction away from the vertical axis, with height dropped,
        // used to rebuild rings at a new radius; vertices on the axis get a zero vector.
        _verticesDirectionsNormalized = new Vector3[vertexCount];
        for (int i = 0; i < vertexCount; i++)
        {
            var vertex = _vertices[i];
            vertex.y = 0;

            _verticesDirectionsNormalized[i] = vertex.normalized;
        }

        MeshCopy.triangles = InitialMesh.triangles;
        MeshCopy.uv = InitialMesh.uv;
        MeshCopy.normals = InitialMesh.normals;

        // Rings come from clustering heights rounded to hundredths and are numbered in order of
        // first appearance in the vertex array.
        Dictionary<float, int> yValueToRingIndexMap = new Dictionary<float, int>();

        RingIndices.Clear();
        VertexIndexToRingIndex.Clear();

        for (int i = 0; i < _vertices.Length; ++i)
        {
            // Example: heights 1.234 and 1.229 both round to 1.23 and share a ring, while 1.236
            // rounds to 1.24 and starts another.
            float yRounded = Mathf.Round((_vertices[i].y) * 100f) / 100; // Round to get into "clusters"
            int ringIndex;
            if (yValueToRingIndexMap.ContainsKey(yRounded))
            {
                ringIndex = yValueToRingIndexMap[yRounded];
            }
            else
            {
                ringIndex = RingIndices.Count;
                yValueToRingIndexMap.Add(yRounded, ringIndex);
                RingIndices.Add(new List<int>());
            }

            VertexIndexToRingIndex.Add(i, ringIndex);
            RingIndices[ringIndex].Add(i);
        }

        int ringCount = RingIndices.Count;
        // Flag and sample buffers are reallocated only when the ring count changes.
        if (_deformedRingIndices == null || _deformedRingIndices.Length != ringCount)
        {
            _deformedRingIndices = new bool[ringCount];
        }

        if (_reusedOnePerRingVertices == null || _reusedOnePerRingVertices.Length != ringCount)
        {
            _reusedOnePerRingVertices = new Vector3[ringCount];
        }

        MeshCopy.RecalculateBounds();
        MeshCopy.RecalculateTangents();

        // The copy replaces the mesh on both filters and the collider, so all of them show the
        // deformed shape.
        MeshFilter.sharedMesh = MeshCopy;
        if (ReferenceMeshFilter != null)
        {
            ReferenceMeshFilter.sharedMesh = MeshCopy;
        }

        if (UseMeshCollider)
        {
            _meshCollider.sharedMesh = MeshCopy;
        }

        if (ScaleShadowTransform)
        {
            _newScaleShadow.x = _newScaleShadow.y = _newScaleShadow.z = MaxShadowScale;
            ScaleShadowTransform.localScale = _newScaleShadow;
        }

        // Stores each ring's first vertex as its initial sample.
        _initialRingVertices = new Vector3[ringCount];
        for (var r = 0; r < ringCount; r++)
        {
            _initialRingVertices[r] = _vertices[RingIndices[r][0]];
        }
    }

    /// <summary>
    /// Checks whether any vertex lies strictly inside a world-space sphere enlarged by
    /// RadiusFactor, with vertex heights scaled by the current active scale and the sphere moved
    /// into the mesh's offset frame.
    /// </summary>
    public bool AreAnyPointsInside(Vector3 spherePos, float rad)
    {
        spherePos -= _positionOffset;

        float s = GameplayManager.Instance.CurrentActiveScale;

        rad *= RadiusFactor;
        float radSqr = rad * rad;

        for (int r = 0, c = _deformedRingIndices.Length; r < c; r++)
        {
            List<int> ringVertIndices = RingIndices[r];
            int firstIndex = ringVertIndices[0];
            var firstVert = _vertices[firstIndex];
            // continue if initial vert of the ring is too low to in the sphere
            firstVert.y *= s;
            // All vertices of a ring share a height within rounding, so the first one decides
            // whether the ring can reach the sphere; rings farther than the radius vertically are
            // skipped.
            if (Mathf.Abs(firstVert.y - spherePos.y) > rad)
            {
                continue;
            }

            // Go over all the vert and if at least one is inside, return true

            for (int v = 0, v1 = ringVertIndices.Count; v < v1; v++)
            {
                var vert = _vertices[ringVertIndices[v]];
                vert.y *= s;
                vert -= spherePos;
                // return true if distance between the points is smaller than radius 
                var vertRadSqr = vert.x * vert.x
                                 + vert.y * vert.y
                                 + vert.z * vert.z;
                // Returns at the first vertex found inside.
                if (vertRadSqr < radSqr)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(lastApplyPosition, lastApplyRadius);
    }

    private Vector3 lastApplyPosition = Vector3.zero;
    
    /// <summary>
    /// Pushes each ring touched by the enlarged sphere toward the vertical axis by a strength read
    /// from strengthCurve and clamps it at MinimumDeformedRadius. It then updates the shadow, the
    /// mesh and the collider, and can cost a life when a checked ring falls too far inside the
    /// target.
    /// </summary>
    public void ApplyDeform(Vector3 position, float radius, AnimationCurve strengthCurve, float strengthMultiplier)
    {
        // Stored only for OnDrawGizmos.
        lastApplyRadius = radius * RadiusFactor;
        lastApplyPosition = position;
        radius *= RadiusFactor;

        if (DeformDisplayRadiusSpriteTransform != null)
        {
            DeformDisplayRadiusSpriteTransform.localScale = (radius * 2) * Vector3.one;
            DeformDisplayRadiusSpriteTransform.position = position;
        }

        //Get sqr radius for faster calculations
        float radiusSqr = radius * radius;
        float minimumRadiusSqr = MinimumDeformedRadius * MinimumDeformedRadius;

        //Take off position offset
        position -= _positionOffset;

        //Reset the ring table to be able to calculate again which ones got deformed
        for (int r = 0, c = _deformedRingIndices.Length; r < c; r++)
        {
            _deformedRingIndices[r] = false;
        }

        int vertexCount = _vertices.Length;

        float percentageTooDeep = GameplayManager.Instance.New3XPercentageTooDeep;
        bool shouldLoseALife = false;
        float s = GameplayManager.Instance.CurrentActiveScale;
        for (int v = 0; v < vertexCount; v++)
        {
            var vertexOriginal = _vertices[v];
            float offsetX = vertexOriginal.x - position.x;
            // Only height is scaled by the active scale; X and Z are compared unscaled.
            float offsetY = vertexOriginal.y * s - position.y;
            float offsetZ = vertexOriginal.z - position.z;

            //Deform only the vertices that fit inside the settings radius
            float sqrMagnitude = offsetX * offsetX + offsetY * offsetY + offsetZ * offsetZ;
            if (sqrMagnitude > radiusSqr)
            {
                continue;
            }

            //Get ring index of vertex
            int ringIndex = -1;
            // Vertices missing from the ring map are skipped.
            if (!VertexIndexToRingIndex.TryGetValue(v, out ringIndex))
            {
                continue;
            }

            //Skip deform operations to whole ring if its already deformed
            if (_deformedRingIndices[ringIndex])
            {
                continue;
            }

            // The first vertex of a ring found inside the sphere, in vertex index order, sets the
            // strength for the whole ring.
            _deformedRingIndices[ringIndex] = true; //Set ring as deformed

            //Get strength multiplier from the strength curve
            float strength = strengthCurve.Evaluate((radiusSqr - sqrMagnitude) / radiusSqr) * strengthMultiplier;

            //Run deform on all ring vertices
            List<int> ringList = RingIndices[ringIndex];
            for (int rv = 0, c = ringList.Count; rv < c; rv++)
            {
                int ringVertIndex = ringList[rv];
                var ringVert = _vertices[ringVertIndex];

                //Simple XZ direction movement
                float unitX = -ringVert.x;
                float unitZ = -ringVert.z;
                float mag = unitX * unitX + unitZ * unitZ;

                //Avoid deformation on vertices on top of center
                if (mag > minimumRadiusSqr)
                {
                    // Normalizes the inward direction with an inverse square root, then moves the
                    // vertex by strength along it.
                    mag = 1.0f / Mathf.Sqrt(mag);
                    unitX *= mag;
                    unitZ *= mag;
                    float oldX = ringVert.x;
                    float oldZ = ringVert.z;
                    ringVert.x += unitX * strength;
                    ringVert.z += unitZ * strength;

                    //Clamp if too near or behind deform center to avoid weird reverse faces on mesh
                    float newMagSqr = ringVert.x * ringVert.x + ringVert.z * ringVert.z;
                    if (newMagSqr < (minimumRadiusSqr + RadiusEpsilon))
                    {
                        // Rescales the old position to exactly the minimum radius: with a minimum
                        // of 0.2 and an old distance of 0.5, clampMag is 0.4, which gives a
                        // distance of 0.2.
                        float clampMag = Mathf.Sqrt(minimumRadiusSqr / (oldX * oldX + oldZ * oldZ));
                        ringVert.x = oldX * (clampMag);
                        ringVert.z = oldZ * (clampMag);

                        // With a zero minimum the vertex is placed on the axis.
                        if (minimumRadiusSqr <= 0)
                        {
                            ringVert.x = ringVert.z = 0;
                        }
                    }
                    _vertices[ringVertIndex] = ringVert;

                    // Only the fourth vertex of each ring is compared with the target, so rings
                    // with fewer than four vertices are never checked.
                    if (rv == 3)
                    {
                        //When the deform makes the ring too small compared to the target, drop 1 life
                        float ringSqrMag =
                            ringVert.x * ringVert.x + ringVert.z * ringVert.z;
                        var targetRingVert = _targetRingVertices[ringIndex];
                        var targetSqrMag = targetRingVert.x * targetRingVert.x + targetRingVert.z * targetRingVert.z;

                        // The ratio applies to squared distances: with a target distance of 0.5
                        // (0.25 squared) and a ratio of 0.8, a ring counts as too deep below 0.2
                        // squared, about 0.447 in distance.
                        if (targetSqrMag > DeformMinRadiusSqrToCheck && ringSqrMag <
                            targetSqrMag * percentageTooDeep)
                        {
                            shouldLoseALife = true;
                        }
                    }
                }
            }
        }

        if (ScaleShadowTransform != null && RingIndices.Count > 0)
        {
            //Change shadow scale to lowest point
            Vector3 lowestRingVert = _vertices[RingIndices[RingIndices.Count - 2][0]];
            lowestRingVert.y = 0;
            float minDistTar = lowestRingVert.magnitude;
            // Example: with radii 0.1 to 0.981 and a ring at 0.5, scaleTar is about 0.454, and the
            // clamped Lerp up to a maximum of 1 gives about 0.509.
            float scaleTar = (minDistTar - MinVertexRadius) / (MaxVertexRadius - MinVertexRadius);
            _newScaleShadow.x = _newScaleShadow.y = _newScaleShadow.z = Mathf.Lerp(MinVertexRadius, MaxShadowScale, scaleTar);
            ScaleShadowTransform.localScale = _newScaleShadow;
        }

        //Assign the vertices to the mesh
        MeshCopy.vertices = _vertices;

        // Collider updates are throttled to one pending refresh, which assigns whatever MeshCopy
        // holds when its delay ends.
        if (UseMeshCollider && !_isApplyingNewMeshCollider)
        {
            StartCoroutine(ApplyMeshColliderMesh());
        }

        if (shouldLoseALife)
        {
            // Within the grace period after carving started the penalty is skipped, but the
            // deformation already applied stays.
            if (GameplayManager.Instance.AllowedCarveTimeWithoutTakingLife > 0 &&
                Time.time -
                GameplayManager.Instance.ModifyingMeshController.TimeStartedCarving <=
                GameplayManager.Instance.AllowedCarveTimeWithoutTakingLife)
            {
                return;
            }
            Debug.Log("Did deform too much");
            // Otherwise carving is stopped through the UI and the controller before the life is
            // taken.
            FindObjectOfType<GameplayUI>().TapHoldUI.Deactivate();
            GameplayManager.Instance.ModifyingMeshController.ForceStopDeforming();
            GameplayManager.Instance.LoseALife();
        }
    }

    /// <summary>
    /// For every ring whose sample lies closer to the axis than the same ring of the reference
    /// instance, sets each of its vertices to the reference vertex with X and Z scaled by 0.95. The
    /// reference array is indexed with this mesh's ring indices, so both meshes must share one
    /// vertex layout.
    /// </summary>
    public void InflateToReference()
    {
        MeshDeform referenceDeform = GameplayManager.Instance.ReferenceCylinderMeshDeform;

        var referenceVertices = referenceDeform._vertices;

        bool didDeform = false;

        int ringCount = RingIndices.Count;

        for (var r = 0; r < ringCount; r++)
        {
            var ringVertIndices = RingIndices[r];
            Vector3 ownSample = _vertices[ringVertIndices[0]];
            Vector3 referenceSample = referenceDeform._vertices[ringVertIndices[0]];
            if (ownSample.x * ownSample.x + ownSample.z * ownSample.z <
                referenceSample.x * referenceSample.x + referenceSample.z * referenceSample.z)
            {
                int ringVertCount = ringVertIndices.Count;
                for (var v = 0; v < ringVertCount; v++)
                {
                    int vertIndex = ringVertIndices[v];
                    var refVert = referenceVertices[vertIndex];
                    refVert.x *= 0.95f;
                    refVert.z *= 0.95f;
                    _vertices[vertIndex] = refVert;
                    didDeform = true;
                }
            }
        }

        if (didDeform)
        {
            // The mesh and the collider are updated only when some ring changed.
            MeshCopy.vertices = _vertices;
            if (UseMeshCollider && !_isApplyingNewMeshCollider)
            {
                StartCoroutine(ApplyMeshColliderMesh());
            }
        }
    }

    /// <summary>
    /// Waits in unscaled time, so the refresh still happens while the time scale is zero.
    /// </summary>
    private System.Collections.IEnumerator ApplyMeshColliderMesh()
    {
        _isApplyingNewMeshCollider = true;
        yield return new WaitForSecondsRealtime(ColliderUpdateDelay);
        _meshCollider.sharedMesh = MeshCopy;
        _isApplyingNewMeshCollider = false;
    }

    /// <summary>
    /// Sums per-ring distances to the target, either after refreshing the sample buffer or from the
    /// samples left by an earlier GetRingVertices call.
    /// </summary>
    public float EqualityCheck(Vector3[] targetRingVertices, bool shouldReacquireRingVertices = true)
    {
        if (shouldReacquireRingVertices)
        {
            return EqualityCheck(GetRingVertices(), targetRingVertices);
        }
        else
        {
            return EqualityCheck(_reusedOnePerRingVertices, targetRingVertices);
        }
    }

    /// <summary>
    /// Returns the shared buffer, not a snapshot; the next call overwrites the same array.
    /// </summary>
    public Vector3[] GetRingVertices()
    {
        for (int r = 0, c = RingIndices.Count; r < c; r++)
        {
            _reusedOnePerRingVertices[r] = _vertices[RingIndices[r][0]];
        }

        return _reusedOnePerRingVertices;
    }

    /// <summary>
    /// Finds the compared ring farthest from the target and returns that distance in x and, for the
    /// same ring, the initial mesh's distance to the target in y. It reads the sample buffer, so
    /// GetRingVertices must have filled it, and it skips the same rings as EqualityCheck.
    /// </summary>
    public Vector2 MaxAbsInitDifference(Vector3[] targetRingVertices)
    {
        float biggestDif = float.MinValue;
        float biggestDifInit = float.MinValue;
        for (int r = 0, c = _reusedOnePerRingVertices.Length; r < c; r++)
        {
            if (r < 3 || r == c - 3 || r == c - 2)
            {
                continue;
            }
            // Squared distances are compared, and only the winning pair is square-rooted.
            var dif = (_reusedOnePerRingVertices[r] - targetRingVertices[r]).sqrMagnitude;
            if (dif > biggestDif)
            {
                biggestDif = dif;
                biggestDifInit = (_initialRingVertices[r] - targetRingVertices[r]).sqrMagnitude;
            }
        }

        biggestDif = Mathf.Sqrt(biggestDif);
        biggestDifInit = Mathf.Sqrt(biggestDifInit);
        return new Vector2(biggestDif, biggestDifInit);

    }
    
    /// <summary>
    /// Fraction of rings whose sample Z is at least the target Z times New3XPercentageSmaller, with
    /// ring 1 comparing its sample's X instead; 15 of 20 rings passing gives 0.75.
    /// </summary>
    public float PercentageOfRingsInside(Vector3[] targetRingVertices)
    {

        int insidePoints = 0;

        int ringCount = _reusedOnePerRingVertices.Length;
        float minPercent = GameplayManager.Instance.New3XPercentageSmaller;

        for (int r = 0; r < ringCount; r++)
        {
            if (r != 1)
            {
                if (_reusedOnePerRingVertices[r].z >= targetRingVertices[r].z * minPercent)
                {
                    insidePoints++;
                }
            }
            else
            {
                if (_reusedOnePerRingVertices[r].x >= targetRingVertices[r].z * minPercent)
                {
                    insidePoints++;
                }
            }
        }

        return insidePoints / (float) ringCount;
    }

    /// <summary>
    /// Largest amount by which a compared ring's Z exceeds the target's Z, or 0 when no ring
    /// exceeds it.
    /// </summary>
    public float GetMaxInsideDifference(Vector3[] targetRingVertices)
    {
        float maxDif = 0;
        for (int r = 0, c = _reusedOnePerRingVertices.Length; r < c; r++)
        {
            if (r < 3 || r == c - 3 || r == c - 2)
            {
                continue;
            }

            float posDif = _reusedOnePerRingVertices[r].z - targetRingVertices[r].z;
            if (posDif > 0f && posDif > maxDif)
            {
                maxDif = posDif;
            }
        }

        return maxDif;
    }

    /// <summary>
    /// Sum of Euclidean distances between matching ring samples, skipping rings 0 to 2 and the
    /// third and second from last; with 10 rings it compares rings 3 to 6 and ring 9. On a length
    /// mismatch it logs an error and returns 0.
    /// </summary>
    public static float EqualityCheck(Vector3[] ringVerticesA, Vector3[] ringVerticesB)
    {
        float totalDif = 0f;
        int ringVerticesALength = ringVerticesA.Length;
        int ringVerticesBLength = ringVerticesB.Length;
        if (ringVerticesALength != ringVerticesBLength)
        {
            Debug.LogError("MeshDeform: Different Ring Index Count at equality check");
        }
        else
        {
            for (int r = 0, c = ringVerticesBLength; r < c; r++)
            {
                if (r < 3 || r == ringVerticesALength - 3 || r == ringVerticesALength - 2)
                {
                    continue;
                }

                var dif = (ringVerticesA[r] - ringVerticesB[r]);
                totalDif += dif.magnitude;
            }
        }

        return totalDif;
    }

    /// <summary>
    /// Reshapes every ring to the height and horizontal distance of the matching given vertex,
    /// keeping each vertex's initial direction around the axis. If no rings exist yet, the array is
    /// stored for Start and false is returned.
    /// </summary>
    public bool ApplyDeformationFromRingVertices(Vector3[] ringVertices)
    {
        bool didApply = false;
        if (RingIndices.Count == 0)
        {
            //Possible it is too early and we need to deform the mesh to some shape.
            //In this case, we will do it at the start
            _ringVerticesToApply = ringVertices;
        }
        else if (ringVertices.Length != RingIndices.Count)
        {
            Debug.LogError("MeshDeform: Different Ring Index Count at Apply Deformation From Ring Vertices");
        }
        else
        {
            for (int r = 0, c = RingIndices.Count; r < c; r++)
            {
                // Example: a ring vertex (0.3, 1, 0.4) gives base (0, 1, 0) and distance 0.5, so a
                // vertex with direction (1, 0, 0) moves to (0.5, 1, 0).
                Vector3 ringOriginalBase = new Vector3(0f, ringVertices[r].y, 0f);
                Vector3 ringOriginalVert = ringVertices[r] - ringOriginalBase;
                float ringOriginalDist = ringOriginalVert.magnitude;

                for (int v = 0; v < RingIndices[r].Count; v++)
                {
                    int vertIndex = RingIndices[r][v];

                    _vertices[vertIndex] = ringOriginalBase +
                                           _verticesDirectionsNormalized[vertIndex] * ringOriginalDist;
                }
            }

            MeshCopy.vertices = _vertices;
            // The collider is updated at once here, not through the delayed refresh.
            if (UseMeshCollider)
            {
                _meshCollider.sharedMesh = MeshCopy;
            }

            // UVs are reassigned from the source mesh, and normals are either recalculated or
            // restored from it.
            MeshCopy.uv = InitialMesh.uv;

            if (RecalculateNormals)
            {
                MeshCopy.RecalculateNormals();
            }
            else
            {
                MeshCopy.normals = InitialMesh.normals;
            }

            MeshCopy.RecalculateBounds();
            didApply = true;
        }

        return didApply;
    }

    //VOLUME MESH METHOD https://answers.unity.com/questions/1110336/volume-and-mass-of-mesh.html

    public float SignedVolumeOfTriangle(Vector3 p1, Vector3 p2, Vector3 p3)
    {
        // Signed volume of the tetrahedron formed by the triangle and the origin, equal to p1 ·
        // (p2 × p3) / 6; its sign follows the winding.
        float v321 = p3.x * p2.y * p1.z;
        float v231 = p2.x * p3.y * p1.z;
        float v312 = p3.x * p1.y * p2.z;
        float v132 = p1.x * p3.y * p2.z;
        float v213 = p2.x * p1.y * p3.z;
        float v123 = p1.x * p2.y * p3.z;
        return (1.0f / 6.0f) * (-v321 + v231 + v312 - v132 - v213 + v123);
    }

    /// <summary>
    /// Sums signed tetrahedron volumes over all triangles of the working vertices, so for a closed
    /// mesh the parts outside the shape cancel, and the absolute value removes the dependence on
    /// winding. Heights are not scaled by the active scale.
    /// </summary>
    public float VolumeOfMesh()
    {
        float volume = 0;
        int[] triangles = MeshCopy.triangles;

        for (int i = 0, n = triangles.Length; i < n; i += 3)
        {
            Vector3 p1 = _vertices[triangles[i]];
            Vector3 p2 = _vertices[triangles[i + 1]];
            Vector3 p3 = _vertices[triangles[i + 2]];
            volume += SignedVolumeOfTriangle(p1, p2, p3);
        }

        return Mathf.Abs(volume);
    }

    /// <summary>
    /// Vertex indices of each ring, built during initialization.
    /// </summary>
    private List<List<int>> RingIndices = new List<List<int>>();
    /// <summary>
    /// Ring index of each vertex.
    /// </summary>
    private Dictionary<int, int> VertexIndexToRingIndex = new Dictionary<int, int>();
    /// <summary>
    /// Horizontal unit direction of each vertex away from the axis.
    /// </summary>
    private Vector3[] _verticesDirectionsNormalized;
}
