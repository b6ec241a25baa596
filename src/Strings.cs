/*
 * Loads localized text from the "strings" resource and defines the kinds of achievement progress.
 * Strings.Init fills Localizing.availableLanguages and a key-to-string map, and Get returns an
 * empty LocalizedString for unknown keys. Each Achievement subclass's Check recomputes count from
 * the current profile and sets isComplete, returning early once complete so count stays fixed.
 * countString shows progress as a rounded percentage or as an empty string.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class Strings
{
	private static Dictionary<string, LocalizedString> strings;

	public Strings()
	{
	}
		
	public static void Init()
	{
		TextAsset textAsset = Resources.Load<TextAsset>("strings");
		JSONNode node = JSON.Parse(textAsset.ToString());
        
		for (int i = 0; i < node["languages"].Count; i++)
		{
			Localizing.availableLanguages.Add((string)node["languages"][i]);
		}

		strings = new Dictionary<string, LocalizedString>();
		// Entries with an empty key are skipped; a repeated key makes Dictionary.Add throw.
		for (int i = 0; i < node["strings"].Count; i++)
		{
			LocalizedString s = new LocalizedString(node["strings"][i]);
			if (!string.IsNullOrEmpty(s.key))
			{
				strings.Add(s.key, s);
			}
		}
	}
		
	public static LocalizedString Get(string key)
	{
		if (strings.ContainsKey(key))
		{
			return strings[key];
		}
		else
		{
			return new LocalizedString();
		}
	}

}

public class Achievement
{
	public AchievementInfo info;
	public int count;
	public bool isComplete;

	public Achievement(AchievementInfo info)
	{
		this.info = info;
	}

	/// <summary>
	/// The base Check changes nothing, so the tile-drawn kinds change only when count or isComplete
	/// are set directly or loaded.
	/// </summary>
	public virtual void Check()
	{
	}

	public virtual string countString
	{
		get
		{
			return "" + count;
		}
	}
}

public class AllAchievsTakenAchievement : Achievement
{
	public AllAchievsTakenAchievement(AchievementInfo info) : base(info)
	{
	}

	public override void Check()
	{
		if (isComplete)
		{
			return;
		}

		// This indexes the profile's list by Info.achievements position, so the two lists must
		// line up one to one.
		count = 0;
		for (int i = 0; i < Info.achievements.Count; i++)
		{
			if (ProfilesManager.currentProfile.achievements[i].isComplete)
			{
				count++;
			}
		}

		// This achievement is still incomplete while it counts, so it is excluded by the minus
		// one. With 10 achievements, it completes when the other 9 are done.
		isComplete = count == Info.achievements.Count - 1;
	}

	public override string countString
	{
		get
		{
			// For example, 6 of 9 others done gives Round(66.7) = 67%.
			return Mathf.Round((float)count / (float)(Info.achievements.Count - 1) * 100f) + "%";
		}
	}
}

public class AllPagesCompleteAchievement : Achievement
{
	public AllPagesCompleteAchievement(AchievementInfo info) : base(info)
	{
	}

	public override void Check()
	{
		if (isComplete)
		{
			return;
		}

		count = 0;
		for (int i = 0; i < ProfilesManager.currentProfile.achievements.Count; i++)
		{
			if (ProfilesManager.currentProfile.achievements[i].info.kind == AchievementKind.PageComplete && ProfilesManager.currentProfile.achievements[i].isComplete)
			{				
				count++;
			}
		}

		isComplete = count == Info.pages.Count;
	}

	public override string countString
	{
		get
		{
			return Mathf.Round((float)count / (float)Info.pages.Count * 100f) + "%";
		}
	}
}

public class LevelsCompleteAchievement : Achievement
{
	public LevelsCompleteAchievement(AchievementInfo info) : base(info)
	{
	}

	public override void Check()
	{
		if (isComplete)
		{
			return;
		}

		count = 0;
		for (int i = 0; i < Info.levels.Count; i++)
		{
			if (ProfilesManager.currentProfile.IsLevelComplete(i + 1))
			{
				count++;
			}
		}

		// Completes when at least param levels are done; countString caps the shown progress at
		// 100%.
		isComplete = count >= info.param;
	}

	public override string countString
	{
		get
		{
			return Mathf.Round((float)Mathf.Min(count, info.param) / (float)info.param * 100f) + "%";
		}
	}
}

public class PageCompleteAchievement : Achievement
{
	public PageCompleteAchievement(AchievementInfo info) : base(info)
	{
	}

	public override void Check()
	{
		if (isComplete)
		{
			return;
		}

		// Page param 2 with levelsOnPage 10 checks level ids 11 to 20, since endId is exclusive.
		int startId = (info.param - 1) * Settings.levelsOnPage + 1;
		int endId = startId + Settings.levelsOnPage;

		count = 0;
		for (int i = startId; i < endId; i++)
		{
			if (ProfilesManager.currentProfile.IsLevelComplete(i))
			{
				count++;
			}
		}

		isComplete = count == Settings.levelsOnPage;
	}

	public override string countString
	{
		get
		{
			return Mathf.Round((float)count / (float)Settings.levelsOnPage * 100f) + "%";
		}
	}
}

public class PureLevelsAchievement : Achievement
{
	public PureLevelsAchievement(AchievementInfo info) : base(info)
	{
	}

	public override void Check()
	{
		if (isComplete)
		{
			return;
		}

		count = ProfilesManager.currentProfile.pureLevelsCount;
		isComplete = count >= info.param;
	}

	public override string countString
	{
		get
		{
			return "";
		}
	}
}

public class TileDrawnAchievement : Achievement
{
	public TileDrawnAchievement(AchievementInfo info) : base(info)
	{
	}

	public override string countString
	{
		get
		{
			return "";
		}
	}
}

public class WholeTileDrawnAchievement : Achievement
{
	public WholeTileDrawnAchievement(AchievementInfo info) : base(info)
	{
	}

	public override string countString
	{
		get
		{
			return "";
		}
	}
}
