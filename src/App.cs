using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Names of the scenes; each scene holds the script of the same name.
/// </summary>
public enum SceneType {
	Loader,
	Menu,
	Demo,
	Pages,
	Map,
	Level,
	Achievs,
	About
}

public enum BuildTrget {
	GooglePlay,
	VK
}

/// <summary>
/// Start class of the first scene. It survives every scene change, runs the loading steps and
/// switches scenes behind the full-screen fade.
/// </summary>
public class App : MonoBehaviour {

	public static App instance;

	public static SceneType currentScene = SceneType.Loader;
	public static BuildTrget buildTrget = BuildTrget.GooglePlay;

	public bool isDebug;

	private static SceneType nextScene;

	private void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);

		Settings.Init();
	}

	private IEnumerator Start() {
		// Waits one frame so the loading screen has subscribed to the progress event.
		yield return null;

		ResourcesManager.Load();
		SoundManager.PlayNextMusic();

		ShowScene(SceneType.Menu);
	}

	/// <summary>
	/// Only the last scene asked for before the fade-out ends is loaded, and only once.
	/// </summary>
	public static void ShowScene(SceneType type) {
		nextScene = type;

		WindowsManager.OnFadeOutComplete -= OnFadeOutComplete;
		WindowsManager.OnFadeOutComplete += OnFadeOutComplete;

		WindowsManager.FadeOut();
	}

	private static void OnFadeOutComplete() {
		WindowsManager.OnFadeOutComplete -= OnFadeOutComplete;

		currentScene = nextScene;
		SceneManager.LoadScene(nextScene.ToString());

		WindowsManager.FadeIn();
	}
}
