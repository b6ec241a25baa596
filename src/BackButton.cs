/*
 * Back button that applies the scheme's button color to both its image and its label, localizes
 * its text, and on click opens whatever scene its creator stored in sceneType.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackButton : MonoBehaviour {
	
	public Text label;
	
	[HideInInspector]
	public SceneType sceneType;
	
	
	
	void Start () {
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
		
		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;
	}
	
	void OnDestroy () {
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}
	
	void OnColorSchemeChange () {
		GetComponent<Image>().color = Settings.buttonColor;
		label.color = Settings.buttonColor;
	}
	
	void OnLanguageChange () {
		label.text = Strings.Get("Back");
	}
	
	public void OnButtonClick () {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		App.ShowScene(sceneType);
	}
}
