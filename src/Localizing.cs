using UnityEngine;
using System.Collections.Generic;

public delegate void LocalizingEventHandler();

/// <summary>
/// The languages the strings come in and the one in use, kept in PlayerPrefs.
/// </summary>
public class Localizing
{
	private const string LANGUAGE_VAR_NAME = "Language";

	public static List<string> availableLanguages = new List<string>();

	private static string mCurrentLanguage = string.Empty;

	public static event LocalizingEventHandler OnLanguageChange;

	/// <summary>
	/// Needs availableLanguages filled first. Writes the backing field, so loading raises no event.
	/// </summary>
	public static void Init()
	{
		string key = LANGUAGE_VAR_NAME;

		if (PlayerPrefs.HasKey(key) && availableLanguages.Contains(PlayerPrefs.GetString(key)))
		{
			mCurrentLanguage = PlayerPrefs.GetString(key);
		}
		else if (availableLanguages.Count > 0)
		{
			mCurrentLanguage = availableLanguages[0];
		}
	}

	public static string currentLanguage
	{
		get
		{
			return mCurrentLanguage;
		}
		set
		{
			if (mCurrentLanguage != value)
			{
				mCurrentLanguage = value;

				PlayerPrefs.SetString(LANGUAGE_VAR_NAME, mCurrentLanguage);

				if (OnLanguageChange != null)
				{
					OnLanguageChange();
				}
			}
		}
	}

	/// <summary>
	/// Wraps round to the first language after the last one.
	/// </summary>
	public static string nextLanguage
	{
		get
		{
			int index = availableLanguages.IndexOf(mCurrentLanguage) + 1;
			if (index >= availableLanguages.Count)
			{
				index = 0;
			}
			return availableLanguages[index];
		}
	}
}
