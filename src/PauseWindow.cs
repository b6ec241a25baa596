/*
 * In-game pause menu. Showing the window fills its labels, subscribes to language changes for as
 * long as it is shown, and runs UpdateButtons. Each setting is represented by several buttons, of
 * which only the one matching the current value is active. A tap changes the value and calls
 * UpdateButtons again. Outside the demo scene, Exit and Restart clear the profile's
 * pureLevelsCount before leaving for the map or resetting the game.
 */
using UnityEngine;
using UnityEngine.UI;
    
public class PauseWindow : Window {
    public GameObject exitButton;
    public GameObject restartButton;
    public GameObject continueButton;
    public GameObject difficultyEasyButton;
    public GameObject difficultyNormalButton;
    public GameObject difficultyHardButton;
    public GameObject  colorsLightButton;
    public GameObject  colorsDarkButton;
    public GameObject  languageButton;
    public GameObject  musicOnButton;
    public GameObject  musicOffButton;
    public GameObject  soundOnButton;
    public GameObject  soundOffButton;
    public Text       titleLabel;
    public Text       exitLabel;
    public Text       restartLabel;
    public Text       continueLabel;
    public Image      languageIcon;

    protected override void ShowWindow(bool immediate = false) {
        base.ShowWindow(immediate);
        OnLanguageChange();
        // Paired with the removal in HideWindowComplete, so the static event only calls this
        // window while it is shown.
        Localizing.OnLanguageChange += OnLanguageChange;
        UpdateButtons();
    }
    
    protected override void HideWindowComplete() {
        Localizing.OnLanguageChange -= OnLanguageChange;
        base.HideWindowComplete();
    }
    
    void OnLanguageChange() {
        // The demo scene has no level number, so a fixed title replaces the formatted LevelTitle.
        if (App.currentScene == SceneType.Demo) {
            titleLabel.text = Strings.Get("DemoTitle");
        } else {
            titleLabel.text = string.Format(Strings.Get("LevelTitle"), ProfilesManager.currentProfile.currentLevelId);
        }
        exitLabel.text = Strings.Get("Exit");
        restartLabel.text = Strings.Get("Restart");
        continueLabel.text = Strings.Get("Continue");
        var tLangIconName = "language_" + Localizing.currentLanguage + "_icon";
        var tSprite = Resources.Load<Sprite>("UI/Icons/" + tLangIconName);
        languageIcon.sprite = tSprite;
    }

    /// <summary>
    /// Activating only the button that matches the current value makes each group look like a
    /// single button that cycles through its states.
    /// </summary>
    void UpdateButtons() {
        difficultyEasyButton.SetActive(Settings.difficulty == Difficulty.Easy);
        difficultyNormalButton.SetActive(Settings.difficulty == Difficulty.Normal);
        difficultyHardButton.SetActive(Settings.difficulty == Difficulty.Hard);
        colorsLightButton.SetActive(Settings.colorScheme == ColorScheme.Light);
        colorsDarkButton.SetActive(Settings.colorScheme == ColorScheme.Dark);
        musicOnButton.SetActive(SoundManager.musicEnabled);
        musicOffButton.SetActive(!SoundManager.musicEnabled);
        soundOnButton.SetActive(SoundManager.soundEnabled);
        soundOffButton.SetActive(!SoundManager.soundEnabled);
        // Colors are reapplied here instead of in a separate handler, so the call after a
        // color-scheme toggle recolors the whole window.
        titleLabel.color = Settings.textColor;
        exitButton.GetComponent<Image>().color = Settings.GetColor("cyan");
        restartButton.GetComponent<Image>().color = Settings.GetColor("red");
        continueButton.GetComponent<Image>().color = Settings.GetColor("green");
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
    }
    
    public void OnExitButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        if (App.currentScene == SceneType.Demo) {
            App.ShowScene(SceneType.Menu);
        } else {
            // The counter is cleared only outside the demo scene and before the scene changes.
            ProfilesManager.currentProfile.pureLevelsCount = 0;
            App.ShowScene(SceneType.Map);
        }
    }
        
    public void OnRestartButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        if (App.currentScene != SceneType.Demo) {
            ProfilesManager.currentProfile.pureLevelsCount = 0;
        }
        // The game is reset before the window closes, so play resumes from the new state.
        Game.instance.Reset();
        Close();
    }

    public void OnContinueButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        Close();
    }
    
    public void OnDifficultyButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        // Cycles Easy to Normal to Hard and back to Easy. Any other value also goes to Easy.
        if (Settings.difficulty == Difficulty.Easy) {
            Settings.difficulty = Difficulty.Normal;
        } else if (Settings.difficulty == Difficulty.Normal) {
            Settings.difficulty = Difficulty.Hard;
        } else {
            Settings.difficulty = Difficulty.Easy;
        }
        UpdateButtons();
    }

    public void OnColorsButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        if (Settings.colorScheme == ColorScheme.Light) {
            Settings.colorScheme = ColorScheme.Dark;
        } else {
            Settings.colorScheme = ColorScheme.Light;
        }
        UpdateButtons();
    }
    
    public void OnLanguageButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap);
        // Labels and the icon are not refreshed here; that is left to the OnLanguageChange
        // subscription made in ShowWindow.
        Localizing.currentLanguage = Localizing.nextLanguage;
        UpdateButtons();
    }
    
	public void OnMusicButtonClick() {
        SoundManager.PlaySoundFX(SoundFX.Tap);
		SoundManager.musicEnabled = !SoundManager.musicEnabled;
        UpdateButtons();
	}
    
	public void OnSoundButtonClick() {
		// Unlike the other handlers, the tap sound is played after the flag is flipped, so it runs
		// with the new setting already in place.
		SoundManager.soundEnabled = !SoundManager.soundEnabled;
        UpdateButtons();
        SoundManager.PlaySoundFX(SoundFX.Tap);
	}
}
