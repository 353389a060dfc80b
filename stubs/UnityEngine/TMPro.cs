// Stand-in for TextMeshPro (namespace TMPro): TMP_FontAsset, TMP_Text and TextMeshProUGUI keeping
// text, font and font material. Nothing is rendered.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        // The font's default material, taken by a text when the font is assigned.
        public Material material;
    }

    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string m_text = string.Empty;
        [SerializeField] private TMP_FontAsset m_fontAsset;
        [SerializeField] private Material m_sharedMaterial;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        // As in TextMeshPro, a new font brings its own material along.
        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set
            {
                if (m_fontAsset == value)
                {
                    return;
                }
                m_fontAsset = value;
                m_sharedMaterial = value != null ? value.material : null;
            }
        }

        public Material fontSharedMaterial
        {
            get { return m_sharedMaterial; }
            set { m_sharedMaterial = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
