/*
 * Holds the string table for each language, tracks the current language index and broadcasts
 * changes through OnLanguageChanged as (previous, new) index pairs. The first instance to wake
 * persists across scenes and runs InitializeLoad, which sizes the per-language tables, restores
 * the saved language ID and selects it; any later instance destroys itself. A language table is
 * loaded from LocalizationDataManager the first time that language is selected. Lookups return the
 * key itself and log an error when the current index is out of range, the table is not loaded or
 * the key is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LocalizationRuntimeManager : MonoBehaviour
{
    private static LocalizationRuntimeManager _instance;

    /// <summary>
    /// Listeners receive (lastIndex, newIndex); on the first selection lastIndex is -1.
    /// </summary>
    public SafeEvent<int, int> OnLanguageChanged = new SafeEvent<int, int>();
    /// <summary>
    /// Data and IsDataLoadedList are indexed by language index, and after InitializeLoad each holds
    /// LanguageCount entries.
    /// </summary>
    public List<Dictionary<string, string>> Data = new List<Dictionary<string, string>>();
    public List<bool> IsDataLoadedList = new List<bool>();
    public int LanguageCount;
    public int CurrentLanugageIndex = -1;
    private bool _didInitialize;
    private int _steamLanguageIndex = -1;
    private int _loadedLanguageIndex = -1;

    public static bool HasRawInstance => _instance != null;
    public static LocalizationRuntimeManager Instance
    {
        get
        {
            // Lazily resolves the instance: an existing scene object is preferred, and otherwise a
            // new GameObject is created for it. Reading Instance during teardown can therefore
            // create an object, which HasRawInstance avoids.
            if (_instance == null)
            {
                _instance = FindObjectOfType<LocalizationRuntimeManager>();
                if (_instance == null)
                {
                    _instance = new GameObject("LocalizationRuntimeManager_FORCED").AddComponent<LocalizationRuntimeManager>();
                }
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        // A second manager, such as one placed in a later scene, destroys itself so only the first
        // keeps serving Instance.
        if (_instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            InitializeLoad();
        }
    }

    public string GetCurrentLanguageID()
    {
        return LocalizationDataManager.Instance.GetLanguageDataForIndex(CurrentLanugageIndex).LanguageID;
    }

    public int SteamLanguageIndex
    {
        get
        {
            return _steamLanguageIndex;
        }
    }

    public int LoadedLanguageIndex
    {
        get
        {
            return _loadedLanguageIndex;
        }
    }

    public void InitializeLoad()
    {
        if (_didInitialize)
        {
            return;
        }
        // Set before loading, so a repeated call cannot append a second set of language slots.
        _didInitialize = true;
        List<LocalizationDataManager.LanguageData> languageDataList = LocalizationDataManager.Instance.LanguageDataList;
        LanguageCount = languageDataList.Count;
        // Each language starts unloaded with an empty table; LoadEntireLanguageData replaces the
        // slot later.
        for (int i = 0; i < LanguageCount; i++)
        {
            IsDataLoadedList.Add(false);
            Data.Add(new Dictionary<string, string>());
        }
        LoadLanguage();
    }

    public void LoadEntireLanguageData(int languageIndex)
    {
        // A reload is refused and the existing table stays in place.
        if (IsDataLoadedList[languageIndex])
        {
            Debug.LogError("Language at index " + languageIndex + " already loaded, returning");
            return;
        }

        Data[languageIndex] = LocalizationDataManager.Instance.LoadLanguage(languageIndex);
        IsDataLoadedList[languageIndex] = true;
    }

    public void LoadLanguage()
    {
        string languageID;
        if (!SaveLoadManager.Load("language", out languageID))
        {
            // With no saved language, index 0 is selected.
            SetLanguage(0);
        }
        else
        {
            _loadedLanguageIndex = LocalizationDataManager.Instance.GetIndexForLanguageID(languageID);
            Debug.Log("Localization: Loaded language id \"" + languageID + "\"");
            // Any out-of-range result from the ID lookup falls back to language 0.
            if (_loadedLanguageIndex < 0 || _loadedLanguageIndex >= LanguageCount)
            {
                Debug.LogError("Loaded invalid language index = " + _loadedLanguageIndex + ", resetting to 0", this);
                _loadedLanguageIndex = 0;
            }
            SetLanguage(_loadedLanguageIndex);
        }
    }

    public void SaveLanguage()
    {
        SaveLoadManager.Save("language", LocalizationDataManager.Instance.GetLanguageDataForIndex(CurrentLanugageIndex).LanguageID);
    }

    public void SetLanguage(int index)
    {
        int lastIndex = CurrentLanugageIndex;
        // Selecting the current language does nothing: no load, no save and no event.
        // CurrentLanugageIndex starts at -1, so the first valid selection always proceeds.
        if (lastIndex != index)
        {
            CurrentLanugageIndex = index;
            if (!IsDataLoadedList[CurrentLanugageIndex])
            {
                LoadEntireLanguageData(CurrentLanugageIndex);
            }
            // Data is loaded before the event fires, so listeners find the new table when they
            // look up keys. The choice is saved on every change, including the initial one.
            SaveLanguage();
            OnLanguageChanged.Invoke(lastIndex, CurrentLanugageIndex);
        }
    }

    public void SetLanguage(string languageID)
    {
        SetLanguage(LocalizationDataManager.Instance.GetIndexForLanguageID(languageID));
    }

    public void SetNextLanguage()
    {
        // Wraps forward; with 3 languages, index 2 becomes (2 + 1) % 3 = 0.
        SetLanguage((CurrentLanugageIndex + 1) % LanguageCount);
    }

    public void SetPrevLanguage()
    {
        // Adding LanguageCount keeps the operand non-negative; with 3 languages, index 0 becomes
        // (0 - 1 + 3) % 3 = 2.
        SetLanguage((CurrentLanugageIndex - 1 + LanguageCount) % LanguageCount);
    }

    public LanguageFontData GetNativeLanguageFontAssetForIndex(int languageIndex)
    {
        return LocalizationDataManager.Instance.GetNativeFontAsset(languageIndex);
    }

    public LanguageFontData GetCurrentLanguageFontAsset(int fontIndex = -1)
    {
        return LocalizationDataManager.Instance.GetFontAsset(CurrentLanugageIndex, fontIndex);
    }

    /// <summary>
    /// source is passed only as the log context, so the calling object can be selected from the
    /// console.
    /// </summary>
    public string GetCurrentLanguageValueForKey(string key, UnityEngine.Object source = null)
    {
        string value = key;
        if (CurrentLanugageIndex >= 0 && CurrentLanugageIndex < LanguageCount)
        {
            if (!IsDataLoadedList[CurrentLanugageIndex])
            {
                Debug.LogError("Language at current index " + CurrentLanugageIndex + " is not loaded, returning key, click for source", source);
                return value;
            }
            // A failed TryGetValue sets value to null, which is why the key is returned explicitly
            // below instead of value.
            if (Data[CurrentLanugageIndex].TryGetValue(key, out value))
            {
                return value;
            }
            Debug.LogError("Value not found for language index " + CurrentLanugageIndex + " and key \"" + key + "\", returning key, click for source", source);
            return key;
        }

        Debug.LogError("Invalid current language index = " + CurrentLanugageIndex + " Data.Count = " + LanguageCount + ", returning key, click for source", source);
        return key;
    }

    /// <summary>
    /// Formats a found value with parameters; every fallback returns the key unformatted.
    /// </summary>
    public string GetCurrentLanguageValueForKey(string key, UnityEngine.Object source = null, params object[] parameters)
    {
        string value = key;
        if (CurrentLanugageIndex >= 0 && CurrentLanugageIndex < LanguageCount)
        {
            if (!IsDataLoadedList[CurrentLanugageIndex])
            {
                Debug.LogError("Language at current index " + CurrentLanugageIndex + " is not loaded, returning key, returning key, click for source", source);
                return value;
            }
            if (Data[CurrentLanugageIndex].TryGetValue(key, out value))
            {
                return String.Format(value, parameters);
            }
            Debug.LogError("Value not found for language index " + CurrentLanugageIndex + " and key \"" + key + "\", returning key, click for source", source);
            return key;
        }

        Debug.LogError("Invalid current language index = " + CurrentLanugageIndex + " Data.Count = " + LanguageCount + ", returning key, click for source", source);
        return key;
    }

    public Sprite GetCurrentLanguageSpriteForKey(string key)
    {
        // An out-of-range index logs an error and returns the default sprite instead of querying
        // per-language data.
        if (CurrentLanugageIndex >= 0 && CurrentLanugageIndex < LanguageCount)
        {
            return LocalizationDataManager.Instance.GetSpriteForIndex(key, CurrentLanugageIndex);
        }
        Debug.LogError("Invalid current language index = " + CurrentLanugageIndex + " Data.Count = " + LanguageCount);
        return LocalizationDataManager.Instance.DefaultLocalizationSprite;
    }

    public string GetNativeLanguageNameForIndex(int index)
    {
        return LocalizationDataManager.Instance.GetLanguageDataForIndex(index).NativeLanguageName;
    }
}
