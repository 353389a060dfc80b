/*
 * UI test component: ChangeLevel shows a slider value rounded to an integer, LogAchievedLevel
 * passes the rounded slider value as number and text to an empty method, and LogTutorialCompleted
 * only logs an error.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestFacebookEvents : MonoBehaviour
{
    public Text LevelText;
    public Slider LevelSlider;

    public void ChangeLevel(float value)
    {
        LevelText.text = Mathf.RoundToInt(value).ToString();
	}

    public void LogAchievedLevel()
    {
        var value = Mathf.RoundToInt(LevelSlider.value);
        LogAchievedLevelEvent(value, value.ToString());
	}

    public void LogAchievedLevelEvent(int valueToSum, string level)
    {
    }

    public void LogTutorialCompleted()
    {
        Debug.LogError("EXO_FB not added to debug symbols");
    }
}
