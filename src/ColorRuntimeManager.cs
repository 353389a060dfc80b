/*
 * Pushes one level's colour set onto the scene: the background line gradient, the multiply
 * textures on the pottery, reference and wheel materials, the wall texture, and the particle,
 * pick-UI and front-pot colours. When UsedInRuntime is set, Awake applies the palette for index 0
 * and subscribes to GameplayManager. After that, each level change copies that level's ColorData
 * into CurrentColorData and reapplies everything through SetCurrentColorDataToScene. Background
 * and cylinder colours can be replaced by two-colour override gradients. Textures generated from
 * gradients belong to this component: each one is destroyed before it is replaced and again in
 * OnDestroy. A lost life runs a short coroutine that tints the target cylinder through
 * BlinkGradient and then back to its default colour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ColorRuntimeManager : MonoBehaviour
{
    /// <summary>
    /// Instance looks up the first ColorRuntimeManager in the scene on first access, and again
    /// whenever the cached object has been destroyed, because Unity's null check treats destroyed
    /// objects as null. It returns null if none exists.
    /// </summary>
    private static ColorRuntimeManager _instance;
    public static ColorRuntimeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ColorRuntimeManager>();
            }
            return _instance;
        }
    }

    [Header("Materials To Color")]
    public LineRenderer BackgroundLineRenderer;
    public Material PotteryMaterial;
    public Material PotteryReferenceMaterial;
    public Material PotteryWheelMaterial;
    public ParticleSystem PotteryParticleSystem;
    public Image PickUIImage;
    public Material FrontPotReferenceMaterial;
    public Material PotteryWallMaterial;
    /// <summary>
    /// Generated from PotteryWallGradient on every scene apply and owned here, so it is destroyed
    /// whenever it is replaced and in OnDestroy.
    /// </summary>
    private Texture2D _currentPotteryWallTexture;

    public Material BlinkingTargetCylinderMaterial;
    /// <summary>
    /// Sampled from time 0 to 1 across BlinkingDuration seconds, one sample per frame.
    /// </summary>
    public Gradient BlinkGradient;
    public Color BlinkingDefaultColor = Color.green;
    public Color BlinkingDangerColor = Color.red;
    public float BlinkingDuration = 0.25f;

    [Header("Sculpt Only Mode")]
    public MeshRenderer SculptOnlyRenderer;
    public Material SculptOnlyMaterial;
    public Material NoSculptOnlyMaterial;

    [Header("Color Overrides")]
    public bool IsOverrideBGColor;
    public bool IsOverrideCylColor;
    public Color OverrideTopBGColor = Color.white;
    public Color OverrideBottomBGColor = Color.white;
    public Color OverrideTopCylColor = Color.white;
    public Color OverrideBottomCylColor = Color.white;

    [Header("Current Data")]
    public ColorData CurrentColorData;
    /// <summary>
    /// Only when this is true does Awake apply colours and subscribe to gameplay events; otherwise
    /// Awake just logs an error.
    /// </summary>
    public bool UsedInRuntime;

    /// <summary>
    /// The override runs from the top colour at time 0 to the bottom colour at time 1. The stored
    /// gradient is cloned, so the line renderer is handed a separate Gradient rather than the
    /// object held by CurrentColorData.
    /// </summary>
    public void RefreshBGColor()
    {
        if(IsOverrideBGColor)
            BackgroundLineRenderer.colorGradient = GradFromColors(OverrideTopBGColor, OverrideBottomBGColor);
        else
            BackgroundLineRenderer.colorGradient = CustomGradientUtilities.Clone(CurrentColorData.BackgroundGradient);
    }

    /// <summary>
    /// Sets only colour keys, so alpha keeps the Gradient defaults; for example, white and black
    /// evaluate to mid grey at time 0.5.
    /// </summary>
    public static Gradient GradFromColors(Color c0, Color c1)
    {
        return new Gradient()
        {
            colorKeys = new GradientColorKey[] { new GradientColorKey(c0, 0), new GradientColorKey(c1, 1) }
        };
    }

    /// <summary>
    /// Generated multiply texture shared by the pottery and reference materials, created only when
    /// no prebuilt texture is used.
    /// </summary>
    private Texture2D _currentPotteryMultiplyTexture;
    /// <summary>
    /// The cylinder override passes bottom then top, the reverse of the background order, so the
    /// bottom colour sits at gradient time 0. Without an override, a prebuilt
    /// PotteryGradientTexture wins, and a texture is generated from PotteryGradient only when that
    /// is null.
    /// </summary>
    public void RefreshCylColor()
    {
        if(IsOverrideCylColor)
        {
            // The previous generated texture is destroyed before a new one replaces it, so
            // repeated refreshes do not pile up textures; outside play mode the reference is only
            // dropped.
            if(_currentPotteryMultiplyTexture != null)
            {
                if (Application.isPlaying)
                    Destroy(_currentPotteryMultiplyTexture);
                _currentPotteryMultiplyTexture = null;
            }
            _currentPotteryMultiplyTexture = ColorDataManager.Instance.GenerateTextureFromGradient(GradFromColors(OverrideBottomCylColor, OverrideTopCylColor));
            PotteryMaterial.SetTexture("_ColorMultiplyTexture", _currentPotteryMultiplyTexture);
            PotteryReferenceMaterial.SetTexture("_ColorMultiplyTexture", _currentPotteryMultiplyTexture);
        }
        else
        {
            if (CurrentColorData.PotteryGradientTexture != null)
            {
                PotteryMaterial.SetTexture("_ColorMultiplyTexture", CurrentColorData.PotteryGradientTexture);
                PotteryReferenceMaterial.SetTexture("_ColorMultiplyTexture", CurrentColorData.PotteryGradientTexture);
            }
            else
            {
                if (_currentPotteryMultiplyTexture != null)
                {
                    if (Application.isPlaying)
                        Destroy(_currentPotteryMultiplyTexture);
                    _currentPotteryMultiplyTexture = null;
                }
                _currentPotteryMultiplyTexture = ColorDataManager.Instance.GenerateTextureFromGradient(CurrentColorData.PotteryGradient);
                PotteryMaterial.SetTexture("_ColorMultiplyTexture", _currentPotteryMultiplyTexture);
                PotteryReferenceMaterial.SetTexture("_ColorMultiplyTexture", _currentPotteryMultiplyTexture);
            }
        }
    }

    public void SetSculptOnlyMode(bool value)
    {
        // Assigning sharedMaterial swaps the asset directly and creates no per-renderer material
        // instance.
        SculptOnlyRenderer.sharedMaterial = value ? SculptOnlyMaterial : NoSculptOnlyMaterial;
    }

    [ContextMenu("Start Blinking")]
    public void StartBlinking()
    {
        // Stopping by name first makes a new life loss restart the blink from t = 0 instead of
        // running two coroutines on the same material. Stopping by string only works because the
        // coroutine is also started by name.
        StopCoroutine("BlinkingCRT");
        StartCoroutine("BlinkingCRT");
    }

    private void ResetBlinkingColor()
    {
        BlinkingTargetCylinderMaterial.color = BlinkingDefaultColor;
    }

    /// <summary>
    /// With the default 0.25 s and frames of about 0.0167 s, t / BlinkingDuration steps 0, 0.067,
    /// 0.133 and so on, giving about 15 samples that all stay below 1, so the default colour is set
    /// explicitly at the end. If BlinkingDuration is 0 or less, the loop never runs and only the
    /// default colour is set.
    /// </summary>
    private IEnumerator BlinkingCRT()
    {
        float t = 0;
        while(t < BlinkingDuration)
        {
            BlinkingTargetCylinderMaterial.color = BlinkGradient.Evaluate(t / BlinkingDuration);
            t += Time.deltaTime;
            yield return null;
        }
        BlinkingTargetCylinderMaterial.color = BlinkingDefaultColor;
    }

    /// <summary>
    /// Generated wheel multiply texture, created only when ColorData has no prebuilt wheel texture.
    /// </summary>
    private Texture2D _currentPotteryWheelMultiplyTexture;
    /// <summary>
    /// Clears the material slots along with destroying the generated textures, so the material
    /// assets are not left pointing at destroyed textures.
    /// </summary>
    private void OnDestroy()
    {
        if (_currentPotteryMultiplyTexture != null)
        {
            Destroy(_currentPotteryMultiplyTexture);
            _currentPotteryMultiplyTexture = null;
            PotteryMaterial.SetTexture("_ColorMultiplyTexture", null);
            PotteryReferenceMaterial.SetTexture("_ColorMultiplyTexture", null);
        }
        if (_currentPotteryWheelMultiplyTexture != null)
        {
            Destroy(_currentPotteryWheelMultiplyTexture);
            _currentPotteryWheelMultiplyTexture = null;
            PotteryWheelMaterial.SetTexture("_ColorMultiplyTexture", null);
        }
        if(_currentPotteryWallTexture != null)
        {
            Destroy(_currentPotteryWallTexture);
            _currentPotteryWallTexture = null;
            PotteryWallMaterial.mainTexture = null;
        }
    }

    /// <summary>
    /// Applies every field of CurrentColorData. The cylinder branch repeats RefreshCylColor's
    /// non-override path, and the wall has no prebuilt-texture option, so its texture is
    /// regenerated on every call.
    /// </summary>
    public void SetCurrentColorDataToScene()
    {
        if (IsOverrideBGColor)
            RefreshBGColor();
        else
            BackgroundLineRenderer.colorGradient = CustomGradientUtilities.Clone(CurrentColorData.BackgroundGradient);
        if (IsOverrideCylColor)
            RefreshCylColor();
        else
        {
            if (CurrentColorData.PotteryGradientTexture != null)
            {
                PotteryMaterial.SetTexture("_ColorMultiplyTexture", CurrentColorData.PotteryGradientTexture);
                PotteryReferenceMaterial.SetTexture("_ColorMultiplyTexture", CurrentColorData.PotteryGradientTexture);
            }
            else
            {
                if (_currentPotteryMultiplyTexture != null)
                {
                    if (Application.isPlaying)
                        Destroy(_currentPotteryMultiplyTexture);
                    _currentPotteryMultiplyTexture = null;
                }
                _currentPotteryMultiplyTexture = ColorDataManager.Instance.GenerateTextureFromGradient(CurrentColorData.PotteryGradient);
                PotteryMaterial.SetTexture("_ColorMultiplyTexture", _currentPotteryMultiplyTexture);
                PotteryReferenceMaterial.SetTexture("_ColorMultiplyTexture", _currentPotteryMultiplyTexture);
            }
        }
        // The wheel follows the same rule as the pot: a prebuilt texture is preferred, otherwise
        // one is generated from the gradient and owned here.
        if (CurrentColorData.PotteryWheelGradientTexture != null)
        {
            PotteryWheelMaterial.SetTexture("_ColorMultiplyTexture", CurrentColorData.PotteryWheelGradientTexture);
        }
        else
        {
            if (_currentPotteryWheelMultiplyTexture != null)
            {
                if (Application.isPlaying)
                    Destroy(_currentPotteryWheelMultiplyTexture);
                _currentPotteryWheelMultiplyTexture = null;
            }
            _currentPotteryWheelMultiplyTexture = ColorDataManager.Instance.GenerateTextureFromGradient(CurrentColorData.PotteryWheelGradient);
            PotteryWheelMaterial.SetTexture("_ColorMultiplyTexture", _currentPotteryWheelMultiplyTexture);
        }
        PotteryParticleSystem.SetColor(CurrentColorData.ParticleColor);
        PickUIImage.color = CurrentColorData.PickColor;
        FrontPotReferenceMaterial.color = CurrentColorData.FrontPotColor;

        if (_currentPotteryWallTexture != null)
        {
            if (Application.isPlaying)
                Destroy(_currentPotteryWallTexture);
            _currentPotteryWallTexture = null;
        }
        _currentPotteryWallTexture = ColorDataManager.Instance.GenerateTextureFromGradient(CurrentColorData.PotteryWallGradient);
        PotteryWallMaterial.mainTexture = _currentPotteryWallTexture;
    }

    /// <summary>
    /// With fromScene, builds a fresh ColorData from what the scene currently shows; the gradient
    /// and multiply-texture fields keep their ColorData defaults. A main texture that is not a
    /// Texture2D makes the cast throw, while null passes through. Without fromScene, a copy of
    /// CurrentColorData is stored instead.
    /// </summary>
    public void CacheColorsToColorDataSO(ColorDataSO cd, bool fromScene)
    {
        if(fromScene)
        {
            cd.ColorData = new ColorData();
            ColorData colorData = cd.ColorData;
            colorData.BackgroundGradient = CustomGradientUtilities.Clone(BackgroundLineRenderer.colorGradient);
            colorData.PotteryTexture = (Texture2D)PotteryMaterial.mainTexture;
            colorData.PotteryWheelTexture = (Texture2D)PotteryWheelMaterial.mainTexture;
            colorData.ParticleColor = PotteryParticleSystem.GetColor();
            colorData.PickColor = PickUIImage.color;
            colorData.FrontPotColor = FrontPotReferenceMaterial.color;
        }
        else
        {
            cd.ColorData = CurrentColorData.Copy();
        }
    }

    private void Awake()
    {
        if (UsedInRuntime)
        {
            // Index 0 with the bonus flag false is the starting palette. The blink colour is then
            // reset so the target cylinder starts at its default, whatever colour the material
            // asset last held.
            GameplayManager.Instance.OnCurrentLevelIndexChanged.AddListener(OnCurrentLevelIndexChangedListener);

            SetColorDataInstant(ColorDataManager.Instance.GetColorDataForIndex(0, false).ColorData);
            ResetBlinkingColor();
            GameplayManager.Instance.OnLivesChanged.AddListener(OnLivesChanged);
        }
        else
        {
            Debug.LogError("ColorRuntimeManager active, but not used in runtime");
        }
    }

    private void OnLivesChanged(int oldLives, int newLives)
    {
        // Only a drop in lives blinks: 3 to 2 starts it, while 2 to 3 or an unchanged count does
        // nothing.
        if (newLives < oldLives)
        {
            StartBlinking();
        }
    }

    private void OnCurrentLevelIndexChangedListener(int levelIndex)
    {
        // IsBonusLevel is read at the moment the event fires and chooses between the bonus and
        // regular palettes for this level index.
        ColorDataSO colorDataSO = ColorDataManager.Instance.GetColorDataForIndex(levelIndex, GameplayManager.Instance.IsBonusLevel);
        SetColorDataInstant(colorDataSO.ColorData);
    }

    private void SetColorDataInstant(ColorData colorData)
    {
        // Taking a copy keeps CurrentColorData a separate object from the one held by the
        // ColorDataSO asset.
        CurrentColorData = colorData.Copy();
        SetCurrentColorDataToScene();
    }
}
