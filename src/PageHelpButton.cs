/*
 * Help button with the scheme's button color. In the demo scene it reopens the demo message
 * window, which closes itself on its button. In any other scene it opens the page help window for
 * the profile's current page.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageHelpButton : MonoBehaviour {
	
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
		if (App.currentScene == SceneType.Demo) {
			WindowsManager.ShowBackground(true);
			MessageWindow window = WindowsManager.ShowWindow(WindowType.MessageWindow) as MessageWindow;
			window.message.text = Strings.Get("DemoMessage");
			window.OnButtonClick += OnMessageWindowButtonClick;
		} else {
			PageHelpWindow window = WindowsManager.ShowWindow(WindowType.PageHelpWindow) as PageHelpWindow;
			window.pageId = ProfilesManager.currentProfile.currentPageId;
		}
	}
	
	void OnMessageWindowButtonClick (Window window, WindowButtonType buttonType = WindowButtonType.Ok) {
		// Unsubscribes before closing, so the window keeps no link to this button.
		window.OnButtonClick -= OnMessageWindowButtonClick;
		window.Close();
	}
}
