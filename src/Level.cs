/*
 * Runs the play screen of one level around a Game instance it loads from resources, turning the
 * game's win and tile events into profile updates and achievement windows. Start also builds
 * shared UI pieces, applies language, colors and hint count, subscribes to their change events
 * (removed again in OnDestroy), and may open one help or difficulty window. A win records the
 * level, slides the button bar away and shows a mask whose tap starts a chain of achievement
 * windows, each closing window opening the next and the last giving way to the win window. While
 * the bar is hidden, the continue prompt blinks through a looping pair of tweens on continueAlpha.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class Level : MonoBehaviour {

	public GameObject uiCanvas;
	public GameObject buttons;
	public GameObject mask;
	public GameObject clearButton;
	public GameObject hintButton;
	public GameObject menuButton;

	public Text clearLabel;
	public Text hintLabel;
	public Text hintsCountLabel;
	public Text levelTitle;
	public Text continueText;

	[HideInInspector]
	public Game game;

	/// <summary>
	/// Set once a hint is taken in this level; any later run of OnHintsCountChange then keeps the
	/// hint button disabled.
	/// </summary>
	private bool hintUsed = false;

	private Transform buttonsTransform;
	private Vector3 buttonsHidePosition;
	private Vector3 buttonsShowPosition;
	/// <summary>
	/// Clears made in this level; zero at the win makes the level count as pure, and reaching
	/// Settings.clearsToReduceDifficulty may offer an easier difficulty.
	/// </summary>
	private int clearsCount;

	/// <summary>
	/// Queues read from the front: currAchievs holds achievements earned while drawing, winAchievs
	/// holds those returned by the profile check at the win.
	/// </summary>
	private List<Achievement> currAchievs;
	private List<Achievement> winAchievs;

	/// <summary>
	/// Tweened by name through HOTween, which needs it public; BlinkUpdate copies it into the
	/// prompt's alpha.
	/// </summary>
	[HideInInspector]
	public float continueAlpha = 1f;
	/// <summary>
	/// The currently running step of the blink loop, kept so StopBlink can kill whichever step is
	/// active.
	/// </summary>
	private Tweener blinkTween;

	private void Start() {
		buttonsTransform = buttons.transform;
		buttonsShowPosition = buttonsTransform.localPosition;
		// The hidden spot is the shown spot moved 300 units along local y; the bar tweens between
		// the two.
		buttonsHidePosition = buttonsShowPosition + new Vector3(0, 300, 0);

		mask.SetActive(false);
		// Hides the continue prompt at once (duration 0); OnGameWin fades it in.
		continueText.CrossFadeAlpha(0, 0, true);
		
		GameObject helpButtonObject = Instantiate(Resources.Load<GameObject>("UI/Components/PageHelpButton"));
		helpButtonObject.name = "PageHelpButton";
		helpButtonObject.transform.SetParent(buttonsTransform.transform, false);

		GameObject statisticLineObject = Instantiate(Resources.Load<GameObject>("UI/Components/StatisticLine"));
		statisticLineObject.name = "StatisticLine";
		statisticLineObject.transform.SetParent(uiCanvas.transform, false);

		GameObject gameObject = Instantiate(Resources.Load<GameObject>("Game/Game"));
		gameObject.name = "Game";
		gameObject.transform.SetParent(transform, false);
		game = gameObject.GetComponent<Game>();
		// The win drives the end-of-level sequence; the tile events can unlock achievements during
		// play.
		game.OnWin += OnGameWin;
		game.OnTileDrawn += OnGameTileDrawn;
		game.OnWholeTileDrawn += OnWholeGameTileDrawn;

		// Each handler runs once for the current state before subscribing, so the UI is correct
		// without waiting for a change.
		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;

		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;

		OnHintsCountChange();
		ProfilesManager.currentProfile.OnHintsCountChange += OnHintsCountChange;

		int currentPageId = ProfilesManager.currentProfile.currentPageId;
		// At most one window opens, and the first matching branch wins; a first visit to a page
		// shows its help and marks it as seen.
		if (!ProfilesManager.currentProfile.IsPageHelpShown(currentPageId)) {
			WindowsManager.ShowBackground();
			PageHelpWindow window = WindowsManager.ShowWindow(WindowType.PageHelpWindow) as PageHelpWindow;
			window.pageId = currentPageId;
			ProfilesManager.currentProfile.SetPageHelpShown(currentPageId);
		} else if (ProfilesManager.currentProfile.isContinuousPlaying && (ProfilesManager.currentProfile.currentLevelId - 1) % Settings.levelsOnPage == 0) {
			// Reached only when continuing into a level that opens a page, (currentLevelId - 1) %
			// levelsOnPage == 0, e.g. ids 1, 13, 25 with 12 per page; help is shown again without
			// marking.
			WindowsManager.ShowBackground();
			PageHelpWindow window = WindowsManager.ShowWindow(WindowType.PageHelpWindow) as PageHelpWindow;
			window.pageId = currentPageId;
		} else if (!ProfilesManager.currentProfile.difficultyIncreaseShown && ProfilesManager.currentProfile.pureLevelsCount >= Settings.pureLevelsToIncreaseDifficulty && Settings.difficulty != Difficulty.Hard) {
			// Otherwise this is a one-time offer to raise difficulty once pureLevelsCount reaches
			// the threshold, skipped on Hard.
			WindowsManager.ShowBackground();
			DifficultyWindow window = WindowsManager.ShowWindow(WindowType.DifficultyWindow) as DifficultyWindow;
			window.messageKey = "IncreaseDifficulty";
			ProfilesManager.currentProfile.difficultyIncreaseShown = true;
		}
		// Reset on every Start, so the continuation branch applies only to the level entered right
		// after the flag was set.
		ProfilesManager.currentProfile.isContinuousPlaying = false;
	}

	private void OnDestroy() {
		Localizing.OnLanguageChange -= OnLanguageChange;
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		ProfilesManager.currentProfile.OnHintsCountChange -= OnHintsCountChange;
	}

	private void OnLanguageChange() {
		clearLabel.text = Strings.Get("Clear");
		hintLabel.text = Strings.Get("Hint");
		// LevelTitle is a format string that takes the current level id as its argument.
		levelTitle.text = string.Format(Strings.Get("LevelTitle"), ProfilesManager.currentProfile.currentLevelId);
		continueText.text = Strings.Get("PressToContinue");
	}

	private void OnColorSchemeChange() {
		LevelInfo info = ProfilesManager.currentProfile.currentLevelInfo;
		// The clear button takes the current level's color; the other elements follow the scheme's
		// shared button and text colors.
		clearButton.GetComponent<Image>().color = Settings.GetColor(info.color);
		hintButton.GetComponent<Image>().color = Settings.buttonColor;
		menuButton.GetComponent<Image>().color = Settings.buttonColor;
		hintLabel.color = Settings.buttonColor;
		hintsCountLabel.color = Settings.textColor;
		levelTitle.color = Settings.textColor;
		continueText.color = Settings.textColor;
	}

	/// <summary>
	/// The profile argument is unused; its null default lets Start call this directly. The button
	/// is enabled only while no hint is used here and hintsCount - usedHintsCount &gt; 0, so 5 - 5
	/// = 0 disables it.
	/// </summary>
	private void OnHintsCountChange(Profile profile = null) {
		hintButton.GetComponent<Button>().interactable = !hintUsed && ProfilesManager.currentProfile.hintsCount - ProfilesManager.currentProfile.usedHintsCount > 0;
		hintsCountLabel.text = string.Format(Strings.Get("HintsCount"), ProfilesManager.currentProfile.hintsCount - ProfilesManager.currentProfile.usedHintsCount);
	}

	public void OnClearButtonClick() {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		game.Clear();
		clearsCount++;
		// Any clear breaks the profile's streak of pure levels.
		ProfilesManager.currentProfile.pureLevelsCount = 0;
		// The equality test offers the reduce-difficulty window only on the clear that reaches the
		// threshold, once per profile and never on Easy.
		if (clearsCount == Settings.clearsToReduceDifficulty && !ProfilesManager.currentProfile.difficultyReduceShown && Settings.difficulty != Difficulty.Easy) {
			DifficultyWindow window = WindowsManager.ShowWindow(WindowType.DifficultyWindow) as DifficultyWindow;
			window.messageKey = "ReduceDifficulty";
			ProfilesManager.currentProfile.difficultyReduceShown = true;
		}
	}

	public void OnHintButtonClick() {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		hintUsed = true;
		// The remaining hints are hintsCount minus this count, as OnHintsCountChange computes
		// them.
		ProfilesManager.currentProfile.usedHintsCount++;
		Game.instance.ShowHint();
	}

	public void OnMenuButtonClick() {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		WindowsManager.ShowWindow(WindowType.PauseWindow);
	}

	private void OnGameWin() {
		ProfilesManager.currentProfile.SetLevelComplete(ProfilesManager.currentProfile.currentLevelInfo.id);
		// A level is pure only when it is won without any clear; pure levels build toward the
		// difficulty increase offer in Start.
		if (clearsCount == 0) {
			ProfilesManager.currentProfile.pureLevelsCount++;
		}
		// Kept for ShowNextWinAchiv, which empties this list one window at a time.
		winAchievs = ProfilesManager.currentProfile.CheckAchievements();

		// The bar slides away, the mask catches taps, and the prompt fades in over 0.4 s; blinking
		// starts when the hide tween completes.
		HideButtons();
		mask.SetActive(true);
		continueText.CrossFadeAlpha(1, 0.4f, true);
	}

	public void OnMaskClick() {
		// The mask is active only after a win, so winAchievs has already been set by the time this
		// runs.
		ShowNextWinAchiv();
	}

	private void ShowNextWinAchiv() {
		// Shows the first achievement, subscribes to its window closing and removes it; an empty
		// list brings the bar back, removes the mask, fades the prompt out over 0.2 s and opens
		// the win window.
		if (winAchievs.Count > 0) {
			AchievWindow window = WindowsManager.ShowWindow(WindowType.AchievWindow) as AchievWindow;
			window.achievement = winAchievs[0];
			window.OnHideComplete += OnWinAchivHideComplete;
			winAchievs.RemoveAt(0);
		} else {
			ShowButtons();
			mask.SetActive(false);
			continueText.CrossFadeAlpha(0, 0.2f, true);
			WindowsManager.ShowWindow(WindowType.WinWindow);
		}
	}

	private void OnWinAchivHideComplete(Window window) {
		// Unsubscribes before continuing, so this handler fires once per shown window.
		window.OnHideComplete -= OnWinAchivHideComplete;
		ShowNextWinAchiv();
	}

	private void OnGameTileDrawn(int tilesCount) {
		// Looks up a TileDrawn achievement for this tile count; null means there is none for it.
		Achievement achiev = ProfilesManager.currentProfile.GetAchievement(AchievementKind.TileDrawn, tilesCount);
		if (achiev != null && !achiev.isComplete) {
			// Marked and saved before it is shown; the all-achievements entry is then rechecked,
			// since this completion may finish the set.
			achiev.isComplete = true;
			ProfilesManager.currentProfile.SaveData();
			
			// The new list replaces any entries still waiting from an earlier event.
			currAchievs = new List<Achievement>();
			currAchievs.Add(achiev);
			achiev = ProfilesManager.currentProfile.GetAchievement(AchievementKind.AllAchievsTaken);
			if (achiev != null && !achiev.isComplete) {
				achiev.Check();
				if (achiev.isComplete) {
					currAchievs.Add(achiev);
				}
			}
			ShowNextCurrAchiv();
		}
	}

	private void OnWholeGameTileDrawn() {
		// Same flow as OnGameTileDrawn, for the WholeTileDrawn achievement looked up with 0 as its
		// count.
		Achievement achiev = ProfilesManager.currentProfile.GetAchievement(AchievementKind.WholeTileDrawn, 0);
		if (achiev != null && !achiev.isComplete) {
			achiev.isComplete = true;
			ProfilesManager.currentProfile.SaveData();
			
			currAchievs = new List<Achievement>();
			currAchievs.Add(achiev);
			achiev = ProfilesManager.currentProfile.GetAchievement(AchievementKind.AllAchievsTaken);
			if (achiev != null && !achiev.isComplete) {
				achiev.Check();
				if (achiev.isComplete) {
					currAchievs.Add(achiev);
				}
			}
			ShowNextCurrAchiv();
		}
	}

	private void ShowNextCurrAchiv() {
		// Shows the front entry and removes it; the window's OnHideComplete calls back here for
		// the next entry, and an empty list ends the chain.
		if (currAchievs.Count > 0) {
			AchievWindow window = WindowsManager.ShowWindow(WindowType.AchievWindow) as AchievWindow;
			window.achievement = currAchievs[0];
			window.OnHideComplete += OnCurrAchivHideComplete;
			currAchievs.RemoveAt(0);
		}
	}

	private void OnCurrAchivHideComplete(Window window) {
		window.OnHideComplete -= OnCurrAchivHideComplete;
		ShowNextCurrAchiv();
	}

	private void ShowButtons() {
		TweenParms parms = new TweenParms();
		// Tweens localPosition back to its Start value in 0.2 s, easing out; when it completes,
		// the blink stops.
		parms.Prop("localPosition", buttonsShowPosition);
		parms.Ease(EaseType.EaseOutCubic);
		parms.OnComplete(ShowButtonsComplete);
		HOTween.To(buttonsTransform, 0.2f, parms);
	}

	private void ShowButtonsComplete() {
		StopBlink();
	}

	private void HideButtons() {
		TweenParms parms = new TweenParms();
		parms.Prop("localPosition", buttonsHidePosition);
		parms.Ease(EaseType.EaseInCubic);
		// Eases in toward the hidden spot in 0.2 s; when it completes, blinking starts after a 4 s
		// delay.
		parms.OnComplete(HideButtonsComplete);
		HOTween.To(buttonsTransform, 0.2f, parms);
	}

	private void HideButtonsComplete() {
		StartBlink(4);
	}

	/// <summary>
	/// One blink cycle: after the delay, continueAlpha falls from 1 to 0 over 1 s, BlinkIn raises
	/// it back over 1 s, and BlinkOut restarts the cycle with no delay, looping until StopBlink.
	/// With the 4 s delay from HideButtonsComplete, the prompt stays steady for 4 s before it first
	/// dims.
	/// </summary>
	private void StartBlink(float delay = 0) {
		TweenParms parms = new TweenParms();
		// The string must match the continueAlpha field exactly, because HOTween finds the field
		// by this name.
		parms.Prop("continueAlpha", 0f);
		parms.Ease(EaseType.EaseInCubic);
		parms.Delay(delay);
		parms.OnUpdate(BlinkUpdate);
		parms.OnComplete(BlinkIn);
		blinkTween = HOTween.To(this, 1, parms);
	}
	
	private void BlinkIn() {
		TweenParms parms = new TweenParms();
		parms.Prop("continueAlpha", 1f);
		parms.Ease(EaseType.EaseOutCubic);
		parms.OnUpdate(BlinkUpdate);
		parms.OnComplete(BlinkOut);
		blinkTween = HOTween.To(this, 1, parms);
	}

	private void BlinkOut() {
		StartBlink();
	}
	
	private void BlinkUpdate() {
		// Applies continueAlpha to the scheme text color on every tween update; this is separate
		// from the CrossFadeAlpha fade, which works on the renderer's alpha.
		Color color = Settings.textColor;
		color.a = continueAlpha;
		continueText.color = color;
	}

	private void StopBlink() {
		// Kills the running step if there is one, then restores full alpha so the prompt is left
		// opaque.
		if (blinkTween != null) {
			HOTween.Kill(blinkTween);
		}
		blinkTween = null;
		continueAlpha = 1;
		BlinkUpdate();
	}
}
