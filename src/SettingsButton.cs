/*
 * Settings button that takes the scheme's button color and opens the settings window on click.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsButton : MonoBehaviour {
	
	void Start () {
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
	}
	
	void OnDestroy () {
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
	}
	
	void OnColorSchemeChange () {
		GetComponent<Image>().color = Settings.buttonColor;
	}
	
	public void OnButtonClick () {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		WindowsManager.ShowWindow(WindowType.SettingsWindow);
	}
}
