/*
 * Renders one achievement row. Its index, set by Achievs before the first frame, selects the
 * achievement from the current profile. A completed achievement shows its icon, its colored
 * background and an enabled button, while a locked one shows a lock icon and the disabled color.
 * Title, description and progress text are refreshed on each language change, and a click is
 * raised through OnSelect for the screen to handle.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievsItem : MonoBehaviour {
	
	public GameObject icon;
	public GameObject lockIcon;
	public Text title;
	public Text description;
	public Text count;
	
	[HideInInspector]
	public int idx;
	[HideInInspector]
	public Achievement achievement;
	
	
	public event AchievsItemEventHandler OnSelect;
	
	
	void Start () {
		// idx must already hold a valid index into the profile's achievement list when Start runs.
		achievement = ProfilesManager.currentProfile.achievements[idx];
		
		icon.SetActive(achievement.isComplete);
		lockIcon.SetActive(!achievement.isComplete);
		
		if (achievement.isComplete) {
			// The icon sprite is loaded by the name stored in the achievement info, only for
			// completed achievements.
			Sprite image = Resources.Load<Sprite>("UI/Achievs/" + achievement.info.image);
			icon.GetComponent<Image>().sprite = image;
		}
		
		GetComponent<Button>().interactable = achievement.isComplete;
		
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
		Image background = GetComponent<Image>();
		if (achievement.isComplete) {
			background.color = Settings.GetColor(achievement.info.color);
		} else {
			background.color = Settings.disabledColor;
		}
	}
	
	void OnLanguageChange () {
		title.text = achievement.info.title;
		description.text = achievement.info.description;
		count.text = achievement.countString;
	}
	
	public void OnButtonClick () {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		
		// A click with no subscriber only plays the tap sound.
		if (OnSelect != null) {
			OnSelect(this);
		}
	}
}

public delegate void AchievsItemEventHandler(AchievsItem item);
