/*
 * Swaps a TextMeshPro label's font, and its material when one is supplied, to the current
 * language's font at FontIndex without touching the text. It refreshes on enable and on
 * OnLanguageChanged, skipping any language already applied according to LastLanguageIndexAssigned.
 * Subscription happens once, only when ShouldSubscribeAndSetupInEnable is set, and is removed on
 * destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizationUIFontOnlyAssign : MonoBehaviour
{
    public TextMeshProUGUI Text;
    private bool _didFirstEnable;
    [Header("Font index of -1 is default")]
    public int FontIndex = -1;
    [Header("FLAGS")]
    public bool ShouldSubscribeAndSetupInEnable = true;
    [Header("Runtime")]
    public int LastLanguageIndexAssigned = -1;

    private void Reset()
    {
        Text = GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// Reapplies the font directly, bypassing the LastLanguageIndexAssigned check.
    /// </summary>
    public void ForceUpdate()
    {
        UpdateContent();
    }
    
    private void UpdateContent()
    {
        LanguageFontData currentLanguageFontAsset = LocalizationRuntimeManager.Instance.GetCurrentLanguageFontAsset(FontIndex);
        // The font is assigned only when it differs, and a null material leaves fontSharedMaterial
        // as it was.
        if (currentLanguageFontAsset.FontAsset != Text.font)
        {
            Text.font = currentLanguageFontAsset.FontAsset;
            if (currentLanguageFontAsset.Material != null)
            {
                Text.fontSharedMaterial = currentLanguageFontAsset.Material;
            }
        }
    }

    private void OnEnable()
    {
        // With the flag off, nothing happens on enable and the component never subscribes, so
        // ForceUpdate is the only way it applies a font.
        if (ShouldSubscribeAndSetupInEnable)
        {
            OnLanguageChangedListener(-1, LocalizationRuntimeManager.Instance.CurrentLanugageIndex);
            if (!_didFirstEnable)
            {
                _didFirstEnable = true;
                LocalizationRuntimeManager.Instance.OnLanguageChanged.AddListener(OnLanguageChangedListener);
            }
        }
    }

    private void OnLanguageChangedListener(int lastLanguageIndex, int newLanguageIndex)
    {
        if (enabled && LastLanguageIndexAssigned != newLanguageIndex)
        {
            LastLanguageIndexAssigned = newLanguageIndex;
            UpdateContent();
        }
    }

    private void OnDestroy()
    {
        if (_didFirstEnable && LocalizationRuntimeManager.HasRawInstance)
        {
            LocalizationRuntimeManager.Instance.OnLanguageChanged.RemoveListener(OnLanguageChangedListener);
        }
    }
}
