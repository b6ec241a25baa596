/*
 * Shows the copy line of the about screen in the scheme's blue. It takes its text from a JSON node
 * through Init. A click plays the tap sound and opens a fixed web address.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class CopyString : MonoBehaviour {
	public Text textComponent;
	
	LocalizedString value;
	
	/// <summary>
	/// This object already sits in the scene and is filled by About.Start, so its Start may run
	/// before or after Init.
	/// </summary>
	void Start () {
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
		
		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;
	}
	
	void OnDestroy() {
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}
	
	void OnColorSchemeChange() {
		textComponent.color = Settings.GetColor("blue");
	}
	
	void OnLanguageChange() {
		// The null check handles the case where this runs before Init has created value.
		if (value != null) {
			textComponent.text = (string) value;
		}
	}
	
	public void Init(JSONNode node) {
		value = new LocalizedString(node["value"]);
		
		textComponent.text = (string) value;
	}
	
	public void OnButtonClick() {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		
		string url = "http://www.studio.example/";
		// Application.OpenURL hands the address to the platform's default handler.
		Application.OpenURL(url);
	}
}
