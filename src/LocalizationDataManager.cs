using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LanguageFontData
{
	public TMPro.TMP_FontAsset FontAsset;

	public Material Material;
}

[CreateAssetMenu(menuName = "Manager/Localization/LocalizationDataManager", fileName = "LocalizationDataManager")]
public class LocalizationDataManager : ScriptableObject
{
	[Serializable]
	public class LanguageData
	{
		public string LanguageID;

		public string RootFolderLocation;

		public string NativeLanguageName;

		public List<LanguageFontData> FontDataAssetList = new List<LanguageFontData>();

		public int NativeFontIndex;
	}

	private static LocalizationDataManager _instance;

	public Sprite DefaultLocalizationSprite;

	[Header("Rebuild Time")]
	public int LanguageCount;

	[Header("Edit Time")]
	public List<LanguageData> LanguageDataList = new List<LanguageData>();

	[Header("Edit Time - Sprite Data")]
	public List<LocalizationSpriteData> LanguageSpriteData = new List<LocalizationSpriteData>();

	private Dictionary<string, int> LanguageSpriteDataKeyToIndex = new Dictionary<string, int>();

	[Space]
	public LanguageFontData DefaultFontAsset = new LanguageFontData();

	[Space]
	public LanguageFontData DefaultInputKeyFontAsset = new LanguageFontData();

	[Header("Special Delimiters - Do not edit!")]
	public string PureContentDelimiter = ";;";

	public string[] ContentDelimiter = new string[1] { ";;" };

	public char CommentCharacter = '#';

	public string NewlineToken = "_newline_";

	[Header("Flags")]
	public bool LogDuplicateKeys = true;

	public bool LogInvalidDelimiterLine = true;

	public bool LogInvalidNoDelimiterLine = true;

	public bool DoLogToConsole = true;

	public bool DoLogLoadingProblemsToTempFile = true;

	private List<string> _logProblems = new List<string>();

	private Dictionary<string, int> LanguageIDToDataIndex = new Dictionary<string, int>();

	private static readonly string[] NewlineSplit = new string[3] { "\r\n", "\r", "\n" };

	public static string ResourcePath = "LocalizationDataManager";

	public static LocalizationDataManager Instance
	{
		get
		{
			if (_instance == null)
			{
				LoadInstance();
			}
			if (_instance == null)
			{
				Debug.LogWarning("Instance is null");
			}
			return _instance;
		}
	}

	private static void LoadInstance()
	{
		_instance = (LocalizationDataManager)Resources.Load(ResourcePath);
		_instance.Initialize();
	}

	public int GetIndexForLanguageID(string languageID)
	{
		int index = -1;
		if (LanguageIDToDataIndex.TryGetValue(languageID, out index))
		{
			return index;
		}
		Debug.LogError("Error - LocalizationDataManager - unknown language id \"" + languageID + "\"");
		return 0;
	}

	public LanguageData GetLanguageDataForID(string languageID)
	{
		int index = -1;
		if (LanguageIDToDataIndex.TryGetValue(languageID, out index))
		{
			return LanguageDataList[index];
		}
		Debug.LogError("Error - LocalizationDataManager - unknown language id \"" + languageID + "\"");
		return LanguageDataList[0];
	}

	public LanguageData GetLanguageDataForIndex(int index)
	{
		if (index >= 0 && index < LanguageCount)
		{
			return LanguageDataList[index];
		}
		Debug.LogError("Error - LocalizationDataManager - Invalid index " + index + " language count = " + LanguageCount);
		return LanguageDataList[0];
	}

	public LanguageFontData GetNativeFontAsset(int languageIndex)
	{
		LanguageData languageData = GetLanguageDataForIndex(languageIndex);
		return languageData.FontDataAssetList[languageData.NativeFontIndex];
	}

	public LanguageFontData GetFontAsset(int languageIndex, int fontIndex)
	{
		LanguageData languageData = GetLanguageDataForIndex(languageIndex);
		int count = languageData.FontDataAssetList.Count;
		if (fontIndex < 0)
		{
			if (count > 0)
			{
				return languageData.FontDataAssetList[0];
			}
			return DefaultFontAsset;
		}
		if (fontIndex < count)
		{
			return languageData.FontDataAssetList[fontIndex];
		}
		Debug.LogError("Invalid font index " + fontIndex + " for language index " + languageIndex + ", returning default");
		return DefaultFontAsset;
	}

