/*
 * Runs one level of the clay-carving game and reports its outcome through events. SetupGameplay
 * chooses the level index (tutorial, one-shot override, next level or replay) and raises the setup
 * events. GameStart then starts the GameplayCheckProgress coroutine. That coroutine builds the
 * target shape, applies it to the reference meshes, and polls the player's deformed mesh every
 * CheckWinConditionDelay seconds. Polling ends when enough rings lie inside the target, when a dev
 * override fires, or when lives reach zero and SetNewLives stops it. The level index, the tutorial
 * flag and the target curve are kept in PlayerPrefs, so a replay rebuilds the same shape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;


public class GameplayManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; the Instance getter searches the scene only while this is still null.
    /// </summary>
    private static GameplayManager _instance;
    [Header("Edit-Time References")]
    public GameObject RootObjectToActivate;
    public SafeEvent<int> OnGameStart = new SafeEvent<int>();
    public SafeEvent<int> OnGameOver = new SafeEvent<int>();
    public SafeEvent OnPreGameOver = new SafeEvent();
    public SafeEvent OnPostGameOver = new SafeEvent();
    public SafeEvent<int> OnGameWon = new SafeEvent<int>();
    public SafeEvent OnPreGameWon = new SafeEvent();
    public SafeEvent OnPostGameWon = new SafeEvent();
    public SafeEvent OnSessionStart = new SafeEvent();

    /// <summary>
    /// Raised by SetGameWon only when the round ended with no life lost.
    /// </summary>
    public SafeEvent OnPerfect = new SafeEvent();
    public SafeEvent<bool> OnGameWonExtra = new SafeEvent<bool>();
    /// <summary>
    /// Passes whether the previous round was won, then keepScore.
    /// </summary>
    public SafeEvent<bool, bool> OnSetupGameplayDone = new SafeEvent<bool, bool>();
    public SafeEvent<int> OnCurrentLevelIndexChanged = new SafeEvent<int>();
    /// <summary>
    /// Progress events pass the progress in the 0..1 range, then a maximum of 1.
    /// </summary>
    public SafeEvent<float, float> OnProgressSetup = new SafeEvent<float, float>();
    public SafeEvent<float, float> OnProgressUpdate = new SafeEvent<float, float>();
    public SafeEvent OnReportDifferenceAchieved = new SafeEvent();

    //Lives
    public int InitialLives = 3;
    /// <summary>
    /// Passes the previous lives, then the new lives.
    /// </summary>
    public SafeEvent<int, int> OnLivesChanged = new SafeEvent<int, int>();
    public int CurrentLives;

    [Header("Setup")]
    public SafeEvent<int> OnObstacleSetup = new SafeEvent<int>();
    public SafeEvent OnObstacleClear = new SafeEvent();

    [Header("Edit-Time Scale References")]
    public List<Transform> TransformsToScaleList = new List<Transform>();
    /// <summary>
    /// SetRandomScale picks one entry as the height multiplier for TransformsToScaleList.
    /// </summary>
    public List<float> AcceptableScaleList = new List<float> { 0.75f, 0.8f, 0.85f, 0.9f, 0.95f, 1.0f };
    /// <summary>
    /// Filled once with the original Y scales and matched by index to TransformsToScaleList, so
    /// that list must keep its length after caching.
    /// </summary>
    public List<float> CachedYScales = new List<float>();
    /// <summary>
    /// Seed for the next scale pick. Each call replaces it with a value drawn from it, so the
    /// scales follow a repeatable sequence.
    /// </summary>
    public int RandomSeedForScales;
    public float CurrentActiveScale = 1f;

    [Header("Gameplay References")]
    public Camera Camera;
    public MeshController ModifyingMeshController;
    public MeshDeform ReferenceCylinderMeshDeform;
    public List<MeshFilter> ReferenceMeshFilterList = new List<MeshFilter>();
    public MeshCollider ReferenceMeshCollider;
    public MeshRenderer ReferenceMeshRenderer;

    public bool UseWall;
    public MeshWall CurrentMeshWall;

    public LineRenderer BGLineRenderer;
    public MeshRenderer PotteryWheelRenderer;
    public SpikeSphereController SpikeSphereController;


    [Header("Gameplay Win Conditions")]
    public bool UseRelativeMaxDifferences = true;
    /// <summary>
    /// With UseRelativeMaxDifferences this is a multiplier of the starting difference, e.g. 2 × 10
    /// = 20; otherwise it is used as an absolute value.
    /// </summary>
    public float MaxDistanceDifference = 2f;
    /// <summary>
    /// Seconds between polls of the win check.
    /// </summary>
    public float CheckWinConditionDelay = 0.4f;
    /// <summary>
    /// Subtracted from the target surface size; the result is only stored in DebugAllowedModelSize.
    /// </summary>
    public float AllowedDrillOffsetInUnits = 1f;

    [Header("Progress Reporting")]
    public List<float> DifferencePercentagesToReport = new List<float> { 0.75f, 0.5f, 0.25f };

    [Header("Events")]
    public UnityEvent OnClayDeformationStart = new UnityEvent();
    public UnityEvent OnClayDeformationEnd = new UnityEvent();


    [Header("Finger Offset")]
    public float MaxXOffsetToInsideUnits = 0.5f;
    public bool UseOffsetCurve;
    public AnimationCurve OffsetCurve;

    //Level
    private const string PPKey_CurrentLevel = "PPKey_CurrentLevel";
    /// <summary>
    /// The target curve is stored as "time;value;time;value…" using invariant-culture numbers.
    /// </summary>
    private const string PPKey_LevelCurve = "PPKey_LevelCurve";
    /// <summary>
    /// Level index the stored curve belongs to; a different index makes the curve be regenerated.
    /// </summary>
    private const string PPKey_LevelIndexForCurve = "PPKey_LevelIndexForCurve";


    [Header("ITERATION WIN LOSE CONDITIONS")]
    //Perfect level conditions
    public float Perfect100DeltaThresholdPercentage = 0.3f;
    public float Lose100DeltaThreshold = 0.01f;

    [Header("Runtime")]
    public int CurrentLevelIndex = -1;
    /// <summary>
    /// 0 means none, 1 forces a loss, 2 forces a win; the polling loop reads it and then resets it
    /// to 0.
    /// </summary>
    public int DevGameEndOverride = 0;

    [Header("Runtime Debug")]
    public float DebugDeformingModelSize;
    public float DebugAllowedModelSize;
    public float DebugDrilledReferenceModelSize;

    public float DebugStartingDifference;
    public float DebugCurrentDifference;
    public float DebugCurrentMaxDistanceDifference;

    //NEW 3X Win Lose Condition
    [Header("Debug New 3x")]
    public float DebugNew3XPercentageOfRingsInside;
    /// <summary>
    /// Fraction of rings that must be inside the target to win; 1 means every ring.
    /// </summary>
    public float PercentageOfRingInsideToWin = 1f;

    [Header("New 3x Win Lose Conditions")]
    public float New3XPercentageSmaller = 0.97f;
    public float New3XPercentageTooDeep = 0.75f;
    public Transform DeformingBigCylinderTransform;
    /// <summary>
    /// X/Z scale applied on a win, while Y keeps CurrentActiveScale.
    /// </summary>
    public float New3XScaleWhenWin = .995f;
    public float New3XOriginalScale = 1f;
    /// <summary>
    /// Copied from isNextlevel in SetupGameplay; when true, GameplayCheckProgress rolls a new scale
    /// for levels above 0.
    /// </summary>
    private bool _didWin;

    [Header("Tutorial")]
    public bool DidPlayTutorial;
    public bool IsPlayingTutorial;
    private const string PPKey_DidPlayTutorial = "PPKey_DidPlayTutorial";
    public bool UseEntireScreehAsIgnoreArea;
    public bool IsUsingIgnoreArea;
    public Vector2 IgnoreAreaXRange = new Vector2(0f, .55f);

    [Header("Testing")]
    public int DebugNewLifeValue = 2;

    //Statics
    public static GameplayManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<GameplayManager>();
            }
            return _instance;
        }
    }

    [ContextMenu("Test Set Random Scale")]
    public void SetRandomScale()
    {
        // Cache the originals only once, so repeated calls scale from the original heights instead
        // of compounding.
        if (CachedYScales.Count == 0)
        {
            for (int i = 0; i < TransformsToScaleList.Count; i++)
            {
                CachedYScales.Add(TransformsToScaleList[i].localScale.y);
            }
        }

        //We dont want to affect our random state
        UnityEngine.Random.State prevState = UnityEngine.Random.state;
        // Seeding and then drawing the next seed advances the sequence by one step per call,
        // independent of other uses of Random.
        UnityEngine.Random.InitState(RandomSeedForScales);
        RandomSeedForScales = UnityEngine.Random.Range(0, int.MaxValue);


        // The int overload of Range excludes its maximum, so any index of the list can be picked.
        CurrentActiveScale = AcceptableScaleList[UnityEngine.Random.Range(0, AcceptableScaleList.Count)];
        for (int i = 0; i < TransformsToScaleList.Count; i++)
        {
            Transform currentTransform = TransformsToScaleList[i];
            Vector3 newVector = currentTransform.localScale;
            // Example: a cached Y of 2 with a picked scale of 0.8 gives 1.6.
            newVector.y = CachedYScales[i] * CurrentActiveScale;
            currentTransform.localScale = newVector;
        }

        UnityEngine.Random.state = prevState;
    }

    public void LoseALife()
    {
        // While this is set, lives never decrease through this method.
        if (OverridePreventLose)
        {
            return;
        }
        SetNewLives(CurrentLives - 1);
    }

    public void SetNewLives(int value)
    {
        int previousValue = CurrentLives;
        CurrentLives = value;
        OnLivesChanged.Invoke(previousValue, CurrentLives);
        // Only exactly zero ends the game; a value that goes past zero does not.
        if (CurrentLives == 0)
        {
            // Stopping by name works because GameStart starts the coroutine by the same string.
            // Doing it before GameOver keeps the poller from reaching its own ending as well.
            StopCoroutine("GameplayCheckProgress");
            GameOver();
        }
    }

    public void SetTutorialPlayerPrefs(bool value, bool all)
    {
        //To be called by TutorialManager
        PlayerPrefs.SetInt(PPKey_DidPlayTutorial, value ? 1 : 0);
        // When all is true, the per-step flags in TutorialManager are also set.
        if (all)
        {
            TutorialManager.Instance.SetPassedFlags(value);
        }
    }

    [ContextMenu("Reset Level")]
    public void ResetLevel()
    {
        // In edit mode only the saved value is reset; no index-changed event is raised.
        if (Application.isPlaying)
        {
            SetCurrentLevelIndex(0);
            PlayerPrefs.SetInt(PPKey_CurrentLevel, 0);
        }
        else
        {
            PlayerPrefs.SetInt(PPKey_CurrentLevel, 0);
        }
        ClearCurvePlayerPrefs();
    }

    [ContextMenu("Clear Curve Player Prefs")]
    public void ClearCurvePlayerPrefs()
    {
        PlayerPrefs.DeleteKey(PPKey_LevelCurve);
        PlayerPrefs.DeleteKey(PPKey_LevelIndexForCurve);
    }

    [ContextMenu("Debug Set New Lives")]
    private void DebugSetNewLives()
    {
        SetNewLives(DebugNewLifeValue);
    }

    //Bonus level

    [Header("AB Testing")]
    public float AllowedCarveTimeWithoutTakingLife = 0f;
    public bool CanUseDangerToolColoring;

    public bool OverridePreventLose = false;

    [Header("Bonus Level")]
    public int BonusLevelMod = 5;
    public int ScoreFactorOnBonusLevel = 5;

    [Header("Bonus Level Objects")]
    public GameObject GuideRootObject;
    public GameObject BackgroundRootObject;
    public List<GameObject> BonusLevelObjects = new List<GameObject>();
    public List<GameObject> NormalLevelObjects = new List<GameObject>();

    public bool IsBonusLevel { get { return IsIndexBonusLevel(CurrentLevelIndex); } }
    public bool IsIndexBonusLevel(int levelIndex)
    {
        // The 1-based level number is tested against the modulus. With 5, indices 4, 9 and 14 are
        // bonus levels. BonusLevelMod must be nonzero.
        return (levelIndex + 1) % BonusLevelMod == 0;
    }

    public int CurrentScoreFactor
    {
        get
        {
            return IsBonusLevel ? ScoreFactorOnBonusLevel : 1;
        }
    }

    public void ActivateCorrectObjectsForBonusLevel()
    {
        bool isBonusLevel = IsBonusLevel;
        for (int i = 0; i < BonusLevelObjects.Count; i++)
        {
            BonusLevelObjects[i].SetActive(isBonusLevel);
        }
        for (int i = 0; i < NormalLevelObjects.Count; i++)
        {
            NormalLevelObjects[i].SetActive(!isBonusLevel);
        }
    }

    //Level progression
    public void SetCurrentLevelIndex(int newIndex)
    {
        // Always saves and notifies, even when the index is unchanged.
        CurrentLevelIndex = newIndex;
        SaveLevelIndex(CurrentLevelIndex);
        OnCurrentLevelIndexChanged.Invoke(CurrentLevelIndex);
    }

    public void SaveLevelIndex(int levelIndex)
    {
        PlayerPrefs.SetInt(PPKey_CurrentLevel, levelIndex);
    }

    public Vector2 GetFingerVectorScreenSpace(Vector2 mousePos)
    {
        // Maps x to +1 at the left edge, 0 at the center and -1 at the right edge. For example, a
        // quarter of the width gives 1 - 0.25/0.5 = 0.5, which pushes the point toward the center.
        float normalizedX = mousePos.x / Screen.width;
        if (normalizedX < .5f)
        {
            normalizedX = 1 - (normalizedX / .5f);
        }
        else
        {
            normalizedX = -(normalizedX - .5f) / .5f;
        }

        if (UseOffsetCurve)
        {
            // The curve shapes only the magnitude; the sign, which gives the direction, is kept.
            normalizedX = Mathf.Sign(normalizedX) * OffsetCurve.Evaluate(Mathf.Abs(normalizedX));
        }

        float distanceInUnitsToExpand = normalizedX * MaxXOffsetToInsideUnits;

        // Converts world units to pixels through the orthographic view width of Camera.main (not
        // the Camera field). Example: size 5 at 1080×1920 gives a width of 5.625, so 0.5 units is
        // 96 px.
        float camHeight = 2 * Camera.main.orthographicSize;
        float camWidth = camHeight * (Screen.width / (float)(Screen.height));
        float distanceInScreenPixels = distanceInUnitsToExpand / camWidth * Screen.width;

        return new Vector2(mousePos.x + distanceInScreenPixels, mousePos.y);
    }

    void Awake()
    {
        _instance = this;
        ReferenceCylinderMeshDeform.gameObject.SetActive(false);

        if (OverridePreventLose)
        {
            Debug.LogError("Override prevent lose is set to true, are you sure you want this?");
        }

        // Loads the saved level, which also raises the index-changed event and rewrites the saved
        // value at startup.
        SetCurrentLevelIndex(PlayerPrefs.GetInt(PPKey_CurrentLevel, 0));

        if (CurrentLevelIndex > 0)
        {
            //Tutorial may be skippable if already past first level
            PlayerPrefs.SetInt(PPKey_DidPlayTutorial, 1);
        }

        DidPlayTutorial = PlayerPrefs.GetInt(PPKey_DidPlayTutorial, 0) > 0;
    }

    //Desctructible
    public HashSet<GameplayRegisteredObject> GameplayRegisteredObjects = new HashSet<GameplayRegisteredObject>();

    public void Register(GameplayRegisteredObject go)
    {
        GameplayRegisteredObjects.Add(go);
    }

    public void Unregister(GameplayRegisteredObject go)
    {
        GameplayRegisteredObjects.Remove(go);
    }

    public void DestroyAllRegisteredObjects()
    {
        // Iterates a snapshot of the set, then clears the set itself afterward.
        List<GameplayRegisteredObject> toDestroy = new List<GameplayRegisteredObject>(GameplayRegisteredObjects);
        for (int i = 0; i < toDestroy.Count; i++)
        {
            // Entries can be objects that Unity has already destroyed; those are skipped.
            if (toDestroy[i] != null)
            {
                GameObject.Destroy(toDestroy[i].gameObject);
            }
        }
        GameplayRegisteredObjects.Clear();
    }

    protected bool _isLastWinPerfect;
    /// <summary>
    /// -1 means no override. A value of 0 or more is used once by SetupGameplay and then reset.
    /// </summary>
    public int OverrideNextLevelIndex = -1;
    public void SetupGameplay(bool isNextlevel, bool keepScore)
    {
        _didWin = isNextlevel;
        RootObjectToActivate.SetActive(true);
        ModifyingMeshController.OnClayDeformStart.AddListener(OnDeformStart);
        ModifyingMeshController.OnClayDeformEnd.AddListener(OnDeformEnd);
        ReferenceCylinderMeshDeform.gameObject.SetActive(true);
        // Until the tutorial has been won, every setup forces level 0.
        if (!DidPlayTutorial)
        {
            IsPlayingTutorial = true;
            SetCurrentLevelIndex(0);
        }
        else
        {
            // The override wins over advancing. After a tutorial win, IsPlayingTutorial is still
            // true at this point, so the index stays the same and only the tutorial flag is
            // cleared.
            if (OverrideNextLevelIndex > -1)
            {
                SetCurrentLevelIndex(OverrideNextLevelIndex);
                OverrideNextLevelIndex = -1;
            }
            else if (isNextlevel && !IsPlayingTutorial)
            {
                SetCurrentLevelIndex(CurrentLevelIndex + 1);
            }
            else//Replay level
            {
                SetCurrentLevelIndex(CurrentLevelIndex);
            }
            IsPlayingTutorial = false;

        }
        OnProgressSetup.Invoke(0f, 1f);

        OnSetupGameplayDone.Invoke(_didWin, keepScore);
    }

    private void OnDeformStart()
    {
        OnClayDeformationStart.Invoke();
    }

    private void OnDeformEnd()
    {
        OnClayDeformationEnd.Invoke();
    }

    public void InvokeSessionStart()
    {
        OnSessionStart.Invoke();
    }

    public void GameStart()
    {
        OnGameStart.Invoke(CurrentLevelIndex);
        StopCoroutine("GameplayCheckProgress");
        StartCoroutine("GameplayCheckProgress");
    }

    public void SetSculptOnlyMode(bool value)
    {
        ReferenceMeshRenderer.enabled = !value;
        ColorRuntimeManager.Instance.SetSculptOnlyMode(value);
    }

    IEnumerator GameplayCheckProgress()
    {
        ActivateCorrectObjectsForBonusLevel();

        SetNewLives(InitialLives);

        // A new height is rolled only when arriving from a win above level 0; replays keep the
        // previous scale.
        if (_didWin && CurrentLevelIndex > 0)
        {
            SetRandomScale();
        }

        DeformingBigCylinderTransform.localScale = new Vector3(New3XOriginalScale, CurrentActiveScale, New3XOriginalScale);

        ModifyingMeshController.MeshDeform.CopyInitialMeshToMeshCopy();
        if (!ReferenceCylinderMeshDeform.DidInit)
        {
            ReferenceCylinderMeshDeform.CopyInitialMeshToMeshCopy();
        }

        LevelData currentLevelData = LevelDataManager.Instance.GetLevelDataForIndex(CurrentLevelIndex);

        OnObstacleSetup.Invoke(CurrentLevelIndex);

        // The curve is generated only when the stored one belongs to another level; otherwise the
        // stored curve is reloaded, so a replay gets the identical target.
        int levelIndexForCurve = PlayerPrefs.GetInt(PPKey_LevelIndexForCurve, -1);
        if (levelIndexForCurve != CurrentLevelIndex)
        {
            currentLevelData.TargetModelData.Initialize(true, CurrentLevelIndex, IsPlayingTutorial);
            AnimationCurve curveForLevel = currentLevelData.TargetModelData.Curve;
            Keyframe[] keys = curveForLevel.keys;
            // Flattens the keys into time/value pairs, e.g. keys (0,1) and (1,0.5) become
            // "0;1;1;0.5".
            float[] keysAsFloats = new float[keys.Length * 2];
            for (int i = 0; i < keys.Length; i++)
            {
                keysAsFloats[(i * 2)] = keys[i].time;
                keysAsFloats[(i * 2) + 1] = keys[i].value;
            }

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < keysAsFloats.Length; i++)
            {
                sb.Append(keysAsFloats[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
                if (i < keysAsFloats.Length - 1)
                    sb.Append(';');
            }

            PlayerPrefs.SetString(PPKey_LevelCurve, sb.ToString());
            PlayerPrefs.SetInt(PPKey_LevelIndexForCurve, CurrentLevelIndex);
        }
        else
        {
            //just load the old one
            string curveString = PlayerPrefs.GetString(PPKey_LevelCurve, string.Empty);
            AnimationCurve curveForLevel = new AnimationCurve();

            string[] tokens = curveString.Split(';');

            float[] keysAsFloats = new float[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
            {
                keysAsFloats[i] = float.Parse(tokens[i], System.Globalization.CultureInfo.InvariantCulture);
            }

            // Rebuilds one keyframe per pair. Only time and value are restored, so tangents fall
            // back to the Keyframe defaults.
            Keyframe[] keys = new Keyframe[keysAsFloats.Length / 2];
            for (int i = 0; i < keysAsFloats.Length; i += 2)
            {
                keys[i / 2] = new Keyframe()
                {
                    time = keysAsFloats[i],
                    value = keysAsFloats[i + 1]
                };
            }
            curveForLevel.keys = keys;

            currentLevelData.TargetModelData.Curve = curveForLevel;
            currentLevelData.TargetModelData.Initialize(false, CurrentLevelIndex, IsPlayingTutorial);
        }

        Vector3[] targetRingVertices = currentLevelData.TargetModelData.GetRingVertices();
        if (UseWall)
        {
            CurrentMeshWall.CreateMesh(targetRingVertices);
        }
        // The same ring vertices drive the reference mesh, the comparison target and, when used,
        // the wall.
        ReferenceCylinderMeshDeform.ApplyDeformationFromRingVertices(targetRingVertices);
        ModifyingMeshController.MeshDeform.SetTargetVerticesForComparison(targetRingVertices);

        //Set mesh on meshfilters
        for (int i = 0; i < ReferenceMeshFilterList.Count; i++)
        {
            // All reference filters and the collider share one mesh instance.
            ReferenceMeshFilterList[i].sharedMesh = ReferenceCylinderMeshDeform.MeshCopy;
        }
        if (ReferenceMeshCollider != null)
        {
            ReferenceMeshCollider.sharedMesh = ReferenceCylinderMeshDeform.MeshCopy;
        }

        // Waits one frame before enabling detection and taking the starting measurements.
        yield return null;

        ModifyingMeshController.EnableMeshDetection(true);

        float drilledTargetModelSize = currentLevelData.TargetModelData.GetSurfaceAreaSize();
        float allowedModelSize = drilledTargetModelSize - AllowedDrillOffsetInUnits;
        float deformedModelSize = ModifyingMeshController.GetSurfaceAreaSize();

        float startingDifference = ModifyingMeshController.MeshDeform.EqualityCheck(targetRingVertices, true);

        OnProgressSetup.Invoke(0f, 1f);

        bool canContinueDrilling = true;
        bool isGameWon = false;

        DebugDrilledReferenceModelSize = drilledTargetModelSize;
        DebugAllowedModelSize = allowedModelSize;
        DebugDeformingModelSize = deformedModelSize;

        DebugStartingDifference = startingDifference;
        float currentDifference = DebugStartingDifference;

        WaitForSeconds wfs = new WaitForSeconds(CheckWinConditionDelay);

        //Gameplay checks
        float currentMaxDistanceDifference = MaxDistanceDifference;
        if (UseRelativeMaxDifferences)
        {
            // Example: a starting difference of 10 with the default 2 gives 20.
            currentMaxDistanceDifference *= startingDifference;
        }
        DebugCurrentMaxDistanceDifference = currentMaxDistanceDifference;

        List<float> differencesToReport = new List<float>();
        int currentDifferenceIndex = 0;
        for (int i = 0; i < DifferencePercentagesToReport.Count; i++)
        {
            float value = DifferencePercentagesToReport[i];
            differencesToReport.Add(Mathf.Lerp(currentMaxDistanceDifference, startingDifference, value));
        }
        int maxDifferenceIndex = differencesToReport.Count - 1;

        // -1 makes sure the first poll always reports progress.
        float lastReportedProgress = -1f;

        do
        {
            // The surface size is read only for the debug field.
            deformedModelSize = ModifyingMeshController.GetSurfaceAreaSize();
            DebugDeformingModelSize = deformedModelSize;
            //Wait constant amount each loop
            yield return wfs;

            float lastDifference = currentDifference;

            currentDifference = ModifyingMeshController.MeshDeform.EqualityCheck(targetRingVertices, false);

            if (currentDifferenceIndex <= maxDifferenceIndex)
            {
                float differenceToReport = differencesToReport[currentDifferenceIndex];
                // Counts only a strict downward crossing between two consecutive polls; landing
                // exactly on the threshold does not count, and at most one threshold advances per
                // poll.
                if (lastDifference > differenceToReport && currentDifference < differenceToReport)
                {
                    currentDifferenceIndex++;
                    OnReportDifferenceAchieved.Invoke();
                }
            }

            DebugCurrentDifference = currentDifference;
            DebugNew3XPercentageOfRingsInside = ModifyingMeshController.MeshDeform.PercentageOfRingsInside(targetRingVertices);

            // The win check runs before the progress update, so the winning poll reports no
            // progress.
            if (DebugNew3XPercentageOfRingsInside >= PercentageOfRingInsideToWin)
            {
                isGameWon = true;
                canContinueDrilling = false;
                break;
            }

            // InverseLerp clamps to 0..1, giving 0 at the start and 1 at the max difference.
            // Example: start 10, max 2, current 6 gives 0.5.
            float newProgress = Mathf.InverseLerp(startingDifference, currentMaxDistanceDifference, currentDifference);
            if (lastReportedProgress != newProgress)
            {
                lastReportedProgress = newProgress;
                OnProgressUpdate.Invoke(newProgress, 1f);
            }

            // The override is applied here and then always cleared; the loop exits at the while
            // check.
            if (canContinueDrilling)
            {
                if (DevGameEndOverride == 2)//Dev Win
                {
                    canContinueDrilling = false;
                    isGameWon = true;
                }
                else if (DevGameEndOverride == 1)//Dev Lose
                {
                    canContinueDrilling = false;
                    isGameWon = false;
                }
                DevGameEndOverride = 0;
            }
        } while (canContinueDrilling);



        if (isGameWon)
        {
            SetGameWon();
        }
        else
        {
            GameOver();
        }
    }

    void SetGameWon()
    {
        // Finishing the tutorial is recorded only on a win.
        if (IsPlayingTutorial)
        {
            DidPlayTutorial = true;
            PlayerPrefs.SetInt(PPKey_DidPlayTutorial, 1);
        }


        DeformingBigCylinderTransform.localScale = new Vector3(New3XScaleWhenWin, CurrentActiveScale, New3XScaleWhenWin);

        // Perfect means no life was lost during the round.
        bool wonPerfectly = CurrentLives == InitialLives;
        _isLastWinPerfect = wonPerfectly;
        //Stop detection
        ModifyingMeshController.EnableMeshDetection(false);

        if (wonPerfectly)
        {
            OnPerfect.Invoke();
        }

        // Order of events: OnPerfect, then the won sequence, then OnGameWonExtra with the perfect
        // flag.
        GameWon();

        OnGameWonExtra.Invoke(wonPerfectly);
    }

    public void Progress()
    {

    }

    [ContextMenu("Game Won")]
    public void FakeSetGameWon()
    {
        // Takes effect on the next poll of a running GameplayCheckProgress, up to
        // CheckWinConditionDelay later.
        DevGameEndOverride = 2;
    }

    [ContextMenu("Game Over")]
    public void FakeSetGameOver()
    {
        DevGameEndOverride = 1;
    }

    void GameWon()
    {
        // Obstacles are cleared before the won events, which GameOver does not do.
        OnObstacleClear.Invoke();
        OnPreGameWon.Invoke();
        OnGameWon.Invoke(Instance.CurrentLevelIndex);
        GameLogic.Instance.ChangeState<GameStateLevelWon>();
        OnPostGameWon.Invoke();
    }

    void GameOver()
    {
        ModifyingMeshController.EnableMeshDetection(false);

        OnPreGameOver.Invoke();
        OnGameOver.Invoke(CurrentLevelIndex);
        // The state change comes after the main event and before the post event, in both ending
        // paths.
        GameLogic.Instance.ChangeState<GameStateGameOver>();
        OnPostGameOver.Invoke();
    }

    public void GameOverToOtherStateUnsetup()
    {
        // Destroys registered objects first, then clears obstacles, then hides the gameplay root.
        DestroyAllRegisteredObjects();
        OnObstacleClear.Invoke();
        RootObjectToActivate.SetActive(false);
    }

    public void ForceUnsetup()//Gets out asap
    {
        //Backup if game over state is entered from non gameplay state
        ModifyingMeshController.EnableMeshDetection(false);
        // Raises only the pre event, with no OnGameOver and no state change.
        OnPreGameOver.Invoke();
        GameOverToOtherStateUnsetup();
    }

    public bool IsLastWinPerfect()
    {
        return _isLastWinPerfect;
    }
}
