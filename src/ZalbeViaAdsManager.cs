/*
 * Drives the game's ads through DalmevanSauce. A banner is shown at Start, and an interstitial is
 * shown when GameLogic moves from a won or lost level into GameStatePostOver. A rewarded video
 * offered at game over either resets the level with the score kept or moves on to
 * GameStatePostOver. Every finished interstitial raises OnInterstitialCompleteEvent and then
 * changes to GameStateSetup, so the post-over state relies on that callback to move on. The
 * ShouldShowInterstitial flag on GameStateSetup is shared state that decides whether a game over
 * ends in an ad.
 */
using UnityEngine;
using UnityEngine.UI;
using Dalmevan.Sauce;

public class ZalbeViaAdsManager : MonoBehaviour
{
    static private ZalbeViaAdsManager _instance = null;

	#region Interstitial
    public int CurrentGames = 0;
    [Header("Interstitial Settings")]
    public bool InterstitialUseGameOver = true;
    public bool InterstitialUseGameWon = true;
    public int EveryXGames = 3;
    public float LastTimeShown = 0f;
    public float EveryXSeconds = 30f;
    public SafeEvent OnInterstitialCompleteEvent = new SafeEvent();
    private bool _wasGameOverFirstTime = false;

	#endregion Interstitial

    /// <summary>
    /// Finds the scene's component with FindObjectOfType on first access and caches it; returns
    /// null while no instance exists.
    /// </summary>
    public static ZalbeViaAdsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ZalbeViaAdsManager>();
            }

            return _instance;
        }
    }

    #region Banner

    [ContextMenu("Show Banner")]
    public void ShowBanner()
    {
        Debug.LogWarning("EXO - Show Banner");
        DalmevanSauce.ShowBanner(OnBannerDisplayedCallback);
    }

    private void OnBannerDisplayedCallback(float value)
    {
        Debug.LogWarning("EXO - OnBannerDisplayed");
    }

    public void HideBanner()
    {
        DalmevanSauce.HideBanner();
    }
    #endregion Banner

    #region Interstitial
	[ContextMenu("Test Show Interstitial")]
	public void TestShowInterstitial()
	{
        ShowInterstitial(true);
    }

    /// <summary>
    /// ignoreConditions is passed straight to DalmevanSauce; the test menu passes true, while
    /// game-flow calls keep the default false.
    /// </summary>
    public void ShowInterstitial(bool ignoreConditions = false)
    {
        Debug.LogWarning("EXO - Show Interstitial");
        DalmevanSauce.ShowInterstitial(OnInterstitialCompleteCallback, ignoreConditions);
    }

    private void OnInterstitialCompleteCallback()
    {
        Debug.LogWarning("EXO - On Interstitial Complete");
        OnInterstitialCompleteEvent.Invoke();
        // This state change is what leaves GameStatePostOver after an interstitial, so every
        // transition that calls ShowInterstitial depends on this callback to continue play.
        GameLogic.Instance.ChangeState<GameStateSetup>();
    }

    private void CheckInterstitial()
    {
        float time = Time.realtimeSinceStartup;

        if (!_wasGameOverFirstTime)
        {
            _wasGameOverFirstTime = true;
            LastTimeShown = time;
        }

        CurrentGames++;

        if ((time - LastTimeShown >= EveryXSeconds) || CurrentGames >= EveryXGames)
        {
            LastTimeShown = time;
            CurrentGames = 0;

            ShowInterstitial();
        }
    }

    #endregion Interstitial

    #region Reward Video

    public Button RewardVideoButton;
	public GameObject RewardVideoButtonRoot;
    public bool IsRewardVideoAvailableFlag = false;

    public SafeEvent<bool> OnRewardVideoCompletedEvent = new SafeEvent<bool>();

    /// <summary>
    /// Availability is polled every frame, but interactable is only written while the button is
    /// active in the hierarchy, so it catches up once the button is shown.
    /// </summary>
    void Update()
    {
        IsRewardVideoAvailableFlag = IsRewardVideoAvailable();
        if (RewardVideoButton.gameObject.activeInHierarchy)
        {
            RewardVideoButton.interactable = IsRewardVideoAvailableFlag;
        }
    }

    public bool IsRewardVideoAvailable()
    {
        return DalmevanSauce.IsRewardedVideoAvailable();
    }

    [ContextMenu("Show Reward Video")]
    public void ShowRewardVideo()
    {
        DalmevanSauce.ShowRewardedVideo(OnRewardVideoCompletedCallback);
    }

    private void OnRewardVideoCompletedCallback(bool isWatchedUntilEnd)
    {
        Debug.LogWarning("EXO - OnRewardVideoCompletedCallback " + isWatchedUntilEnd);

        OnRewardVideoCompletedEvent.Invoke(isWatchedUntilEnd);

        // The result is only acted on during GameStateGameOver: a full watch resets the level
        // keeping the score, while an early exit leads to the post-over screen.
        if (GameLogic.Instance.CurrentState is GameStateGameOver)
        {
	        if (isWatchedUntilEnd)
            {
	            GameLogic.Instance.GetState<GameStateSetup>().DoResetLevelKeepScore();
            }
	        else
            {
	            // This must be set before the state change because OnStateChanged reads it on the
	            // GameOver to PostOver transition and would otherwise show an interstitial right
	            // after the video.
	            GameLogic.Instance.GetState<GameStateSetup>().ShouldShowInterstitial = false;

                GameLogic.Instance.ChangeState<GameStatePostOver>();
            }
        }
        else
        {
            Debug.LogError("EXO - OnRewardVideo Callback - Game not in state GameStateGameOver");
        }
    }
    #endregion Reward Video

    #region Rate Box

    [ContextMenu("Test Show Rate Box")]
    public void TestShowRateBox()
    {
        PaperPlaneTools.RateBox.Instance.ForceShow();
    }
    #endregion Rate Box
    /// <summary>
    /// The listeners assume GameplayManager and GameLogic instances already exist when this Start
    /// runs.
    /// </summary>
    private void Start()
    {
        ShowBanner();

        CurrentGames = 0;
        LastTimeShown = 0;

        GameplayManager.Instance.OnPostGameOver.AddListener(OnPostGameOver);
        GameplayManager.Instance.OnPostGameWon.AddListener(OnPostGameWon);

        GameLogic.Instance.OnStateChanged.AddListener(OnStateChanged);
    }

    /// <summary>
    /// Sets the flag before the state change so that OnStateChanged chooses the interstitial path
    /// on the GameOver to PostOver transition.
    /// </summary>
    public void SetShowInterstitialAndGoToPostOver()
    {
        GameLogic.Instance.GetState<GameStateSetup>().ShouldShowInterstitial = true;
        GameLogic.Instance.ChangeState<GameStatePostOver>();
    }

    /// <summary>
    /// Both transitions into GameStatePostOver end in GameStateSetup, either directly or through
    /// OnInterstitialCompleteCallback; tutorial play never gets an interstitial.
    /// </summary>
    void OnStateChanged(State oldState, State newState)
    {
        if (oldState is GameStateLevelWon && newState is GameStatePostOver)
        {
            if (!GameplayManager.Instance.IsPlayingTutorial)
            {
                ShowInterstitial();
            }
            else
            {
                GameLogic.Instance.ChangeState<GameStateSetup>();
            }
        }

        if (oldState is GameStateGameOver && newState is GameStatePostOver)
        {
            if (!GameplayManager.Instance.IsPlayingTutorial)
            {
                if (GameLogic.Instance.GetState<GameStateSetup>().ShouldShowInterstitial)
                {
                    ShowInterstitial();
                }
                else
                {
                    GameLogic.Instance.ChangeState<GameStateSetup>();
                }
            }
            else
            {
                GameLogic.Instance.ChangeState<GameStateSetup>();
            }
        }
    }

    void OnPostGameOver()
    {
	    // The retry video button is hidden while the tutorial is being played.
	    RewardVideoButtonRoot.SetActive(!GameplayManager.Instance.IsPlayingTutorial);
    }

    void OnPostGameWon()
    {
    }
}
