/*
 * Status strip showing the current profile's star count and remaining hints. Its text is refreshed
 * through the profile's change events and its colors through the color scheme event. It subscribes
 * to the profile that is current at Start and unsubscribes from the current profile on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatisticLine : MonoBehaviour {
	
	public Text stars;
	public Image starIcon;
	
	public Text hints;
	public Image hintIcon;
	
	
	
	void Start () {
		OnStarsCountChange();
		OnHintsCountChange();
		ProfilesManager.currentProfile.OnStarsCountChange += OnStarsCountChange;
		ProfilesManager.currentProfile.OnHintsCountChange += OnHintsCountChange;
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
	}
	
	void OnDestroy () {
		ProfilesManager.currentProfile.OnStarsCountChange -= OnStarsCountChange;
		ProfilesManager.currentProfile.OnHintsCountChange -= OnHintsCountChange;
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
	}
	
	/// <summary>
	/// The profile argument is ignored; the count is always read from the current profile.
	/// </summary>
	void OnStarsCountChange (Profile profile = null) {
		stars.text = string.Empty + ProfilesManager.currentProfile.starsCount;
	}
	
	void OnHintsCountChange (Profile profile = null) {
		// Shows the hints still available, for example 10 earned minus 3 used gives 7.
		hints.text = string.Empty + (ProfilesManager.currentProfile.hintsCount - ProfilesManager.currentProfile.usedHintsCount);
	}
	
	void OnColorSchemeChange () {
		stars.color = Settings.textColor;
		starIcon.color = Settings.starColor;
		hints.color = Settings.textColor;
		hintIcon.color = Settings.hintColor;
	}
}
