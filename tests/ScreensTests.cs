/*
 * Drives the screens through the harness's text commands, such as "wait" with seconds, "click"
 * with an object and its handler, and "screen", which prints the current scene and open windows;
 * Run returns what was printed. Screens pulls the scene and window pairs out of that text, and
 * Child finds a named object under an item. The tests cover menu navigation, the settings window,
 * the achievements list, the about and social links, the statistic line, what Boot restores, touch
 * input, canvas scaling and the window stack.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The screens' jobs, each driven through the start's commands.</summary>
public class ScreensTests
{
	/// <summary>"Scene|Windows" for each screen command in the printed text.</summary>
	static string[] Screens(string printed)
	{
		// Each "screen" prints a Scene line followed by a Windows line; the pair becomes, for
		// example, "Menu|SettingsWindow", with nothing after the bar when no window is open.
		return Regex.Matches(printed, @"Scene: (\w+)\nWindows: ([^\n]*)").Select(m => m.Groups[1] + "|" + m.Groups[2]).ToArray();
	}

	static GameObject Child(GameObject item, string name)
	{
		// First throws when no object under the item has that name, which fails the test.
		return Engine.Tree(item).First(o => o.name == name);
	}

	[Fact]
	public void MenuButtonsOpenTheirScreensAndResetAsksFirst()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Run("wait 2");
			// With demoCompleted set, Play opens Pages; after the reset confirmed below the flag
			// is false again, and Play opens the Demo scene with a MessageWindow.
			ProfilesManager.currentProfile.demoCompleted = true;
			string printed = game.Run("click Menu OnAchievsButtonClick", "wait 1", "screen", "click BackButton OnButtonClick", "wait 1",
				"click Menu OnAboutButtonClick", "wait 1", "screen", "click BackButton OnButtonClick", "wait 1",
				"click SettingsButton OnButtonClick", "wait 1", "screen", "click SettingsWindow OnCloseButtonClick", "wait 1",
				"click Menu OnResetButtonClick", "wait 1", "screen", "click cancelButton OnCancelButtonClick", "wait 1",
				"click Menu OnPlayButtonClick", "wait 1", "screen", "click BackButton OnButtonClick", "wait 1",
				"click Menu OnResetButtonClick", "wait 1", "click ResetWindow OnResetButtonClick", "wait 1",
				"click Menu OnPlayButtonClick", "wait 1", "screen");
			// Cancelling the reset window leaves the profile as it was; only ResetWindow's own
			// reset button clears it.
			Assert.Equal(new[] { "Achievs|", "About|", "Menu|SettingsWindow", "Menu|ResetWindow", "Pages|", "Demo|MessageWindow" }, Screens(printed));
			Assert.False(ProfilesManager.currentProfile.demoCompleted);
		}
	}

	[Fact]
	public void SettingsWindowChangesEveryOptionAndOpenScreensFollow()
	{
		using (GameHarness game = new GameHarness())
		{
			// One click per option: difficulty moves to Hard, colors to Dark, language to Russian,
			// and music and sound turn off.
			string printed = game.Run("wait 2", "click SettingsButton OnButtonClick", "wait 1",
				"click SettingsWindow OnDifficultyButtonClick", "click SettingsWindow OnColorsButtonClick", "click SettingsWindow OnLanguageButtonClick",
				"click SettingsWindow OnMusicButtonClick", "click SettingsWindow OnSoundButtonClick", "wait 1", "screen", "click SettingsWindow OnCloseButtonClick", "wait 1");
			// Closed and opened again before it has slid out, the window stays open.
			Assert.Contains("Windows: SettingsWindow", game.Run("click SettingsButton OnButtonClick", "wait 1", "click SettingsWindow OnCloseButtonClick",
				"click SettingsButton OnButtonClick", "wait 1", "screen", "click SettingsWindow OnCloseButtonClick", "wait 1"));
			Assert.Equal(Difficulty.Hard, Settings.difficulty);
			// The menu already on screen takes the new colors and Russian labels without being
			// opened again.
			Assert.Equal(Settings.darkGreenColor, game.Get<Image>("playButton").color);
			Assert.Equal(Settings.darkBackColor, game.Get<Camera>("menuCamera").backgroundColor);
			Assert.Contains("playLabel: Играть", printed);
			Assert.Contains("languageLabel: Русский", printed);
			Assert.Contains("difficultyHardLabel: Сложно", printed);
			Assert.False(SoundManager.musicEnabled);
			// With sound off, opening the next screen prints no "Sound:" line.
			Assert.DoesNotContain("Sound:", game.Run("click Menu OnAboutButtonClick", "wait 1"));
		}
	}

	[Fact]
	public void AchievementsListShowsCountsAndLocksAndOpensOnlyCompletedOnes()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Run("wait 2");
			// Ten levels complete levels_10 and give page_1 20%, since 10 of its 49 levels is
			// about 20.4%.
			for (int id = 1; id <= 10; id++) ProfilesManager.currentProfile.SetLevelComplete(id);
			ProfilesManager.currentProfile.CheckAchievements();
			game.Run("click Menu OnAchievsButtonClick", "wait 1");
			// The objects are found by name: "item" is a locked entry, while Item3 and Item4 are
			// the levels_10 and page_1 entries.
			GameObject locked = game.Find("item"), levels10 = game.Find("Item3"), page1 = game.Find("Item4");
			Assert.Equal("Warming up", Child(levels10, "title").GetComponent<Text>().text);
			Assert.Equal("100%", Child(levels10, "count").GetComponent<Text>().text);
			Assert.Equal("20%", Child(page1, "count").GetComponent<Text>().text);
			Assert.True(Child(locked, "lockIcon").activeSelf);
			Assert.False(Child(levels10, "lockIcon").activeSelf);
			Assert.True(Child(levels10, "icon").activeSelf);
			// A locked entry is not interactable, so only the click on Item3 opens AchievWindow.
			string printed = game.Run("click item OnButtonClick", "wait 1", "screen", "click Item3 OnButtonClick", "wait 1", "screen");
			Assert.Contains("item is not interactable", printed);
			Assert.Equal(new[] { "Achievs|", "Achievs|AchievWindow" }, Screens(printed));
			Assert.Equal("Warming up", game.Text("achievTitle"));
		}
	}

	[Fact]
	public void AboutShowsCreditsAndTheCopyrightLineOpensTheSite()
	{
		using (GameHarness game = new GameHarness())
		{
			string printed = game.Run("wait 2", "click Menu OnAboutButtonClick", "wait 1", "screen", "click copyString OnButtonClick", "wait 1");
			// Each credits heading is printed with its names on the following line.
			Assert.Contains("textComponent: Game design\n  textComponent: The studio team\n", printed);
			Assert.Contains("textComponent: Level design", printed);
			Assert.Contains("textComponent: © The studio. All rights reserved.", printed);
			Assert.Contains("Open URL: http://www.studio.example/", printed);
		}
	}

	[Fact]
	public void SocialButtonsOpenAddressesAndVKPostsOnlyOnItsTarget()
	{
		using (GameHarness game = new GameHarness())
		{
			// The VK target is set before the start so the vkButton is present; after Boot the
			// button is expected to be inactive.
			App.buildTrget = BuildTrget.VK;
			string printed = game.Run("wait 2", "click fbButton OnFBButtonClick", "wait 0.5", "click twitterButton OnTwitterButtonClick", "wait 0.5",
				"click reviewButton OnReviewButtonClick", "wait 0.5", "click vkButton OnVKButtonClick", "wait 0.5");
			Assert.Contains("Open URL: http://www.facebook.com/dialog/feed?", printed);
			Assert.Contains("Open URL: http://twitter.com/intent/tweet?text=Drawing+hidden+shapes", printed);
			Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=", printed);
			Assert.Contains("VK post: I am drawing hidden shapes in a relaxing puzzle game. Join me!", printed);
			game.Boot();
			Assert.Contains("No active object vkButton", game.Run("wait 2", "click vkButton OnVKButtonClick"));
		}
	}

	[Fact]
	public void StatisticLineShowsStarsAndHintsLeftOnEveryScreen()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Run("wait 2");
			Profile profile = ProfilesManager.currentProfile;
			profile.demoCompleted = true;
			profile.SetLevelComplete(3);
			profile.usedHintsCount = 1;
			// One completed level gives one star; with one hint used, 2 are shown, that is the
			// count of 3 for under ten stars less the one used.
			Assert.Equal(new[] { "1", "2" }, new[] { game.Text("stars"), game.Text("hints") });
			// The same statistic line is expected on Pages, Achievs and About, each left again by
			// its back button.
			foreach (string button in new[] { "OnPlayButtonClick", "OnAchievsButtonClick", "OnAboutButtonClick" })
			{
				game.Run("click Menu " + button, "wait 1");
				Assert.Equal(new[] { "1", "2" }, new[] { game.Text("stars"), game.Text("hints") });
				game.Run("click BackButton OnButtonClick", "wait 1");
			}
		}
	}

	[Fact]
	public void ProgressAndSettingsSurviveARestart()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Run("wait 2");
			ProfilesManager.currentProfile.demoCompleted = true;
			ProfilesManager.currentProfile.SetLevelComplete(1);
			game.Run("click SettingsButton OnButtonClick", "wait 1", "click SettingsWindow OnDifficultyButtonClick",
				"click SettingsWindow OnColorsButtonClick", "click SettingsWindow OnLanguageButtonClick",
				"click SettingsWindow OnMusicButtonClick", "click SettingsWindow OnSoundButtonClick", "wait 1");
			// Boot starts the game again from the stored preferences, and the level and demo flag
			// set in code are expected to come back with the settings.
			game.Boot();
			string printed = game.Run("wait 2", "click Menu OnPlayButtonClick", "wait 1", "screen");
			Assert.Equal(new[] { "Pages|" }, Screens(printed));
			// One of page 1's 49 levels is complete.
			Assert.Contains("collectedCount: 1/49", printed);
			Assert.Contains("stars: 1\n", printed);
			Assert.Contains("label: Назад", printed);
			// Printed holds all output since Boot, and with sound off none of it is a "Sound:"
			// line.
			Assert.DoesNotContain("Sound:", game.Printed);
			Assert.Equal(Difficulty.Hard, Settings.difficulty);
			Assert.Equal(ColorScheme.Dark, Settings.colorScheme);
			Assert.False(SoundManager.musicEnabled || SoundManager.soundEnabled);
		}
	}

	[Fact]
	public void TouchManagerGathersTheMouseAndLeftAltMirrorsASecondFinger()
	{
		using (GameHarness game = new GameHarness())
		{
			// A mouse stroke ends as a single touch at the release point, in the Ended phase.
			game.Run("wait 2", "stroke 768,1024");
			Assert.Equal(new Vector3(768, 1024, 0), TouchManager.touches.Single().position);
			Assert.Equal(TouchPhase.Ended, TouchManager.touches[0].phase);
			// With LeftAlt held, a second finger mirrors the first through 768,1024: 868,1124
			// gives 668,924.
			game.Run("key LeftAlt down", "stroke 868,1124");
			Assert.Equal(new[] { new Vector3(868, 1124, 0), new Vector3(668, 924, 0) }, TouchManager.touches.Select(t => t.position));
			Assert.Equal(new[] { 0, 1 }, TouchManager.touches.Select(t => t.fingerId));
		}
	}

	[Fact]
	public void UIScalerScalesTheCanvasByTheScreensHeight()
	{
		// At 2048 pixels high the factor is 1 and at 1000 it is 0.5, both with a constant pixel
		// size; at 600 the mode changes to ScaleWithScreenSize.
		using (GameHarness game = new GameHarness(height: 2048))
		{
			CanvasScaler scaler = game.Get<CanvasScaler>("WindowsManager");
			Assert.Equal((CanvasScaler.ScaleMode.ConstantPixelSize, 1f), (scaler.uiScaleMode, scaler.scaleFactor));
			game.Boot(height: 1000);
			scaler = game.Get<CanvasScaler>("WindowsManager");
			Assert.Equal((CanvasScaler.ScaleMode.ConstantPixelSize, 0.5f), (scaler.uiScaleMode, scaler.scaleFactor));
			game.Boot(height: 600);
			Assert.Equal(CanvasScaler.ScaleMode.ScaleWithScreenSize, game.Get<CanvasScaler>("WindowsManager").uiScaleMode);
		}
	}

	[Fact]
	public void BackButtonsLeadToTheirScreens()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Run("wait 2");
			ProfilesManager.currentProfile.demoCompleted = true;
			// Map's back button leads to Pages and Pages' back button to Menu.
			string printed = game.Run("click Menu OnAchievsButtonClick", "wait 1", "click BackButton OnButtonClick", "wait 1", "screen",
				"click Menu OnAboutButtonClick", "wait 1", "click BackButton OnButtonClick", "wait 1", "screen",
				"click Menu OnPlayButtonClick", "wait 1", "click item OnButtonClick", "wait 1", "screen",
				"click BackButton OnButtonClick", "wait 1", "screen", "click BackButton OnButtonClick", "wait 1", "screen");
			Assert.Equal(new[] { "Menu|", "Menu|", "Map|", "Pages|", "Menu|" }, Screens(printed));
		}
	}

	[Fact]
	public void WindowsStackSoloForgetsAndSceneChangeClosesAll()
	{
		using (GameHarness game = new GameHarness())
		{
			// A window opened over another stacks on it, so closing Settings shows ResetWindow
			// again.
			string printed = game.Run("wait 2", "click Menu OnResetButtonClick", "wait 1", "click SettingsButton OnButtonClick", "wait 1", "screen",
				"click SettingsWindow OnCloseButtonClick", "wait 1", "screen");
			// ShowWindowSolo opens Settings without keeping the stack, so closing it leaves no
			// window open.
			WindowsManager.ShowWindowSolo(WindowType.SettingsWindow);
			// Changing the scene to About closes the open windows, so Settings opened there closes
			// to none.
			printed += game.Run("wait 1", "screen", "click SettingsWindow OnCloseButtonClick", "wait 1", "screen",
				"click Menu OnResetButtonClick", "wait 1", "click SettingsButton OnButtonClick", "wait 1", "click Menu OnAboutButtonClick", "wait 1", "screen",
				"click SettingsButton OnButtonClick", "wait 1", "click SettingsWindow OnCloseButtonClick", "wait 1", "screen");
			Assert.Equal(new[] { "Menu|SettingsWindow", "Menu|ResetWindow", "Menu|SettingsWindow", "Menu|", "About|", "About|" }, Screens(printed));
			// No background object is left once every window is closed.
			Assert.Null(game.Find("background"));
		}
	}
}
