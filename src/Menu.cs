/*
 * Main menu scene: instantiates the shared settings, statistic and social pieces, colors and
 * labels the buttons and keeps them in step with scheme and language changes until destroyed. Each
 * button leads to a scene, except reset, which opens a window.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour {

	public Camera menuCamera;
	public GameObject uiCanvas;
	public GameObject playButton;
	public GameObject helpButton;
	public GameObject aboutButton;
	public GameObject resetButton;
	public Text playLabel;
	public Text achievsLabel;
	public Text aboutLabel;
	public Text resetLabel;
	public GameObject social;

	private void Start() {
		GameObject settingsButtonObject = Instantiate(Resources.Load<GameObject>("UI/Components/SettingsButton"));
		settingsButtonObject.name = "SettingsButton";
		settingsButtonObject.transform.SetParent(uiCanvas.transform, false);

		GameObject statisticLineObject = Instantiate(Resources.Load<GameObject>("UI/Components/StatisticLine"));
		statisticLineObject.name = "StatisticLine";
		statisticLineObject.transform.SetParent(uiCanvas.transform, false);

		GameObject socialButtonsObject = Instantiate(Resources.Load<GameObject>("UI/Components/SocialButtons"));
		socialButtonsObject.name = "SocialButtons";
		// Parented under the social container rather than the canvas.
		socialButtonsObject.transform.SetParent(social.transform, false);
		SocialButtons socialButtons = socialButtonsObject.GetComponent<SocialButtons>();
		socialButtons.kind = SocialButtonsKind.Menu;


		// Initial values are applied before subscribing; OnDestroy removes both handlers.
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;

		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;
	}

	private void OnDestroy() {
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}

	/// <summary>
	/// The buttons use named palette colors looked up through Settings on each scheme change, so
	/// they follow the active scheme.
	/// </summary>
	private void OnColorSchemeChange() {
		menuCamera.backgroundColor = Settings.backColor;
		playButton.GetComponent<Image>().color = Settings.GetColor("green");
		helpButton.GetComponent<Image>().color = Settings.GetColor("cyan");
		aboutButton.GetComponent<Image>().color = Settings.GetColor("orange");
		resetButton.GetComponent<Image>().color = Settings.GetColor("red");
	}

	private void OnLanguageChange() {
		playLabel.text = Strings.Get("Play");
		achievsLabel.text = Strings.Get("Achievs");
		aboutLabel.text = Strings.Get("Info");
		resetLabel.text = Strings.Get("Reset");
	}

	public void OnPlayButtonClick() {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		// Until the profile has completed the demo, Play leads to the Demo scene; after that it
		// leads to the page list.
		if (!ProfilesManager.currentProfile.demoCompleted) {
			App.ShowScene(SceneType.Demo);
		} else {
			App.ShowScene(SceneType.Pages);
		}
	}

	public void OnAchievsButtonClick() {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		App.ShowScene(SceneType.Achievs);
	}

	public void OnAboutButtonClick() {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		App.ShowScene(SceneType.About);
	}

	public void OnResetButtonClick() {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		// Reset does not act here; it only opens ResetWindow.
		WindowsManager.ShowWindow(WindowType.ResetWindow);
	}
}
