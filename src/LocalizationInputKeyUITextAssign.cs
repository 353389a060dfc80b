/*
 * Shows a localized string in a TextMeshPro label and re-renders it whenever
 * LocalizationRuntimeManager reports a language change. The string is looked up by NoneKey and can
 * be formatted with Params. The change listener is added once, either in OnEnable or on the first
 * SetupKeyAndLocalize call depending on the two flags, and it is removed in OnDestroy.
 * LastLanguageIndexAssigned records the language last rendered, so repeated notifications for that
 * same language are skipped. SetRawValueExplicit skips the lookup and shows a caller-supplied
 * string in LocalizationDataManager's default input-key font.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizationInputKeyUITextAssign : MonoBehaviour
{
    [Header("Edit Time")]
    public string NoneKey;
    [Header("Text Reference")]
    public TextMeshProUGUI Text;
    public bool ShouldSubscribeAndSetupOnFirstExternalSetup;
    public int ParamsLength;
    private bool _didFirstEnable;
    public bool LocalizeParameters;
    public string[] Params = new string[0];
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
    /// Assigns a new key and renders it immediately. Params is replaced only when a non-empty array
    /// is passed; null or empty parameters keep the previous Params and ParamsLength.
    /// </summary>
    public void SetupKeyAndLocalize(string newKey, string[] parameters = null, bool localizeParameters = false)
    {
        LocalizeParameters = localizeParameters;
        NoneKey = newKey;
        if (parameters != null && parameters.Length > 0)
        {
            Params = parameters;
            ParamsLength = Params.Length;
        }
        // Recording the current language before UpdateContent makes a later notification for this
        // same language a no-op.
        LastLanguageIndexAssigned = LocalizationRuntimeManager.Instance.CurrentLanugageIndex;
        UpdateContent();
        if (ShouldSubscribeAndSetupOnFirstExternalSetup)
        {
            Setup();
        }
    }

    public void SetRawValueExplicit(string rawValue)
    {
        // The font is switched to the constant default before the text is set, so the raw value
        // never appears in a language-specific font; the next UpdateContent restores the language
        // font.
        UpdateWithDefaultFont();
        Text.text = rawValue;
    }

    public void ClearText()
    {
        Text.text = String.Empty;
    }

    private void UpdateFont()
    {
        LanguageFontData currentLanguageFontAsset = LocalizationRuntimeManager.Instance.GetCurrentLanguageFontAsset(FontIndex);
        // The font is assigned only when it differs, and fontSharedMaterial is left untouched when
        // the language data supplies no material.
        if (currentLanguageFontAsset.FontAsset != Text.font)
        {
            Text.font = currentLanguageFontAsset.FontAsset;
            if (currentLanguageFontAsset.Material != null)
            {
                Text.fontSharedMaterial = currentLanguageFontAsset.Material;
            }
        }
    }

    /// <summary>
    /// Ignores the custom language font to use a CONSTANT default font.
    /// </summary>
    private void UpdateWithDefaultFont()
    {
        LanguageFontData defaultFontAsset = LocalizationDataManager.Instance.DefaultInputKeyFontAsset;
        if (defaultFontAsset.FontAsset != Text.font)
        {
            Text.font = defaultFontAsset.FontAsset;
            if (defaultFontAsset.Material != null)
            {
                Text.fontSharedMaterial = defaultFontAsset.Material;
            }
        }
    }

    private void UpdateContent()
    {
        UpdateFont();
        // ParamsLength, not Params.Length, chooses the branch; it is refreshed in OnEnable and
        // SetupKeyAndLocalize. Example: a value "Level {0} of {1}" with Params ["3", "10"] renders
        // "Level 3 of 10".
        if (ParamsLength == 0)
        {
            Text.text = LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(NoneKey, this);
            return;
        }
        else if (LocalizeParameters)
        {
            // With LocalizeParameters, each parameter is itself treated as a key, so a missing one
            // falls back to its key text.
            string[] localizedParams = new string[Params.Length];
            for (int i = 0; i < Params.Length; i++)
            {
                localizedParams[i] = LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(Params[i], this);
            }
            Text.text = String.Format(LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(NoneKey, this), localizedParams);
        }
        else
        {
            Text.text = String.Format(LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(NoneKey, this), Params);
        }
    }

    private void OnEnable()
    {
        // Syncs the count with Params as serialized before any rendering.
        ParamsLength = Params.Length;
        if (ShouldSubscribeAndSetupInEnable)
        {
            // Passing the current index forces a render if the language changed while this
            // component was disabled, because the listener ignores calls while disabled.
            OnLanguageChangedListener(-1, LocalizationRuntimeManager.Instance.CurrentLanugageIndex);
            Setup();
        }
    }

    private void Setup()
    {
        // The flag stops the listener from being added twice across repeated enables or external
        // setups; the listener stays registered while disabled.
        if (!_didFirstEnable)
        {
            _didFirstEnable = true;
            LocalizationRuntimeManager.Instance.OnLanguageChanged.AddListener(OnLanguageChangedListener);
        }
    }

    private void OnLanguageChangedListener(int lastLanguageIndex, int newLanguageIndex)
    {
        // this != null uses Unity's destroyed-object check, so a destroyed component that is still
        // notified does nothing.
        if (this != null && enabled && LastLanguageIndexAssigned != newLanguageIndex)
        {
            LastLanguageIndexAssigned = newLanguageIndex;
            UpdateContent();
        }
    }

    private void OnDestroy()
    {
        // HasRawInstance is checked instead of Instance, so teardown never finds or creates a
        // manager just to unsubscribe.
        if (_didFirstEnable && LocalizationRuntimeManager.HasRawInstance)
        {
            LocalizationRuntimeManager.Instance.OnLanguageChanged.RemoveListener(OnLanguageChangedListener);
        }
    }
}
