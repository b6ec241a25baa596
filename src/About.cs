/*
 * Builds the about screen from the "page-about" JSON text resource and keeps its colours in step
 * with the current scheme. Start adds the shared back, settings and statistic-line prefabs to the
 * canvas, then turns each entry of the "strings" array into a text row: role and name entries
 * clone a template object, while a copy entry fills the single existing copy object. After a short
 * delay, ArrangeSlider decides whether the list needs scrolling. OnScrollValueChanged keeps the
 * slider in step with the scroll position.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class About: MonoBehaviour {
	public Camera aboutCamera;
	public GameObject uiCanvas;
	
	public ScrollRect scroll;
	public GameObject content;
	
	public Image logo;
	
	public GameObject roleString;
	public GameObject nameString;
	public GameObject copyString;
	
	public Slider slider;
	public GameObject sliderPoint;
	public GameObject sliderLine;
	
	void Start () {
		GameObject go = (GameObject) Instantiate(Resources.Load<GameObject>("UI/Components/BackButton"));
		go.name = "BackButton";
		go.transform.SetParent(uiCanvas.transform, false);
		
		BackButton backScript = go.GetComponent<BackButton>();
		backScript.sceneType = SceneType.Menu;
		
		go = (GameObject) Instantiate(Resources.Load<GameObject>("UI/Components/SettingsButton"));
		go.name = "SettingsButton";
		go.transform.SetParent(uiCanvas.transform, false);
		
		go = (GameObject) Instantiate(Resources.Load<GameObject>("UI/Components/StatisticLine"));
		go.name = "StatisticLine";
		go.transform.SetParent(uiCanvas.transform, false);
		
		TextAsset data = Resources.Load<TextAsset>("page-about");
		
		JSONNode aboutStringsData = JSON.Parse(data.ToString());
		
		// Entries are handled in array order and each clone is parented at the end, so the JSON
		// order becomes the on-screen order; an entry with any other type is skipped.
		for (int i = 0; i < aboutStringsData["strings"].Count; i++) {
			string type = (string) aboutStringsData["strings"][i]["type"];
			
			if (type == "role") {
				GameObject aboutGO = (GameObject) Instantiate(roleString);
				aboutGO.name = "RoleString" + i;
				// Name rows are parented under the same object as role rows, so both kinds
				// interleave in one list.
				aboutGO.transform.SetParent(roleString.transform.parent, false);
				
				AboutString aboutScript = aboutGO.GetComponent<AboutString>();
				// Init runs straight after Instantiate, before the clone's own Start, so its type
				// and text are set before Start first applies colours.
				aboutScript.Init(aboutStringsData["strings"][i]);
			} else if (type == "name") {
				GameObject aboutGO = (GameObject) Instantiate(nameString);
				aboutGO.name = "NameString" + i;
				aboutGO.transform.SetParent(roleString.transform.parent, false);
				
				AboutString aboutScript = aboutGO.GetComponent<AboutString>();
				aboutScript.Init(aboutStringsData["strings"][i]);
			} else if (type == "copy") {
				CopyString copyScript = copyString.GetComponent<CopyString>();
				copyScript.Init(aboutStringsData["strings"][i]);
			}
		}
		
		// Templates are hidden only after the loop; clones made while they were active keep their
		// own active state.
		roleString.SetActive(false);
		nameString.SetActive(false);
		// Moving the copy object to the end places it after every clone added above.
		copyString.transform.SetAsLastSibling();
		
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
		
		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;
		
		// ArrangeSlider runs 0.1 s later on scaled time via Invoke, so content height is read
		// after the new rows have had frames in which layout can update.
		Invoke("ArrangeSlider", 0.1f);
	}
	
	void OnDestroy() {
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
		Localizing.OnLanguageChange -= OnLanguageChange;
	}
	
	void ArrangeSlider() {
		float scrollHeight = RectTransformUtils.GetHeight((RectTransform) scroll.gameObject.transform);
		float contentHeight = RectTransformUtils.GetHeight((RectTransform) content.transform);
		
		// Scrolling is enabled only when content is strictly taller: for example, with a viewport
		// of 800 and content of 600 or exactly 800, both scrolling and the slider are turned off.
		scroll.enabled = contentHeight > scrollHeight;
		slider.gameObject.SetActive(scroll.enabled);
		
		Debug.Log("Scroll: " + scrollHeight + ", content: " + contentHeight);
	}
	
	void OnColorSchemeChange() {
		aboutCamera.backgroundColor = Settings.backColor;
		
		logo.color = Settings.GetColor("magenta");
		
		sliderPoint.GetComponent<Image>().color = Settings.buttonColor;
		
		Color newColor = Settings.disabledColor;
		// The slider track uses the scheme's disabled colour at half opacity.
		newColor.a = 0.5f;
		
		sliderLine.GetComponent<Image>().color = newColor;
	}
	
	void OnLanguageChange() {
		
	}
	
	public void OnScrollValueChanged() {
		// ScrollRect reports 1 at the top and 0 at the bottom, and the slider's normalized value
		// copies that directly.
		slider.normalizedValue = scroll.verticalNormalizedPosition;
	}
}
