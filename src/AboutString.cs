/*
 * Shows one role or name line of the about list, set from a JSON node by Init. Role lines use the
 * scheme's text colour at 75% opacity. The text is refreshed whenever the scheme or language
 * events fire.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class AboutString : MonoBehaviour {
	public Text textComponent;
	
	string type;
	LocalizedString value;
	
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
	
	/// <summary>
	/// Because Init sets type before Start runs, the first colour pass already knows whether this
	/// is a role line.
	/// </summary>
	void OnColorSchemeChange() {
		Color color = Settings.textColor;
		
		if (type == "role") {
			color.a = 0.75f;
		}
		
		textComponent.color = color;
	}
	
	void OnLanguageChange() {
		// The guard covers Start running on an object whose Init was never called.
		if (value != null) {
			textComponent.text = (string) value;
		}
	}
	
	public void Init(JSONNode node) {
		type = (string) node["type"];
		value = new LocalizedString(node["value"]);
		
		textComponent.text = (string) value;
	}
}
