/*
 * Builds the horizontally scrolled page list. It sizes the scroll content, snapper and slider to
 * the page count, places one item per page 768 units apart with a dot for each page after the
 * first, and highlights the current page. The scroll position is set shortly after Start, the
 * slider mirrors scrolling, and choosing a page stores its id and opens the Map scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pages : MonoBehaviour {

	public Camera pagesCamera;
	public GameObject uiCanvas;
	public ScrollRect scroll;
	public GameObject content;
	public GameObject contentBack;
	public GameObject selection;
	public Slider slider;
	public GameObject point;
	public GameObject item;

	private int pagesCount;

	private void Start() {
		GameObject backButtonObject = Instantiate(Resources.Load<GameObject>("UI/Components/BackButton"));
		backButtonObject.name = "BackButton";
		backButtonObject.transform.SetParent(uiCanvas.transform, false);
		backButtonObject.GetComponent<BackButton>().sceneType = SceneType.Menu;

		GameObject settingsButtonObject = Instantiate(Resources.Load<GameObject>("UI/Components/SettingsButton"));
		settingsButtonObject.name = "SettingsButton";
		settingsButtonObject.transform.SetParent(uiCanvas.transform, false);

		GameObject statisticLineObject = Instantiate(Resources.Load<GameObject>("UI/Components/StatisticLine"));
		statisticLineObject.name = "StatisticLine";
		statisticLineObject.transform.SetParent(uiCanvas.transform, false);

		// Ceiling division: 30 levels at 12 per page give 29 / 12 + 1 = 3 pages, and 24 levels
		// give 2.
		pagesCount = (Info.levels.Count - 1) / Settings.levelsOnPage + 1;
		float contentWidth = 768.0f * pagesCount;
		RectTransformUtils.SetWidth((RectTransform)content.transform, contentWidth);
		// The background is one page wider than the content.
		RectTransformUtils.SetWidth((RectTransform)contentBack.transform, contentWidth + 768.0f);
		scroll.GetComponent<ScrollSnapper>().screens = pagesCount;
		// The slider is 60 units per gap between pages, e.g. 3 pages give 120.
		RectTransformUtils.SetWidth((RectTransform)slider.transform, 60.0f * (pagesCount - 1));

		// Items are centered in 768-wide pages: 384, 1152, 1920 and so on.
		item.transform.localPosition = new Vector3(384.0f, 0, 0);
		selection.transform.localPosition = item.transform.localPosition;
		PagesItem currItem = item.GetComponent<PagesItem>();
		currItem.id = 1;
		currItem.OnSelect += OnItemSelect;

		for (int i = 1; i < pagesCount; i++) {
			GameObject itemObject = Instantiate(item);
			itemObject.name = "Item" + i;
			itemObject.transform.SetParent(item.transform.parent, false);
			itemObject.transform.localPosition = new Vector3(384.0f + i * 768.0f, 0, 0);
			currItem = itemObject.GetComponent<PagesItem>();
			currItem.id = i + 1;
			currItem.OnSelect += OnItemSelect;
			// The template dot counts for the first page, so each clone adds one dot for a later
			// page.
			GameObject pointObject = Instantiate(point);
			pointObject.name = "Point" + i;
			pointObject.transform.SetParent(point.transform.parent, false);
			// The loop index i is the page id minus 1; page 1 keeps the template position set
			// above.
			if (i == ProfilesManager.currentProfile.currentPageId - 1) {
				selection.transform.localPosition = itemObject.transform.localPosition;
			}
		}

		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;

		// Deferred by 0.01 s, so the scroll position is set after Start has resized the content.
		Invoke("DeferredSetScrollPosition", 0.01f);
	}

	private void DeferredSetScrollPosition() {
		// Maps the page id onto 0 to 1 across the pages: page 3 of 5 gives 2 / 4 = 0.5.
		float normalizedPosition = ((float)ProfilesManager.currentProfile.currentPageId - 1) / (pagesCount - 1);
		scroll.horizontalNormalizedPosition = normalizedPosition;
	}

	private void OnDestroy() {
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}

	private void OnColorSchemeChange() {
		pagesCamera.backgroundColor = Settings.backColor;
		UpdateSelectionColor();
	}

	private void OnLanguageChange() {

	}

	private void UpdateSelectionColor() {
		PageInfo info = Info.GetPageById(ProfilesManager.currentProfile.currentPageId);
		Color color = Settings.GetColor(info.color);
		color.a = 0.5f;
		selection.GetComponent<Image>().color = color;
	}

	public void OnScrollValueChanged() {
		// Both values run from 0 to 1, so the slider tracks the scroll directly.
		slider.normalizedValue = scroll.horizontalNormalizedPosition;
	}

	private void OnItemSelect(PagesItem item) {
		ProfilesManager.currentProfile.currentPageId = item.id;
		selection.transform.localPosition = item.transform.localPosition;
		UpdateSelectionColor();
		App.ShowScene(SceneType.Map);
	}
}
