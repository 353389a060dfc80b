/*
 * Keeps the running score, a display score that lags behind it, and the best score stored in
 * PlayerPrefs. While clay deformation runs, ScoringCRT adds points on a timer and raises
 * OnScoreAdded with the finger position for floating texts. DisplayScore steps toward CurrentScore
 * each time a counted display is destroyed and snaps to it at game over or win, where the best
 * score is updated and the new-record flag is raised. The score resets to zero only when a level
 * is set up after a loss without keepScore.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
public class ScoreManager : MonoBehaviour
{
    private static ScoreManager _instance;

    public static ScoreManager Instance
    {
        get
        {
            // Found once by scene search and cached; stays null while no ScoreManager exists.
            if (_instance == null)
            {
                _instance = FindObjectOfType<ScoreManager>();
            }
            return _instance;
        }
    }

    private const string PPKey_MaxScore = "PPKey_MaxScore";

    public int MaxScore = 0;
    public int CurrentScore = 0;
    /// <summary>
    /// The value shown on screen; it trails CurrentScore until RefreshScoreSingleUpdate steps it or
    /// RefreshScoreTotal snaps it.
    /// </summary>
    public int DisplayScore = 0;
    public int ScoreOnLevelCompletePerLifeStar = 10;

    [Header("Active Displays")]
    public int CurrentlyActiveDisplays = 0;

    [Header("Runtime - current state")]
    public bool IsScoringAllowed = true;
    public bool IsSpawningFloatingTextAllowed = true;

    public SafeEvent<int> OnCurrentScoreChanged = new SafeEvent<int>();
    public SafeEvent<int> OnMaxScoreChanged = new SafeEvent<int>();
    public SafeEvent<bool> OnNewRecordReached = new SafeEvent<bool>();
    public SafeEvent<int, Vector2> OnScoreAdded = new SafeEvent<int, Vector2>();

    public SafeEvent<int> OnDisplayScoreChanged = new SafeEvent<int>();

    [Header("Settings")]
    public float MinTimeBeforeFirstScore = .1f;
    public float DelayBetweenScores = .25f;
    public int ScoreAmountPerDelay = 1;

    [Header("Debug")]
    public int DebugAddScoreAmount = 10;

    public void ChangeDisplayCount(bool shouldAdd)
    {
        int oldValue = CurrentlyActiveDisplays;

        CurrentlyActiveDisplays += shouldAdd ? 1 : -1;

        OnCurrentlyActiveDisplaysChanged.Invoke(oldValue, CurrentlyActiveDisplays);
    }

    public SafeEvent<int, int> OnCurrentlyActiveDisplaysChanged = new SafeEvent<int, int>();

    public void ResetMaxScore()
    {
        MaxScore = 0;
        PlayerPrefs.SetInt(PPKey_MaxScore, MaxScore);
    }

    private void LoadMaxScore()
    {
        MaxScore = PlayerPrefs.GetInt(PPKey_MaxScore, 0);

        OnMaxScoreChanged.Invoke(MaxScore);
    }

    private void UpdateAndSaveMaxScore()
    {
        // Strictly greater, so equalling the best score is neither saved nor reported as a record.
        if (CurrentScore > MaxScore)
        {
            MaxScore = CurrentScore;

            PlayerPrefs.SetInt(PPKey_MaxScore, MaxScore);

            OnMaxScoreChanged.Invoke(MaxScore);
        }
    }

    public void RefreshScoreSingleUpdate()
    {
        if (DisplayScore < CurrentScore)
        {
            // Moves by one scoring step. Example with ScoreAmountPerDelay 1 and score factor 2:
            // each destroyed "+2" text raises the shown score by 2.
            DisplayScore += ScoreAmountPerDelay * GameplayManager.Instance.CurrentScoreFactor;
        }

        OnDisplayScoreChanged.Invoke(DisplayScore);
    }

    public void RefreshScoreTotal()
    {
        DisplayScore = CurrentScore;

        OnDisplayScoreChanged.Invoke(DisplayScore);
    }

    public void AddToCurrentScore(int addValue, bool shouldSpawnFloatingText, Vector2 floatingPosition)
    {
        if (!IsScoringAllowed)
        {
            return;
        }

        // Floating texts appear only for positive amounts when requested; the score itself is
        // still added.
        if (addValue > 0 && shouldSpawnFloatingText)
        {
            OnScoreAdded.Invoke(addValue, floatingPosition);
        }

        AddToCurrentScore(addValue);
    }

    public void AddToCurrentScore(int addValue)
    {
        SetCurrentScore(CurrentScore + addValue);
    }

    public void SetCurrentScore(int newValue)
    {
        CurrentScore = newValue;

        OnCurrentScoreChanged.Invoke(CurrentScore);
    }

    // Start is called before the first frame update
    void Start()
    {
        LoadMaxScore();

        GameplayManager.Instance.OnSetupGameplayDone.AddListener(OnSetupGameplayDone);

        GameplayManager.Instance.OnGameOver.AddListener(OnGameOver);
        GameplayManager.Instance.OnGameWon.AddListener(OnGameWon);

        GameplayManager.Instance.OnClayDeformationStart.AddListener(StartClayDeformationLoop);
        GameplayManager.Instance.OnClayDeformationEnd.AddListener(EndClayDeformationLoop);
    }

    private void StartClayDeformationLoop()
    {
        // Started and stopped by name so EndClayDeformationLoop can stop it.
        StartCoroutine("ScoringCRT");
    }

    private IEnumerator ScoringCRT()
    {
        yield return new WaitForSeconds(MinTimeBeforeFirstScore);

        // The first points come MinTimeBeforeFirstScore after deformation starts, then every
        // DelayBetweenScores until the loop is stopped.
        AddToCurrentScore(ScoreAmountPerDelay * GameplayManager.Instance.CurrentScoreFactor, true, GameplayManager.Instance.GetFingerVectorScreenSpace(CrossMobileInputUtilities.GetFirstMouseTouchPosition));

        var wfs = new WaitForSeconds(DelayBetweenScores);
        while (true)
        {
            yield return wfs;

            AddToCurrentScore(ScoreAmountPerDelay * GameplayManager.Instance.CurrentScoreFactor, true, GameplayManager.Instance.GetFingerVectorScreenSpace(CrossMobileInputUtilities.GetFirstMouseTouchPosition));
        }
    }

    private void EndClayDeformationLoop()
    {
        StopCoroutine("ScoringCRT");
    }


    private void AddScorePerLevelOver()
    {
        if (!IsScoringAllowed)
        {
            return;
        }

        // Example: 10 points per life with 3 lives left adds 30, without a floating text.
        AddToCurrentScore(ScoreOnLevelCompletePerLifeStar * GameplayManager.Instance.CurrentLives);
    }

    private void OnGameWon(int levelIndex)
    {
        if (!IsScoringAllowed)
        {
            return;
        }

        AddScorePerLevelOver();

        // The old best is kept to tell whether UpdateAndSaveMaxScore raised it, which decides the
        // new-record flag.
        int previousMaxScore = MaxScore;

        UpdateAndSaveMaxScore();

        if (previousMaxScore < MaxScore)
        {
            OnNewRecordReached.Invoke(true);
        }
        else
        {
            OnNewRecordReached.Invoke(false);
        }

        // Snaps the shown score to the final value so the end screens do not wait for the
        // per-display steps.
        RefreshScoreTotal();
    }

    private void OnGameOver(int levelIndex)
    {
        if (!IsScoringAllowed)
        {
            return;
        }

        int previousMaxScore = MaxScore;

        UpdateAndSaveMaxScore();

        if (previousMaxScore < MaxScore)
        {
            OnNewRecordReached.Invoke(true);
        }
        else
        {
            OnNewRecordReached.Invoke(false);
        }

        RefreshScoreTotal();
    }

    private void OnSetupGameplayDone(bool didWin, bool keepScore)
    {
        // After a win, or when keepScore is set, the score carries into the next level.
        if (!didWin && !keepScore)
        {
            //reset
            SetCurrentScore(0);
            RefreshScoreTotal();
        }
    }
}
