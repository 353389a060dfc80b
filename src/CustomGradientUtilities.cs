using UnityEngine;

/// <summary>
///     Implements helper functions for custom gradient implementation.
/// </summary>
public static class CustomGradientUtilities {

    /// <summary>
    ///     Returns copy of gradient.
    /// </summary>
    /// <returns>A copy of this gradient.</returns>
    public static Gradient Clone(this Gradient g)
    {
        Gradient clone = new Gradient();
        clone.mode = g.mode;
        clone.alphaKeys = g.alphaKeys;
        clone.colorKeys = g.colorKeys;
        return clone;
    }

    /// <summary>
    ///     Creates and returns the reversed version of this gradient.
    /// </summary>
    /// <returns>Reversed version of this gradient.</returns>
    public static Gradient ReverseToNew(this Gradient g)
    {
        GradientAlphaKey[] alpha = new GradientAlphaKey[g.alphaKeys.Length];
        for (int i = 0; i < g.alphaKeys.Length; i++)
        {
            alpha[i] = new GradientAlphaKey(g.alphaKeys[i].alpha, 1 - g.alphaKeys[i].time);
        }
        GradientColorKey[] colors = new GradientColorKey[g.colorKeys.Length];
        for (int i = 0; i < g.colorKeys.Length; i++)
        {
            colors[i] = new GradientColorKey(g.colorKeys[i].color, 1 - g.colorKeys[i].time);
        }
        Gradient reversed = g.Clone();
        reversed.SetKeys(colors, alpha);
        return reversed;
    }

    /// <summary>
    ///     Reverses this gradient.
    /// </summary>
    public static void Reverse(this Gradient g)
    {
        GradientAlphaKey[] alpha = new GradientAlphaKey[g.alphaKeys.Length];
        for (int i = 0; i < g.alphaKeys.Length; i++)
        {
            alpha[i] = new GradientAlphaKey(g.alphaKeys[i].alpha, 1 - g.alphaKeys[i].time);
        }
        GradientColorKey[] colors = new GradientColorKey[g.colorKeys.Length];
        for (int i = 0; i < g.colorKeys.Length; i++)
        {
            colors[i] = new GradientColorKey(g.colorKeys[i].color, 1 - g.colorKeys[i].time);
        }
        g.SetKeys(colors, alpha);
    }

    /// <summary>
    ///     Returns lowest hue in gradient (from 0 to 1 for gradients with hues going higher, and -1 to 0 for gradients going lower).
    ///     Good for easier sorting.
    /// </summary>
    public static float LowestGradientHue(this Gradient g)
    {
        float hue1, hue2, saturation, value;
        Color.RGBToHSV(g.Evaluate(0), out hue1, out saturation, out value);
        Color.RGBToHSV(g.Evaluate(1), out hue2, out saturation, out value);

        if (hue1 < hue2)
            return hue1;
        else
            return hue2 - 1;
    }
}
