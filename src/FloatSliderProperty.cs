/*
 * Binds a slider, a value label and a reset button to one float and raises OnCurrentValueChanged
 * with each new value. Slider moves and reset clicks both go through the slider's own change event
 * into ChangeValueInternal.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FloatSliderProperty : MonoBehaviour
{
    public Slider Slider;
    public Button ResetButton;
    public Text ValueText;
    public float CurrentValue;
    public float ResetValue;
    public string Format = "0";
    public SafeEvent<float> OnCurrentValueChanged = new SafeEvent<float>();

    private void Awake()
    {
        Slider.onValueChanged.AddListener(OnSliderValueChanged);
        ResetButton.onClick.AddListener(OnResetValue);
    }

    public void Apply(float resetValue, float currentValue)
    {
        ResetValue   = resetValue;
        CurrentValue = currentValue;
        ChangeValueExternal(CurrentValue);
        // Called directly as well, so the label and event update even when the slider already held
        // this value; when the value does change, the event may fire twice.
        ChangeValueInternal(CurrentValue);
    }

    public void ChangeValueExternal(float value)
    {
        Slider.value = value;
    }

    private void OnResetValue()
    {
        ChangeValueExternal(ResetValue);
    }

    private void OnSliderValueChanged(float value)
    {
        ChangeValueInternal(value);
    }

    private void ChangeValueInternal(float  value)
    {
        CurrentValue = value;
        ValueText.text   = CurrentValue.ToString(Format);
        OnCurrentValueChanged.Invoke(CurrentValue);
    }
}
