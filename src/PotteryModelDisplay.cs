/*
 * Draws a pottery profile with this object's LineRenderer. Ring vertices are sorted by height,
 * then drawn either as-is or as a mirrored closed outline. In the outline, each vertex's distance
 * from the vertical axis is laid out along DisplayDirection on both sides. Update redraws whenever
 * ModelData is switched to a different reference.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///     Displays model data in a linerenderer.
/// </summary>
public class PotteryModelDisplay : MonoBehaviour {

    public Vector3 DisplayDirection = Vector3.right;
    public bool AddStartPoint = true;
    public bool AddEndPoint = true;
    public PotteryModelData ModelData;
    public bool ShowOriginalPositions;

    protected PotteryModelData _tmpModelData;

    protected LineRenderer _renderer;

    // setup references
    private void Awake()
    {
        _renderer = this.gameObject.GetComponent<LineRenderer>();
        if (_renderer == null)
        {
            _renderer = this.gameObject.AddComponent<LineRenderer>();
            // An added renderer draws in local space, so the profile moves with this object.
            _renderer.useWorldSpace = false;
        }
    }

    void Start()
    {
        if (ModelData)
            ShowModelData(ModelData);
    }

    void Update()
    {
        if (_tmpModelData != ModelData)
            ShowModelData(ModelData);
    }

    private void ShowModelData(PotteryModelData modelData)
    {
        _tmpModelData = modelData;
        Vector3[] orgVertices = modelData.GetRingVertices();
        SortedList<float, Vector3> vertices = new SortedList<float, Vector3>();

        for (int i = 0; i < orgVertices.Length; i++)
        {
            // Keys are the y values, so vertices sharing a height make Add throw.
            vertices.Add(orgVertices[i].y, orgVertices[i]);
        }

        IList<Vector3> verts = vertices.Values;

        int count = verts.Count;
        _renderer.positionCount = count * 2;

        // Normalizes the public field in place, so the stored direction itself becomes unit
        // length.
        DisplayDirection.Normalize();

        if (ShowOriginalPositions)
        {
            _renderer.positionCount = count;
            for (int i = 0; i < count; i++)
            {
                _renderer.SetPosition(i, verts[i]);
            }
        }
        else
        {
            for (int i = 0; i < count; i++)
            {
                Vector3 p0 = verts[i];
                Vector3 p1 = new Vector3(0, p0.y, 0);
                Vector3 diff = p1 - p0;

                _renderer.SetPosition(i, p1 + DisplayDirection * diff.magnitude);
                // Fills the outline from both ends: vertex (3,2,4) has radius 5, so with direction
                // right, index i gets (5,2,0) and index 2*count-1-i gets (-5,2,0). The line goes
                // up one side and back down the other.
                _renderer.SetPosition(count * 2 - 1 - i, p1 + DisplayDirection * (diff.magnitude * -1));
            }
        }
    }
}
