/*
 * Builds a flat or thick wall mesh with an opening cut to a mirrored profile taken from ring
 * vertices. CreateMesh reorders the ring samples, turns their heights and Z values into a
 * right-hand outline and a mirrored left-hand one, closes the polygon with four outer corners and
 * triangulates it. In 3D mode it then extrudes the polygon by WallThickness with separate side
 * strips. Each call replaces the previous generated mesh and destroys it.
 */
using UnityEngine;

public class MeshWall : MonoBehaviour
{
    public MeshFilter Filter;

    public float XExtent = 10f;
    public float YExtentTop = 10f;

    public bool Generate3DWall;
    public float WallThickness = 0.1f;

    /// <summary>
    /// Outline buffers, reused while the vertex count stays the same.
    /// </summary>
    private Vector3[] verticesNo3D;
    private Vector2[] vertices2DForTriangulation;
    private Mesh lastGeneratedMesh;

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(transform.position + Vector3.up * (YExtentTop * 0.5f),
            new Vector3(XExtent * 2, YExtentTop, Generate3DWall ? WallThickness : 0f));
    }

    public void CreateMesh(Vector3[] ringVertices0yz)
    {
        int ringVertCount = ringVertices0yz.Length;

        //horizontal offset (workaround to avoid mesh recalculation and maintain correct texture mapping))
        var ringOffset = new Vector3[ringVertCount];
        for (int v = 0; v < ringVertCount; v++)
        {
            ringOffset[v] = ringVertices0yz[v];
        }

        // Swaps the first two and last three samples; with six samples the order becomes 4, 3, 2,
        // 5, 1, 0.
        ringOffset[ringVertCount - 1] = ringVertices0yz[0];
        ringOffset[ringVertCount - 2] = ringVertices0yz[1];
        ringOffset[ringVertCount - 3] = ringVertices0yz[ringVertCount - 1];
        ringOffset[0] = ringVertices0yz[ringVertCount - 2];
        ringOffset[1] = ringVertices0yz[ringVertCount - 3];

        // The outline holds each sample twice, once per side, plus four corners, so ten samples
        // give 24 vertices.
        int verticesLength = ringVertCount * 2 + 4;

        if (verticesNo3D == null || verticesNo3D.Length != verticesLength)
        {
            verticesNo3D = new Vector3[verticesLength];
            vertices2DForTriangulation = new Vector2[verticesLength];
        }

        for (int v = 0; v < ringVertCount; v++)
        {
            var vert = ringOffset[v];
            // The right half uses -Z as X, clamped to at least 0.001 so that it stays off the
            // centre line.
            vert.x = -vert.z;
            if (vert.x < 0.001f)
            {
                vert.x = 0.001f;
            }

            vert.z = 0;
            verticesNo3D[v] = vert;
        }

        for (int v = 0; v < ringVertCount; v++)
        {
            // The left half walks the samples backwards with X = Z, clamped to at most -0.001,
            // mirroring the right half and continuing the outline.
            var vert = ringOffset[ringVertCount - 1 - v];
            vert.x = vert.z;
            if (vert.x > -0.001f)
            {
                vert.x = -0.001f;
            }

            vert.z = 0;
            verticesNo3D[ringVertCount + v] = vert;
        }

        int offsetVertIndex = 2 * ringVertCount;
        var floorVert = ringOffset[0];
        // The floor is the height of the first reordered sample; the corners run from there up to
        // YExtentTop across ±XExtent.
        float floorY = floorVert.y;
        verticesNo3D[offsetVertIndex] = new Vector3(-XExtent, floorY, 0);
        verticesNo3D[offsetVertIndex + 1] = new Vector3(-XExtent, YExtentTop, 0);
        verticesNo3D[offsetVertIndex + 2] = new Vector3(XExtent, YExtentTop, 0);
        verticesNo3D[offsetVertIndex + 3] = new Vector3(XExtent, floorY, 0);

        for (int i = 0; i < verticesLength; i++)
        {
            vertices2DForTriangulation[i] = verticesNo3D[i];
        }

        TriangulatorWiki triangulator = new TriangulatorWiki(vertices2DForTriangulation);
        int[] triangles = triangulator.Triangulate();

        Mesh generatedMesh = new Mesh();
        generatedMesh.name = "RuntimeGeneratedWallFromCurve";

        if (Generate3DWall)
        {
            // Four copies of the outline: indices 0 and 2L sit at the front (minus half the
            // thickness) and L and 3L at the back. The first two copies carry the faces and the
            // last two the side strips, so their normals are computed apart.
            int finalVerticesCount = verticesLength * 4;
            Vector3[] finalVertices = new Vector3[finalVerticesCount];

            for (int v = 0; v < verticesLength; v++)
            {
                var vert = verticesNo3D[v];
                vert.z = -WallThickness * 0.5f;
                finalVertices[v] = finalVertices[v + verticesLength * 2] = vert;
                vert.z = WallThickness * 0.5f;
                finalVertices[v + verticesLength] = finalVertices[v + verticesLength * 3] = vert;
            }

            int trianglesLength = triangles.Length;
            int[] finalTriangles = new int[trianglesLength * 2 + 6 * verticesLength];

            for (int t = 0; t < trianglesLength; t++)
            {
                finalTriangles[t] = triangles[t];
            }

            for (int t = 0; t < trianglesLength; t += 3)
            {
                // Back faces use the second copy with reversed winding, so they face the other
                // way.
                finalTriangles[t + trianglesLength] = triangles[t + 2] + verticesLength;
                finalTriangles[t + trianglesLength + 1] = triangles[t + 1] + verticesLength;
                finalTriangles[t + trianglesLength + 2] = triangles[t] + verticesLength;
            }

            int offset = (trianglesLength << 1);
            int add = (verticesLength << 1);
            // Each outline edge from v to v+1, wrapping at the end, joins the front and back
            // copies with two triangles, which accounts for the 6 * L extra indices.
            for (int v = 0; v < verticesLength; v++)
            {
                finalTriangles[offset] = add + v;
                finalTriangles[offset + 2] = add + (v + 1) % verticesLength;
                finalTriangles[offset + 1] = add + v + verticesLength;

                finalTriangles[offset + 4] = add + v + verticesLength;
                finalTriangles[offset + 3] = add + (v + 1) % verticesLength;
                finalTriangles[offset + 5] = add + ((v + 1) % verticesLength) + verticesLength;

                offset += 6;
            }

            generatedMesh.vertices = finalVertices;
            generatedMesh.triangles = finalTriangles;

            var uvs = new Vector2[finalVerticesCount];
            for (int v = 0; v < verticesLength; v++)
            {
                var vert = verticesNo3D[v];
                // UVs project the outline onto the wall rectangle: X from -XExtent to XExtent and
                // Y from the floor to the top map to 0..1.
                vert.x = Mathf.InverseLerp(-XExtent, XExtent, vert.x);
                vert.y = Mathf.InverseLerp(floorY, YExtentTop, vert.y);

                uvs[v] = uvs[v + verticesLength] = uvs[v + verticesLength * 2] = uvs[v + verticesLength * 3] = vert;
            }

            generatedMesh.uv = uvs;
        }
        else
        {
            generatedMesh.vertices = verticesNo3D;
            generatedMesh.triangles = triangles;
            var uvs = new Vector2[verticesLength];
            for (int v = 0; v < verticesLength; v++)
            {
                var vert = verticesNo3D[v];
                vert.x = Mathf.InverseLerp(-XExtent, XExtent, vert.x);
                vert.y = Mathf.InverseLerp(floorY, YExtentTop, vert.y);

                uvs[v] = vert;
            }

            generatedMesh.uv = uvs;
        }

        generatedMesh.RecalculateNormals();

        if (lastGeneratedMesh != null)
        {
            // Runtime-created meshes are not freed automatically, so the previous one is
            // destroyed.
            Destroy(lastGeneratedMesh);
        }
        lastGeneratedMesh = generatedMesh;
        Filter.mesh = generatedMesh;
    }
}
