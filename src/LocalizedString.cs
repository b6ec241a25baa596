using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// One text in every available language; reads as the text in the current language, or as an
/// empty string where it has none.
/// </summary>
public class LocalizedString
{
	public string key;
	public Dictionary<string, string> values;

	public LocalizedString()
	{
		values = new Dictionary<string, string>();
	}

	/// <summary>
	/// Reads only the languages listed in Localizing.availableLanguages, so Strings.Init must have
	/// filled them first.
	/// </summary>
	public LocalizedString(JSONNode node) : this()
	{
		key = (string)node["key"];

		foreach (string language in Localizing.availableLanguages)
		{
			string text = (string)node[language];
			if (text != null)
			{
				values[language] = text;
			}
		}
	}

	public static implicit operator string(LocalizedString s)
	{
		return s.ToString();
	}

	public override string ToString()
	{
		string text;
		if (values.TryGetValue(Localizing.currentLanguage, out text))
		{
			return text;
		}
		return string.Empty;
	}
}
