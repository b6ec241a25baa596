/*
 * Checks the game's rules through a GameHarness: the profile's save and load, the settings read at
 * boot, language cycling and localized lookups, and achievement progress. Most tests run "wait 2"
 * first so the start has finished before the profile and managers are touched. The Loaded helper
 * puts raw profile data under the "Profile.Data" preference and runs ProfilesManager.Init again to
 * read it back.
 */
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>The rules the screens rest on: the profile's save, stored settings, languages and achievements.</summary>
public class RulesTests
{
	static Profile Loaded(string data)
	{
		// With null data it reloads whatever SaveData last stored; otherwise the given JSON
		// replaces the stored text before Init reads it.
		if (data != null) PlayerPrefs.SetString("Profile.Data", data);
		ProfilesManager.Init();
		return ProfilesManager.currentProfile;
	}

	[Fact]
	public void ProfileSavesAndLoadsCuttingSavedListsToTheData()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Run("wait 2");
			Profile saved = ProfilesManager.currentProfile;
			saved.demoCompleted = true;
			saved.SetPageHelpShown(2);
			saved.SetLevelComplete(50);
			saved.currentLevelId = 60;
			saved.usedHintsCount = 2;
			saved.GetAchievementById("tiles_2").isComplete = true;
			saved.SaveData();
			Profile p = Loaded(null);
			// Only level 50 was completed, so the star count is 1; help for page 1 stays unshown
			// while page 2's flag, the level id, the hints used and the demo flag come back as
			// set.
			Assert.Equal((true, false, true, 1, 60, 2, 2), (p.demoCompleted, p.IsPageHelpShown(1), p.IsPageHelpShown(2), p.starsCount, p.currentLevelId, p.currentPageId, p.usedHintsCount));
			Assert.True(p.GetAchievementById("tiles_2").isComplete);

			// A 120-entry level list, longer than the 98 levels the loaded profile is expected to
			// keep.
			string more = "[" + string.Join(",", Enumerable.Repeat(1, 120)) + "]";
			p = Loaded("{\"pgh\":[1,1,1],\"lvs\":" + more + ",\"ach\":[{\"id\":\"gone\",\"c\":1,\"n\":3},{\"id\":\"pure_5\",\"c\":1,\"n\":5}]}");
			// Help flags are cut to 2 pages and levels to 98, each completed level a star; the
			// expected hints count is 3 plus one per ten stars, 3 + 98 / 10 = 12, and the level id
			// falls back to 1 when the data has none.
			Assert.Equal((2, 98, 98, 3 + 98 / 10, 1), (p.pagesHelpShown.Count, p.levelsComplete.Count, p.starsCount, p.hintsCount, p.currentLevelId));
			// page_2 is expected complete although the stored list names only "gone" and pure_5.
			Assert.True(p.GetAchievementById("pure_5").isComplete && p.GetAchievementById("page_2").isComplete);

