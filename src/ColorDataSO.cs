/*
 * Holds one colour scheme and the editor actions that move it between a ColorDataSO asset and
 * ColorRuntimeManager. Each action needs ColorRuntimeManager.Instance to exist, and otherwise only
 * logs an error.
 */
using UnityEngine;

[System.Serializable]
public class ColorData
{
    public Gradient BackgroundGradient;

    public Texture2D PotteryTexture;
    public Texture2D PotteryWheelTexture;

    public Color ParticleColor = Color.white;
    public Color PickColor = Color.white;
    public Color FrontPotColor = Color.white;
    
    [Header("Generated")]
    public Gradient PotteryGradient;
    public Texture2D PotteryGradientTexture;

    [Space(10)]
    public Gradient PotteryWheelGradient;
    public Texture2D PotteryWheelGradientTexture;

    [Space(10)]
    [Header("Unused")]
    public Gradient PotteryWallGradient;

    /// <summary>
    /// Gradients pass through CustomGradientUtilities.Clone, while textures and colours are
    /// assigned directly: Texture2D fields keep referring to the same objects, and Color values are
    /// copied as structs.
    /// </summary>
    public ColorData Copy()
    {
        return new ColorData
        {
            BackgroundGradient = CustomGradientUtilities.Clone(BackgroundGradient),
            PotteryTexture = PotteryTexture,
            PotteryWheelTexture = PotteryWheelTexture,
            ParticleColor = ParticleColor,
            PickColor = PickColor,
            FrontPotColor = FrontPotColor,
            PotteryGradient = CustomGradientUtilities.Clone(PotteryGradient),
            PotteryGradientTexture = PotteryGradientTexture,
            PotteryWheelGradient = CustomGradientUtilities.Clone(PotteryWheelGradient),
            PotteryWheelGradientTexture = PotteryWheelGradientTexture,
            PotteryWallGradient = CustomGradientUtilities.Clone(PotteryWallGradient),
        };
    }
}

[CreateAssetMenu(menuName = "Belvaren/Colors/ColorDataSO", fileName = "ColorDataSO")]
public class ColorDataSO : ScriptableObject
{
    public ColorData ColorData = new ColorData();

    /// <summary>
    /// Differs from CacheColorsFromCurrentColorData only in the flag passed to
    /// CacheColorsToColorDataSO.
    /// </summary>
    public void CacheColorsFromScene()
    {
        ColorRuntimeManager crm = ColorRuntimeManager.Instance;
        if (crm != null)
        {
            crm.CacheColorsToColorDataSO(this, true);
        }
        else
        {
            Debug.LogError("Color manager is null! Maybe enter play mode?");
        }
    }

    public void CacheColorsFromCurrentColorData()
    {
        ColorRuntimeManager crm = ColorRuntimeManager.Instance;
        if (crm != null)
        {
            crm.CacheColorsToColorDataSO(this, false);
        }
        else
        {
            Debug.LogError("Color manager is null! Maybe enter play mode?");
        }
    }

    public void SetColorsToColorManagerCurrentColorData()
    {
        ColorRuntimeManager crm = ColorRuntimeManager.Instance;
        if (crm != null)
        {
            // Hands the manager a new ColorData object, so reassigning its fields at runtime
            // leaves this asset's ColorData unchanged.
            crm.CurrentColorData = this.ColorData.Copy();
            crm.SetCurrentColorDataToScene();
        }
        else
        {
            Debug.LogError("Color manager is null! Maybe enter play mode?");
        }
    }
}
