/*
 * UI test hook that rounds LevelSlider's value to a level and passes it to an overload that only
 * logs an error.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestGAEvents : MonoBehaviour
{
    public Slider LevelSlider;

    public void LogLevelFail()
    {
        LogLevelFail(Mathf.RoundToInt(LevelSlider.value));
    }

    public void LogLevelFail(int level)
    {
        Debug.LogError("EXO_GA not added to debug symbols");
    }
}
