/*
 * Turns a held mouse or touch press into clay deformation on the linked MeshDeform. Each frame,
 * after a press has started while deformation is enabled, the finger position is projected onto
 * the world z = 0 plane. From there, sphere casts are fired straight along +z. A hit that counts
 * as danger costs a life and forces a stop. Otherwise, a hit on the deformable layers yields a
 * point where the mesh is pushed, with start/end events and a particle effect following it. During
 * the gameplay state, release, disabling or ForceStopDeforming resets this state and inflates the
 * mesh toward its reference.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MeshController : MonoBehaviour
{
    
    public MeshDeform MeshDeform;

    [Header("Modifying Mesh")] 
    public LayerMask LayerMask;
    public LayerMask DangerCastLayerMask;
    public LayerMask DangerDetectLayerMask;
    
    [Tooltip("Strenght value that is closer to X if object is closer to the edge of radius detection and Y if it's in the origin")]
    public AnimationCurve StrenghtCurve;
    public float StrenghtCurveMultiplier;

    public ParticleSystem DeformHitParticle;
    /// <summary>
    /// Lets OnClayDeformStart and the particle Play fire only on the transition into deforming, not
    /// on every frame of contact.
    /// </summary>
    protected bool _isDeformingMesh;
    
    /// <summary>
    /// Set through EnableMeshDetection; while false, no new press is registered, and in the
    /// gameplay state the release block below runs every frame.
    /// </summary>
    public bool _canDeformMesh = false;
    protected Camera _camera;

    protected Plane _meshZPlane;

    /// <summary>
    /// Skips deformation for the current frame; it is cleared only by the release block, which runs
    /// only while the game state is GameStateGameplay.
    /// </summary>
    public bool _forceUp;

    /// <summary>
    /// True from the press frame until the release block clears it; deformation runs only while it
    /// is set.
    /// </summary>
    bool IsButtonDownForCarving = false;

    public float TimeStartedCarving;


    [Header("New Reference Pot")]
    public LayerMask ReferencePotLayerMask;
    [Tooltip("Main Raycast will use this value and deform mesh afterwards")]
    public float DeformEnterSphereCastRadius = .2f;
    [Tooltip("Second raycast for object detection where deform mesh based on hit.point on front instead from left or right")]
    public float FrontSideDetectionSphereCastRadius = .02f;
    [Tooltip("Used for Vertex Distance Checking from raycast hit point, usually same as Deform Enter Sphere Cast Radius")]
    public float DeformRadiusDetection = .2f;
    /// <summary>
    /// Distance the particle is pulled back from the deform point along the horizontal hit normal.
    /// </summary>
    public float DeformHitGOPositionOffsetTowardMesh = .25f;

    public SafeEvent OnClayDeformStart = new SafeEvent();
    public SafeEvent OnClayDeformEnd = new SafeEvent();

    [Header("Runtime")] 
    public bool CanUpdateInput = true;
    public SafeEvent<Vector2> OnTapDown = new SafeEvent<Vector2>();

    private void Start()
    {
        if (GameplayManager.Instance != null)
        {
            _camera = GameplayManager.Instance.Camera;
        }
        else // To make PotteryToDalmevanSauce scene works
        {
            _camera = Camera.main;
        }

        var meshTransform = this.MeshDeform.transform;
        // Plane through the mesh position spanned by its up and right axes; built once here, so
        // later moves or rotations of the mesh are not reflected in it.
        _meshZPlane = new Plane(meshTransform.position + meshTransform.up, meshTransform.position + meshTransform.right, meshTransform.position);
    }

    /// <summary>
    /// Takes effect on the next deform check and is consumed by the release block in Update.
    /// </summary>
    public void ForceStopDeforming()
    {
        _forceUp = true;
    }

    private void Update()
    {
        if (!CanUpdateInput)
            return;
        
        if (_canDeformMesh)
        {
            if (Input.GetMouseButtonDown(0))
            {
                IsButtonDownForCarving = true;
                TimeStartedCarving = Time.time;
                // Listeners receive the raw screen position, before any finger offset is applied.
                OnTapDown.Invoke(CrossMobileInputUtilities.GetFirstMouseTouchPosition);
            }
        }

        if (_canDeformMesh && IsButtonDownForCarving && !_forceUp)
        {
            Vector2 pos = CrossMobileInputUtilities.GetFirstMouseTouchPosition;
            bool shouldUseFingerPos = true;

            if (GameplayManager.Instance.UseEntireScreehAsIgnoreArea)
            {
                shouldUseFingerPos = false;
            }
            else
            {
                if (GameplayManager.Instance.IsUsingIgnoreArea)
                {
                    // Normalises x to 0..1 of the screen width, e.g. x = 270 on a 1080-wide screen
                    // gives 0.25, which falls inside an ignore range of (0, 0.3) and suppresses
                    // the finger.
                    float xPos = pos.x / Screen.width;

                    var xRange = GameplayManager.Instance.IgnoreAreaXRange;
                    if (xRange.x <= xPos && xPos <= xRange.y)
                        shouldUseFingerPos = false;
                }
            }
            
            if (shouldUseFingerPos)
            {
                Vector2 adjustedPos = GameplayManager.Instance.GetFingerVectorScreenSpace(pos);

                Ray mouseRay = _camera.ScreenPointToRay(adjustedPos);

                // Intersects the camera ray with z = 0: t = -origin.z / direction.z, e.g. origin z
                // = -10 and direction z = 0.5 give t = 20; this needs a ray that is not parallel
                // to that plane.
                Vector3 intersection = mouseRay.origin + mouseRay.direction * (-mouseRay.origin.z / mouseRay.direction.z);

                // Restarts the ray 10 units behind that point, aimed along +z, so the following
                // casts hit the clay head-on regardless of camera perspective.
                mouseRay.origin = intersection - Vector3.forward * 10;
                mouseRay.direction = Vector3.forward;

                bool hitSpike = Physics.SphereCast(mouseRay, DeformEnterSphereCastRadius, out RaycastHit hit, 100f, DangerCastLayerMask);
                if (hitSpike)
                {
                    // The cast mask may be broader than what counts as danger; e.g. a collider on
                    // layer 8 counts only if bit 256 is set in DangerDetectLayerMask.
                    hitSpike = (DangerDetectLayerMask.value & (1 << hit.collider.gameObject.layer)) > 0;
                }

                // Colours the tap-hold UI as danger over the reference pot, but only while the
                // feature is enabled and tutorial step 4 is not yet passed.
                if (GameplayManager.Instance.CanUseDangerToolColoring &&
                    !TutorialManager.Instance.DidPassStep4)
                {
                    if (Physics.SphereCast(mouseRay, DeformEnterSphereCastRadius, out RaycastHit refHit, 100f,
                        ReferencePotLayerMask))
                    {
                        GameplayUI.Instance.TapHoldUI.SetColorToDanger();
                    }
                    else
                    {
                        GameplayUI.Instance.TapHoldUI.SetColorToOK();
                    }
                }
                
                if (hitSpike)
                {
                    // Avoid using distance based interaction since already detected
                    Debug.Log("Did hit spike sphere");

                    FindObjectOfType<GameplayUI>().TapHoldUI.Deactivate();
                    // Sets _forceUp, so in the gameplay state the release block at the end of this
                    // same Update resets and inflates the mesh.
                    GameplayManager.Instance.ModifyingMeshController.ForceStopDeforming();
                    GameplayManager.Instance.LoseALife();
                }
                else if (Physics.SphereCast(mouseRay, DeformEnterSphereCastRadius, out hit, 100f, LayerMask))
                {
                    // Get other object that is presumably left side or right side for deforming mesh
                    Vector3 finalDetectionPos;
                    if (Physics.SphereCast(mouseRay, FrontSideDetectionSphereCastRadius, out RaycastHit frontHit,100f,LayerMask))
                    {
                        finalDetectionPos = frontHit.point;
                    }
                    else // In case it hits nothing
                    {
                        // Fallback point on the mesh plane when the thin cast misses, so
                        // deformation can still target the spot between the left and right hits.
                        _meshZPlane.Raycast(mouseRay, out float rayDistance);

                        finalDetectionPos = mouseRay.origin + mouseRay.direction * rayDistance;
                    }
                    
                    // Deforms only when at least one vertex lies within DeformRadiusDetection of
                    // the point; otherwise it is treated as leaving the clay.
                    if (MeshDeform.AreAnyPointsInside(finalDetectionPos, DeformRadiusDetection))
                    {
                        if (!_isDeformingMesh)
                        {
                            _isDeformingMesh = true;
                            OnClayDeformStart.Invoke();
                            if (DeformHitParticle != null)
                            {
                                DeformHitParticle.Play(true);
                            }
                        }
                    
                        if (DeformHitParticle != null)
                        {
                            // Flattens the normal without renormalising, e.g. a normal of (0.6,
                            // 0.8, 0) gives (0.6, 0, 0), and with an offset of 0.25 the particle
                            // sits 0.15 units back from the point.
                            var forward = new Vector3(hit.normal.x, 0, hit.normal.z);
                            DeformHitParticle.transform.position = finalDetectionPos - forward * DeformHitGOPositionOffsetTowardMesh;
                            DeformHitParticle.transform.LookAt(finalDetectionPos + forward);
                        }
                        this.MeshDeform.ApplyDeform(finalDetectionPos, DeformRadiusDetection, StrenghtCurve, StrenghtCurveMultiplier);
                    }
                    else
                    {
                        _isDeformingMesh = false;
                        if (DeformHitParticle != null)
                        {
                            DeformHitParticle.Stop(false);
                        }
                        // Reached on every frame the point misses the vertices, so OnClayDeformEnd
                        // can fire repeatedly, not just once.
                        OnClayDeformEnd.Invoke();
                    }
                }
                else
                {
                    _isDeformingMesh = false;
                    if (DeformHitParticle != null)
                    {
                        DeformHitParticle.Stop(false);
                    }
                    OnClayDeformEnd.Invoke();
                }
            }
        }
        
        if (GameLogic.Instance.CurrentState is GameStateGameplay)
        {
            // Also true on every frame while _canDeformMesh is false, so the reset, end event and
            // InflateToReference then repeat each frame.
            if (Input.GetMouseButtonUp(0) || !_canDeformMesh ||
                _forceUp) //Mouse on mobile is having drag issue after being detected. Since instant detection occure, combined with on click up event to avoid deformation holding touch
            {
                GameplayUI.Instance.TapHoldUI.SetColorToOK();
                IsButtonDownForCarving = false;
                _isDeformingMesh = false;
                if (DeformHitParticle != null)
                {
                    DeformHitParticle.Stop(false);
                }

                OnClayDeformEnd.Invoke();
                this.MeshDeform.InflateToReference();
                _forceUp = false;
            }
        }
    }

    /// <summary>
    /// Disabling resets the UI colour, particle and deform flag at once; enabling sets the flag
    /// through the coroutine.
    /// </summary>
    public void EnableMeshDetection(bool enable)
    {
        if (!enable)
        {
            GameplayUI.Instance.TapHoldUI.SetColorToOK();
            _canDeformMesh = false;
            if (DeformHitParticle != null)
            {
                DeformHitParticle.Stop(false);
            }
            OnClayDeformEnd.Invoke();
        }
        else
        {
            StartCoroutine(CheckFirstClick());
        }
    }

    /// <summary>
    /// StartCoroutine runs this body up to its first yield immediately, so the flag is already set
    /// when EnableMeshDetection returns.
    /// </summary>
    IEnumerator CheckFirstClick()
    {
        _canDeformMesh = true;
        yield break;
    }

    #region Debug

    /// <summary>
    /// Draws two wire spheres of the deform radius at this object's position, the second 0.05 units
    /// higher, when the object is selected.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, DeformRadiusDetection);
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position + Vector3.up * .05f , DeformRadiusDetection);
    }

    #endregion

    /// <summary>
    /// Returns MeshUtilities.GetTotalDistance over the ring vertices of the deformed mesh.
    /// </summary>
    public float GetSurfaceAreaSize()
    {
        return MeshUtilities.GetTotalDistance(MeshDeform.GetRingVertices());
    }
}
