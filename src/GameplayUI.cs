/*
 * Drives the in-game HUD from events raised by the gameplay, game state and score singletons, all
 * subscribed in Start. Level changes set the localized prefix and number on the gameplay and
 * game-over labels and recolour the stage markers, progress events move a slider and percent
 * label, and lives events tint the life icons. Score events update every score label, spawn
 * floating "+N" texts that fly from the finger toward the score, and pulse the gameplay score
 * through ScaleUpCRT. Difference and perfect events spawn localized praise words in the screen
 * middle, but not during the tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class GameplayUI : MonoBehaviour
{
    public static GameplayUI Instance;
    public Text LevelText;
    public Text LevelPrefixText;
    public Text LevelTextGameOver;
    public Text LevelPrefixTextGameOver;
    public Slider ProgressSlider;
    public Text ProgressText;


    [Header("Dynamic Text Keys")]
    public string PrefixTextLevelKey = "UI_gameplay_level";
    public string PrefixTextBonusLevelKey = "UI_gameplay_bonuslevel_title";

    [Header("Floating Text")]
    public List<string> FloatingTextValues = new List<string> { "Perfect!" };
    public string FloatingTextValuePerfect = "UI_gameplay_perfect";
    /// <summary>
    /// Index of the entry GetFloatingTextValue returns next; it wraps round-robin over
    /// FloatingTextValues.
    /// </summary>
    public int CurrentFloatingTextValueIndex = 0;
    public GameObject FloatingTextWordPrefab;
    public RectTransform FloatingTextScreenMiddleRoot;

    [ContextMenu("Reset Floaing Text Keys")]
    private void ResetFloatingTextKeys()
    {
        FloatingTextValues = new List<string> { "UI_gameplay_awesome", "UI_gameplay_great", "UI_gameplay_cool", "UI_gameplay_nice" };
    }

    [Header("Lives")]
    public GameObject LivesGameObject;
    public List<Image> LivesImageList = new List<Image>();
    public Color LifeLostColor = Color.red;
    public Color LifeNormalColor = Color.white;

    [Header("Tap Hold")]
    public TapHoldUI TapHoldUI;

    [Header("High Score Menu")]
    public Text HighScoreMenuText;

    [Header("High Score Game Over")]
    public Text HighScoreGameOver;
    public Text CurrentScoreGameOver;
    public Text HighScoreGameWon;
    public Text CurrentScoreGameWon;

    /// <summary>
    /// Nodes before the level's slot are filled and the slot itself gets the selected background.
    /// Example with 5 nodes and level 7: slot 2, so nodes 0 and 1 are filled, node 2 is selected,
    /// and passing isThisActive fills node 2 as well.
    /// </summary>
    public void SetLevelAreaNodesToLevelIndex(int level, bool isThisActive)
    {
        // The modulo makes the markers repeat every LevelAreaNodeList.Count levels, so the list
        // must not be empty.
        int currentIndex = level % LevelAreaNodeList.Count;
        for (int i = 0; i < LevelAreaNodeList.Count; i++)
        {
            if (i < currentIndex)
            {
                LevelAreaNodeList[i].SetFillActive(true);
            }
            else
            {
                LevelAreaNodeList[i].SetFillActive(false);
            }

            LevelAreaNodeList[i].SetBGSelected(i == currentIndex);
        }

        // True only from OnGameWon, so the slot of the level just passed also shows as filled.
        if (isThisActive)
        {
            LevelAreaNodeList[currentIndex].SetFillActive(true);
        }
    }

    [Header("Current Score Gameplay")]
    public Text CurrentScoreGameplay;
    /// <summary>
    /// Cached in Start; _scaleCurrentScoreGameplay is the rest scale that ScaleUpCRT multiplies by
    /// ScaleCurve.
    /// </summary>
    private RectTransform _transformCurrentScoreGameplay;
    private Vector3 _scaleCurrentScoreGameplay;
    public bool UseScale = false;
    public float ScaleTime = 0.25f;
    public AnimationCurve ScaleCurve = new AnimationCurve();
    public float DelayAfterLastEntryBeforeScaleDown = 1f;

    [Header("Record")]
    public GameObject NewRecordGameOver;
    public GameObject NewRecordGameWon;

    [Header("Score Prefabs")]
    public GameObject ScoreFloatingTextWordPrefab;
    public RectTransform ScoreFloatingTextTargetTransform;
    public Vector3 ScoreFloatingTextOffsetEnd = Vector3.zero;
    public Vector3 ScoreFloatingTextOffsetStart = Vector3.zero;

    [Header("Level Stages")]
    public GameObject LevelDotsRootRootObject;
    public GameObject LevelDotsRootObject;
    public List<LevelAreaNode> LevelAreaNodeList = new List<LevelAreaNode>();

    [Header("Devops Roots")]
    public GameObject StarsLivesRootGameObject;
    public GameObject ZonesAreasRootGameObject;

    private string GetFloatingTextValue()
    {
        int index = CurrentFloatingTextValueIndex;
        // Advance before returning so the next call shows the next word; with 4 keys, index 3
        // wraps to 0.
        CurrentFloatingTextValueIndex = (CurrentFloatingTextValueIndex + 1) % FloatingTextValues.Count;

        return LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(FloatingTextValues[index], this);
    }

    public bool CanSpawnDifferenceAwesomeTexts = true;


    private void Awake()
    {
        // Set in Awake so that other objects can already use it in their Start.
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        _transformCurrentScoreGameplay = CurrentScoreGameplay.rectTransform;
        _scaleCurrentScoreGameplay = _transformCurrentScoreGameplay.localScale;

        GameplayManager.Instance.OnCurrentLevelIndexChanged.AddListener(OnLevelNumberChangedListener);
        GameplayManager.Instance.OnPerfect.AddListener(OnPerfectListener);
        GameplayManager.Instance.OnProgressSetup.AddListener(OnProgressSetupListener);
        GameplayManager.Instance.OnProgressUpdate.AddListener(OnProgressUpdateListener);
        GameplayManager.Instance.OnReportDifferenceAchieved.AddListener(OnReportDifferenceAchievedListener);

        GameplayManager.Instance.OnLivesChanged.AddListener(OnLivesChanged);

        GameLogic.Instance.OnStateChanged.AddListener(OnGameStateChanged);

        // Reading MaxScore here and also subscribing to OnMaxScoreChanged shows the loaded best
        // score whichever Start runs first, this one or ScoreManager's.
        OnMaxScoreChanged(ScoreManager.Instance.MaxScore);

        ScoreManager.Instance.OnDisplayScoreChanged.AddListener(OnDisplayScoreChanged);
        ScoreManager.Instance.OnMaxScoreChanged.AddListener(OnMaxScoreChanged);
        ScoreManager.Instance.OnNewRecordReached.AddListener(OnNewRecordReached);

        ScoreManager.Instance.OnScoreAdded.AddListener(OnScoreAdded);

        ScoreManager.Instance.OnCurrentlyActiveDisplaysChanged.AddListener(OnCurrentlyActiveDisplaysChangedListener);

        GameplayManager.Instance.OnGameWon.AddListener(OnGameWon);
    }

    private void OnGameWon(int passedLevelIndex)
    {
        SetLevelAreaNodesToLevelIndex(passedLevelIndex, true);
    }

    private void OnScoreAdded(int scoreAmount, Vector2 pos)
    {
        // The Vector2 finger position becomes the start of a "+N" text that flies to
        // ScoreFloatingTextTargetTransform.
        SpawnFloatingText("+" + scoreAmount.ToString(), FloatingTextScreenMiddleRoot, ScoreFloatingTextWordPrefab, pos);
    }

    private void OnNewRecordReached(bool isNewRecordReached)
    {
        NewRecordGameOver.SetActive(isNewRecordReached);
        NewRecordGameWon.SetActive(isNewRecordReached);
    }

    private void OnDisplayScoreChanged(int newScore)
    {
        string scoreString = newScore.ToString();

        CurrentScoreGameplay.text = scoreString;

        CurrentScoreGameOver.text = scoreString;
        CurrentScoreGameWon.text = scoreString;

        // A zero score, as after a reset, updates the labels without a pulse.
        if (newScore > 0)
        {
            // Started by name so this StopCoroutine can find and restart a pulse already running.
            StopCoroutine("ScaleUpCRT");
            StartCoroutine("ScaleUpCRT");
        }
    }

    private void OnCurrentlyActiveDisplaysChangedListener(int oldCount, int newCount)
    {
    }

    /// <summary>
    /// Progress of the pulse as a fraction of ScaleTime: positive while scaling up, negative while
    /// scaling down; ScaleUpCRT uses it to resume from the current size.
    /// </summary>
    private float tCurrent = 0f;

    private IEnumerator ScaleUpCRT()
    {
        float t = 0f;
        // Restarted mid scale-down, the pulse resumes at the same curve point. Example: tCurrent
        // -0.3 means the curve is at 0.7, so tCurrent becomes 0.7 and t starts at 0.7 * ScaleTime.
        if (tCurrent < 0f)
        {
            tCurrent = 1f + tCurrent;
            t = tCurrent * ScaleTime;
        }
        else if (tCurrent > 0f)
        {
            // Restarted during the scale-up, it continues from where it was; if the scale-up
            // already finished, t is at least ScaleTime and the loop is skipped.
            t = tCurrent * ScaleTime;
        }

        while (t < ScaleTime)
        {
            _transformCurrentScoreGameplay.localScale = _scaleCurrentScoreGameplay * ScaleCurve.Evaluate(t / ScaleTime);

            t += Time.deltaTime;

            tCurrent = t / ScaleTime;

            yield return null;
        }

        // The last frame can stop short of the curve end, so the full size is set explicitly.
        _transformCurrentScoreGameplay.localScale = _scaleCurrentScoreGameplay * ScaleCurve.Evaluate(1f);

        //Wait some time before scaling down again
        yield return new WaitForSeconds(DelayAfterLastEntryBeforeScaleDown);

        // Stays enlarged while ScoreManager still counts active score displays, such as "+N" texts
        // in flight.
        while (ScoreManager.Instance.CurrentlyActiveDisplays > 0)
        {
            yield return null;
        }

        t = 0f;
        while (t < ScaleTime)
        {
            _transformCurrentScoreGameplay.localScale = _scaleCurrentScoreGameplay * ScaleCurve.Evaluate(1f - t / ScaleTime);

            t += Time.deltaTime;

            tCurrent = -t / ScaleTime;

            yield return null;
        }

        // Sets the rest size from the curve start, since the loop can end before t reaches
        // ScaleTime.
        _transformCurrentScoreGameplay.localScale = _scaleCurrentScoreGameplay * ScaleCurve.Evaluate(0f);
    }

    private void OnMaxScoreChanged(int maxScore)
    {
        HighScoreMenuText.text = maxScore.ToString();

        HighScoreGameWon.text = maxScore.ToString();
        HighScoreGameOver.text = maxScore.ToString();
    }

    private void OnGameStateChanged(State oldState, State newState)
    {
        if (newState is GameStateMenu)
        {
            LivesGameObject.SetActive(false);
            LevelDotsRootObject.SetActive(false);
        }
        else
        {
            // Every state other than the menu shows lives and stage markers; the activeSelf checks
            // skip redundant SetActive calls.
            if (!LivesGameObject.activeSelf)
            {
                LivesGameObject.SetActive(true);
            }

            if (!LevelDotsRootObject.activeSelf)
            {
                LevelDotsRootObject.SetActive(true);
            }
        }
    }

    private void OnLivesChanged(int oldLives, int newLives)
    {
        int counter = 0;
        // Counts from the end, so the last newLives images keep the normal colour. Example with 3
        // images and 2 lives: images 2 and 1 are normal, image 0 gets LifeLostColor.
        for (int i = LivesImageList.Count - 1; i >= 0; i--)
        {
            LivesImageList[i].color = counter < newLives ? LifeNormalColor : LifeLostColor;

            counter++;
        }
    }

    private void OnProgressSetupListener(float minValue, float maxValue)
    {
        if (ProgressSlider != null)
        {
            ProgressSlider.minValue = minValue;
            ProgressSlider.maxValue = maxValue;
            // The slider starts at the minimum so the forward-only check in
            // OnProgressUpdateListener accepts the first real update.
            ProgressSlider.value = minValue;
        }

        if (ProgressText != null)
        {
            // Values are fractions shown as floored percent: 0.456 shows "45%".
            ProgressText.text = Mathf.FloorToInt(minValue * 100) + "%";
        }
    }

    private void OnProgressUpdateListener(float currentValue, float maxValue)
    {
        // The slider only moves forward; a lower value is ignored and the label is not updated
        // either, as it is when no slider is assigned.
        if (ProgressSlider != null && currentValue > ProgressSlider.value)
        {
            ProgressSlider.value = currentValue;

            if (ProgressText != null)
            {
                ProgressText.text = Mathf.FloorToInt(currentValue * 100) + "%";
            }
        }
    }

    private void OnReportDifferenceAchievedListener()
    {
        // Praise words appear only when enabled by CanSpawnDifferenceAwesomeTexts and outside the
        // tutorial.
        if (CanSpawnDifferenceAwesomeTexts && !GameplayManager.Instance.IsPlayingTutorial)
        {
            SpawnFloatingText(GetFloatingTextValue(), FloatingTextScreenMiddleRoot);
        }
    }

    public void OnPerfectListener()
    {
        if (!GameplayManager.Instance.IsPlayingTutorial)
        {
            SpawnFloatingText(LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(FloatingTextValuePerfect, this), FloatingTextScreenMiddleRoot);
        }
    }

    public void SpawnFloatingText(string text, RectTransform root, GameObject overridePrefab = null)
    {
        GameObject usedPrefab = FloatingTextWordPrefab;
        if (overridePrefab != null)
        {
            usedPrefab = overridePrefab;
        }

        GameObject word = Instantiate(usedPrefab, root.anchoredPosition, Quaternion.identity, root);

        FloatingText floatingText = word.GetComponent<FloatingText>();
        // Whatever position the instance got, it is moved to the root's local origin so the word
        // appears at the root.
        floatingText.GetComponent<RectTransform>().localPosition = Vector3.zero;

        floatingText.Text.text = text;

        // Enabled only after its text is assigned.
        floatingText.enabled = true;
    }

    public void SpawnFloatingText(string text, RectTransform root, GameObject overridePrefab, Vector3 startPos)
    {
        GameObject usedPrefab = FloatingTextWordPrefab;
        if (overridePrefab != null)
        {
            usedPrefab = overridePrefab;
        }

        // Here the start position is kept, offset by ScoreFloatingTextOffsetStart, and parented to
        // the root.
        GameObject word = Instantiate(usedPrefab, startPos + ScoreFloatingTextOffsetStart, Quaternion.identity, root);

        FloatingText floatingText = word.GetComponent<FloatingText>();

        floatingText.Text.text = text;

        floatingText.ShouldOverrideEndPosition = true;
        // The end point is the score label's world position plus ScoreFloatingTextOffsetEnd, so
        // the text flies toward the score.
        floatingText.OverrideEndPosition = ScoreFloatingTextTargetTransform.position + ScoreFloatingTextOffsetEnd;

        floatingText.enabled = true;
    }

    private void OnLevelNumberChangedListener(int level)
    {
        if (GameplayManager.Instance.IsBonusLevel)
        {
            string prefix = LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(PrefixTextBonusLevelKey, this);

            LevelPrefixText.text = prefix;
            LevelPrefixTextGameOver.text = prefix;

            // Level is zero-based; bonus levels show a count of bonus levels by integer division.
            // Example with BonusLevelMod 5 and level 9: (9 + 1) / 5 shows "2".
            string levelNumber = ((level + 1) / GameplayManager.Instance.BonusLevelMod).ToString();

            LevelText.text = levelNumber;
            LevelTextGameOver.text = levelNumber;
        }
        else
        {
            string prefix = LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(PrefixTextLevelKey, this);

            LevelPrefixText.text = prefix;
            LevelPrefixTextGameOver.text = prefix;

            string levelNumber = (level + 1).ToString();

            LevelText.text = levelNumber;
            LevelTextGameOver.text = levelNumber;
        }

        // Marks the new level's slot as current without filling it; OnGameWon fills it later.
        SetLevelAreaNodesToLevelIndex(level, false);
    }
}
