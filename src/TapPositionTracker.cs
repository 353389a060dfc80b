/*
 * Keeps a saved running tally of taps on the left versus right half of the screen during early
 * levels. Start loads the tally, subscribes to tap-down events and sets the level cutoff. Each
 * counted tap then moves the tally by one and saves it at once.
 */
using UnityEngine;

public class TapPositionTracker : MonoBehaviour
{
    public static TapPositionTracker Instance;

    // Data
    private int _maxLevelIndexToTrack;
    private const string PPKey_TapHalfDifference = "PPKey_TapHalfDifference";
    [Header("<0 left, >0 right, Rclick -> ClearPP to reset")]
    public int CurrentTapHalfDifference;

    [ContextMenu("ClearPP")]
    void ClearPP()
    {
        // Removes the saved value and zeroes the in-memory one, so tracking restarts from zero.
        PlayerPrefs.DeleteKey(PPKey_TapHalfDifference);
        CurrentTapHalfDifference = 0;
    }

    // Unity methods
    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        LoadToCurrentDifference();
        GameplayManager.Instance.ModifyingMeshController.OnTapDown.AddListener(OnTapDown);

        // Only taps on levels with index below this count are tracked.
        _maxLevelIndexToTrack = GameplayManager.Instance.SpikeSphereController.LevelsPerSpikeSphereData;
    }

    void OnTapDown(Vector2 pos)
    {
        if (GameplayManager.Instance.CurrentLevelIndex < _maxLevelIndexToTrack)
        {
            // For example, on a 1080-pixel-wide screen a tap at x=300 is left of 540 and subtracts
            // one. A tap exactly at the midpoint counts as right.
            CurrentTapHalfDifference += pos.x < Screen.width * 0.5f ? -1 : 1;
            SaveCurrentDifference();
        }
    }

    void LoadToCurrentDifference()
    {
        CurrentTapHalfDifference = PlayerPrefs.GetInt(PPKey_TapHalfDifference, 0);
    }

    void SaveCurrentDifference()
    {
        PlayerPrefs.SetInt(PPKey_TapHalfDifference, CurrentTapHalfDifference);
    }
}
