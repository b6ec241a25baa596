/*
 * Colors one level button with its level's color and shows the number either in the completed
 * style with a star or as a plain title; a click plays a tap and raises OnSelect with itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapItem : MonoBehaviour {

	/// <summary>
	/// Must be set before Start runs, as Map does right after creating each item.
	/// </summary>
	[HideInInspector]
	public int id;

	public Text title;
	public Text completeTitle;
	public GameObject starIcon;

	public event MapItemEventHandler OnSelect;

	private void Start() {
		LevelInfo info = Info.GetLevelById(id);
		Color color = Settings.GetColor(info.color);
		GetComponent<Image>().color = color;
		if (ProfilesManager.currentProfile.IsLevelComplete(id)) {
			title.gameObject.SetActive(false);
			completeTitle.text = string.Empty + info.id;
			completeTitle.color = color;
		} else {
			title.text = string.Empty + info.id;
			completeTitle.gameObject.SetActive(false);
			starIcon.SetActive(false);
		}
	}

	public void OnButtonClick() {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		if (OnSelect != null) {
			OnSelect(this);
		}
	}
}

public delegate void MapItemEventHandler(MapItem item);