	private void Initialize()
	{
		ReloadData();
	}

	public void ReloadData()
	{
		LanguageIDToDataIndex.Clear();
		LanguageCount = LanguageDataList.Count;
		for (int i = 0; i < LanguageCount; i++)
		{
			LanguageData languageData = LanguageDataList[i];
			LanguageIDToDataIndex.Add(languageData.LanguageID, i);
		}
		LanguageSpriteDataKeyToIndex.Clear();
		int count = LanguageSpriteData.Count;
		for (int j = 0; j < count; j++)
		{
			LanguageSpriteDataKeyToIndex.Add(LanguageSpriteData[j].Key, j);
		}
	}

	public Sprite GetSpriteForIndex(string key, int languageIndex)
	{
		string languageID = GetLanguageDataForIndex(languageIndex).LanguageID;
		int spriteDataIndex = -1;
		if (LanguageSpriteDataKeyToIndex.TryGetValue(key, out spriteDataIndex))
		{
			return LanguageSpriteData[spriteDataIndex].GetSprite(languageID);
		}
		Debug.LogError("No sprite found for key \"" + key + "\" and language id \"" + languageID + "\", returning default sprite");
		return DefaultLocalizationSprite;
	}

	public Dictionary<string, string> LoadLanguage(int languageIndex)
	{
		LanguageData languageData = GetLanguageDataForIndex(languageIndex);
		TextAsset[] textAssets = Resources.LoadAll<TextAsset>(languageData.RootFolderLocation);
		Dictionary<string, string> result = new Dictionary<string, string>();
		if (DoLogLoadingProblemsToTempFile)
		{
			_logProblems.Clear();
		}
		string[] contentDelimiter = ContentDelimiter;
		char commentCharacter = CommentCharacter;
		for (int i = 0; i < textAssets.Length; i++)
		{
			TextAsset textAsset = textAssets[i];
			string[] lines = textAsset.text.Split(NewlineSplit, StringSplitOptions.None);
			for (int j = 0; j < lines.Length; j++)
			{
				string line = lines[j];
				if (string.IsNullOrEmpty(line))
				{
					continue;
				}
				if (line[0] == commentCharacter)
				{
				}
				else if (line.Contains(contentDelimiter[0]))
				{
					string[] parts = line.Split(contentDelimiter, StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length == 2)
					{
						string key = parts[0].Trim();
						string value = parts[1].Trim();
						string existingValue = string.Empty;
						if (result.TryGetValue(key, out existingValue))
						{
							if (LogDuplicateKeys && DoLogToConsole)
							{
								Debug.LogError("Warning line in file " + textAsset.name + "\" line " + (j + 1) + " \"" + line + "\"\nKey = \"" + key + "\" already present with value = \"" + existingValue + "\" new value = \"" + value + "\"");
							}
						}
						else
						{
							value = value.Replace(NewlineToken, Environment.NewLine);
							result.Add(key, value);
						}
					}
					else if (LogInvalidDelimiterLine && DoLogToConsole)
					{
						Debug.LogError("Invalid line in file " + textAsset.name + "\" line " + (j + 1) + " \"" + line + "\"\nwrong amount of delimited (by \"" + contentDelimiter[0] + "\"content = " + parts.Length);
					}
				}
				else if (LogInvalidNoDelimiterLine && DoLogToConsole)
				{
					Debug.LogError("Invalid line in file " + textAsset.name + "\" line " + (j + 1) + " \"" + line + "\"\nnot a comment (" + commentCharacter + ") nor a delimited line (" + contentDelimiter[0] + ")");
				}
			}
		}
		for (int k = 0; k < textAssets.Length; k++)
		{
			Resources.UnloadAsset(textAssets[k]);
			textAssets[k] = null;
		}
		textAssets = null;
		return result;
	}
}
