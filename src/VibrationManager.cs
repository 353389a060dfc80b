/*
 * Maps gameplay events to haptic feedback. Awake publishes the static Instance and initializes iOS
 * haptics, and OnDisable releases them. Start subscribes to GameplayManager events, so
 * GameplayManager.Instance must exist by then. Carving plays a repeating pulse between the
 * deformation start and end events.
 */
using System.Collections;
using UnityEngine;
using MoreMountains.NiceVibrations;

public class VibrationManager : MonoBehaviour
{
	public static VibrationManager Instance;

	public float ContinuousVibrationDelay = 0.25f;

	public HapticTypes ContinuousVibrationMode = HapticTypes.LightImpact;

	private void Awake()
	{
		Instance = this;
		MMVibrationManager.iOSInitializeHaptics();
	}

	protected virtual void OnDisable()
	{
		MMVibrationManager.iOSReleaseHaptics();
	}

	private void Start()
	{
		GameplayManager.Instance.OnGameOver.AddListener(OnGameOver);
		GameplayManager.Instance.OnGameWonExtra.AddListener(OnGameWonExtra);
		GameplayManager.Instance.OnLivesChanged.AddListener(OnLivesChanged);
		GameplayManager.Instance.OnClayDeformationStart.AddListener(OnClayDeformationStart);
		GameplayManager.Instance.OnClayDeformationEnd.AddListener(OnClayDeformationEnd);
	}

	public void VibrateWarning()
	{
		MMVibrationManager.Haptic(HapticTypes.Warning);
	}

	private void OnClayDeformationStart()
	{
		Debug.Log("HAPTICS - start carving vibration");
		StartCoroutine("CarvingCRT");
	}

	private void OnClayDeformationEnd()
	{
		Debug.Log("HAPTICS - end carving vibration");
		// The coroutine is stopped by the same string it was started with in
		// OnClayDeformationStart.
		StopCoroutine("CarvingCRT");
	}

	private IEnumerator CarvingCRT()
	{
		// The wait object is built once per carving run, so a changed ContinuousVibrationDelay
		// applies only from the next deformation start.
		WaitForSeconds wfs = new WaitForSeconds(ContinuousVibrationDelay);
		while (true)
		{
			Debug.Log("HAPTICS - carving vibrate");
			MMVibrationManager.Haptic(ContinuousVibrationMode);
			yield return wfs;
		}
	}

	private void OnLivesChanged(int oldLives, int newLives)
	{
		// Only a loss that leaves lives above 0 triggers a warning; a drop to 0 gets no vibration
		// from this handler.
		if (newLives < oldLives && newLives > 0)
		{
			MMVibrationManager.Haptic(HapticTypes.Warning);
		}
	}

	private void OnGameWonExtra(bool isPerfect)
	{
		if (isPerfect)
		{
			MMVibrationManager.Haptic(HapticTypes.Success);
		}
		else
		{
			MMVibrationManager.Haptic(HapticTypes.LightImpact);
		}
	}

	private void OnGameOver(int currentLevelIndex)
	{
		MMVibrationManager.Haptic(HapticTypes.Failure);
	}
}
