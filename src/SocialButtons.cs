/*
 * Share and review buttons whose post text depends on kind. Menu uses a general post, Achiev uses
 * the stored achievement's title and description, and Win uses the demo post in the demo scene or
 * else the level id. VK posts go through VKManager. Facebook and Twitter open prefilled share
 * pages in the browser, and the review button opens the store page.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialButtons : MonoBehaviour {
	
	public Text titleLable;
	
	public GameObject vkButton;
	public GameObject fbButton;
	public GameObject twitterButton;
	public GameObject reviewButton;
	
	SocialButtonsKind mKind;
	
	[HideInInspector]
	public AchievementInfo achievement;
	[HideInInspector]
	public LevelInfo level;
	
	/// <summary>
	/// Setting kind also refreshes the title, since Start only subscribes to language changes and
	/// never sets the text itself. The key is "SocialButtons" plus the enum name, for example
	/// "SocialButtonsWin".
	/// </summary>
	public SocialButtonsKind kind { get { return mKind; } set { mKind = value; OnLanguageChange(); } }
	
	
	void Start () {
		// The VK button is shown only when the app is built for the VK target.
		vkButton.SetActive(App.buildTrget == BuildTrget.VK);
		reviewButton.SetActive(true);
		
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
		
		Localizing.OnLanguageChange += OnLanguageChange;
	}
	
	void OnDestroy () {
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}
	
	void OnColorSchemeChange () {
		titleLable.color = Settings.textColor;
	}
	
	void OnLanguageChange () {
		titleLable.text = Strings.Get("SocialButtons" + mKind.ToString());
	}
	
	
	public void OnVKButtonClick () { 
		SoundManager.PlaySoundFX(SoundFX.Tap);
		string text = string.Empty;
		string photo = "VK_PHOTO_ID";
		switch (mKind) {
			case SocialButtonsKind.Menu:
				text = Strings.Get("FBMenuPost");
				break;
			case SocialButtonsKind.Achiev:
				text = string.Format(Strings.Get("FBAchievPost"), achievement.title, achievement.description);
				photo = achievement.vkPhoto;
				break;
			case SocialButtonsKind.Win:
				if (App.currentScene == SceneType.Demo) {
					text = Strings.Get("FBDemoPost");
				} else {
					text = string.Format(Strings.Get("FBWinPost"), level.id.ToString());
				}
				break;
		}
		
		VKManager.PostToWall(text, photo);
	}


	public void OnFBButtonClick () { 
		SoundManager.PlaySoundFX(SoundFX.Tap);
		string text = string.Empty;
		string image = "http://drawtile.example/dtsocial/fb/achievements/draw_tile.png";
		switch (mKind) {
			case SocialButtonsKind.Menu:
				text = Strings.Get("FBMenuPost");
				break;
			case SocialButtonsKind.Achiev:
				text = string.Format(Strings.Get("FBAchievPost"), achievement.title, achievement.description);
				image = "http://drawtile.example/dtsocial/fb/achievements/" + achievement.image + ".png";
				break;
			case SocialButtonsKind.Win:
				if (App.currentScene == SceneType.Demo) {
					text = Strings.Get("FBDemoPost");
				} else {
					text = string.Format(Strings.Get("FBWinPost"), level.id.ToString());
				}
				break;
		}
		
		string id = "FACEBOOK_APP_ID";
		// Every user-supplied value is URL-escaped before it goes into the feed dialog query
		// string.
		string url = "http://www.facebook.com/dialog/feed?app_id=" + id + 
							"&name=" + WWW.EscapeURL("Draw Tile") + 
							"&picture=" + WWW.EscapeURL(image) + 
							"&description=" + WWW.EscapeURL(text) + 
							"&caption=" + WWW.EscapeURL("drawtile.example") + 
							"&link=" + WWW.EscapeURL("http://drawtile.example/drawtile/") + 
							"&redirect_uri=" + WWW.EscapeURL("http://www.facebook.com/");
		Application.OpenURL(url);
	}
	
	public void OnTwitterButtonClick () {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		string text = string.Empty;
		switch (mKind) {
			case SocialButtonsKind.Menu:
				text = Strings.Get("TwitterMenuPost");
				break;
			case SocialButtonsKind.Achiev:
				text = string.Format(Strings.Get("TwitterAchievPost"), achievement.title, achievement.description);
				break;
			case SocialButtonsKind.Win:
				if (App.currentScene == SceneType.Demo) {
					text = Strings.Get("TwitterDemoPost");
				} else {
					text = string.Format(Strings.Get("TwitterWinPost"), level.id.ToString());
				}
				break;
		}
		
		// The lang parameter carries the current localization language code.
		string url = "http://twitter.com/intent/tweet?text=" + WWW.EscapeURL(text) + 
							"&url=" + WWW.EscapeURL("http://drawtile.example/drawtile/") + 
							"&related=" + WWW.EscapeURL("@example_account") + 
							"&lang=" + WWW.EscapeURL(Localizing.currentLanguage);
		Application.OpenURL(url);
	}
	
	public void OnReviewButtonClick () {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		string url = "https://play.google.com/store/apps/details?id=com.lanveza.DrawTile";
		Application.OpenURL(url);
	}
}

/// <summary>
/// Its names also pick the localized title key in OnLanguageChange, so renaming a member changes
/// the key looked up.
/// </summary>
public enum SocialButtonsKind {
	Menu,
	Achiev,
	Win
}
