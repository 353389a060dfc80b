/*
 * Reporting component whose Init only logs an error; Start calls Init only when IsSelfInitializing
 * is set, and the four progression report methods are empty.
 */
using UnityEngine.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class GameAnalyticsBridge : MonoBehaviour
{
    public bool IsSelfInitializing = false;

    private void Start()
    {
        if (IsSelfInitializing)
        {
            Init();
        }
    }

    public void Init()
    {
        Debug.LogError("EXO_GA not added to debug symbols", gameObject);
    }

    public void ReportProgressionStart()
    {
    }

    public void ReportProgressionStartLevel(int levelIndex)
    {
    }

    public void ReportProgressionWinLevel(int levelIndex)
    {
    }

    public void ReportProgressionLoseLevel(int levelIndex)
    {
    }
}
