/*
 * Keeps a hex color text field and a preview image in step, and raises OnColorChanged with each
 * color the text parses to. Every change of the field's text goes through OnValueChanged.
 * SetCurrentColorExternal only writes text, so a color set from code also reaches CurrentColor
 * through that listener when the text changes. Text that fails to parse only turns the background
 * NotOkColor and leaves CurrentColor as it was, and deselecting rewrites the field from
 * CurrentColor.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ColorInputField : MonoBehaviour, ISelectHandler,
    IDeselectHandler
{
    public Image                   InputFieldBGImage;
    public InputField              InputField;
    public Image                   ImageToColor;
    public Color                   OkColor       = Color.green;
    public Color                   NotOkColor    = Color.red;
    public Color                   CurrentColor  = Color.white;
    public SafeEvent<Color>        OnColorChanged = new SafeEvent<Color>();

    public void OnDeselect(BaseEventData eventData)
    {
        // The text is stored without '#', so one is prepended before parsing; on failure the last
        // good color is written back.
        if (!ColorUtility.TryParseHtmlString("#" + InputField.text, out var c))
        {
            SetCurrentColorExternal(CurrentColor);
        }
    }


    public void OnSelect(BaseEventData eventData)
    {
    }

    private void SetCurrentColor(Color c)
    {
        CurrentColor           = c;
        ImageToColor.color     = CurrentColor;
        InputFieldBGImage.color = OkColor;
        OnColorChanged.Invoke(c);
    }


    public void SetCurrentColorExternal(Color c)
    {
        // ToHtmlStringRGB drops alpha, so Color.white becomes "FFFFFF" and any alpha in c is lost.
        InputField.text = ColorUtility.ToHtmlStringRGB(c);
    }

    private void SetCurrentColorInternal(Color c)
    {
        SetCurrentColor(c);
    }

    private void Awake()
    {
        InputField.onValueChanged.AddListener(OnValueChanged);
        // Alphanumeric validation also lets non-hex letters through; those fail parsing in
        // OnValueChanged and only turn the background NotOkColor.
        InputField.characterValidation = InputField.CharacterValidation.Alphanumeric;
        SetCurrentColorExternal(CurrentColor);
    }

    private char MyValidate(string input, char charToValidate)
    {
        int c = charToValidate;
        if (input.Length > 6 || (c < 'A' || c > 'F') && (c < 'a' || c > 'f'))
        {
            charToValidate = '\0';
        }

        return charToValidate;
    }

    private void OnValueChanged(string colorText)
    {
        try
        {
            if (ColorUtility.TryParseHtmlString("#" + colorText, out Color c))
            {
                SetCurrentColorInternal(c);
            }
            else
            {
                InputFieldBGImage.color = NotOkColor;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exo - exception " + e.Message);
        }
    }
}
