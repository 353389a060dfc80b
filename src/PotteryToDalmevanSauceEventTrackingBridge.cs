/*
 * Relays gameplay lifecycle events to analytics tracking. Start subscribes to the manager's
 * session, start, won and game-over events. The start, won and game-over handlers notify the
 * tracking class, then send a named custom event tagged with the level. The session handler does
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class PotteryToDalmevanSauceEventTrackingBridge : MonoBehaviour
{
    private void Start()
    {
        GameplayManager.Instance.OnSessionStart.AddListener(OnSessionStart);
        GameplayManager.Instance.OnGameOver.AddListener(OnGameOverListener);
        GameplayManager.Instance.OnGameStart.AddListener(OnGameStartListener);
        GameplayManager.Instance.OnGameWon.AddListener(OnGameWonListener);
    }
    
    #region Listeners

    void OnGameStartListener(int currentLevelIndex)
    {
        DalmevanSauce.OnGameStarted();

        // Level_id is one-based: level index 0 is reported as 1.
        var eventObj = new Dictionary<string, object>
        {
            ["Level_id"] = currentLevelIndex+1
        };
        
        DalmevanSauce.TrackCustomEvent("Start", eventObj);
    }

    void OnGameWonListener(int currentLevelIndex)
    {
        // Reports a successful finish together with the score held by ScoreManager at the moment
        // of winning.
        DalmevanSauce.OnGameFinished(true,ScoreManager.Instance.CurrentScore);
        
        
        var eventObj = new Dictionary<string, object>
        {
            ["Level_id"] = currentLevelIndex+1
        };
        
        DalmevanSauce.TrackCustomEvent("Complete", eventObj);
    }

    void OnSessionStart()
    {
        
    }
    
    void OnGameOverListener(int currentLevelIndex)
    {
        // Reports an unsuccessful finish with the current score before sending the Fail event.
        DalmevanSauce.OnGameFinished(false, ScoreManager.Instance.CurrentScore);

        var eventObj = new Dictionary<string, object>
        {
            ["Level_id"] = currentLevelIndex+1
        };
        
        DalmevanSauce.TrackCustomEvent("Fail", eventObj);

    }

    #endregion
    
}
