/*
 * Keeps an Image's sprite set to the current language's sprite for ContentKey, refreshing on
 * enable and on every language change from LocalizationRuntimeManager. The listener is added once
 * on first enable and removed on destroy. LastLanguageIndexAssigned skips re-fetching for a
 * language already shown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Image))]
public class LocalizationSpriteUIImageAssign : MonoBehaviour
{
    [Header("Edit Time")]
    public string ContentKey;
    public Image Image;
    private bool _didFirstEnable;
    [Header("Runtime")]
    public int LastLanguageIndexAssigned = -1;

    private void Reset()
    {
        Image = GetComponent<Image>();
    }

    public void SetupKeyAndLocalize(string newKey)
    {
        ContentKey = newKey;
        LastLanguageIndexAssigned = LocalizationRuntimeManager.Instance.CurrentLanugageIndex;
        UpdateContent();
    }

    private void UpdateContent()
    {
        Image.sprite = LocalizationRuntimeManager.Instance.GetCurrentLanguageSpriteForKey(ContentKey);
    }

    private void OnEnable()
    {
        // Catches up on a language change that happened while this component was disabled, because
        // the listener ignores calls when not enabled.
        OnLanguageChangedListener(-1, LocalizationRuntimeManager.Instance.CurrentLanugageIndex);
        if (!_didFirstEnable)
        {
            _didFirstEnable = true;
            LocalizationRuntimeManager.Instance.OnLanguageChanged.AddListener(OnLanguageChangedListener);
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
        // HasRawInstance is used so that destroying this component never creates a manager.
        if (_didFirstEnable && LocalizationRuntimeManager.HasRawInstance)
        {
            LocalizationRuntimeManager.Instance.OnLanguageChanged.RemoveListener(OnLanguageChangedListener);
        }
    }
}
