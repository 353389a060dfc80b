/*
 * Builds one TextMeshPro string from an ordered list of pieces. Each piece is either a
 * localization key, optionally formatted with its own Params, or raw text appended as is. The
 * string is rebuilt on ExternalSetup, on enable and on each language change, with the current
 * language's font applied first. The listener is added once, in OnEnable or on the first
 * ExternalSetup depending on the flags, and removed on destroy while a manager still exists.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizationUITextAssignMultipleKey : MonoBehaviour
{
    [Header("Text Reference")]
    public TextMeshProUGUI Text;
    public bool ShouldSubscribeAndSetupOnFirstExternalSetup;
    public int ParamsLength;
    private bool _didFirstEnable;
    public List<LocalizationPiece> Pieces = new List<LocalizationPiece>();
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

    public void ClearText()
    {
        Text.text = String.Empty;
    }

    private void UpdateFont()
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

    private void UpdateContent()
    {
        UpdateFont();
        StringBuilder builder = new StringBuilder();
        // Pieces are joined in list order: a key piece whose value is "Score: " followed by a raw
        // piece "42" shows "Score: 42".
        for (int i = 0, c = Pieces.Count; i < c; i++)
        {
            LocalizationPiece piece = Pieces[i];
            if (piece.IsKey)
            {
                if (piece.Params.Length > 0)
                {
                    // The string[] is passed as the params object[] itself through array
                    // covariance, so each string fills one placeholder; a missing key yields the
                    // unformatted key.
                    builder.Append(LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(piece.KeyOrRawValue, this, piece.Params));
                }
                else
                {
                    builder.Append(LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey(piece.KeyOrRawValue, this));
                }
            }
            else
            {
                // Raw pieces are neither looked up nor formatted.
                builder.Append(piece.KeyOrRawValue);
            }
        }
        Text.text = builder.ToString();
    }

    public void ExternalSetup()
    {
        // Renders without updating LastLanguageIndexAssigned, so a later enable for the current
        // language still re-renders.
        UpdateContent();
        if (ShouldSubscribeAndSetupOnFirstExternalSetup)
        {
            Setup();
        }
    }

    private void OnEnable()
    {
        if (ShouldSubscribeAndSetupInEnable)
        {
            // Renders on enable only if the language differs from the one last rendered here.
            OnLanguageChangedListener(-1, LocalizationRuntimeManager.Instance.CurrentLanugageIndex);
            Setup();
        }
    }

    private void Setup()
    {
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
        if (_didFirstEnable && LocalizationRuntimeManager.HasRawInstance)
        {
            LocalizationRuntimeManager.Instance.OnLanguageChanged.RemoveListener(OnLanguageChangedListener);
        }
    }

    [Serializable]
    public class LocalizationPiece
    {
        public string KeyOrRawValue;
        public bool IsKey;
        /// <summary>
        /// Used only for key pieces; an empty array means the value is appended unformatted.
        /// </summary>
        public string[] Params = new string[0];
    }
}
