/*
 * Forwards gameplay events to the assigned GameAnalyticsBridge. Start subscribes to the gameplay
 * manager's session start, game start, game won and game over events; each game listener passes
 * its level index to the matching start, win or lose report method, while session start reports a
 * plain progression start.
 */
using UnityEngine;

public class PotteryToGameAnalyticsBridge : MonoBehaviour
{
    public GameAnalyticsBridge GameAnalyticsBridge;
    private void Start()
    {
        GameplayManager.Instance.OnSessionStart.AddListener(OnSessionStart);
        GameplayManager.Instance.OnGameOver.AddListener(OnGameOverListener);
        GameplayManager.Instance.OnGameStart.AddListener(OnGameStartListener);
        GameplayManager.Instance.OnGameWon.AddListener(OnGameWonListener);        
    }

    private void OnGameStartListener(int currentLevelIndex)
    {
        GameAnalyticsBridge.ReportProgressionStartLevel(currentLevelIndex);
    }

    private void OnGameWonListener(int currentLevelIndex)
    {
        GameAnalyticsBridge.ReportProgressionWinLevel(currentLevelIndex);
    }

    private void OnSessionStart()
    {
        GameAnalyticsBridge.ReportProgressionStart();
    }

    private void OnGameOverListener(int currentLevelIndex)
    {
        GameAnalyticsBridge.ReportProgressionLoseLevel(currentLevelIndex);
    }
}
