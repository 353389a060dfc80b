/*
 * Lays out clones of a preview prefab in a near-square grid under this object, one clone per
 * gradient, and gives each clone's LineRenderer that gradient. It then sets the main camera to a
 * black orthographic view sized to the grid. Instance finds this component in the scene or creates
 * it, and OnDestroy clears the cached instance. After ClearPreview destroys this object and its
 * children, the next Instance call builds a fresh one.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///     Display a list of gradients to the scene using LineRenderers.
/// </summary>
[ExecuteInEditMode]
public class CustomGradientLRDisplay : MonoBehaviour {
    private static CustomGradientLRDisplay _instance;

    /// <summary>
    ///     Returns this instance. If it doesn't exist, creates it new.
    /// </summary>
    public static CustomGradientLRDisplay Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CustomGradientLRDisplay>();
                if (_instance == null)
                {
                    _instance = new GameObject("CustomGradientLRDisplay").AddComponent<CustomGradientLRDisplay>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    ///     Shows given gradients in the scene.
    /// </summary>
    public void PreviewGradientsInScene(List<Gradient> gradients)
    {
        var data = CustomGradientPreviewData.Instance;

        GameObject prefab = data.GradientPreviewPrefab;
        Vector2 spacing = data.Spacing;

        // The prefab and spacing are read into locals before Unload drops the cached data asset.
        CustomGradientPreviewData.Unload();

        Transform trans = transform;
        int length = gradients.Count;

        // Grid side length: 10 gradients give ceil(sqrt(10)) = 4 columns, filled from the top row
        // (row 3) downward.
        int count = Mathf.CeilToInt(Mathf.Sqrt(length));

        // Centers the grid on the origin: 4 columns with spacing 1.5 start at -2.25.
        Vector2 offset = -(count - 1) * 0.5f * spacing;
        for (int i = 0; i < length; i++)
        {
            int row = count - 1 - i / count;
            int column = i % (count);

            Vector3 startPosition = offset + new Vector2(spacing.x*column, spacing.y*row);

            var inst = GameObject.Instantiate(prefab, startPosition, Quaternion.identity, trans);
            
            var lr = inst.GetComponent<LineRenderer>();

            lr.colorGradient = gradients[i].Clone();

            int colorKeysCount = gradients[i].colorKeys.Length;
            // With more than two keys, each key gets a vertex spread evenly over y from -0.5 to
            // 0.5 (three keys give -0.5, 0 and 0.5); otherwise the prefab's own positions remain.
            if (colorKeysCount > 2)
            {
                lr.positionCount = colorKeysCount;

                float length1 = -0.5f; //length for LineRenderer
                float length2 = 0.5f;

                for (int j = 0; j < colorKeysCount; j++)
                {
                    lr.SetPosition(j, new Vector3(0, Mathf.Lerp(length1, length2, (float)j / (colorKeysCount - 1)), 0));
                }
            }
        }
        var camera = Camera.main;
        camera.backgroundColor = Color.black;
        camera.clearFlags = CameraClearFlags.SolidColor;
        camera.orthographic = true;
        // Sets the half-height from the grid: 4 rows at spacing 1.5 give ceil(6) * 0.5 = 3.
        camera.orthographicSize = 0.5f*Mathf.CeilToInt(count*spacing.y);
    }

    /// <summary>
    ///     Destroys displayed gradients.
    /// </summary>
    public void ClearPreview()
    {
        if (Application.isPlaying)
            Destroy(gameObject);
        else
            DestroyImmediate(gameObject);
    }

    private void OnDestroy()
    {
        Debug.Log("OnDestroy CustomGradientLRDisplay");
        _instance = null;
    }
}
