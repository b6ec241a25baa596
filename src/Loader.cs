/*
 * Shows resource loading progress as a whole percentage, e.g. 0.456 becomes 46%, until the loader
 * is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Loader : MonoBehaviour {

	public Camera loaderCamera;
	public Text percent;

	private void Start() {
		OnColorSchemeChange();
		// Shown until the first progress event.
		percent.text = "0%";
		ResourcesManager.OnLoadProgress += OnResourcesManagerLoadProgress;
	}

	private void OnDestroy() {
		ResourcesManager.OnLoadProgress -= OnResourcesManagerLoadProgress;
	}

	private void OnResourcesManagerLoadProgress(float progress) {
		percent.text = Mathf.Round(progress * 100) + "%";
	}

	private void OnColorSchemeChange() {

	}
}
