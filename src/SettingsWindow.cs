/*
 * Settings panel that shows and cycles the game's difficulty, colour scheme, language, music and
 * sound options. Showing the window fills the localized labels, subscribes to language changes
 * until the hide finishes, and sets which buttons are active and what colour they are. Each click
 * handler changes one static setting and then calls UpdateButtons, so the visible buttons follow
 * the value just stored.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class SettingsWindow : Window {

	/// <summary>
	/// The three difficulty buttons, the two colour buttons and each on/off pair are switched with
	/// SetActive so that only the one matching the current setting is visible.
	/// </summary>
	public GameObject difficultyEasyButton;
	public GameObject difficultyNormalButton;
	public GameObject difficultyHardButton;
	public GameObject colorsLightButton;
	public GameObject colorsDarkButton;
	public GameObject languageButton;
	public GameObject musicOnButton;
	public GameObject musicOffButton;
	public GameObject soundOnButton;
	public GameObject soundOffButton;
	public GameObject closeButton;
	public Image languageIcon;
	public Text difficultyEasyLabel;
	public Text difficultyNormalLabel;
	public Text difficultyHardLabel;
	public Text colorsLightLabel;
	public Text colorsDarkLabel;
	public Text languageLabel;
	public Text musicOnLabel;
	public Text musicOffLabel;
	public Text soundOnLabel;
	public Text soundOffLabel;

	protected override void ShowWindow(bool immediate = false) {
		base.ShowWindow(immediate);
			
		// Language события
		OnLanguageChange();
		// The labels are filled once directly before subscribing, so they are right on show even
		// when no language event arrives. The handler stays attached until HideWindowComplete
		// removes it.
		Localizing.OnLanguageChange += OnLanguageChange;
		
		UpdateButtons();
	}

	protected override void HideWindowComplete() {
		// Language события
		Localizing.OnLanguageChange -= OnLanguageChange;
		
		// The handler is removed only when the slide-out animation ends, so the labels still
		// follow a language change while the window is hiding.
		base.HideWindowComplete();
	}

	 /*=============================================================
	;	 ЛОКАЛИЗАЦИЯ
	 ==============================================================*/
		
	private void OnLanguageChange() {
		// текст
		difficultyEasyLabel.text = Strings.Get("DifficultyEasy");
		difficultyNormalLabel.text = Strings.Get("DifficultyNormal");
		difficultyHardLabel.text = Strings.Get("DifficultyHard");
		colorsLightLabel.text = Strings.Get("ColorSchemeLight");
		colorsDarkLabel.text = Strings.Get("ColorSchemeDark");
		musicOnLabel.text = Strings.Get("MusicEnabledOn");
		musicOffLabel.text = Strings.Get("MusicEnabledOff");
		soundOnLabel.text = Strings.Get("SoundEnabledOn");
		soundOffLabel.text = Strings.Get("SoundEnabledOff");

		// icon
		var url = "UI/Icons/language_" + Localizing.currentLanguage + "_icon";
		var icon = Resources.Load<Sprite>(url);
		
		languageIcon.sprite = icon;

		// The language name is picked from the LanguageName entry's values, indexed by the current
		// language, rather than taken from what Strings.Get yields directly as for the other
		// labels.
		languageLabel.text = Strings.Get("LanguageName").values[Localizing.currentLanguage];
	}

	private void UpdateButtons() {
		// With a difficulty among Easy, Normal and Hard, exactly one of these three buttons is
		// active. The same holds for the two colour buttons and for each on/off pair below.
		difficultyEasyButton.SetActive(Settings.difficulty == Difficulty.Easy);
		difficultyNormalButton.SetActive(Settings.difficulty == Difficulty.Normal);
		difficultyHardButton.SetActive(Settings.difficulty == Difficulty.Hard);

		colorsLightButton.SetActive(Settings.colorScheme == ColorScheme.Light);
		colorsDarkButton.SetActive(Settings.colorScheme == ColorScheme.Dark);

		musicOnButton.SetActive(SoundManager.musicEnabled);
		musicOffButton.SetActive(!SoundManager.musicEnabled);

		soundOnButton.SetActive(SoundManager.soundEnabled);
		soundOffButton.SetActive(!SoundManager.soundEnabled);

		// Colours are read from Settings again on every refresh, including after each click,
		// rather than once when the window is set up.
		difficultyEasyButton.GetComponent<Image>().color = Settings.GetColor("green");
		difficultyNormalButton.GetComponent<Image>().color = Settings.GetColor("blue");
		difficultyHardButton.GetComponent<Image>().color = Settings.GetColor("red");

		colorsLightButton.GetComponent<Image>().color = Settings.GetColor("yellow");
		colorsDarkButton.GetComponent<Image>().color = Settings.GetColor("violet");

		languageButton.GetComponent<Image>().color = Settings.GetColor("purple");

		musicOnButton.GetComponent<Image>().color = Settings.GetColor("magenta");
		musicOffButton.GetComponent<Image>().color = Settings.disabledColor;

		soundOnButton.GetComponent<Image>().color = Settings.GetColor("nefrit");
		soundOffButton.GetComponent<Image>().color = Settings.disabledColor;
		
		closeButton.GetComponent<Image>().color = Settings.buttonColor;
	}
	
	/*=============================================================
	;      EVENTS
	 ==============================================================*/
	 
	public void OnCloseButtonClick () {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		
		Close();
	}

	public void OnDifficultyButtonClick () {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		
		// Cycles Easy → Normal → Hard → Easy. Any other value falls to the else branch and becomes
		// Easy.
		if(Settings.difficulty == Difficulty.Easy) {
			Settings.difficulty = Difficulty.Normal;
		} else if(Settings.difficulty == Difficulty.Normal) {
			Settings.difficulty = Difficulty.Hard;
		} else {
			Settings.difficulty = Difficulty.Easy;
		}
		
		UpdateButtons();
	}

	public void OnColorsButtonClick () {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		
		if(Settings.colorScheme == ColorScheme.Light) {
			Settings.colorScheme = ColorScheme.Dark;
		} else {
			Settings.colorScheme = ColorScheme.Light;
		}
		
		UpdateButtons();
	}

	public void OnLanguageButtonClick () {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		
		// Only the buttons are refreshed here. The label text and the icon are updated only by
		// OnLanguageChange, which is reached from here solely through the
		// Localizing.OnLanguageChange subscription.
		Localizing.currentLanguage = Localizing.nextLanguage;
		
		UpdateButtons();
	}

	public void OnMusicButtonClick () {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		
		SoundManager.musicEnabled = !SoundManager.musicEnabled;
		
		UpdateButtons();
	}

	public void OnSoundButtonClick () {
		// Unlike the other handlers, the tap is played after the toggle and the button refresh, so
		// it happens with the new soundEnabled value already stored.
		SoundManager.soundEnabled = !SoundManager.soundEnabled;
		
		UpdateButtons();
		
		SoundManager.PlaySoundFX(SoundFX.Tap);
	}
}
