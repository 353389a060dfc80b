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
		int result = -1;
		if (LanguageIDToDataIndex.TryGetValue(languageID, out result))
		{
			return result;
		}
		Debug.LogError("Error - LocalizationDataManager - unknown language id \"" + languageID + "\"");
		return 0;
	}

	public LanguageData GetLanguageDataForID(string languageID)
	{
		int result = -1;
		if (LanguageIDToDataIndex.TryGetValue(languageID, out result))
		{
			return LanguageDataList[result];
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
		LanguageData languageDataForIndex = GetLanguageDataForIndex(languageIndex);
		return languageDataForIndex.FontDataAssetList[languageDataForIndex.NativeFontIndex];
	}

	public LanguageFontData GetFontAsset(int languageIndex, int fontIndex)
	{
		LanguageData languageDataForIndex = GetLanguageDataForIndex(languageIndex);
		int count = languageDataForIndex.FontDataAssetList.Count;
		if (fontIndex < 0)
		{
			if (count > 0)
			{
				return languageDataForIndex.FontDataAssetList[0];
			}
			return DefaultFontAsset;
		}
		if (fontIndex < count)
		{
			return languageDataForIndex.FontDataAssetList[fontIndex];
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
		int value = -1;
		if (LanguageSpriteDataKeyToIndex.TryGetValue(key, out value))
		{
			return LanguageSpriteData[value].GetSprite(languageID);
		}
		Debug.LogError("No sprite found for key \"" + key + "\" and language id \"" + languageID + "\", returning default sprite");
		return DefaultLocalizationSprite;
	}

	public Dictionary<string, string> LoadLanguage(int languageIndex)
	{
		LanguageData languageDataForIndex = GetLanguageDataForIndex(languageIndex);
		string rootFolderLocation = languageDataForIndex.RootFolderLocation;
		TextAsset[] array = Resources.LoadAll<TextAsset>(rootFolderLocation);
		Dictionary<string, string> result = new Dictionary<string, string>();
		if (DoLogLoadingProblemsToTempFile)
		{
			_logProblems.Clear();
		}
		string[] contentDelimiter = ContentDelimiter;
		char commentCharacter = CommentCharacter;
		for (int i = 0; i < array.Length; i++)
		{
			TextAsset textAsset = array[i];
			string text = array[i].text;
			string[] array2 = text.Split(NewlineSplit, StringSplitOptions.None);
			for (int j = 0; j < array2.Length; j++)
			{
				string text2 = array2[j];
				if (string.IsNullOrEmpty(text2))
				{
					continue;
				}
				if (text2[0] == commentCharacter)
				{
				}
				else if (text2.Contains(contentDelimiter[0]))
				{
					string[] array3 = text2.Split(contentDelimiter, StringSplitOptions.RemoveEmptyEntries);
					if (array3.Length == 2)
					{
						string text3 = array3[0].Trim();
						string text4 = array3[1].Trim();
						string value = string.Empty;
						if (result.TryGetValue(text3, out value))
						{
							if (LogDuplicateKeys && DoLogToConsole)
							{
								Debug.LogError("Warning line in file " + textAsset.name + "\" line " + (j + 1) + " \"" + text2 + "\"\nKey = \"" + text3 + "\" already present with value = \"" + value + "\" new value = \"" + text4 + "\"");
							}
						}
						else
						{
							text4 = text4.Replace(NewlineToken, Environment.NewLine);
							result.Add(text3, text4);
						}
					}
					else if (LogInvalidDelimiterLine && DoLogToConsole)
					{
						Debug.LogError("Invalid line in file " + textAsset.name + "\" line " + (j + 1) + " \"" + text2 + "\"\nwrong amount of delimited (by \"" + contentDelimiter[0] + "\"content = " + array3.Length);
					}
				}
				else if (LogInvalidNoDelimiterLine && DoLogToConsole)
				{
					Debug.LogError("Invalid line in file " + textAsset.name + "\" line " + (j + 1) + " \"" + text2 + "\"\nnot a comment (" + commentCharacter + ") nor a delimited line (" + contentDelimiter[0] + ")");
				}
			}
		}
		for (int k = 0; k < array.Length; k++)
		{
			Resources.UnloadAsset(array[k]);
			array[k] = null;
		}
		array = null;
		return result;
	}
}
