/*
 * Plays the game's audio from a single scene object that is reached through a lazily found
 * singleton. It handles one-shot effects on an effects source, music whose volume follows a saved
 * slider, and a looping clay-deformation sound. Start subscribes handlers to GameplayManager
 * events. Those handlers pick effects or fade the loop in and out through coroutines that are
 * started and stopped by name. The loop's pitch steps through SemitoneOffsets, either once per
 * deformation start or on a timer. Volume comes from PlayerPrefs through LoadVolume and
 * ChangeVolume, and SaveVolume writes it back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AudioSFXData
{
    public AudioClip Clip;
    /// <summary>
    /// A value of -1 or lower means EffectsVolumeDefault is used; any value above -1, including 0,
    /// replaces the default.
    /// </summary>
    public float OverrideVolume = -1.0f;

    public void Play()
    {
        AudioManager.Instance.PlayAudioSFXData(this);
    }
}

public class AudioManager : MonoBehaviour
{
#region Singleton
    private static AudioManager _instance;
    /// <summary>
    /// Searches the scene when nothing has set _instance yet, for example when Instance is read
    /// before Awake has run.
    /// </summary>
    public static AudioManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<AudioManager>();
            }
            return _instance;
        }
    }
#endregion

    private string PPKey_Volume = "PPKey_Volume";

    public AudioSource AudioSourceMusic;
    public AudioSource AudioSourceEffects;
    public AudioSource AudioSourceClayDeformationLoop;

    public float DeformationVolumeFadeTime = 0.25f;
    public AnimationCurve DeformationVolumeCurve;

    public float SemitonePitchChange = 1.0594631f; //The pitch ratio between two adjacent semitones


        public float TimePerSemitone = 0.5f;
        /// <summary>
        /// Each entry is a number of semitones, turned into a pitch of SemitonePitchChange raised
        /// to that power: 7 gives about 1.498, 2 about 1.122, and 0 gives 1.
        /// </summary>
        public List<int> SemitoneOffsets = new List<int> { 0, 2, 4, 5, 7, 5, 4, 2 };

        public bool ChangePitchOnNewStart = true; //If this is true, it will increment the pitch on every start of deformation. Otherwise, it changes per Semitone.
        public int CurrentPitchIndex = 0;

        /// <summary>
        /// Minimum seconds between pitch steps when ChangePitchOnNewStart is set; a restart sooner
        /// than this keeps the current pitch.
        /// </summary>
        public float MinAudioChangeTime = 0.5f;

        [Header("Runtime")]
        public float LastAudioChangeTime = -1;

    public float EffectsVolumeDefault = 1.0f;

    public AudioSFXData SFXSessionStart;

    public AudioSFXData SFXGameStart;
    public AudioSFXData SFXGameOver;
    public AudioSFXData SFXGameWon;
    public AudioSFXData SFXGameWonPerfect;
    public AudioSFXData SFXDifferenceProgress;
    public AudioSFXData SFXOnLifeLost;

    [Header("Runtime")]
    public float SliderVolume = 1.0f;
    public float MusicVolumeCached;
    private float _lastSavedVolume;

    /// <summary>
    /// Loop volume at full slider; ChangeVolume scales it into MaxClayDeformationVolumeCurrent,
    /// which is the target of each fade-in.
    /// </summary>
    public float MaxClayDeformationVolumeInitial;
    public float MaxClayDeformationVolumeCurrent;

    private bool _didPlayDeformation = false;
    public bool IsPlayingDef = false;

    /// <summary>
    /// Timer-driven pitch cycle: it applies the current offset, waits, then wraps to the next
    /// entry. TimePerSemitone is read once, so changing it later does not affect the running loop.
    /// </summary>
    IEnumerator SemitoneCRT()
    {
        int currentIndex = 0;
        WaitForSeconds wfs = new WaitForSeconds(TimePerSemitone);
        while(true)
        {
            AudioSourceClayDeformationLoop.pitch = Mathf.Pow(SemitonePitchChange, SemitoneOffsets[currentIndex]);
            yield return wfs;
            currentIndex = (currentIndex + 1) % SemitoneOffsets.Count;
        }
    }

    public void ChangeVolume(float newValue)
    {
        SliderVolume = newValue;
        // Scales values captured before any scaling, so repeated calls don't compound; a cached
        // music volume of 0.8 with slider 0.5 gives 0.4.
        AudioSourceMusic.volume = MusicVolumeCached * SliderVolume;
        MaxClayDeformationVolumeCurrent = MaxClayDeformationVolumeInitial * SliderVolume;
        AudioSourceClayDeformationLoop.volume = MaxClayDeformationVolumeCurrent;
    }

    public void SaveVolume()
    {
        // Skips the PlayerPrefs write when the value matches the last loaded or saved one.
        if(_lastSavedVolume != SliderVolume)
        {
            PlayerPrefs.SetFloat(PPKey_Volume, SliderVolume);
            _lastSavedVolume = SliderVolume;
        }
    }

    public void LoadVolume()
    {
        // 0.5 is used when no volume has been stored yet.
        float v = PlayerPrefs.GetFloat(PPKey_Volume, 0.5f);
        _lastSavedVolume = v;
        ChangeVolume(v);
    }

    private void Awake()
    {
        _instance = this;
        // Read before ChangeVolume ever scales the source, so this holds the unscaled music
        // volume.
        MusicVolumeCached = AudioSourceMusic.volume;
        // Decided once: the timed pitch cycle runs only when pitch is not stepped per deformation
        // start.
        if(!ChangePitchOnNewStart)
        {
            StartCoroutine("SemitoneCRT");
        }
    }

    private void Start()
    {
        GameplayManager.Instance.OnGameStart.AddListener(OnGameStart);
        GameplayManager.Instance.OnGameOver.AddListener(OnGameOver);
        GameplayManager.Instance.OnGameWon.AddListener(OnGameWon);
        GameplayManager.Instance.OnClayDeformationStart.AddListener(StartClayDeformationLoop);
        GameplayManager.Instance.OnClayDeformationEnd.AddListener(EndClayDeformationLoop);
        // Pre-game-over and pre-win cut the loop at once instead of fading it.
        GameplayManager.Instance.OnPreGameOver.AddListener(EndClayDeformationLoopInstant);
        GameplayManager.Instance.OnPreGameWon.AddListener(EndClayDeformationLoopInstant);

        GameplayManager.Instance.OnReportDifferenceAchieved.AddListener(OnReportDifferenceAchieved);
        GameplayManager.Instance.OnLivesChanged.AddListener(OnLivesChanged);
    }

    void StartClayDeformationLoop()
    {
        // Stops a pending fade-out so it cannot pause the loop after this start.
        StopCoroutine("DeformationFadeOutCRT");
        if(ChangePitchOnNewStart)
        {
            float now = Time.realtimeSinceStartup;
            // With LastAudioChangeTime at -1, the first start always passes; after that, a start
            // within MinAudioChangeTime of the last step keeps the pitch.
            if(now - MinAudioChangeTime > LastAudioChangeTime)
            {
                LastAudioChangeTime = now;

                AudioSourceClayDeformationLoop.pitch = Mathf.Pow(SemitonePitchChange, SemitoneOffsets[CurrentPitchIndex]);
                CurrentPitchIndex = (CurrentPitchIndex + 1) % SemitoneOffsets.Count;
            }
        }

        // Plays only the first time; later starts resume the source that a fade-out or an instant
        // end paused.
        if (!_didPlayDeformation)
        {
            _didPlayDeformation = true;
            AudioSourceClayDeformationLoop.Play();
        }
        else
        {
            AudioSourceClayDeformationLoop.UnPause();
        }
        // Fades from the source's current volume, so interrupting a fade-out continues smoothly
        // upward.
        StartCoroutine("DeformationFadeInCRT");
    }

    void EndClayDeformationLoop()
    {
        StopCoroutine("DeformationFadeInCRT");
        StopCoroutine("DeformationFadeOutCRT");
        StartCoroutine("DeformationFadeOutCRT");
    }

    void EndClayDeformationLoopInstant()
    {
        StopCoroutine("DeformationFadeInCRT");
        StopCoroutine("DeformationFadeOutCRT");
        AudioSourceClayDeformationLoop.volume = 0;
        AudioSourceClayDeformationLoop.Pause();
    }

    /// <summary>
    /// Lerps toward MaxClayDeformationVolumeCurrent as read at start, shaped by
    /// DeformationVolumeCurve over scaled time. With a 0.25 s fade, t = 0.125 evaluates the curve
    /// at 0.5. The final assignment lands exactly on the target even when frames overshoot, and a
    /// fade time of 0 or less snaps straight to it.
    /// </summary>
    IEnumerator DeformationFadeInCRT()
    {
        float t = 0.0f;
        float startVolume = AudioSourceClayDeformationLoop.volume;
        float endVolume = MaxClayDeformationVolumeCurrent;

        while(t < DeformationVolumeFadeTime)
        {
            float f = t / DeformationVolumeFadeTime;
            AudioSourceClayDeformationLoop.volume = Mathf.Lerp(startVolume, endVolume, DeformationVolumeCurve.Evaluate(f));
            t += Time.deltaTime;
            yield return null;
        }
        AudioSourceClayDeformationLoop.volume = endVolume;
    }

    IEnumerator DeformationFadeOutCRT()
    {
        float t = 0.0f;
        float startVolume = AudioSourceClayDeformationLoop.volume;
        float endVolume = 0.0f;

        while(t < DeformationVolumeFadeTime)
        {
            float f = t / DeformationVolumeFadeTime;
            AudioSourceClayDeformationLoop.volume = Mathf.Lerp(startVolume, endVolume, DeformationVolumeCurve.Evaluate(f));
            t += Time.deltaTime;
            yield return null;
        }
        AudioSourceClayDeformationLoop.volume = endVolume;
        // Pausing rather than stopping keeps the playback position for the next UnPause.
        AudioSourceClayDeformationLoop.Pause();
    }

    void OnLivesChanged(int oldLives, int newLives)
    {
        // Only a drop that leaves lives remaining plays the sound; rising lives or reaching 0
        // stays silent.
        if(newLives < oldLives && newLives > 0)
        {
            SFXOnLifeLost.Play();
        }
    }

    void OnReportDifferenceAchieved()
    {
        PlayAudioSFXData(SFXDifferenceProgress);
    }

    void OnGameStart(int levelIndex)
    {
        PlayAudioSFXData(SFXGameStart);
    }

    void OnGameOver(int levelIndex)
    {
        PlayAudioSFXData(SFXGameOver);
    }

    void OnGameWon(int levelIndex)
    {
        if(GameplayManager.Instance.IsLastWinPerfect())
        {
            PlayAudioSFXData(SFXGameWonPerfect);
        }
        else
        {
            PlayAudioSFXData(SFXGameWon);
        }
    }

    public void PlayAudioSFXData(AudioSFXData data)
    {
        // A missing data object or clip logs a warning and plays nothing.
        if (data == null)
        {
            Debug.LogWarning("Data is null");
            return;
        }

        if (data.Clip == null)
        {
            Debug.LogWarning("Data.clip is null");
            return;
        }

        float volume = EffectsVolumeDefault;
        if (data.OverrideVolume > -1)
        {
            volume = data.OverrideVolume;
        }

        // The slider scales every effect: an override of 0.5 at slider 0.8 plays at 0.4.
        AudioSourceEffects.PlayOneShot(data.Clip, volume * SliderVolume);
    }
}
