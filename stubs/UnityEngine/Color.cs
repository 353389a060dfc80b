// Stand-in for UnityEngine's Color and ColorUtility: RGBA float colours, Unity's named constants,
// HSV conversion and HTML colour strings.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }

        /// <summary>
        /// Only these seven named colours exist in this stub, while Unity's Color also has others,
        /// such as blue, yellow, grey and clear, along with arithmetic operators and equality, none
        /// of which are defined here.
        /// </summary>
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color cyan => new Color(0f, 1f, 1f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f, 1f);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        // h, s and v in 0..1.
        public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
        {
            if (rgbColor.b > rgbColor.g && rgbColor.b > rgbColor.r)
            {
                HSVFromDominant(4f, rgbColor.b, rgbColor.r, rgbColor.g, out H, out S, out V);
            }
            else if (rgbColor.g > rgbColor.r)
            {
                HSVFromDominant(2f, rgbColor.g, rgbColor.b, rgbColor.r, out H, out S, out V);
            }
            else
            {
                HSVFromDominant(0f, rgbColor.r, rgbColor.g, rgbColor.b, out H, out S, out V);
            }
        }

        private static void HSVFromDominant(float offset, float dominant, float c1, float c2, out float H, out float S, out float V)
        {
            V = dominant;
            if (V == 0f)
            {
                S = 0f;
                H = 0f;
                return;
            }
            float small = c1 > c2 ? c2 : c1;
            float diff = V - small;
            if (diff != 0f)
            {
                S = diff / V;
                H = offset + (c1 - c2) / diff;
            }
            else
            {
                S = 0f;
                H = offset + (c1 - c2);
            }
            H /= 6f;
            if (H < 0f)
            {
                H += 1f;
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public static class ColorUtility
    {
        // The names accepted without '#', as RGB bytes.
        private static readonly Dictionary<string, int> NamedColors = new Dictionary<string, int>
        {
            { "red", 0xFF0000 }, { "cyan", 0x00FFFF }, { "blue", 0x0000FF }, { "darkblue", 0x0000A0 },
            { "lightblue", 0xADD8E6 }, { "purple", 0x800080 }, { "yellow", 0xFFFF00 }, { "lime", 0x00FF00 },
            { "fuchsia", 0xFF00FF }, { "white", 0xFFFFFF }, { "silver", 0xC0C0C0 }, { "grey", 0x808080 },
            { "black", 0x000000 }, { "orange", 0xFFA500 }, { "brown", 0xA52A2A }, { "maroon", 0x800000 },
            { "green", 0x008000 }, { "olive", 0x808000 }, { "navy", 0x000080 }, { "teal", 0x008080 },
            { "aqua", 0x00FFFF }, { "magenta", 0xFF00FF },
        };

        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString))
            {
                return false;
            }
            if (htmlString[0] != '#')
            {
                if (!NamedColors.TryGetValue(htmlString.ToLowerInvariant(), out int rgb))
                {
                    return false;
                }
                color = FromBytes((rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF, 255);
                return true;
            }

            string hex = htmlString.Substring(1);
            foreach (char ch in hex)
            {
                if (!Uri.IsHexDigit(ch))
                {
                    return false;
                }
            }
            switch (hex.Length)
            {
                case 3:
                case 4:
                {
                    int[] c = { 0, 0, 0, 15 };
                    for (int i = 0; i < hex.Length; i++)
                    {
                        c[i] = Convert.ToInt32(hex.Substring(i, 1), 16);
                    }
                    color = FromBytes(c[0] * 17, c[1] * 17, c[2] * 17, c[3] * 17);
                    return true;
                }
                case 6:
                case 8:
                {
                    int[] c = { 0, 0, 0, 255 };
                    for (int i = 0; i < hex.Length / 2; i++)
                    {
                        c[i] = Convert.ToInt32(hex.Substring(i * 2, 2), 16);
                    }
                    color = FromBytes(c[0], c[1], c[2], c[3]);
                    return true;
                }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only the RGB form exists in this stub; Unity's ColorUtility also offers
        /// ToHtmlStringRGBA, which includes alpha.
        /// </summary>
        public static string ToHtmlStringRGB(Color color)
        {
            return ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2");
        }

        private static Color FromBytes(int r, int g, int b, int a)
        {
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        private static int ToByte(float f)
        {
            return (int)Math.Round(Mathf.Clamp01(f) * 255f);
        }
    }
}
