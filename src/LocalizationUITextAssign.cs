/*
 * Shows the localized string for ContentKey in either a legacy Unity Text or a TextMeshPro label,
 * chosen by UseUnityText, and can format it with Params. It re-renders when
 * LocalizationRuntimeManager reports a language change, after subscribing once either in OnEnable
 * or on the first SetupKeyAndLocalize, and it unsubscribes on destroy. LastLanguageIndexAssigned
 * skips notifications for a language already rendered. Only the TextMeshPro path receives the
 * per-language font.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LocalizationUITextAssign : MonoBehaviour
{
    [Header("Edit Time")]
    public string ContentKey;
    [Header("Text Reference")]
    public bool UseUnityText = true;
    public Text UnityText;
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

    /// <summary>
    /// With no RequireComponent on this class, either lookup can leave its field null.
    /// </summary>
    private void Reset()
    {
        Text = GetComponent<TextMeshProUGUI>();
        UnityText = GetComponent<Text>();
    }

    public void SetupKeyAndLocalize(string newKey, string[] parameters = null, bool localizeParameters = false)
    {
        LocalizeParameters = localizeParameters;
        ContentKey = newKey;
        // Null or empty parameters keep the previous Params and ParamsLength.
        if (parameters != null && parameters.Length > 0)
        {
            Params = parameters;
            ParamsLength = Params.Length;
        }
        // Recording the language before rendering makes a later notification for the same language
        // a no-op.
        LastLanguageIndexAssigned = LocalizationRuntimeManager.Instance.CurrentLanugageIndex;
        UpdateContent();
        if (ShouldSubscribeAndSetupOnFirstExternalSetup)
        {
            Setup();
        }
    }

    private void SetTextRaw(string text)
    {
        if (UseUnityText)
        {
            UnityText.text = text;
        }
        else
        {
            Text.text = text;
        }
    }

    public void SetRawValueExplicit(string rawValue)
    {
        // The raw value is shown in the current language's font, not a fixed default font.
        UpdateFont();
        SetTextRaw(rawValue);
    }

    public void ClearText()
    {
        SetTextRaw(String.Empty);
    }

    private void UpdateFont()
    {
        // A legacy Text keeps whatever font it was given.
        if (!UseUnityText)
        {
            LanguageFontData currentLanguageFontAsset = LocalizationRuntimeManager.Instance.GetCurrentLanguageFontAsset(FontIndex);
            if (currentLanguageFontAsset.FontAsset != Text.font)
            {
                Text.font = currentLanguageFontAsset.FontAsset;
                if (currentLanguageFontAsset.Material != null)
                {
                    Text.fontSharedMaterial = currentLanguageFontAsset.Material;
                }
            }
        }
    }

    private void UpdateContent()
    {
        UpdateFont();
        // ParamsLength selects the branch. With Params ["Alice"] and a value "Hi {0}", the label
        // shows "Hi Alice"; with LocalizeParameters, "Alice" would first be looked up as a key.
        if (ParamsLength == 0)
        {
            SetTextRaw(LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(ContentKey, this));
            return;
        }
        else if (LocalizeParameters)
        {
            string[] localizedParams = new string[Params.Length];
            for (int i = 0; i < Params.Length; i++)
            {
                localizedParams[i] = LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(Params[i], this);
            }
            SetTextRaw(String.Format(LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(ContentKey, this), localizedParams));
        }
        else
        {
            SetTextRaw(String.Format(LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(ContentKey, this), Params));
        }
    }

    private void OnEnable()
    {
        // Refreshes the count from Params as serialized before rendering.
        ParamsLength = Params.Length;
        if (ShouldSubscribeAndSetupInEnable)
        {
            // Forces a render when the language changed while this component was disabled.
            OnLanguageChangedListener(-1, LocalizationRuntimeManager.Instance.CurrentLanugageIndex);
            Setup();
        }
    }

    private void Setup()
    {
        // The listener is added once and stays registered while disabled.
        if (!_didFirstEnable)
        {
            _didFirstEnable = true;
            LocalizationRuntimeManager.Instance.OnLanguageChanged.AddListener(OnLanguageChangedListener);
        }
    }

    private void OnLanguageChangedListener(int lastLanguageIndex, int newLanguageIndex)
    {
        // this != null relies on Unity's destroyed-object check.
        if (this != null && enabled && LastLanguageIndexAssigned != newLanguageIndex)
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
