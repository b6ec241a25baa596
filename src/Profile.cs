/*
 * Holds one player's progress and stores it in PlayerPrefs as a hand-built JSON string. Load
 * resets everything through Init and then overlays saved values; stars are not saved but recounted
 * from completed levels, and hints are derived from stars. Most setters save at once when the
 * value changes, starsCount and hintsCount only raise events, and pureLevelsCount does neither.
 * Level and page ids start at 1 while the lists start at 0, and the current page is derived from
 * the current level. Info's pages, levels and achievements must be loaded first, since Init sizes
 * the lists from them.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class Profile
{
	private const string PREFIX = "Profile";
	private const string DATA_VAR_NAME = "Data";

	public List<bool> pagesHelpShown;
	public List<bool> levelsComplete;
	public List<Achievement> achievements;

	private bool mDemoCompleted;
	private int mUsedHintsCount;
	private bool mDifficultyReduceShown;
	private bool mDifficultyIncreaseShown;
	private int mPureLevelsCount;

	public bool isContinuousPlaying;
	    
	/// <summary>
	/// Init overwrites these starting values, so they only apply before Init or Load runs.
	/// </summary>
	private int mStarsCount = 1;
	private int mHintsCount = Settings.initHintsCount;
	public int currentPageId = 1;
	private int mCurrentLevelId = 1;
		
	public Profile()
	{
		pagesHelpShown = new List<bool>();
		levelsComplete = new List<bool>();
		achievements = new List<Achievement>();
	}

	public event ProfileEventHandler OnStarsCountChange;
	public event ProfileEventHandler OnHintsCountChange;

	public bool demoCompleted
	{
		get
		{
			return mDemoCompleted;
		}
		set
		{
			if (mDemoCompleted != value)
			{
				mDemoCompleted = value;
				SaveData();
			}
		}
	}
		
	public int starsCount
	{
		get
		{
			return mStarsCount;
		}
		set
		{
			if (mStarsCount != value)
			{
				mStarsCount = value;
				if (OnStarsCountChange != null)
				{
					OnStarsCountChange(this);
				}
			}
		}
	}

	public int hintsCount
	{
		get
		{
			return mHintsCount;
		}
		set
		{
			if (mHintsCount != value)
			{
				mHintsCount = value;
				if (OnHintsCountChange != null)
				{
					OnHintsCountChange(this);
				}
			}
		}
	}

	/// <summary>
	/// Besides saving, this raises the hints event so listeners can refresh anything that depends
	/// on used hints.
	/// </summary>
	public int usedHintsCount
	{
		get
		{
			return mUsedHintsCount;
		}
		set
		{
			if (mUsedHintsCount != value)
			{
				mUsedHintsCount = value;
				SaveData();

				if (OnHintsCountChange != null)
				{
					OnHintsCountChange(this);
				}
			}
		}
	}
		
	public PageInfo currentPageInfo
	{
		get
		{
			return Info.GetPageById(currentPageId);
		}
	}

	public int currentLevelId
	{
		get
		{
			return mCurrentLevelId;
		}
		set
		{
			if (mCurrentLevelId != value)
			{
				mCurrentLevelId = value;
				// Integer division maps each level to its page. With levelsOnPage 10, level 10 is
				// on page 1 and level 11 is on page 2.
				currentPageId = ((mCurrentLevelId - 1) / Settings.levelsOnPage) + 1;
				SaveData();
			}
		}
	}

	public LevelInfo currentLevelInfo
	{
		get
		{
			return Info.GetLevelById(currentLevelId);
		}
	}
		
	public int nextLevelId
	{
		get
		{
			// Wraps from the last level back to the first. If the current id is not found, IndexOf
			// gives -1, which becomes 0, so the first level is returned.
			int index = Info.levels.IndexOf(Info.GetLevelById(currentLevelId));
			index++;
			if (index == Info.levels.Count)
			{
				index = 0;
			}
			return Info.levels[index].id;
		}
	}
		
	public bool difficultyReduceShown
	{
		get
		{
			return mDifficultyReduceShown;
		}
		set
		{
			if (mDifficultyReduceShown != value)
			{
				mDifficultyReduceShown = value;
				SaveData();
			}
		}
	}
		
	public bool difficultyIncreaseShown
	{
		get
		{
			return mDifficultyIncreaseShown;
		}
		set
		{
			if (mDifficultyIncreaseShown != value)
			{
				mDifficultyIncreaseShown = value;
				SaveData();
			}
		}
	}

	public int pureLevelsCount
	{
		get
		{
			return mPureLevelsCount;
		}
		set
		{
			if (mPureLevelsCount != value)
			{
				mPureLevelsCount = value;
			}
		}
	}
		
	public void Init()
	{
		mDemoCompleted = false;
		mCurrentLevelId = 1;
		currentPageId = 1;
		mStarsCount = 0;
		mPureLevelsCount = 0;
		mUsedHintsCount = 0;
		mHintsCount = Settings.initHintsCount;
		mDifficultyReduceShown = false;
		mDifficultyIncreaseShown = false;
            
		pagesHelpShown.Clear();
		for (int i = 0; i < Info.pages.Count; i++)
		{
			pagesHelpShown.Add(false);
		}

		levelsComplete.Clear();
		for (int i = 0; i < Info.levels.Count; i++)
		{
			// In debug mode every level starts out complete.
			if (App.instance.isDebug)
			{
				levelsComplete.Add(true);
			}
			else
			{
				levelsComplete.Add(false);
			}
		}

		achievements.Clear();
		for (int i = 0; i < Info.achievements.Count; i++)
		{
			// Only the listed kinds get an object, so the profile's achievements can be shorter
			// than Info.achievements if other kinds appear.
			switch (Info.achievements[i].kind)
			{
			case AchievementKind.TileDrawn:
				achievements.Add(new TileDrawnAchievement(Info.achievements[i]));
				break;
			case AchievementKind.WholeTileDrawn:
				achievements.Add(new WholeTileDrawnAchievement(Info.achievements[i]));
				break;
			case AchievementKind.PureLevels:
				achievements.Add(new PureLevelsAchievement(Info.achievements[i]));
				break;
			case AchievementKind.LevelsComplete:
				achievements.Add(new LevelsCompleteAchievement(Info.achievements[i]));
				break;
			case AchievementKind.PageComplete:
				achievements.Add(new PageCompleteAchievement(Info.achievements[i]));
				break;
			case AchievementKind.AllPagesComplete:
				achievements.Add(new AllPagesCompleteAchievement(Info.achievements[i]));
				break;
			case AchievementKind.AllAchievsTaken:
				achievements.Add(new AllAchievsTakenAchievement(Info.achievements[i]));
				break;
			}
		}
	}

	/// <summary>
	/// Init raises no events, so Reset raises both afterwards so listeners see the zeroed stars and
	/// hints.
	/// </summary>
	public void Reset()
	{
		Init();
		SaveData();

		if (OnStarsCountChange != null)
		{
			OnStarsCountChange(this);
		}
		if (OnHintsCountChange != null)
		{
			OnHintsCountChange(this);
		}
	}

	public string GetPrefix()
	{
		return PREFIX + ".";
	}

	public void Load()
	{
		Init();

		string key = GetPrefix() + DATA_VAR_NAME;
		if (PlayerPrefs.HasKey(key))
		{
			string data = PlayerPrefs.GetString(key);
			JSONNode node = JSON.Parse(data);

			mCurrentLevelId = node["cl"].AsInt;
			mDemoCompleted = node["dc"].AsInt == 1;
			mUsedHintsCount = node["uh"].AsInt;
			mDifficultyReduceShown = node["dr"].AsInt == 1;
			mDifficultyIncreaseShown = node["di"].AsInt == 1;

			// Min bounds let a save with a different number of entries still load: extra saved
			// entries are ignored, and missing ones keep Init's default of false.
			for (int i = 0; i < Mathf.Min(pagesHelpShown.Count, node["pgh"].Count); i++)
			{
				pagesHelpShown[i] = node["pgh"][i].AsInt == 1;
			}

			for (int i = 0; i < Mathf.Min(levelsComplete.Count, node["lvs"].Count); i++)
			{
				levelsComplete[i] = node["lvs"][i].AsInt == 1;
				if (levelsComplete[i])
				{
					// Stars are rebuilt here from completed levels, on top of the zero set by
					// Init.
					mStarsCount++;
				}
			}

			// Saved achievements are matched by id, and unknown ids are skipped. Every achievement
			// is then rechecked so its count reflects the restored levels.
			for (int i = 0; i < node["ach"].Count; i++)
			{
				Achievement ach = GetAchievementById(node["ach"][i]["id"]);
				if (ach != null)
				{
					ach.isComplete = node["ach"][i]["c"].AsInt == 1;
					ach.count = node["ach"][i]["n"].AsInt;
				}
			}

			for (int i = 0; i < achievements.Count; i++)
			{
				achievements[i].Check();
			}
		}

		// For example, with initHintsCount 3, addHintPeriod 5 and 12 stars, this gives 3 + 12 / 5
		// = 5, using integer division.
		mHintsCount = Settings.initHintsCount + mStarsCount / Settings.addHintPeriod;

		// A stored level id of 0 is replaced with 1.
		if (mCurrentLevelId == 0)
		{
			mCurrentLevelId = 1;
		}
		currentPageId = ((mCurrentLevelId - 1) / Settings.levelsOnPage) + 1;
	}
		
	/// <summary>
	/// Writes the same keys that Load reads. Stars, hint count and pureLevelsCount are not stored;
	/// stars and hints are rebuilt on Load.
	/// </summary>
	public void SaveData()
	{
		string data = "{";

		data = data + "\"pgh\":[";
		for (int j = 0; j < pagesHelpShown.Count; j++)
		{
			data = data + (pagesHelpShown[j] ? "1" : "0");
			if (j < pagesHelpShown.Count - 1)
			{
				data = data + ",";
			}
		}
		data = data + "],";

		data = data + "\"lvs\":[";
		for (int j = 0; j < levelsComplete.Count; j++)
		{
			data = data + (levelsComplete[j] ? "1" : "0");
			if (j < levelsComplete.Count - 1)
			{
				data = data + ",";
			}
		}
		data = data + "],";

		data = data + "\"ach\":[";
		for (int i = 0; i < achievements.Count; i++)
		{
			data = data + "{";
			data = data + "\"id\":\"" + achievements[i].info.id + "\",";
			data = data + "\"c\":" + (achievements[i].isComplete ? "1" : "0") + ",";
			data = data + "\"n\":" + achievements[i].count;
			data = data + "}";
			if (i < achievements.Count - 1)
			{
				data = data + ",";
			}
		}
		data = data + "],";

		data = data + "\"cl\":" + mCurrentLevelId + ",";
		data = data + "\"dc\":" + (mDemoCompleted ? "1" : "0") + ",";
		data = data + "\"uh\":" + mUsedHintsCount + ",";
		data = data + "\"dr\":" + (mDifficultyReduceShown ? "1" : "0") + ",";
		data = data + "\"di\":" + (mDifficultyIncreaseShown ? "1" : "0");

		data = data + "}";

		string key = GetPrefix() + DATA_VAR_NAME;
		PlayerPrefs.SetString(key, data);
	}
		
	public int GetPageStarsCount(int id)
	{
		int cnt = 0;

		// Converts a 1-based page id to the first 0-based level index. With levelsOnPage 12, page
		// 2 covers indices 12 to 23, which are level ids 13 to 24. Indices past the list count as
		// incomplete.
		int levelId = (id - 1) * Settings.levelsOnPage;
		for (int i = levelId; i < levelId + Settings.levelsOnPage; i++)
		{
			if (i < levelsComplete.Count && levelsComplete[i])
			{
				cnt++;
			}
		}

		return cnt;
	}
		
	public bool IsPageUnlocked(int id)
	{
		PageInfo info = Info.GetPageById(id);
		return starsCount >= info.starsRequired;
	}
		
	public bool IsPageHelpShown(int id)
	{
		return pagesHelpShown[id - 1];
	}

	public void SetPageHelpShown(int id)
	{
		if (!pagesHelpShown[id - 1])
		{
			pagesHelpShown[id - 1] = true;
			SaveData();
		}
	}

	public bool IsLevelComplete(int id)
	{
		return levelsComplete[id - 1];
	}
		
	/// <summary>
	/// Only the first completion of a level adds a star and recomputes hints. The property setters
	/// raise both change events before the save.
	/// </summary>
	public void SetLevelComplete(int id)
	{
		if (!levelsComplete[id - 1])
		{
			levelsComplete[id - 1] = true;
			starsCount++;
			hintsCount = Settings.initHintsCount + mStarsCount / Settings.addHintPeriod;
			SaveData();
		}
	}

	/// <summary>
	/// Returns only the achievements completed in this call, in list order. An achievement that
	/// counts other achievements sees only completions made earlier in this same pass.
	/// </summary>
	public List<Achievement> CheckAchievements()
	{
		List<Achievement> acomps = new List<Achievement>();

		foreach (Achievement ach in achievements)
		{
			if (!ach.isComplete)
			{
				ach.Check();
				if (ach.isComplete)
				{
					acomps.Add(ach);
				}
			}
		}

		if (acomps.Count > 0)
		{
			SaveData();
		}

		return acomps;
	}
		
	/// <summary>
	/// Linear search that returns the first match, or null if there is none.
	/// </summary>
	public Achievement GetAchievementById(string id)
	{
		foreach (Achievement ach in achievements)
		{
			if (ach.info.id == id)
			{
				return ach;
			}
		}
		return null;
	}

	public Achievement GetAchievement(AchievementKind kind, int param = 0)
	{
		foreach (Achievement ach in achievements)
		{
			if (ach.info.kind == kind && ach.info.param == param)
			{
				return ach;
			}
		}
		return null;
	}

}

public delegate void ProfileEventHandler(Profile profile);
