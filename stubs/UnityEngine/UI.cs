// Stand-in for UnityEngine.UI: Graphic, Image, Text, Selectable, Button, Slider, InputField and
// Shadow. Nothing is drawn; the components keep the state the game and the host read.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers = false;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                if (m_MinValue != value)
                {
                    m_MinValue = value;
                    Set(m_Value);
                }
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (m_MaxValue != value)
                {
                    m_MaxValue = value;
                    Set(m_Value);
                }
            }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set
            {
                if (m_WholeNumbers != value)
                {
                    m_WholeNumbers = value;
                    Set(m_Value);
                }
            }
        }

        public virtual float value
        {
            get { return wholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        // As Unity: the value is clamped (and rounded with wholeNumbers); listeners hear only a change.
        private void Set(float input)
        {
            float newValue = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers)
            {
                newValue = Mathf.Round(newValue);
            }
            if (m_Value == newValue)
            {
                return;
            }
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }
    }

    public class InputField : Selectable
    {
        /// <summary>
        /// Unity's InputField.CharacterValidation also has Name and EmailAddress modes; this stub
        /// offers only these four, and Validate lets any other value through as None does.
        /// </summary>
        public enum CharacterValidation
        {
            None,
            Integer,
            Decimal,
            Alphanumeric
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        /// <summary>
        /// Unity's setter also cuts the text to characterLimit and strips line breaks from
        /// single-line fields; this stub has neither setting and only runs the character
        /// validation.
        /// </summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value ??= string.Empty;
                if (m_Text == value)
                {
                    return;
                }
                // As Unity, a script-set text goes through the character validation too.
                if (characterValidation != CharacterValidation.None && enabled)
                {
                    string validated = string.Empty;
                    for (int i = 0; i < value.Length; i++)
                    {
                        char c = Validate(validated, value[i]);
                        if (c != '\0')
                        {
                            validated += c;
                        }
                    }
                    value = validated;
                }
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public CharacterValidation characterValidation
        {
            get { return m_CharacterValidation; }
            set { m_CharacterValidation = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        // The character accepted after `text` (typed at its end), or '\0' when it is refused.
        private char Validate(string text, char ch)
        {
            int pos = text.Length;
            switch (characterValidation)
            {
                case CharacterValidation.Integer:
                case CharacterValidation.Decimal:
                    if (ch >= '0' && ch <= '9')
                        return ch;
                    if (ch == '-' && pos == 0)
                        return ch;
                    if (ch == '.' && characterValidation == CharacterValidation.Decimal && !text.Contains('.'))
                        return ch;
                    return '\0';
                case CharacterValidation.Alphanumeric:
                    if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
                        return ch;
                    return '\0';
                default:
                    return ch;
            }
        }
    }

    /// <summary>
    /// Unity's Shadow is a mesh effect that also has effectDistance and useGraphicAlpha; this stub
    /// keeps only effectColor, with Unity's half-transparent black default.
    /// </summary>
    public class Shadow : UIBehaviour
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor
        {
            get { return m_EffectColor; }
            set { m_EffectColor = value; }
        }
    }
}
