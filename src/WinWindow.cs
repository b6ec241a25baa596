/*
 * Level-complete panel that shows the level or demo title, an optional hint line, exit, replay and
 * next buttons, and a SocialButtons component instantiated under the social container. Texts and
 * colours are set each time the window is shown. The next button either starts the following level
 * or, when that level's page is locked, closes this window. Once the hide finishes, it opens a
 * message window whose OK and cancel both lead to the pages scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class WinWindow : Window {

	public GameObject exitButton;
	public GameObject replayButton;
	public GameObject nextButton;
	public Text titleLabel;
	public Image starIcon;
	public Text completeLabel;
	public Text hintLabel;
	public Text exitLabel;
	public Text replayLabel;
	public Text nextLabel;
	public GameObject social;

	private GameObject socialButtons;

	/// <summary>
	/// Unity runs Start only after the instantiating call returns, so the first ShowWindow may come
	/// before socialButtons exists. That is why the level is set here as well as in ShowWindow.
	/// </summary>
	protected override void OnStart () {
		// social
		socialButtons = Instantiate(Resources.Load<GameObject>("UI/Components/SocialButtons"));
		socialButtons.name = "SocialButtons";
		socialButtons.transform.SetParent (social.transform, false);
		socialButtons.GetComponent<SocialButtons>().kind = SocialButtonsKind.Win;
		socialButtons.GetComponent<SocialButtons>().level = ProfilesManager.currentProfile.currentLevelInfo;
	}

	protected override void ShowWindow(bool immediate = false) {
		base.ShowWindow(immediate);
			
		// This is null until OnStart has run; after that, each show points the buttons at the
		// profile's current level.
		if(socialButtons != null) {
			socialButtons.GetComponent<SocialButtons>().level = ProfilesManager.currentProfile.currentLevelInfo;
		}
		
		// Language события
		OnLanguageChange();
		
		// ColorScheme события
		OnColorSchemeChange();
	}

	 /*=============================================================
	;      LANGUAGE
	 ==============================================================*/

	private void OnLanguageChange () {
		if(App.currentScene == SceneType.Demo) {
			titleLabel.text = Strings.Get("DemoTitle");
			completeLabel.text = Strings.Get("DemoComplete");
		} else {
			// Any {0} in LevelTitle receives the current level id.
			titleLabel.text = string.Format(Strings.Get("LevelTitle"), ProfilesManager.currentProfile.currentLevelId);
			completeLabel.text = Strings.Get("LevelComplete");
		}
		
		// Показать подсказку?
		if(App.currentScene != SceneType.Demo && !Game.instance.alreadyComplete && ProfilesManager.currentProfile.starsCount % Settings.addHintPeriod == 0) {
			// Reached outside the demo, for a level not already completed, when the profile's star
			// count is a multiple of addHintPeriod. For example, a period of 5 with 10 stars gives
			// 10 % 5 = 0; a count of 0 also qualifies, and a period of 0 would throw on the
			// modulo.
			hintLabel.text = Strings.Get("AddHint");
		} else {
			hintLabel.text = string.Empty;
		}
	   
		exitLabel.text = Strings.Get("Exit");
		replayLabel.text = Strings.Get("Replay");
		nextLabel.text = Strings.Get("Next");
	}
	
	 /*=============================================================
	;      COLOR SCHEME
	 ==============================================================*/

	private void OnColorSchemeChange () {
		// Colours are applied only from ShowWindow, and there is no scheme-change subscription
		// here, so they reflect the scheme in effect when the window was last shown.
		titleLabel.color = Settings.textColor;
		starIcon.color = Settings.starColor;
		completeLabel.color = Settings.textColor;
		hintLabel.color = Settings.hintColor;
		
		exitButton.GetComponent<Image>().color = Settings.GetColor("cyan");
		replayButton.GetComponent<Image>().color = Settings.GetColor("red");
		nextButton.GetComponent<Image>().color = Settings.GetColor("green");
	}
		
	/*=============================================================
	;      EVENTS
	 ==============================================================*/
	 
	public void OnExitButtonClick () {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		
		if(App.currentScene == SceneType.Demo) {
			App.ShowScene(SceneType.Menu);
		} else {
			// Leaving for the map resets the profile's pureLevelsCount; the demo path leaves the
			// profile untouched.
			ProfilesManager.currentProfile.pureLevelsCount = 0;
			
			App.ShowScene(SceneType.Map);
		}
	}

	public void OnReplayButtonClick () {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		
		if(App.currentScene != SceneType.Demo) {
			ProfilesManager.currentProfile.pureLevelsCount = 0;
		}
		
		// Replay resets the game in place and only closes the window, with no scene load.
		Game.instance.Reset();
		
		Close();
	}

	public void OnNextButtonClick () {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		
		if(App.currentScene == SceneType.Demo) {
			App.ShowScene(SceneType.Pages);
		} else {
			// Pages are numbered from 1 with levelsOnPage levels each. With 12 per page, next
			// level 12 gives (11 / 12) + 1 = 1 and level 13 gives (12 / 12) + 1 = 2.
			var nextPageId = Mathf.FloorToInt((ProfilesManager.currentProfile.nextLevelId - 1) / Settings.levelsOnPage) + 1;
			
			if(ProfilesManager.currentProfile.IsPageUnlocked(nextPageId)) {
				// The flag is set and the current level advanced before the scene load, so the
				// level scene starts on nextLevelId.
				ProfilesManager.currentProfile.isContinuousPlaying = true;
				ProfilesManager.currentProfile.currentLevelId = ProfilesManager.currentProfile.nextLevelId;

				App.ShowScene(SceneType.Level);
			} else {
				// Сначала закрыть окно, затем показать сообщение о том, что уровень заблокирован
				OnHideComplete += OnWindowHideComplete;
				
				// The subscription is one-shot: OnWindowHideComplete removes itself first, so
				// later closes of this cached window do not reopen the message.
				Close();
			}
		}
	}
	
	private void OnWindowHideComplete(Window window) {
		OnHideComplete -= OnWindowHideComplete;
		
		var messageWindow = (MessageWindow)WindowsManager.ShowWindow(WindowType.MessageWindow);
		
		// Both the OK button and cancel (a background click) are routed to the same handler.
		messageWindow.message.text = Strings.Get("LevelLocked");
		
		messageWindow.OnButtonClick += OnMessageWindowButtonClick;
		messageWindow.OnCancel += OnMessageWindowButtonClick;
	}
	
	/// <summary>
	/// Adapter with the one-argument WindowEventHandler signature that OnCancel needs; it forwards
	/// to the two-argument handler with Ok.
	/// </summary>
	private void OnMessageWindowButtonClick(Window window) {
		OnMessageWindowButtonClick(window, WindowButtonType.Ok);
	}
	
	private void OnMessageWindowButtonClick(Window window, WindowButtonType buttonType = WindowButtonType.Ok) {		
		// Each -= picks the overload that matches the event's delegate type: the two-argument one
		// here and the one-argument adapter on the next line. That way both subscriptions made in
		// OnWindowHideComplete are removed.
		window.OnButtonClick -= OnMessageWindowButtonClick;
		window.OnCancel -= OnMessageWindowButtonClick;
		
		App.ShowScene(SceneType.Pages);
	}
}
