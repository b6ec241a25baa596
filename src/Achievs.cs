/*
 * Builds the achievements screen: it adds the shared back, settings and statistics widgets to the
 * canvas, lays out one list row per achievement of the current profile, and keeps the camera and
 * slider colors in step with the color scheme. The rows are the scene's item template plus clones
 * placed 340 units apart. Each row is told its index so it can load its own achievement, and each
 * reports a selection back here, which opens the achievement window. A slider mirrors the scroll
 * position.
 */
using UnityEngine;
using UnityEngine.UI;

public class Achievs : MonoBehaviour {
	
	public Camera uiCamera;
	public GameObject uiCanvas;
	public ScrollRect scroll;
	
	public GameObject content;
	public GameObject item;
	
	public Slider slider;
	public GameObject sliderPoint;
	public GameObject sliderLine;
	
	
	
	void Start () {
		GameObject backButton = Instantiate(Resources.Load<GameObject>("UI/Components/BackButton")) as GameObject;
		backButton.name = "BackButton";
		backButton.transform.SetParent(uiCanvas.transform, false);
		// The back button is pointed at the menu scene; BackButton opens that scene when clicked.
		backButton.GetComponent<BackButton>().sceneType = SceneType.Menu;
		
		GameObject settingsButton = Instantiate(Resources.Load<GameObject>("UI/Components/SettingsButton")) as GameObject;
		settingsButton.name = "SettingsButton";
		settingsButton.transform.SetParent(uiCanvas.transform, false);
		
		GameObject statisticLine = Instantiate(Resources.Load<GameObject>("UI/Components/StatisticLine")) as GameObject;
		statisticLine.name = "StatisticLine";
		statisticLine.transform.SetParent(uiCanvas.transform, false);
		
		// The content height follows the 340-unit row spacing used below: with 5 achievements it
		// is 5 * 340 - 40 = 1660.
		float h = 340 * ProfilesManager.currentProfile.achievements.Count - 40;
		((RectTransform)content.transform).SetHeight(h);
		
		// The template itself is reused as row 0 at the top of the list, and the loop clones it
		// for rows 1 and up.
		item.transform.localPosition = new Vector3(0, 0, 0);
		AchievsItem achievsItem = item.GetComponent<AchievsItem>();
		achievsItem.idx = 0;
		achievsItem.OnSelect += OnItemSelect;
		
		for (int i = 1; i < ProfilesManager.currentProfile.achievements.Count; i++) {
			GameObject newItem = Instantiate(item) as GameObject;
			newItem.name = "Item" + i;
			newItem.transform.SetParent(item.transform.parent, false);
			newItem.transform.localPosition = new Vector3(0, -i * 340, 0);
			// idx is assigned right after Instantiate, before the row's own Start reads it to pick
			// its achievement.
			achievsItem = newItem.GetComponent<AchievsItem>();
			achievsItem.idx = i;
			achievsItem.OnSelect += OnItemSelect;
		}
		
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
		
		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;

		// Scrolls to the top (normalized position 1) a moment after Start has finished rather than
		// inside it.
		Invoke("DeferredSetScrollPosition", 0.01f);
	}
	
	void DeferredSetScrollPosition () {
		scroll.verticalNormalizedPosition = 1;
	}
	
	/// <summary>
	/// Detaches from the static events so they no longer call into this destroyed screen.
	/// </summary>
	void OnDestroy () {
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}
	
	void OnColorSchemeChange () {
		uiCamera.backgroundColor = Settings.backColor;
		sliderPoint.GetComponent<Image>().color = Settings.buttonColor;
		Color lineColor = Settings.disabledColor;
		lineColor.a = 0.5f;
		sliderLine.GetComponent<Image>().color = lineColor;
	}
	
	void OnLanguageChange () {
		
	}
	
	
	
	
	/// <summary>
	/// Copies the scroll's 0..1 vertical position into the slider, so the slider point tracks the
	/// list.
	/// </summary>
	public void OnScrollValueChanged () {
		slider.normalizedValue = scroll.verticalNormalizedPosition;
	}
	
	void OnItemSelect (AchievsItem item) {
		AchievWindow window = WindowsManager.ShowWindow(WindowType.AchievWindow) as AchievWindow;
		window.achievement = item.achievement;
	}
}
