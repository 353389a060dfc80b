/*
 * Links two UI sliders to a VibrationManager's continuous vibration mode and delay, and shows each
 * current value in a label.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;

public class TestVibrationManagerUI : MonoBehaviour
{
    public Text ModeText;
    public Slider ModeSlider;
    public HapticTypes Mode = HapticTypes.LightImpact;

    public VibrationManager VibrationManager;

    public Text ModeDelayText;
    public Slider ModeDelaySlider;

    private void Start()
    {
        ModeSlider.onValueChanged.AddListener(OnModeSliderChanged);
        ModeDelaySlider.onValueChanged.AddListener(OnModeDelaySliderChanged);

        // Applying the starting slider values makes the labels and the manager match before the
        // user moves anything.
        OnModeSliderChanged(ModeSlider.value);
        OnModeDelaySliderChanged(ModeDelaySlider.value);
    }

    void OnModeSliderChanged(float value)
    {
        // The slider value is rounded to the nearest integer and cast to HapticTypes, so 2.4
        // selects enum value 2.
        int modeIndex = Mathf.RoundToInt(value);
        Mode = (HapticTypes) modeIndex;
        ModeText.text = Mode.ToString();

        VibrationManager.ContinuousVibrationMode = Mode;
    }

    void OnModeDelaySliderChanged(float value)
    {
        // The label shows two decimals, so 1.237 displays as "1.24".
        ModeDelayText.text = value.ToString("0.00");

        VibrationManager.ContinuousVibrationDelay = value;
    }
}
