using System.Runtime.CompilerServices;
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
            float stepRadians = Mathf.PI * 2f * step / stepCount;
            Vector3 point0 = currentPos + Radius * new Vector3(Mathf.Cos(stepRadians), 0f, Mathf.Sin(stepRadians));

            float stepRadians1 = Mathf.PI * 2f * (step + 1) / stepCount;
            Vector3 point1 = currentPos + Radius * new Vector3(Mathf.Cos(stepRadians1), 0f, Mathf.Sin(stepRadians1));

            Gizmos.DrawLine(point0, point1);
        }

        int totalCount = 0;
        float radiusSquared = Radius * Radius;
        float halfCubeRange = CubeMaxRadiusPercentage * 2f * Radius / DiameterCubeCount;
        float halfCubeRangeExtra = -0.5f * DiameterCubeCount * halfCubeRange + 0.5f * halfCubeRange;
        Vector3 halfScale = halfCubeRange * Vector3.one;
        for (int x = 0; x < DiameterCubeCount; x++)
        {
            for (int y = 0; y < DiameterCubeCount; y++)
            {
                //square check
                Vector3 cubePos = new Vector3(halfCubeRangeExtra + x * halfCubeRange, 0f, halfCubeRangeExtra + y * halfCubeRange);
                if (cubePos.sqrMagnitude > radiusSquared)
                {
                    continue;
                }

                totalCount++;

                if (GizmoDrawCube && totalCount <= DrawCountLimit)
                {
                    Gizmos.DrawWireCube(currentPos + cubePos, halfScale);
                }
            }
        }

        if (GizmoDrawCubeFullForHeight)
        {
            int totalCount2 = 0;

            int height = Mathf.CeilToInt(Height / halfCubeRange);
            for (int z = 0; z < height; z++)
            {
                Vector3 posZ = Vector3.up * halfCubeRange * z;

                //more gizmo curve calcs
                float curveSquared = radiusSquared;
                if (GizmoDrawCurve)
                {
                    curveSquared = Radius * Curve.Evaluate((float)z / (height - 1));
                    curveSquared *= curveSquared;
                }

                for (int x = 0; x < DiameterCubeCount; x++)
                {
                    for (int y = 0; y < DiameterCubeCount; y++)
                    {
                        //square check
                        Vector3 cubePos = new Vector3(halfCubeRangeExtra + x * halfCubeRange, 0f, halfCubeRangeExtra + y * halfCubeRange);
                        if (cubePos.sqrMagnitude > curveSquared)
                        {
                            continue;
                        }

                        totalCount2++;

                        if (totalCount2 <= DrawCountLimit)
                        {
                            Gizmos.DrawCube(currentPos + cubePos + posZ, halfScale);
                        }
                    }
                }
            }
        }

        GizmoDebug_CubeCountForHeight = totalCount * Mathf.CeilToInt(Height / halfCubeRange);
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
