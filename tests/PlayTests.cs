/*
 * Drives the game through GameHarness commands ("click", "stroke", "wait", "screen") and checks
 * what it prints and the state left in the profile, settings and tiles. The static helpers build
 * on each other: Stroke turns a tile's shape into a stroke command, ToLevel walks from the menu
 * through pages and map into a level, Draw wins a level by drawing its hidden tiles, and Level1
 * combines boot and ToLevel. Each test owns one harness in a using block, so disposing it rethrows
 * anything the game threw.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The play jobs (demo, pages, map, level, offers, page help, mid-level achievements, sound, debug, pause), driven through the start's commands.</summary>
public class PlayTests
{
	/// <summary>
	/// Each click names an object and the handler the host calls on it, since clicks on UI are
	/// direct handler calls.
	/// </summary>
	public const string Mask = "click mask OnMaskClick", Close = "click closeButton OnCloseButtonClick", Next = "click nextButton OnNextButtonClick",
		Pause = "click menuButton OnMenuButtonClick", ClearClick = "click clearButton OnClearButtonClick",
		// Level 1's bottom row: two edge-to-edge horizontal lines at mid-height (see README's screen coordinates).
		BottomRow = "stroke 108,694 1428,694";

	/// <summary>
	/// Read on every use, so it follows whichever profile the latest boot made current.
	/// </summary>
	public static Profile P { get { return ProfilesManager.currentProfile; } }

	/// <summary>A stroke along the first `count` of 41 points of a tile's first shape.</summary>
	public static string Stroke(LevelInfo level, int tile, int count = 41)
	{
		// ShapeStroke gives 41 points (t from 0 to 40/40), so a count of 21 draws only the first
		// half of the shape, as the level 49 test does to leave a tile unlocked.
		return GameHarness.StrokeCommand(GameHarness.ShapeStroke(level, tile, level.tiles[tile].shapes[0]).Take(count).ToArray());
	}

	/// <summary>From the menu through pages and map to the level (the demo taken as done).</summary>
	public static string ToLevel(GameHarness g, int id)
	{
		// Set first so that Play leads to the pages; the demo test shows Play otherwise leads into
		// the demo.
		P.demoCompleted = true;
		// Position on the page, 49 levels a page: id 1 gives 0 ("item"), id 49 gives 48
		// ("Item48"), id 50 gives 0 again with page "Item1"; the first item is named "item", the
		// rest "Item" plus their index.
		int i = (id - 1) % 49;
		return g.Run("click Menu OnPlayButtonClick", "wait 1", "click " + (id > 49 ? "Item1" : "item") + " OnButtonClick", "wait 1",
			"click " + (i == 0 ? "item" : "Item" + i) + " OnButtonClick", "wait 1", "screen");
	}

	/// <summary>Draws every hidden tile of the level and waits for the win.</summary>
	public static string Draw(GameHarness g, int id)
	{
		// DrawHiddenTiles discards what each stroke printed, so the text is recovered from the
		// length before drawing.
		int n = g.Printed.Length;
		g.DrawHiddenTiles(Info.GetLevelById(id));
		// Two seconds let the win play out before the screen is printed.
		return g.Printed.Substring(n) + g.Run("wait 2", "screen");
	}

	/// <summary>
	/// The caller owns and must dispose the returned harness; page 1's help is marked shown so its
	/// window does not cover level 1.
	/// </summary>
	public static GameHarness Level1()
	{
		GameHarness g = new GameHarness();
		g.Run("wait 2");
		P.SetPageHelpShown(1);
		ToLevel(g, 1);
		return g;
	}

	[Fact]
	public void DemoHintsLeadThroughTilesAskForClearThenWinIsRemembered()
	{
		using (GameHarness g = new GameHarness())
		{
			// Find skips inactive objects, so this lists the demo hints now shown, or "" when none
			// is.
			Func<string> hint = () => string.Join(",", new[] { "DemoTile4", "DemoTile1", "DemoTile2", "DemoClear" }.Where(n => g.Find(n) != null));
			g.Run("wait 2", "click Menu OnPlayButtonClick", "wait 1", "click okButton OnOkButtonClick", "wait 1");
			LevelInfo d = Info.demoLevel;
			Assert.Equal("DemoTile4", hint());
			g.Run(Stroke(d, 3), "wait 1");
			Assert.Equal("DemoTile1", hint());
			// A stroke off the expected shape, after which the demo asks for Clear instead of the
			// next tile.
			g.Run("stroke 108,400 768,400 768,470 108,470", "wait 1");
			Assert.Equal("DemoClear", hint());
			g.Run(ClearClick, "wait 1");
			Assert.Equal("DemoTile1", hint());
			g.Run(Stroke(d, 0), "wait 1");
			Assert.Equal("DemoTile2", hint());
			// The continue text must not appear while a demo tile is still undrawn.
			Assert.DoesNotContain("continueText", g.Run("screen"));
			g.Run(Stroke(d, 1), "wait 2");
			Assert.Equal("", hint());
			Assert.True(P.demoCompleted);
			string s = g.Run("screen", Mask, "wait 1", "screen", "click exitButton OnExitButtonClick", "wait 1", "screen",
				"click Menu OnPlayButtonClick", "wait 1", "screen");
			Assert.Matches(@"continueText: Tap to continue[\s\S]*Windows: WinWindow[\s\S]*Scene: Menu[\s\S]*Scene: Pages", s);
		}
	}

	[Fact]
	public void PagesShowStarsOrLockSnapToAPageHelpAndOpenTheMap()
	{
		using (GameHarness g = new GameHarness())
		{
			g.Run("wait 2", "click Menu OnPlayButtonClick", "wait 1", "click okButton OnOkButtonClick", "wait 1");
			// Wins the demo so that its win window leads on to the pages.
			g.DrawHiddenTiles(Info.demoLevel);
			// The demo's Next leads here.
			string s = g.Run("wait 2", Mask, "wait 1", Next, "wait 1", "screen", "click Item1 OnButtonClick");
			Assert.Matches(@"Scene: Pages[\s\S]*collectedCount: 0/49[\s\S]*requiredCount: 10[\s\S]*Item1 is not interactable", s);
			ScrollRect scroll = g.Get<ScrollRect>("scroll");
			// A drag moves the scroll by its length over the screen width: 1200 of 1536 px is
			// about 0.78, so landing exactly on 1 or 0 shows the snap to a page.
			g.Run("stroke 1400,1000 200,1000", "wait 1");
			Assert.Equal(1f, scroll.horizontalNormalizedPosition);
			// A 300 px drag back (about 0.2) is too short to leave the page, so the scroll snaps
			// back to 1.
			g.Run("stroke 500,1000 800,1000", "wait 1");
			Assert.Equal(1f, scroll.horizontalNormalizedPosition);
			g.Run("stroke 200,1000 1400,1000", "wait 1");
			Assert.Equal(0f, scroll.horizontalNormalizedPosition);
			s = g.Run("click item OnHelpButtonClick", "wait 1", "screen", Close, "wait 1", "click item OnButtonClick", "wait 1", "screen");
			Assert.Matches(@"Windows: PageHelpWindow\s+page: Page 1[\s\S]*description: Trace the hidden shapes[\s\S]*Scene: Map", s);
		}
	}

	[Fact]
	public void MapMarksCompletedLevelsSelectsTheCurrentAndOpensOne()
	{
		using (GameHarness g = new GameHarness())
		{
			g.Run("wait 2");
			// Level 2 complete and level 3 current, so the map should mark the second item and
			// select the third.
			P.SetLevelComplete(2);
			P.currentLevelId = 3;
			P.demoCompleted = true;
			string s = g.Run("click Menu OnPlayButtonClick", "wait 1", "click item OnButtonClick", "wait 1", "screen");
			Assert.Matches(@"title: 1\s+completeTitle: 2\s+title: 3", s);
			// Single also checks that each item has exactly one star icon; "item" is level 1,
			// "Item1" level 2.
			Func<string, bool> star = item => Engine.AllObjects().Single(o => o.name == "starIcon" && o.transform.parent.name == item).activeSelf;
			Assert.True(star("Item1"));
			Assert.False(star("item"));
			// The selection sits on Item2, which is level 3, the current one.
			Assert.Equal(g.Find("Item2").transform.localPosition, g.Find("selection").transform.localPosition);
			Assert.Contains("levelTitle: Level 3", g.Run("click Item2 OnButtonClick", "wait 1", "screen"));
		}
	}

	[Fact]
	public void LevelLocksMatchesTintsMissesClearsHintsAndWinsOn()
	{
		using (GameHarness g = new GameHarness())
		{
			g.Run("wait 2");
			P.SetPageHelpShown(1);
			ToLevel(g, 49);
			// After two clicks the label reads 2 and the button is no longer interactable.
			string s = g.Run("click hintButton OnHintButtonClick", "wait 1", "click hintButton OnHintButtonClick");
			Assert.Equal("2", g.Text("hintsCountLabel"));
			Assert.Contains("hintButton is not interactable", s);
			Tile tile = Game.instance.tiles[7];
			SpriteRenderer back = tile.drawTile.back.GetComponent<SpriteRenderer>();
			// Half of tile 7's first shape: the tile stays unlocked and plays no note, but its
			// back is already tinted.
			s = g.Run(Stroke(Info.GetLevelById(49), 7, 21), "wait 1");
			Assert.False(tile.locked);
			Assert.DoesNotContain("sound_note", s);
			Assert.True(back.color.a < 0.99f);
			// Clear removes the partial drawing and restores the back's full alpha.
			g.Run(ClearClick, "wait 1");
			Assert.False(tile.drawTile.wasDrawn);
			Assert.Equal(1f, back.color.a);
			s = Draw(g, 49) + g.Run(Mask, "wait 1", "screen", Next, "wait 1", "screen", "click okButton OnOkButtonClick", "wait 1", "screen");
			Assert.True(tile.locked);
			Assert.Matches(@"Sound: sound_note_1_do[\s\S]*stars: 1[\s\S]*completeLabel: Level complete![\s\S]*message: The next page is locked[\s\S]*Scene: Pages", s);
			// 49 stars: the 50th completes page 1 and adds a hint; two achievements come one after another.
			for (int id = 2; id <= 50; id++) P.SetLevelComplete(id);
			// The first click opens page 1 on the pages screen, the second opens level 1 on the
			// map.
			g.Run("click item OnButtonClick", "wait 1", "click item OnButtonClick", "wait 1");
			s = Draw(g, 1) + g.Run(Mask, "wait 1", "screen", Close, "wait 1", "screen", Close, "wait 1", "screen");
			Assert.Matches(@"stars: 50[\s\S]*Windows: AchievWindow[\s\S]*achievTitle: Warming up[\s\S]*achievTitle: First page[\s\S]*Windows: WinWindow[\s\S]*hintLabel: You got one more hint!", s);
			Assert.Equal("7", g.Text("hintsCountLabel"));
			// Replay restarts the same level with its tiles unlocked.
			g.Run("click replayButton OnReplayButtonClick", "wait 1");
			Assert.Null(g.Find("WinWindow"));
			Assert.False(Game.instance.tiles[0].locked);
			s = Draw(g, 1) + g.Run(Mask, "wait 1", Next, "wait 1", "screen");
			Assert.Matches(@"Sound: sound_open[\s\S]*levelTitle: Level 2", s);
		}
	}

	[Fact]
	public void FivePureLevelsOfferHarderAtTheNextStartAndFiveClearsOfferEasier()
	{
		using (GameHarness g = new GameHarness())
		{
			g.Run("wait 2");
			P.SetPageHelpShown(1);
			ToLevel(g, 1);
			// Five wins in a row without Clear, each Next moving on to the next level.
			for (int id = 1; id <= 5; id++)
			{
				Draw(g, id);
				// The fifth pure win also brings its achievement window.
				g.Run(Mask, "wait 1", Close, "wait 1", Next, "wait 1");
			}
			Assert.Matches(@"DifficultyWindow\s+message: You are doing great![\s\S]*levelTitle: Level 6", g.Run("screen"));
			g.Run("click difficultyHardButton OnDifficultyHardButtonClick", "wait 1");
			Assert.Equal(Difficulty.Hard, Settings.difficulty);
			// Four clears do not offer; the fifth offers the easier setting.
			Assert.DoesNotContain("DifficultyWindow", g.Run(ClearClick, ClearClick, ClearClick, ClearClick, "wait 1", "screen"));
			Assert.Contains("message: This one seems tricky.", g.Run(ClearClick, "wait 1", "screen"));
			g.Run("click difficultyEasyButton OnDifficultyEasyButtonClick", "wait 1");
			Assert.Equal(Difficulty.Easy, Settings.difficulty);
		}
	}

	[Fact]
	public void PageHelpShowsAtAPagesFirstLevelAndOnPlayingOnIntoANewPage()
	{
		using (GameHarness g = new GameHarness())
		{
			g.Run("wait 2");
			Assert.Matches(@"Windows: PageHelpWindow\s+page: Page 1", ToLevel(g, 1));
			// Ten stars in all unlock page 2, as the rules test shows.
			for (int id = 2; id <= 10; id++) P.SetLevelComplete(id);
			// Page 2 met before: only playing on into it shows its help now.
			P.SetPageHelpShown(2);
			// Leaves to the map, replays level 1 and then opens level 49, all within page 1, whose
			// help is already shown.
			string s = g.Run(Close, "wait 1", Pause, "wait 1", "click exitButton OnExitButtonClick", "wait 1", "click item OnButtonClick", "wait 1", "screen",
				Pause, "wait 1", "click exitButton OnExitButtonClick", "wait 1", "click Item48 OnButtonClick", "wait 1", "screen");
			Assert.DoesNotContain("PageHelpWindow", s);
			// Playing on from level 49 into level 50 shows page 2's help even though it was marked
			// shown.
			s = Draw(g, 49) + g.Run(Mask, "wait 1", Close, "wait 1", Next, "wait 1", "screen");
			Assert.Matches(@"Windows: PageHelpWindow\s+page: Page 2[\s\S]*levelTitle: Level 50", s);
		}
	}

	[Fact]
	public void AchievementsWonMidLevelShowAtOnce()
	{
		using (GameHarness g = Level1())
		{
			// One stroke locking tiles 0 and 1 earns the two-tile achievement at once.
			Assert.Matches(@"AchievWindow[\s\S]*achievTitle: Double stroke", g.Run(BottomRow, "wait 1", "screen"));
			Assert.True(Game.instance.tiles[0].locked && Game.instance.tiles[1].locked);
			// Zigzag over the whole top-right tile (x 768..1428, y 1024..1684), kept off the tile below.
			string zigzag = "stroke" + string.Concat(Enumerable.Range(0, 9).Select(i => string.Format(i % 2 == 0 ? " 700,{0} 1500,{0}" : " 1500,{0} 700,{0}", 1074 + 80 * i)));
			Assert.Matches(@"AchievWindow[\s\S]*achievTitle: Full cover", g.Run(Close, "wait 1", zigzag, "wait 1", "screen"));
			// Covering the whole tile earns the achievement but does not lock it.
			Assert.False(Game.instance.tiles[3].locked);
		}
	}

	[Fact]
	public void SoundsPlayNotesTapsTheWinAndMusic()
	{
		using (GameHarness g = new GameHarness())
		{
			Assert.Contains("Sound: music_1", g.Run("wait 2"));
			// Asked for twice before its first load ends, the sound still plays.
			SoundManager.PlaySoundFX(SoundFX.Open);
			SoundManager.PlaySoundFX(SoundFX.Open);
			Assert.Contains("Sound: sound_open", g.Run("wait 1"));
			P.SetPageHelpShown(1);
			Assert.Contains("Sound: sound_tap", ToLevel(g, 1));
			// Page 1's notes, in order, one a locked tile.
			Assert.Matches(@"Sound: sound_note_1_do\s+Sound: sound_note_2_si", g.Run(BottomRow, "wait 1"));
			Assert.Contains("Sound: sound_open", g.Run(Close, "wait 1", Stroke(Info.GetLevelById(1), 3), "wait 2"));
			// The looping source on the SoundManager object is the music.
			AudioSource music = Engine.Components(g.Find("SoundManager")).OfType<AudioSource>().First(a => a.loop);
			SoundManager.musicEnabled = false;
			g.Run("wait 1");
			Assert.False(music.isPlaying);
			// No wait follows, so the music is printed by the setter itself.
			int n = g.Printed.Length;
			SoundManager.musicEnabled = true;
			Assert.Contains("Sound: music_1", g.Printed.Substring(n));
			Assert.True(music.isPlaying);
		}
	}

	[Fact]
	public void DebugProfileHasEveryLevelCompleteAndTheWinButtonWins()
	{
		using (GameHarness g = new GameHarness(debug: true))
		{
			g.Run("wait 2");
			Assert.True(P.levelsComplete.All(c => c));
			P.SetPageHelpShown(1);
			// After both clicks page help is cleared, while the debug profile keeps every level
			// complete.
			g.Run("click resetButton OnResetButtonClick", "wait 1", "click resetButton OnResetButtonClick", "wait 1");
			Assert.False(P.IsPageHelpShown(1));
			Assert.True(P.levelsComplete.All(c => c));
			ToLevel(g, 1);
			// A one-point stroke at the top middle of the 1536x2048 screen presses the debug win
			// button.
			string s = g.Run(Close, "wait 1", "stroke 768,2023", "wait 2", "screen");
			Assert.Matches(@"Sound: sound_open[\s\S]*continueText: Tap to continue", s);
			// Tiles without a drawTile are not drawn, so only the rest must be locked.
			Assert.True(Game.instance.tiles.All(t => t.locked || t.drawTile == null));
			Assert.Contains("Scene: Map", g.Run(Mask, "wait 1", "click exitButton OnExitButtonClick", "wait 1", "screen"));
		}
	}

	[Fact]
	public void PauseWindowContinuesRestartsExitsAndToggles()
	{
		using (GameHarness g = Level1())
		{
			// Locks the bottom row and closes the achievement window it brings.
			g.Run(BottomRow, "wait 1", Close, "wait 1");
			// Each toggle flips one setting: the difficulty moves to Hard, the colours to Dark,
			// the language swaps the continue label, music and sound go off.
			string s = g.Run(Pause, "wait 1", "screen", "click difficultyNormalButton OnDifficultyButtonClick", "click colorsLightButton OnColorsButtonClick",
				"click languageButton OnLanguageButtonClick", "click musicOnButton OnMusicButtonClick", "click soundOnButton OnSoundButtonClick", "wait 1", "screen");
			Assert.Matches(@"Windows: PauseWindow[\s\S]*continueLabel: Continue[\s\S]*continueLabel: Продолжить", s);
			Assert.Equal(Difficulty.Hard, Settings.difficulty);
			Assert.Equal(ColorScheme.Dark, Settings.colorScheme);
			Assert.False(SoundManager.musicEnabled || SoundManager.soundEnabled);
			Assert.True(g.Find("musicOffButton") != null && g.Find("soundOffButton") != null && g.Find("difficultyHardButton") != null);
			// Continue keeps the level's progress; restart unlocks its tiles again; exit leads
			// back to the map.
			Assert.DoesNotContain("PauseWindow", g.Run("click continueButton OnContinueButtonClick", "wait 1", "screen"));
			Assert.True(Game.instance.tiles[0].locked);
			Assert.DoesNotContain("PauseWindow", g.Run(Pause, "wait 1", "click restartButton OnRestartButtonClick", "wait 1", "screen"));
			Assert.False(Game.instance.tiles[0].locked);
			Assert.Contains("Scene: Map", g.Run(Pause, "wait 1", "click exitButton OnExitButtonClick", "wait 1", "screen"));
		}
	}
}
