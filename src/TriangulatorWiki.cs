/*
 * Ear clipping of a simple polygon given in either winding. Triangulate returns indices into the
 * points, three a triangle, n - 2 triangles for n points, each clockwise in the xy plane (its front
 * faces -z, towards the camera).
 */
using System.Collections.Generic;
using UnityEngine;

public class TriangulatorWiki
{
    private const float Epsilon = 1e-9f;

    private readonly Vector2[] _points;

    public TriangulatorWiki(Vector2[] points)
    {
        _points = points;
    }

    public int[] Triangulate()
    {
        int n = _points.Length;
        if (n < 3)
        {
            return new int[0];
        }

        // Remaining polygon, kept counter-clockwise
        List<int> polygon = new List<int>(n);
        bool counterClockwise = Area() > 0f;
        for (int i = 0; i < n; i++)
        {
            polygon.Add(counterClockwise ? i : n - 1 - i);
        }

        List<int> triangles = new List<int>((n - 2) * 3);
        int current = 0;
        while (polygon.Count > 3)
        {
            int count = polygon.Count;
            int ear = -1;
            for (int step = 0; step < count; step++)
            {
                int i = (current + step) % count;
                if (IsEar(polygon, i))
                {
                    ear = i;
                    break;
                }
            }

            // No clean ear (collinear points, or a polygon that is not quite simple):
            // drop a flat vertex first, else any convex one, else the first, so it always ends.
            if (ear < 0)
            {
                ear = FindVertex(polygon, true);
            }
            if (ear < 0)
            {
                ear = FindVertex(polygon, false);
            }
            if (ear < 0)
            {
                ear = 0;
            }

            AddTriangle(triangles, polygon, ear);
            polygon.RemoveAt(ear);
            current = ear % polygon.Count;
        }

        AddTriangle(triangles, polygon, 1);
        return triangles.ToArray();
    }

    // Twice the signed area: > 0 counter-clockwise
    private float Area()
    {
        float area = 0f;
        for (int p = _points.Length - 1, q = 0; q < _points.Length; p = q++)
        {
            area += _points[p].x * _points[q].y - _points[q].x * _points[p].y;
        }

        return area;
    }

    private float Cross(int a, int b, int c)
    {
        Vector2 pa = _points[a];
        Vector2 pb = _points[b];
        Vector2 pc = _points[c];
        return (pb.x - pa.x) * (pc.y - pa.y) - (pb.y - pa.y) * (pc.x - pa.x);
    }

    private bool IsEar(List<int> polygon, int i)
    {
        int count = polygon.Count;
        int a = polygon[(i + count - 1) % count];
        int b = polygon[i];
        int c = polygon[(i + 1) % count];
        if (Cross(a, b, c) <= Epsilon)
        {
            return false;
        }

        // No other vertex inside the ear or on its edges
        for (int k = 0; k < count; k++)
        {
            int p = polygon[k];
            if (p == a || p == b || p == c)
            {
                continue;
            }
            Vector2 point = _points[p];
            if (point == _points[a] || point == _points[b] || point == _points[c])
            {
                continue;
            }
            if (Cross(a, b, p) >= 0f && Cross(b, c, p) >= 0f && Cross(c, a, p) >= 0f)
            {
                return false;
            }
        }

        return true;
    }

    // A vertex whose corner is flat (flat) or convex (!flat), -1 if none
    private int FindVertex(List<int> polygon, bool flat)
    {
        int count = polygon.Count;
        for (int i = 0; i < count; i++)
        {
            float cross = Cross(polygon[(i + count - 1) % count], polygon[i], polygon[(i + 1) % count]);
            if (flat ? Mathf.Abs(cross) <= Epsilon : cross > Epsilon)
            {
                return i;
            }
        }

        return -1;
    }

    // The corner at i, written clockwise
    private static void AddTriangle(List<int> triangles, List<int> polygon, int i)
    {
        int count = polygon.Count;
        triangles.Add(polygon[(i + 1) % count]);
        triangles.Add(polygon[i]);
        triangles.Add(polygon[(i + count - 1) % count]);
    }
}
