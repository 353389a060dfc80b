using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Belvaren/Colors/ColorDataManager", fileName = "ColorDataManager")]
public class ColorDataManager : ScriptableObject
{
#region Singleton
    private static ColorDataManager _instance;
    public static ColorDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
            	_instance = Resources.Load<ColorDataManager>("ColorDataManager");
            }
            return _instance;
        }
    }
#endregion

    public ColorDataSO ColorDataSOForBonusLevel;
    public List<ColorDataSO> ColorDataSOList = new List<ColorDataSO>();

    [Space]
    public int GradientToTextureWidth = 1; //We don't need more resolution than this for the axis swaps
    public int GradientToTextureHeight = 512; //setting this higher than 512 will lead to performance hitches when loading a level

    public string EditDefaultTextureSavePath = "Assets/Belvaren/Textures"; //Set me in the inspector!

    public ColorDataSO GetColorDataForIndex (int index, bool isBonusLevel)
    {
        if (isBonusLevel)
        {
            return ColorDataSOForBonusLevel;
        }
        index -= (index / GameplayManager.Instance.BonusLevelMod); //Count down the index for every bonus level we have already gone through
        return ColorDataSOList[index % ColorDataSOList.Count]; //Roll over to the first color in the list after we reach the end
    }

    public Texture2D GenerateTextureFromGradient (Gradient g)
    {
        Texture2D result = new Texture2D(GradientToTextureWidth, GradientToTextureHeight, TextureFormat.RGBA32, false);

        Color[] pixels = new Color[GradientToTextureWidth * GradientToTextureHeight];

        float heightf = GradientToTextureHeight - 1;

        for (int j = 0; j < GradientToTextureHeight; j++)
        {
            Color c = g.Evaluate(j / heightf);
            int offset = j * GradientToTextureWidth;

            for (int i = 0; i < GradientToTextureWidth; i++)
            {
                pixels[i + offset] = c;
            }
        }

        result.SetPixels(pixels);
        result.wrapMode = TextureWrapMode.Clamp;
        result.Apply();

        return result;
    }
}
