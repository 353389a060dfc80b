/*
 * Runs a first-play tutorial overlay whose step panels react to GameplayManager events. Start
 * copies each step's pass flag from PlayerPrefs and subscribes the handlers only when
 * GameplayManager reports the tutorial as not yet played. Steps 3, 4 and 5 each show a panel and a
 * countdown coroutine that drains a slider from 1 to 0. A tap while the slider is above 0 only
 * vibrates a warning, and a tap after that closes the panel. Blink and tween coroutines loop
 * forever and are started and stopped by string name, so those strings must match the method
 * names.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
	/// <summary>
	/// Session copies of the PlayerPrefs keys TutorialStep1, 3, 4 and 5, read once in Start and set
	/// true when a step completes; there is no step 2 flag because the step 2 hint simply follows
	/// step 1.
	/// </summary>
	public bool DidPassStep3;

	public bool DidPassStep4;

	public bool DidPassStep1;

	public bool DidPassStep5;

	private static TutorialManager _instance;

	[Header("Edit-Time References to deactivate")]
	public GameObject LevelTextPrefixGO;

	public GameObject GameplayBottomTextRootGO;

	public GameObject WinStateScoreGO;

	public GameObject LoseStateScoreGO;

	public GameObject GameplayScoreGO;

	[Header("Root")]
	public GameObject TutorialPanelRootGOLeft;

	[Header("Step 1")]
	public Transform Step1TopPosition;

	public Transform Step1BottomPosition;

	public RectTransform Step1ToolTargetRect;

	/// <summary>
	/// Seconds for one leg of the step 1 ping-pong; a full top-bottom-top cycle takes twice this.
	/// </summary>
	public float Step1ToolTweenTime = 1f;

	public AnimationCurve Step1ToolCurve = new AnimationCurve();

	[Header("Steps 1 2")]
	public GameObject TutorialStep1BeforeTouch;

	public GameObject TutorialStep2AfterTouch;

	[Header("Step 3")]
	public GameObject TutorialStep3AfterLifeLoss;

	public Slider Step3TimeSlider;

	/// <summary>
	/// Seconds the step 3 panel must stay up before a tap can dismiss it; Step4Time and Step5Time
	/// play the same role for their steps.
	/// </summary>
	public float Step3Time = 2f;

	public CanvasGroup StartStarLifeCanvasGroup;

	[Header("Step 4")]
	public GameObject TutorialStep4;

	public Slider Step4TimeSlider;

	public float Step4Time = 2f;

	public CanvasGroup EndStarLifeCanvasGroup;

	[Header("Step 3 4 shared")]
	public float BlinkPeriod = 1f;

	public AnimationCurve BlinkCurve = new AnimationCurve();

	[Header("Step 5")]
	public GameObject TutorialStep5;

	public Slider Step5TimeSlider;

	public float Step5Time = 2f;

	public float Step5BlinkPeriod = 1f;

	public AnimationCurve Step5BlinkCurve = new AnimationCurve();

	public GameObject BlackBackgroundObject;

	public GameObject ForegroundObject;

	public MeshRenderer ColoredForegroundObjectMeshRenderer;

	/// <summary>
	/// Per-run copy of ForegroundMaterial, so the step 5 blink changes only this renderer's colour
	/// and not the shared asset; it is destroyed in DeactivateStep5.
	/// </summary>
	private Material _tempBlinkingMaterial;

	public Material ForegroundMaterial;

	public static TutorialManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Object.FindObjectOfType<TutorialManager>();
			}
			return _instance;
		}
		set
		{
			_instance = value;
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Writes only PlayerPrefs; DidPassStep5 keeps its value until the next Start reads the key.
	/// </summary>
	public void SetStep5Passed(bool value)
	{
		PlayerPrefs.SetInt("TutorialStep5", value ? 1 : 0);
	}

	/// <summary>
	/// Sets or clears all four step keys at once, with the same deferred effect on the in-memory
	/// flags.
	/// </summary>
	public void SetPassedFlags(bool value)
	{
		PlayerPrefs.SetInt("TutorialStep1", value ? 1 : 0);
		PlayerPrefs.SetInt("TutorialStep3", value ? 1 : 0);
		PlayerPrefs.SetInt("TutorialStep4", value ? 1 : 0);
		PlayerPrefs.SetInt("TutorialStep5", value ? 1 : 0);
	}

	private void Start()
	{
		DidPassStep1 = PlayerPrefs.GetInt("TutorialStep1", 0) == 1;
		DidPassStep3 = PlayerPrefs.GetInt("TutorialStep3", 0) == 1;
		DidPassStep4 = PlayerPrefs.GetInt("TutorialStep4", 0) == 1;
		DidPassStep5 = PlayerPrefs.GetInt("TutorialStep5", 0) == 1;
		// When the tutorial was already played, no handler is subscribed, so none of the step
		// logic below runs in this scene.
		if (!GameplayManager.Instance.DidPlayTutorial)
		{
			GameplayManager.Instance.OnSetupGameplayDone.AddListener(OnSetupGameplayDone);
			GameplayManager.Instance.OnGameWon.AddListener(OnGameWon);
			GameplayManager.Instance.ModifyingMeshController.OnTapDown.AddListener(OnTapDown);
			GameplayManager.Instance.OnLivesChanged.AddListener(OnLivesChanged);
			GameplayManager.Instance.OnGameStart.AddListener(OnGameStart);
		}
	}

	/// <summary>
	/// Before step 5 is passed, only a bonus level starts it and a normal level changes nothing;
	/// once it is passed, a bonus level hides the background and foreground, and any other level
	/// re-enables both.
	/// </summary>
	private void OnGameStart(int index)
	{
		if (!DidPassStep5)
		{
			if (GameplayManager.Instance.IsBonusLevel)
			{
				StartCoroutine("Step5CRT");
				StartCoroutine("Step5FlashCRT");
			}
		}
		else if (GameplayManager.Instance.IsBonusLevel)
		{
			BlackBackgroundObject.SetActive(false);
			ForegroundObject.SetActive(false);
		}
		else
		{
			if (!BlackBackgroundObject.activeSelf)
			{
				BlackBackgroundObject.SetActive(true);
			}
			if (!ForegroundObject.activeSelf)
			{
				ForegroundObject.SetActive(true);
			}
		}
	}

	private IEnumerator Step5CRT()
	{
		BlackBackgroundObject.SetActive(false);
		TutorialPanelRootGOLeft.SetActive(true);
		TutorialStep5.SetActive(true);
		GameplayManager.Instance.UseEntireScreehAsIgnoreArea = true;
		float t = 0f;
		// The slider runs from 1 to 0 over Step5Time; with Step5Time 2, after 0.5 s it reads 0.75.
		// Values inside the loop stay above 0, so the explicit 0 after the loop marks completion,
		// which DeactivateStep5 checks.
		while (t < Step5Time)
		{
			Step5TimeSlider.value = 1f - t / Step5Time;
			t += Time.deltaTime;
			yield return null;
		}
		Step5TimeSlider.value = 0f;
		DidPassStep5 = true;
		PlayerPrefs.SetInt("TutorialStep5", 1);
	}

	private IEnumerator Step5FlashCRT()
	{
		_tempBlinkingMaterial = new Material(ForegroundMaterial);
		ColoredForegroundObjectMeshRenderer.sharedMaterial = _tempBlinkingMaterial;
		Color startColor = _tempBlinkingMaterial.color;
		Color endColor = startColor;
		endColor.a = 0f;
		float t = 0f;
		while (true)
		{
			t += Time.deltaTime;
			// This is a triangle wave: s cycles over twice the period and is folded back past the
			// midpoint, giving a 0-to-1 ramp and its return. With a period of 1 and t at 1.5, s
			// folds to 0.5. The curve result blends from the original colour to the same colour at
			// alpha 0.
			float s = Mathf.Repeat(t, 2f * Step5BlinkPeriod);
			_tempBlinkingMaterial.color = Color.Lerp(startColor, endColor, Step5BlinkCurve.Evaluate(((s > Step5BlinkPeriod) ? (2f * Step5BlinkPeriod - s) : s) / Step5BlinkPeriod));
			yield return null;
		}
	}

	public void DeactivateStep5()
	{
		if (!TutorialStep5.activeSelf)
		{
			return;
		}
		// A slider above 0 means Step5CRT is still counting, so the panel stays open and the
		// player gets a warning instead.
		if (Step5TimeSlider.value > 0f)
		{
			VibrationManager.Instance.VibrateWarning();
			return;
		}
		StopCoroutine("Step5FlashCRT");
		// The renderer is pointed back at the shared material before the copy is destroyed, so it
		// never references a destroyed material.
		ColoredForegroundObjectMeshRenderer.sharedMaterial = ForegroundMaterial;
		Object.Destroy(_tempBlinkingMaterial);
		_tempBlinkingMaterial = null;
		ForegroundObject.SetActive(false);
		TutorialStep5.SetActive(false);
		TutorialPanelRootGOLeft.SetActive(false);
		GameplayManager.Instance.IsUsingIgnoreArea = false;
		GameplayManager.Instance.UseEntireScreehAsIgnoreArea = false;
	}

	private void OnGameWon(int levelIndex)
	{
		// Only a tutorial run cleans up the step 2 and step 3 panels and clears the ignore-area
		// flags; the listener removes itself, so later wins skip this.
		if (GameplayManager.Instance.IsPlayingTutorial)
		{
			TutorialPanelRootGOLeft.SetActive(false);
			if (TutorialStep2AfterTouch.activeSelf)
			{
				TutorialStep2AfterTouch.SetActive(false);
			}
			if (TutorialStep3AfterLifeLoss.activeSelf)
			{
				StopStep3Star();
				TutorialStep3AfterLifeLoss.SetActive(false);
			}
			GameplayManager.Instance.IsUsingIgnoreArea = false;
			GameplayManager.Instance.UseEntireScreehAsIgnoreArea = false;
			GameplayManager.Instance.OnGameWon.RemoveListener(OnGameWon);
		}
	}

	private void OnLivesChanged(int oldLives, int newLives)
	{
		// Gains and unchanged counts are ignored; step 3 starts when a loss leaves exactly 2
		// lives, and step 4 starts when a loss leaves 0.
		if (newLives >= oldLives)
		{
			return;
		}
		if (!DidPassStep3 && newLives == 2)
		{
			StartCoroutine("Step3CRT");
			StartCoroutine("Step3StarCRT");
		}
		if (!DidPassStep4 && newLives == 0)
		{
			// After this, no later life change reaches either step during this session.
			GameplayManager.Instance.OnLivesChanged.RemoveListener(OnLivesChanged);
			StartCoroutine("Step4CRT");
			StartCoroutine("Step4StarCRT");
		}
	}

	private IEnumerator Step1CRT()
	{
		float t = 0f;
		// Screen positions are taken once when the coroutine starts, so the tool tweens between
		// fixed points even if the camera moves later.
		Vector3 startPos = Camera.main.WorldToScreenPoint(Step1TopPosition.position);
		Vector2 endPos = Camera.main.WorldToScreenPoint(Step1BottomPosition.position);
		while (true)
		{
			t += Time.deltaTime;
			float s = Mathf.Repeat(t, 2f * Step1ToolTweenTime);
			Step1ToolTargetRect.position = Vector3.Lerp(startPos, endPos, Step1ToolCurve.Evaluate(((s > Step1ToolTweenTime) ? (2f * Step1ToolTweenTime - s) : s) / Step1ToolTweenTime));
			yield return null;
		}
	}

	private void StopStep3Star()
	{
		StartStarLifeCanvasGroup.gameObject.SetActive(false);
		StopCoroutine("Step3StarCRT");
	}

	private void StopStep4Star()
	{
		EndStarLifeCanvasGroup.gameObject.SetActive(false);
		StopCoroutine("Step4StarCRT");
	}

	private IEnumerator Step3StarCRT()
	{
		StartStarLifeCanvasGroup.gameObject.SetActive(true);
		float t = 0f;
		while (true)
		{
			t += Time.deltaTime;
			float s = Mathf.Repeat(t, 2f * BlinkPeriod);
			StartStarLifeCanvasGroup.alpha = BlinkCurve.Evaluate(((s > BlinkPeriod) ? (2f * BlinkPeriod - s) : s) / BlinkPeriod);
			yield return null;
		}
	}

	private IEnumerator Step4StarCRT()
	{
		EndStarLifeCanvasGroup.gameObject.SetActive(true);
		float t = 0f;
		while (true)
		{
			t += Time.deltaTime;
			float s = Mathf.Repeat(t, 2f * BlinkPeriod);
			EndStarLifeCanvasGroup.alpha = BlinkCurve.Evaluate(((s > BlinkPeriod) ? (2f * BlinkPeriod - s) : s) / BlinkPeriod);
			yield return null;
		}
	}

	private IEnumerator Step3CRT()
	{
		// The step 2 hint is replaced by step 3 when a loss leaves 2 lives.
		if (TutorialStep2AfterTouch.activeSelf)
		{
			TutorialStep2AfterTouch.SetActive(false);
		}
		TutorialPanelRootGOLeft.SetActive(true);
		TutorialStep3AfterLifeLoss.SetActive(true);
		GameplayManager.Instance.UseEntireScreehAsIgnoreArea = true;
		float t = 0f;
		while (t < Step3Time)
		{
			Step3TimeSlider.value = 1f - t / Step3Time;
			t += Time.deltaTime;
			yield return null;
		}
		Step3TimeSlider.value = 0f;
		DidPassStep3 = true;
		PlayerPrefs.SetInt("TutorialStep3", 1);
	}

	private IEnumerator Step4CRT()
	{
		TutorialPanelRootGOLeft.SetActive(true);
		TutorialStep4.SetActive(true);
		GameplayManager.Instance.UseEntireScreehAsIgnoreArea = true;
		float t = 0f;
		while (t < Step4Time)
		{
			Step4TimeSlider.value = 1f - t / Step4Time;
			t += Time.deltaTime;
			yield return null;
		}
		Step4TimeSlider.value = 0f;
		DidPassStep4 = true;
		PlayerPrefs.SetInt("TutorialStep4", 1);
	}

	public void DeactivateStep4()
	{
		if (TutorialStep4.activeSelf)
		{
			if (Step4TimeSlider.value > 0f)
			{
				VibrationManager.Instance.VibrateWarning();
				return;
			}
			StopStep4Star();
			TutorialStep4.SetActive(false);
			TutorialPanelRootGOLeft.SetActive(false);
			GameplayManager.Instance.IsUsingIgnoreArea = false;
			GameplayManager.Instance.UseEntireScreehAsIgnoreArea = false;
		}
	}

	private void OnTapDown(Vector2 position)
	{
		// The first tap during step 1 swaps it for the step 2 hint, stops the tool animation and
		// records step 1 as passed.
		if (TutorialStep1BeforeTouch.activeSelf)
		{
			TutorialStep1BeforeTouch.SetActive(false);
			StopCoroutine("Step1CRT");
			TutorialStep2AfterTouch.SetActive(true);
			DidPassStep1 = true;
			PlayerPrefs.SetInt("TutorialStep1", 1);
		}
		if (TutorialStep3AfterLifeLoss.activeSelf)
		{
			if (Step3TimeSlider.value > 0f)
			{
				VibrationManager.Instance.VibrateWarning();
				// This early return also skips DeactivateStep4 and DeactivateStep5 for this tap.
				return;
			}
			StopStep3Star();
			TutorialStep3AfterLifeLoss.SetActive(false);
			TutorialPanelRootGOLeft.SetActive(false);
			GameplayManager.Instance.IsUsingIgnoreArea = false;
			GameplayManager.Instance.UseEntireScreehAsIgnoreArea = false;
		}
		DeactivateStep4();
		DeactivateStep5();
	}

	private void OnSetupGameplayDone(bool didWin, bool keepScore)
	{
		if (GameplayManager.Instance.IsPlayingTutorial)
		{
			if (GameplayManager.Instance.CurrentLevelIndex == 0)
			{
				// On level 0, both level labels read Tutorial.
				GameplayUI.Instance.LevelText.text = "Tutorial";
				GameplayUI.Instance.LevelTextGameOver.text = "Tutorial";
			}
			LevelTextPrefixGO.SetActive(false);
			GameplayBottomTextRootGO.SetActive(false);
			// Step 1 is shown only until its flag is set; IsUsingIgnoreArea stays on until a step
			// 3, 4 or 5 dismissal or a tutorial win clears it.
			if (!DidPassStep1)
			{
				TutorialPanelRootGOLeft.SetActive(true);
				TutorialStep1BeforeTouch.SetActive(true);
				GameplayUI.Instance.LevelDotsRootRootObject.SetActive(false);
				StartCoroutine("Step1CRT");
				GameplayManager.Instance.IsUsingIgnoreArea = true;
			}
			GameplayScoreGO.SetActive(false);
			WinStateScoreGO.SetActive(false);
			LoseStateScoreGO.SetActive(false);
			ScoreManager.Instance.IsScoringAllowed = false;
		}
		else
		{
			GameplayUI.Instance.LevelDotsRootRootObject.SetActive(true);
			LevelTextPrefixGO.SetActive(true);
			GameplayBottomTextRootGO.SetActive(true);
			GameplayManager.Instance.IsUsingIgnoreArea = false;
			// A non-tutorial run restores the hidden UI and scoring, then unsubscribes, so later
			// setups no longer reach this handler.
			GameplayManager.Instance.OnSetupGameplayDone.RemoveListener(OnSetupGameplayDone);
			GameplayScoreGO.SetActive(true);
			WinStateScoreGO.SetActive(true);
			LoseStateScoreGO.SetActive(true);
			ScoreManager.Instance.IsScoringAllowed = true;
		}
	}
}
