/*
 * Keeps an integer text field and a preview text in step, and raises OnValueChanged with each
 * accepted number. Every text change goes through OnInputValueChanged. SetCurrentNumberExternal
 * only writes text, so a number set from code also reaches CurrentNumber through that listener
 * when the text changes. A number is accepted only within MinValue to MaxValue inclusive; anything
 * else turns the background NotOkColor and leaves CurrentNumber unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IntInputField : MonoBehaviour, ISelectHandler,
    IDeselectHandler
{
    public Image                   InputFieldBGImage;
    public InputField              InputField;
    public Text                TextToPreview;
    public Color                   OkColor       = Color.green;
    public Color                   NotOkColor    = Color.red;
    public int                     CurrentNumber = 1;
    public SafeEvent<int>          OnValueChanged = new SafeEvent<int>();
    public int MinValue = 1;
    public int MaxValue = int.MaxValue;

    public void OnDeselect(BaseEventData eventData)
    {
        // On leaving the field, text that does not parse or lies out of range is replaced by
        // CurrentNumber; with MinValue 1 and CurrentNumber 1, a typed "0" becomes "1" again.
        if (!int.TryParse(InputField.text, out int parsedNumber))
        {
            SetCurrentNumberExternal(CurrentNumber);
        }
        else
        {
            if (parsedNumber < MinValue || parsedNumber > MaxValue)
            {
                SetCurrentNumberExternal(CurrentNumber);
            }
        }
    }


    public void OnSelect(BaseEventData eventData)
    {
    }

    private void SetCurrentNumber(int number)
    {
        CurrentNumber           = number;
        TextToPreview.text = CurrentNumber.ToString();
        InputFieldBGImage.color = OkColor;
        OnValueChanged.Invoke(number);
    }


    public void SetCurrentNumberExternal(int number)
    {
        InputField.text = number.ToString();
    }

    private void SetCurrentNumberInternal(int number)
    {
        SetCurrentNumber(number);
    }

    private void Awake()
    {
        InputField.onValueChanged.AddListener(OnInputValueChanged);
        // Integer validation still allows text such as "" or "-", and digits beyond the int range;
        // int.TryParse rejects these.
        InputField.characterValidation = InputField.CharacterValidation.Integer;
        SetCurrentNumberExternal(CurrentNumber);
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

    private void OnInputValueChanged(string numberText)
    {
        try
        {
            if (int.TryParse(numberText, out int numberResult))
            {
                // Example: with MinValue 1, "0" parses but is out of range, so only the background
                // changes.
                if (numberResult < MinValue || numberResult > MaxValue)
                {
                    InputFieldBGImage.color = NotOkColor;
                }
                else
                {
                    SetCurrentNumberInternal(numberResult);
                }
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
