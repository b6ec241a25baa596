/*
 * Paints this page indicator dot in the scheme's disabled color and repaints it on every scheme
 * change until destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PagePoint : MonoBehaviour {

	private void Start() {
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
	}

	private void OnDestroy() {
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
	}

	private void OnColorSchemeChange() {
		GetComponent<Image>().color = Settings.disabledColor;
	}
}
