/*
 * Editor helper that previews, as gizmos, a grid of equal cubes clipped to a circle of Radius and
 * optionally stacked up to Height, with an AnimationCurve that can narrow each layer. Gizmos are
 * drawn only while the object is selected, and the counts for one slice and for the full height
 * are written back to the debug fields. GenerateCubes and ClearCubes destroy the GameObjects
 * listed in CubeList, immediately in edit mode and deferred in play mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SpawnCubesInCircle : MonoBehaviour
{
    public float Radius = 1f;
    public float Height = 4f;
    public float CubeMaxRadiusPercentage = 0.95f;
    public int DiameterCubeCount = 15;
    public AnimationCurve Curve;
    [Header("Gizmo Debug")]
    public int DrawCountLimit = 10000;
    public int GizmoDebug_CubeCountForSlice;
    public bool GizmoDrawCube;
    public int GizmoDebug_CubeCountForHeight;
    public bool GizmoDrawCubeFullForHeight;
    public bool GizmoDrawCurve;
    public List<GameObject> CubeList = new List<GameObject>();

    private void OnDrawGizmosSelected()
    {
        Vector3 currentPos = transform.position;

        //just the radius
        for (int step = 0, stepCount = 180; step < stepCount; step++)
        {
            // 180 segments of 2 degrees each trace the circle in the XZ plane around the object.
            float stepRadians = Mathf.PI * 2f * step / stepCount;
            Vector3 point0 = currentPos + Radius * new Vector3(Mathf.Cos(stepRadians), 0f, Mathf.Sin(stepRadians));

            float nextStepRadians = Mathf.PI * 2f * (step + 1) / stepCount;
            Vector3 point1 = currentPos + Radius * new Vector3(Mathf.Cos(nextStepRadians), 0f, Mathf.Sin(nextStepRadians));

            Gizmos.DrawLine(point0, point1);
        }

        int totalCount = 0;
        float radiusSquared = Radius * Radius;
        // The grid spans CubeMaxRadiusPercentage of the diameter. With Radius 1, 0.95 and 15
        // cubes, cubeSize = 0.95 * 2 / 15 ≈ 0.1267 and firstCubeOffset ≈ -0.95 + 0.0633 = -0.8867,
        // so cube centres run from -0.8867 to 0.8867.
        float cubeSize = CubeMaxRadiusPercentage * 2f * Radius / DiameterCubeCount;
        float firstCubeOffset = -0.5f * DiameterCubeCount * cubeSize + 0.5f * cubeSize;
        Vector3 cubeScale = cubeSize * Vector3.one;
        for (int x = 0; x < DiameterCubeCount; x++)
        {
            for (int y = 0; y < DiameterCubeCount; y++)
            {
                //square check
                Vector3 cubePos = new Vector3(firstCubeOffset + x * cubeSize, 0f, firstCubeOffset + y * cubeSize);
                // Only the cube centre is tested, so the corners of edge cubes can reach past the
                // circle.
                if (cubePos.sqrMagnitude > radiusSquared)
                {
                    continue;
                }

                totalCount++;

                // totalCount keeps counting past DrawCountLimit, so the reported count stays exact
                // while drawing is capped.
                if (GizmoDrawCube && totalCount <= DrawCountLimit)
                {
                    Gizmos.DrawWireCube(currentPos + cubePos, cubeScale);
                }
            }
        }

        if (GizmoDrawCubeFullForHeight)
        {
            int totalCountForHeight = 0;

            // Rounds up; with Height 4 and cubeSize 0.1267, 4 / 0.1267 ≈ 31.6 gives 32 layers.
            int layerCount = Mathf.CeilToInt(Height / cubeSize);
            for (int z = 0; z < layerCount; z++)
            {
                Vector3 layerOffset = Vector3.up * cubeSize * z;

                //more gizmo curve calcs
                float layerRadiusSquared = radiusSquared;
                if (GizmoDrawCurve)
                {
                    // The curve is sampled from 0 at the bottom layer to 1 at the top, and its
                    // value scales Radius before squaring, so a curve value of 0.5 halves that
                    // layer's radius.
                    layerRadiusSquared = Radius * Curve.Evaluate((float)z / (layerCount - 1));
                    layerRadiusSquared *= layerRadiusSquared;
                }

                for (int x = 0; x < DiameterCubeCount; x++)
                {
                    for (int y = 0; y < DiameterCubeCount; y++)
                    {
                        //square check
                        Vector3 cubePos = new Vector3(firstCubeOffset + x * cubeSize, 0f, firstCubeOffset + y * cubeSize);
                        if (cubePos.sqrMagnitude > layerRadiusSquared)
                        {
                            continue;
                        }

                        totalCountForHeight++;

                        if (totalCountForHeight <= DrawCountLimit)
                        {
                            Gizmos.DrawCube(currentPos + cubePos + layerOffset, cubeScale);
                        }
                    }
                }
            }
        }

        // This count multiplies the flat slice by the layer count and does not reflect any
        // narrowing by the curve.
        GizmoDebug_CubeCountForHeight = totalCount * Mathf.CeilToInt(Height / cubeSize);
        GizmoDebug_CubeCountForSlice = totalCount;
    }

    [ContextMenu("GenerateCubes")]
    public void GenerateCubes()
    {
        ClearCubes();
    }

    [ContextMenu("ClearCubes")]
    public void ClearCubes()
    {
        for (int i = 0; i < CubeList.Count; i++)
        {
            CubeDestroy(CubeList[i]);
        }
    }

    private void CubeDestroy(GameObject go)
    {
        // Destroy is deferred and meant for play mode, so edit mode uses DestroyImmediate.
        if (!Application.isPlaying)
        {
            DestroyImmediate(go);
        }
        else
        {
            Destroy(go);
        }
    }
}
