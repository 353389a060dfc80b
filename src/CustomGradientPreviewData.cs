using UnityEngine;

/// <summary>
///     No instance in scene, but located in Resources folder.
/// </summary>
[CreateAssetMenu(menuName = "Vallanix/Gradients/CustomGradientPreviewData", fileName = "CustomGradientPreviewData")]
public class CustomGradientPreviewData : ScriptableObject {

    private static CustomGradientPreviewData _instance;
    public GameObject GradientPreviewPrefab;
    public Vector2 Spacing = Vector2.one * 1.5f;

    /// <summary>
    ///     Returns this instance loaded from Resources folder.
    /// </summary>
    public static CustomGradientPreviewData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load("CustomGradientPreviewData") as CustomGradientPreviewData;
            }
            return _instance;
        }
    }

    /// <summary>
    ///     Unloads this instance from memory.
    /// </summary>
    public static void Unload()
    {
        Resources.UnloadAsset(_instance);
        _instance = null;
    }
}
