using UnityEngine;

public static class MeshUtilities
{
    // Length of the polyline through the points, in order
    public static float GetTotalDistance(Vector3[] points)
    {
        float distance = 0f;
        for (int i = 1; i < points.Length; i++)
        {
            distance += Vector3.Distance(points[i - 1], points[i]);
        }

        return distance;
    }
}
