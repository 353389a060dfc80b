// Stand-in for UnityEngine's Gradient, GradientColorKey, GradientAlphaKey and GradientMode:
// colour and alpha keys kept sorted by time, evaluated by linear blending or fixed steps.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        private GradientMode _mode = GradientMode.Blend;

        public GradientMode mode
        {
            get => _mode;
            set => _mode = value;
        }

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])_colorKeys.Clone();
            set => _colorKeys = (value ?? Array.Empty<GradientColorKey>()).OrderBy(k => k.time).ToArray();
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])_alphaKeys.Clone();
            set => _alphaKeys = (value ?? Array.Empty<GradientAlphaKey>()).OrderBy(k => k.time).ToArray();
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            float a = 1f;
            int n = _colorKeys.Length;
            if (n > 0)
            {
                int i = KeyIndex(n, k => _colorKeys[k].time, time);
                if (_mode == GradientMode.Fixed || i == 0 || time >= _colorKeys[n - 1].time)
                {
                    c = _colorKeys[i].color;
                }
                else
                {
                    GradientColorKey k0 = _colorKeys[i - 1];
                    GradientColorKey k1 = _colorKeys[i];
                    c = Color.Lerp(k0.color, k1.color, Fraction(k0.time, k1.time, time));
                }
            }
            int m = _alphaKeys.Length;
            if (m > 0)
            {
                int i = KeyIndex(m, k => _alphaKeys[k].time, time);
                if (_mode == GradientMode.Fixed || i == 0 || time >= _alphaKeys[m - 1].time)
                {
                    a = _alphaKeys[i].alpha;
                }
                else
                {
                    GradientAlphaKey k0 = _alphaKeys[i - 1];
                    GradientAlphaKey k1 = _alphaKeys[i];
                    a = Mathf.Lerp(k0.alpha, k1.alpha, Fraction(k0.time, k1.time, time));
                }
            }
            c.a = a;
            return c;
        }

        // Index of the first key whose time >= t, or the last key.
        private static int KeyIndex(int count, Func<int, float> timeOf, float t)
        {
            for (int i = 0; i < count; i++)
            {
                if (timeOf(i) >= t)
                {
                    return i;
                }
            }
            return count - 1;
        }

        private static float Fraction(float t0, float t1, float t)
        {
            return t1 > t0 ? (t - t0) / (t1 - t0) : 1f;
        }
    }
}