			// Shorter lists are padded to the same sizes, with the missing entries false.
			p = Loaded("{\"pgh\":[1],\"lvs\":[1,0,1]}");
			// Two of the three stored levels are 1, giving 2 stars and a hints count of 3, since 2
			// / 10 is 0.
			Assert.Equal((2, 98, 2, 3), (p.pagesHelpShown.Count, p.levelsComplete.Count, p.starsCount, p.hintsCount));
			Assert.Equal(new[] { true, false, true, false }, p.levelsComplete.Take(4));
			Assert.False(p.IsPageHelpShown(2));
		}
	}

	[Fact]
	public void SettingsInitUsesStoredKnownValuesAndKeepsDefaultsForUnknownOnes()
	{
		using (GameHarness game = new GameHarness())
		{
			PlayerPrefs.SetString("Difficulty", "Easy");
			PlayerPrefs.SetString("ColorScheme", "Dark");
			game.Boot();
			Assert.Equal((Difficulty.Easy, ColorScheme.Dark), (Settings.difficulty, Settings.colorScheme));
			// Names that no enum member has; the expected values are Normal and Light, the ones
			// used when nothing valid is stored.
			PlayerPrefs.SetString("Difficulty", "Extreme");
			PlayerPrefs.SetString("ColorScheme", "Purple");
			game.Boot();
			Assert.Equal((Difficulty.Normal, ColorScheme.Light), (Settings.difficulty, Settings.colorScheme));
		}
	}

	[Fact]
	public void LocalizingCyclesLanguagesAndSavesAndAnnouncesTheChoice()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Run("wait 2");
			int raised = 0;
			Localizing.OnLanguageChange += () => raised++;
			Assert.Equal(("en", "ru"), (Localizing.currentLanguage, Localizing.nextLanguage));
			// Moving to the next language and then setting ru again must raise OnLanguageChange
			// only once, so setting the language already in use is not announced.
			Localizing.currentLanguage = Localizing.nextLanguage;
			Localizing.currentLanguage = "ru";
			Assert.Equal(("ru", "en", 1), (Localizing.currentLanguage, Localizing.nextLanguage, raised));
			Assert.Equal("ru", PlayerPrefs.GetString("Language"));
			// An unsupported stored code falls back to en when Init runs again.
			PlayerPrefs.SetString("Language", "de");
			Localizing.Init();
			Assert.Equal("en", Localizing.currentLanguage);
		}
	}

	[Fact]
	public void LocalizedStringFallsBackToEmpty()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Run("wait 2");
			// Only the languages the game uses are kept: en is stored and de is dropped, so values
			// holds one entry.
			LocalizedString s = new LocalizedString(JSON.Parse("{\"key\":\"k\",\"en\":\"Hi\",\"de\":\"Hallo\"}"));
			Assert.Equal(("k", "Hi", 1), (s.key, (string)s, s.values.Count));
			Localizing.currentLanguage = "ru";
			// With no ru value the cast yields the empty string, and an unknown key does the same.
			Assert.Equal("", (string)s);
			Assert.Equal("", (string)Strings.Get("NoSuchKey"));
			Assert.Equal("Назад", (string)Strings.Get("Back"));
		}
	}

	[Fact]
	public void AchievementsCheckAndCountTheirProgress()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Run("wait 2");
			Profile p = ProfilesManager.currentProfile;
			System.Func<string, string> count = id => p.GetAchievementById(id).countString;
			// Marks levels from..to, inclusive, turning the 1-based level ids into indexes of the
			// 0-based list.
			System.Action<int, int> complete = (from, to) => { for (int id = from; id <= to; id++) p.levelsComplete[id - 1] = true; };

			complete(1, 5);
			p.pureLevelsCount = 4;
			Assert.Empty(p.CheckAchievements());
			// Five of ten levels shows levels_10 at 50%, page_1 at 10% (5 of its 49 levels), and
			// pure_5 has no count text; 4 pure levels are not enough for it.
			Assert.Equal(new[] { "50%", "10%", "0%", "0%", "" }, new[] { "levels_10", "page_1", "all_pages", "all_achievs", "pure_5" }.Select(count));

			complete(50, 98);
			p.pureLevelsCount = 5;
			// Levels 50..98 finish page 2, and 5 pure levels finish pure_5; all_pages is half done
			// and all_achievs counts 3 of 7, about 42.9, shown as 43%.
			Assert.Equal(new[] { "pure_5", "levels_10", "page_2" }, p.CheckAchievements().Select(a => a.info.id));
			Assert.Equal(new[] { "100%", "100%", "50%", "43%" }, new[] { "levels_10", "page_2", "all_pages", "all_achievs" }.Select(count));

			complete(6, 49);
			// Filling levels 6..49 finishes page_1 and with it all_pages, raising all_achievs to 5
			// of 7, shown as 71%.
			Assert.Equal(new[] { "page_1", "all_pages" }, p.CheckAchievements().Select(a => a.info.id));
			Assert.Equal("71%", count("all_achievs"));
			p.GetAchievementById("tiles_2").isComplete = p.GetAchievementById("whole_tile").isComplete = true;
			// With tiles_2 and whole_tile set by hand, all 7 others are done and all_achievs
			// completes alone.
			Assert.Equal("all_achievs", p.CheckAchievements().Single().info.id);
			Assert.Equal("100%", count("all_achievs"));
			// Completing it is expected to save the profile, with c 1 and n 7 in the stored entry.
			Assert.Contains("{\"id\":\"all_achievs\",\"c\":1,\"n\":7}", PlayerPrefs.GetString("Profile.Data"));
		}
	}
}
