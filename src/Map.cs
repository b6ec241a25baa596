/*
 * Builds the level grid for the current page. The scene's template item takes the page's first
 * level, and clones are made for the remaining levels that exist in Info.levels. All items are
 * then placed in a grid with the current level highlighted. Shared UI pieces are instantiated,
 * color and language are applied and tracked until destroyed, and choosing an item stores its id
 * and opens the Level scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Map : MonoBehaviour {

	public Camera mapCamera;
	public GameObject uiCanvas;
	public Text page;
	public Text title;
	public GameObject selection;
	public GameObject item;

	/// <summary>
	/// The current level's color; UpdateSelectionColor applies it at half alpha.
	/// </summary>
	private Color selectionColor;

	private void Start() {
		GameObject backButtonObject = Instantiate(Resources.Load<GameObject>("UI/Components/BackButton"));
		backButtonObject.name = "BackButton";
		backButtonObject.transform.SetParent(uiCanvas.transform, false);
		backButtonObject.GetComponent<BackButton>().sceneType = SceneType.Pages;

		GameObject helpButtonObject = Instantiate(Resources.Load<GameObject>("UI/Components/PageHelpButton"));
		helpButtonObject.name = "PageHelpButton";
		helpButtonObject.transform.SetParent(uiCanvas.transform, false);

		GameObject settingsButtonObject = Instantiate(Resources.Load<GameObject>("UI/Components/SettingsButton"));
		settingsButtonObject.name = "SettingsButton";
		settingsButtonObject.transform.SetParent(uiCanvas.transform, false);

		GameObject statisticLineObject = Instantiate(Resources.Load<GameObject>("UI/Components/StatisticLine"));
		statisticLineObject.name = "StatisticLine";
		statisticLineObject.transform.SetParent(uiCanvas.transform, false);

		// Zero-based offset of the page's levels: page 2 with 12 per page gives 12, so the items
		// get ids 13 to 24.
		int firstLevelId = (ProfilesManager.currentProfile.currentPageId - 1) * Settings.levelsOnPage;

		MapItem currItem = item.GetComponent<MapItem>();
		currItem.id = firstLevelId + 1;
		currItem.OnSelect += OnItemSelect;
		List<MapItem> items = new List<MapItem>();
		items.Add(currItem);
		for (int i = 1; i < Settings.levelsOnPage; ++i) {
			int id = firstLevelId + i + 1;
			// Skips ids past the last level, so a final page may be only partly filled; the
			// template item is used regardless.
			if (id - 1 < Info.levels.Count) {
				GameObject itemObject = Instantiate(item);
				itemObject.name = "Item" + i;
				currItem = itemObject.GetComponent<MapItem>();
				currItem.id = firstLevelId + i + 1;
				currItem.OnSelect += OnItemSelect;
				items.Add(currItem);
			}
		}
		selection.gameObject.SetActive(false);
		float deltaX = 190.0f;
		float deltaY = 190.0f;
		// Centers the columns on x 768 with 190 spacing: 4 columns give x0 = 768 - 285 = 483, so
		// 483, 673, 863, 1053. Rows start at (rows - 1) * 95 and go down, e.g. 3 rows at 190, 0,
		// -190.
		float x0 = 768.0f - (Settings.levelColumns - 1) * deltaX / 2;
		float y0 = (Settings.levelRows - 1) * deltaY / 2;
		for (int i = 0; i < items.Count; i++) {
			float x = x0 + deltaX * (i % Settings.levelColumns);
			// Integer division gives the row and the remainder gives the column.
			float y = y0 - deltaY * (i / Settings.levelColumns);
			currItem = items[i];
			currItem.transform.SetParent(item.transform.parent, false);
			currItem.transform.localPosition = new Vector3(x, y, 0);
			// The selection stays hidden unless some item is the current level.
			if (currItem.id == ProfilesManager.currentProfile.currentLevelId) {
				selection.gameObject.SetActive(true);
				selection.transform.localPosition = currItem.transform.localPosition;
				selectionColor = Settings.GetColor(Info.GetLevelById(currItem.id).color);
			}
		}

		// Runs after the loop, so the selection color just taken is applied.
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;
	}

	private void OnDestroy() {
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}

	private void OnColorSchemeChange() {
		mapCamera.backgroundColor = Settings.backColor;
		page.color = Settings.textColor;
		title.color = Settings.textColor;
		UpdateSelectionColor();
	}

	private void OnLanguageChange() {
		PageInfo info = Info.GetPageById(ProfilesManager.currentProfile.currentPageId);
		page.text = string.Format(Strings.Get("PageTitle"), info.id);
		title.text = info.title;
	}

	private void UpdateSelectionColor() {
		selectionColor.a = 0.5f;
		selection.GetComponent<Image>().color = selectionColor;
	}

	private void OnItemSelect(MapItem item) {
		ProfilesManager.currentProfile.currentLevelId = item.id;
		selection.gameObject.SetActive(true);
		selection.transform.localPosition = item.transform.localPosition;
		// The selection is updated before leaving for the Level scene.
		selectionColor = Settings.GetColor(Info.GetLevelById(item.id).color);
		UpdateSelectionColor();
		App.ShowScene(SceneType.Level);
	}
}
