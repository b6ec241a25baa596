/*
 * Paints this page pointer in the scheme's button color and repaints it on every scheme change
 * until destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PagePointer : MonoBehaviour {

	private void Start() {
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
	}

	private void OnDestroy() {
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
	}

	private void OnColorSchemeChange() {
		GetComponent<Image>().color = Settings.buttonColor;
	}
}
