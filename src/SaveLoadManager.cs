/*
 * Stores and reads string values in PlayerPrefs under given keys, logging each load.
 */
using UnityEngine;

/// <summary>
///     Implements custom Save/Load functionality.
/// </summary>
public class SaveLoadManager
{

    public const string LANGUAGE_KEY = "language";

    public static bool Load(string key, out string value)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            // A missing key yields an empty string, logs an error and returns false.
            value = string.Empty;
            Debug.LogError("SaveLoadManager - no value for key \"" + key + "\"");
            return false;
        }
        else
        {
            value = PlayerPrefs.GetString(key);
            Debug.LogWarning("SaveLoadManager - loaded key-value pair [" + key + "]->[" + value + "]");
            return true;
        }
    }

    public static void Save(string key, string value)
    {
        // The value is only set here; no PlayerPrefs.Save call is made.
        PlayerPrefs.SetString(key, value);
    }
}
