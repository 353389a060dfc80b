/*
 * Stores a list of Unity gradients as an asset and can bake them into a PNG. Each gradient becomes
 * a horizontal band TextureHeightPerGradient rows tall, and black padding rows separate the bands.
 * When ExportColorsRightFromTextures is set, square swatches of the gradient's color keys follow
 * each band on the right. The reverse and sort methods all key on LowestGradientHue, which gives
 * the start hue when it is below the end hue, and otherwise the end hue minus one (a value at most
 * zero), so ascending and descending gradients fall into separate ranges.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "CustomGradientData", menuName = "Vallanix/Gradients/CustomGradientData")]
public class CustomGradientData : ScriptableObject {
    public List<Gradient> Gradients = new List<Gradient>();

    [Header("Color Samples")]
    public bool ExportColorsRightFromTextures;
    public int TextureWidth = 512;
    public int TextureHeightPerGradient = 32;
    public int TexturePaddingBetweenGradients = 8;

    [ContextMenu("Save Gradients As Texture")]
    public void SaveGradientsAsTexture()
    {
        int width = TextureWidth;
        int addedForColors = 0;
        // Reserves room for eight swatches, each with one padding gap before it; with the defaults
        // that is 8 * (32 + 8) = 320 extra columns, for a total width of 832.
        if (ExportColorsRightFromTextures) addedForColors = 8 * (TextureHeightPerGradient + TexturePaddingBetweenGradients);
        width += addedForColors;

        // Padding goes only between bands, never after the last one; three gradients give 3 * 40 -
        // 8 = 112 rows.
        int height = Gradients.Count * (TextureHeightPerGradient + TexturePaddingBetweenGradients) - TexturePaddingBetweenGradients;
        // RGB24 without mipmaps, and the last argument marks the texture as linear color space.
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false, true);
        // Pixels are indexed x + y * width, and SetPixels lays rows out bottom to top, so the
        // first gradient lands at the bottom of the image.
        Color[] colors = new Color[width * height];

        for (int i=0;i< Gradients.Count; i++)
        {
            Gradient g = Gradients[i];
            int start = i * (TextureHeightPerGradient + TexturePaddingBetweenGradients);
            // The last band gets no padding below it, matching the height formula.
            bool addedPadding = i < Gradients.Count - 1;
            for (int x=0; x < TextureWidth; x++)
            {
                // Samples t from 0 to 1 inclusive: with width 512, x = 511 gives exactly 1.
                Color c = g.Evaluate((float)x / (TextureWidth-1));
                for (int y=0;y< TextureHeightPerGradient; y++)
                {
                    colors[x + (start + y) * width] = c;
                }

                if (addedPadding)
                {
                    for (int paddingY = 0; paddingY < TexturePaddingBetweenGradients; paddingY++)
                    {
                        colors[x + (start + TextureHeightPerGradient+paddingY)*width] = Color.black;
                    }
                }
            }

            if (ExportColorsRightFromTextures)
            {
                // padding
                for(int x2 = TextureWidth; x2 < width; x2++)
                {
                    // Blacks out this band's whole swatch strip first, so the gaps between
                    // swatches and any unused slots stay black.
                    for (int y = 0; y < TextureHeightPerGradient; y++)
                    {
                        colors[x2 + (start + y) * width] = Color.black;
                    }
                } 

                GradientColorKey[] colorKeys = g.colorKeys;
                for (int k = 0; k < colorKeys.Length; k++)
                {
                    Color cCurr = colorKeys[k].color;
                    // Each swatch sits after one padding gap: with the defaults, key 0 covers
                    // columns 520 to 551 and key 1 covers 560 to 591.
                    int startX = TextureWidth + k * TextureHeightPerGradient + (k + 1) * TexturePaddingBetweenGradients;
                    int endX = startX + TextureHeightPerGradient;
                    for(int x2=startX;x2 < endX; x2++)
                    {
                        for (int y = 0; y < TextureHeightPerGradient; y++)
                        {
                            colors[x2 + (start + y) * width] = cCurr;
                        }
                    }
                }
            }
        }

        texture.SetPixels(colors);
        // Apply pushes the pixel array into the texture before it is PNG-encoded by the save
        // helper, which shows a save dialog in the editor.
        texture.Apply();
        VallanixTextureEditorUtilities.SaveTextureAsPng(texture, true, "Save Gradient Texture As Png", "GradientTexture",false);

        // Destroy cannot be used outside play mode, so edit-mode calls use DestroyImmediate.
        if (Application.isPlaying)
            Destroy(texture);
        else
            DestroyImmediate(texture);
        texture = null;
    }

    /// <summary>
    ///     Reverses every gradient from this list that goes from higher hue to lower.
    /// </summary>
    public void ReverseGradientsToLowerHue()
    {
        for(int i=0,count= Gradients.Count;i < count; i++)
        {
            float lowest = CustomGradientUtilities.LowestGradientHue(Gradients[i]);

            // A negative key means the start hue was not below the end hue, so only those
            // gradients are flipped.
            if (lowest < 0)
                CustomGradientUtilities.Reverse(Gradients[i]);
        }
    }

    /// <summary>
    ///     Reverses every gradient from this list that goes from lower hue to higher.
    /// </summary>
    public void ReverseGradientsToHigherHue()
    {
        for (int i = 0, count = Gradients.Count; i < count; i++)
        {
            float lowest = CustomGradientUtilities.LowestGradientHue(Gradients[i]);
            
            // Flips gradients whose key is zero or above, i.e. whose start hue is below their end
            // hue.
            if (lowest >= 0)
                CustomGradientUtilities.Reverse(Gradients[i]);
        }
    }

    /// <summary>
    ///     Sorts gradients so that ones with lower hues are first in the list.
    /// </summary>
    public void SortGradientsByLowestHue()
    {
        // Sorts ascending by key, so the gradients that go down in hue (negative keys) come first.
        Gradients.Sort(delegate (Gradient a, Gradient b) {
            return CustomGradientUtilities.LowestGradientHue(a).CompareTo(CustomGradientUtilities.LowestGradientHue(b));
        });
    }

    /// <summary>
    ///     Sorts gradients so that ones with higher hues are first in the list.
    /// </summary>
    public void SortGradientsByHighestHue()
    {
        Gradients.Sort(delegate (Gradient a, Gradient b) {
            // Swapped operands give a descending order on the same key.
            return CustomGradientUtilities.LowestGradientHue(b).CompareTo(CustomGradientUtilities.LowestGradientHue(a));
        });
    }
}
