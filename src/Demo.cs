/*
 * Runs the demo level screen. It loads the Game prefab, listens to its events, and after each one
 * shows at most one guiding animation: for drawing on a particular tile, or for pressing Clear. A
 * message window opens on start. On a win the profile is marked, the button bar slides up, and a
 * mask with a blinking continue prompt appears; tapping the mask restores the bar and opens the
 * win window. The animation overlays are rebuilt on each color scheme change because their prefabs
 * differ per scheme.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class Demo : MonoBehaviour {
	
	public GameObject uiCanvas;
	
	public GameObject buttons;
	public GameObject mask;
	public GameObject clearButton;
	public GameObject menuButton;
	
	public Text clearLabel;
	public Text levelTitle;
	public Text continueText;
	
	[HideInInspector]
	public Game game;
	[HideInInspector]
	public float continueAlpha = 1;
	
	Transform buttonsTransform;
	/// <summary>
	/// Derived in Start as the shown position plus 300 units up in local space.
	/// </summary>
	Vector3 buttonsHidePosition;
	Vector3 buttonsShowPosition;
	
	/// <summary>
	/// Counts Clear presses on this component only, starting from zero whenever the screen is
	/// created.
	/// </summary>
	int clearsCount = 0;
	
	GameObject tile1Animation;
	GameObject tile2Animation;
	GameObject tile4Animation;
	GameObject clearAnimation;
	
	/// <summary>
	/// Holds whichever step of the blink loop is running, so StopBlink can kill it.
	/// </summary>
	Tweener blinkTween;
	
	
	void Start () {
		buttonsTransform = buttons.transform;
		buttonsShowPosition = buttonsTransform.localPosition;
		buttonsHidePosition = buttonsShowPosition + new Vector3(0, 300, 0);
		
		mask.SetActive(false);
		continueText.CrossFadeAlpha(0, 0, true);
		
		GameObject pageHelpButton = Instantiate(Resources.Load<GameObject>("UI/Components/PageHelpButton")) as GameObject;
		pageHelpButton.name = "PageHelpButton";
		pageHelpButton.transform.SetParent(buttonsTransform.transform, false);
		
		GameObject statisticLine = Instantiate(Resources.Load<GameObject>("UI/Components/StatisticLine")) as GameObject;
		statisticLine.name = "StatisticLine";
		statisticLine.transform.SetParent(uiCanvas.transform, false);
		
		// The game is created and assigned before OnColorSchemeChange runs below, because that
		// method calls UpdateAnimations, which reads game.
		GameObject gameObject = Instantiate(Resources.Load<GameObject>("Game/Game")) as GameObject;
		gameObject.name = "Game";
		gameObject.transform.SetParent(transform, false);
		
		game = gameObject.GetComponent<Game>();
		game.OnInit += OnGameInit;
		game.OnReset += OnGameReset;
		game.OnClear += OnGameClear;
		game.OnMove += OnGameMove;
		game.OnTileDrawn += OnGameTileDrawn;
		game.OnWin += OnGameWin;
		
		OnLanguageChange();
		Localizing.OnLanguageChange += OnLanguageChange;
		
		OnColorSchemeChange();
		Settings.OnColorSchemeChange += OnColorSchemeChange;
		
		WindowsManager.ShowBackground(true);
		MessageWindow window = WindowsManager.ShowWindow(WindowType.MessageWindow) as MessageWindow;
		window.message.text = Strings.Get("DemoMessage");
		window.OnButtonClick += OnMessageWindowButtonClick;
	}
	
	void OnDestroy () {
		Localizing.OnLanguageChange -= OnLanguageChange;
		Settings.OnColorSchemeChange -= OnColorSchemeChange;
	}
	
	/// <summary>
	/// The handler removes itself before closing, so the window holds no reference back to this
	/// screen.
	/// </summary>
	void OnMessageWindowButtonClick (Window window, WindowButtonType buttonType = WindowButtonType.Ok) {
		window.OnButtonClick -= OnMessageWindowButtonClick;
		window.Close();
	}
	
	void OnLanguageChange () {
		clearLabel.text = Strings.Get("Clear");
		// The same title logic serves non-demo scenes, where it shows the current level number.
		if (App.currentScene == SceneType.Demo) {
			levelTitle.text = Strings.Get("DemoTitle");
		} else {
			levelTitle.text = string.Format(Strings.Get("LevelTitle"), ProfilesManager.currentProfile.currentLevelId);
		}
		continueText.text = Strings.Get("PressToContinue");
	}
	
	void OnColorSchemeChange () {
		LevelInfo levelInfo = ProfilesManager.currentProfile.currentLevelInfo;
		clearButton.GetComponent<Image>().color = Settings.GetColor(levelInfo.color);
		menuButton.GetComponent<Image>().color = Settings.buttonColor;
		levelTitle.color = Settings.textColor;
		continueText.color = Settings.textColor;
		
		// Scales the overlays by screen aspect relative to 3:4. For a 1080x1920 screen: 0.5625 /
		// 0.75 = 0.75, so overlays are drawn at 0.75 scale and the clear animation sits (1.875,
		// -1.875) from the clear button.
		float ratio = (float)Screen.width / (float)Screen.height / (3f / 4f);
		
		// The previous overlay is destroyed before its replacement for the new scheme is loaded,
		// so only one of each exists.
		if (tile1Animation != null) { GameObject.Destroy(tile1Animation); }
		tile1Animation = Instantiate(Resources.Load<GameObject>("UI/Demo/DemoTile1" + Settings.colorScheme)) as GameObject;
		tile1Animation.name = "DemoTile1";
		tile1Animation.transform.SetParent(transform, false);
		tile1Animation.SetActive(false);
		
		if (tile2Animation != null) { GameObject.Destroy(tile2Animation); }
		tile2Animation = Instantiate(Resources.Load<GameObject>("UI/Demo/DemoTile2" + Settings.colorScheme)) as GameObject;
		tile2Animation.name = "DemoTile2";
		tile2Animation.transform.SetParent(transform, false);		
		tile2Animation.SetActive(false);
		
		if (tile4Animation != null) { GameObject.Destroy(tile4Animation); }
		tile4Animation = Instantiate(Resources.Load<GameObject>("UI/Demo/DemoTile4" + Settings.colorScheme)) as GameObject;
		tile4Animation.name = "DemoTile4";
		tile4Animation.transform.SetParent(transform, false);
		tile4Animation.SetActive(false);
		
		if (clearAnimation != null) { GameObject.Destroy(clearAnimation); }
		clearAnimation = Instantiate(Resources.Load<GameObject>("UI/Demo/DemoClear" + Settings.colorScheme)) as GameObject;
		clearAnimation.name = "DemoClear";
		clearAnimation.transform.SetParent(transform, false);
		clearAnimation.transform.position = clearButton.transform.position + new Vector3(2.5f, -2.5f, 0) * ratio;
		clearAnimation.SetActive(false);
		
		tile1Animation.transform.localScale = Vector3.one * ratio;
		tile2Animation.transform.localScale = Vector3.one * ratio;
		tile4Animation.transform.localScale = Vector3.one * ratio;
		clearAnimation.transform.localScale = Vector3.one * ratio;
		
		// The new overlays start inactive, so this restores whichever one the game state calls
		// for.
		UpdateAnimations ();
	}
	
	/// <summary>
	/// Picks at most one overlay. If tile 0, 1 or 3 needs clearing, the clear hint wins. Otherwise
	/// the first unlocked tile in the order 3, 0, 1 picks DemoTile4, DemoTile1 or DemoTile2. For
	/// example, tile 3 locked and tile 0 unlocked shows DemoTile1. Before the game is initialized,
	/// all of them are hidden.
	/// </summary>
	void UpdateAnimations () {
		if (game.isInitialized) {
			if (game.tiles[0].drawTile.needClear || game.tiles[1].drawTile.needClear || game.tiles[3].drawTile.needClear) {
				tile1Animation.SetActive(false);
				tile2Animation.SetActive(false);
				tile4Animation.SetActive(false);
				clearAnimation.SetActive(true);
			} else if (!game.tiles[3].locked) {
				tile1Animation.SetActive(false);
				tile2Animation.SetActive(false);
				tile4Animation.SetActive(true);
				clearAnimation.SetActive(false);
			} else if (!game.tiles[0].locked) {
				tile1Animation.SetActive(true);
				tile2Animation.SetActive(false);
				tile4Animation.SetActive(false);
				clearAnimation.SetActive(false);
			} else if (!game.tiles[1].locked) {
				tile1Animation.SetActive(false);
				tile2Animation.SetActive(true);
				tile4Animation.SetActive(false);
				clearAnimation.SetActive(false);
			} else {
				tile1Animation.SetActive(false);
				tile2Animation.SetActive(false);
				tile4Animation.SetActive(false);
				clearAnimation.SetActive(false);
			}
		} else {
			tile1Animation.SetActive(false);
			tile2Animation.SetActive(false);
			tile4Animation.SetActive(false);
			clearAnimation.SetActive(false);
		}
	}
	
	void OnGameInit () {
		// The hint is shown once the game reports it is initialized, before the overlays are
		// chosen.
		game.ShowHint();
		UpdateAnimations ();
	}
	
	void OnGameReset () {
		UpdateAnimations ();
	}
	
	void OnGameClear () {
		UpdateAnimations ();
	}
	
	void OnGameMove () {
		UpdateAnimations ();
	}
	
	void OnGameTileDrawn (int tilesCount) {
		UpdateAnimations ();
	}
	
	public void OnClearButtonClick () {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		game.Clear();
		
		clearsCount++;
		// The difficulty prompt fires only on exactly the Nth clear, is never shown twice per
		// profile, and is skipped at Easy difficulty.
		if (clearsCount == Settings.clearsToReduceDifficulty && !ProfilesManager.currentProfile.difficultyReduceShown && Settings.difficulty != Difficulty.Easy) {
			DifficultyWindow window = WindowsManager.ShowWindow(WindowType.DifficultyWindow) as DifficultyWindow;
			window.messageKey = "ReduceDifficulty";
			ProfilesManager.currentProfile.difficultyReduceShown = true;
		}
	}
	
	public void OnMenuButtonClick () {
		SoundManager.PlaySoundFX(SoundFX.Tap);
		WindowsManager.ShowWindow(WindowType.PauseWindow);
	}
	
	/// <summary>
	/// Hides the bar, then blocks input with the mask and fades the prompt in over 0.4 s. The blink
	/// only starts once the hide tween completes.
	/// </summary>
	void OnGameWin () {
		ProfilesManager.currentProfile.demoCompleted = true;
		
		UpdateAnimations ();
		
		HideButtons();
		
		mask.SetActive(true);
		
		continueText.CrossFadeAlpha(1, 0.4f, true);
	}
	
	public void OnMaskClick () {
		ShowButtons();
		
		mask.SetActive(false);

		// CrossFadeAlpha drives the renderer's alpha, separate from the color alpha that the blink
		// writes, so the prompt fades out while the blink is stopped after the show tween.
		continueText.CrossFadeAlpha(0, 0.2f, true);
		
		WindowsManager.ShowWindow(WindowType.WinWindow);
	}
	
	void ShowButtons () {
		TweenParms parms = new TweenParms();
		parms.Prop("localPosition", buttonsShowPosition);
		parms.Ease(EaseType.EaseOutBack);
		parms.OnComplete(ShowButtonsComplete);
		HOTween.To(buttonsTransform, 0.2f, parms);
	}
	
	void ShowButtonsComplete () {
		StopBlink();
	}
	
	void HideButtons () {
		TweenParms parms = new TweenParms();
		parms.Prop("localPosition", buttonsHidePosition);
		parms.Ease(EaseType.EaseInBack);
		parms.OnComplete(HideButtonsComplete);
		HOTween.To(buttonsTransform, 0.2f, parms);
	}
	
	void HideButtonsComplete () {
		// The blink waits 4 s after the bar has left before it begins.
		StartBlink(4);
	}
	
	/// <summary>
	/// One blink cycle: continueAlpha goes to 0 over 1 s after the delay, BlinkIn brings it back to
	/// 1 over 1 s, and BlinkOut restarts with no delay. The loop runs until StopBlink.
	/// </summary>
	void StartBlink (float delay = 0) {
		TweenParms parms = new TweenParms();
		parms.Prop("continueAlpha", 0f);
		parms.Ease(EaseType.EaseInBack);
		parms.Delay(delay);
		parms.OnUpdate(BlinkUpdate);
		parms.OnComplete(BlinkIn);
		blinkTween = HOTween.To(this, 1, parms);
	}
	
	void BlinkIn () {
		TweenParms parms = new TweenParms();
		parms.Prop("continueAlpha", 1f);
		parms.Ease(EaseType.EaseOutBack);
		parms.OnUpdate(BlinkUpdate);
		parms.OnComplete(BlinkOut);
		blinkTween = HOTween.To(this, 1, parms);
	}
	
	void BlinkOut () {
		StartBlink();
	}
	
	void BlinkUpdate () {
		Color fontColor = Settings.textColor;
		fontColor.a = continueAlpha;
		continueText.color = fontColor;
	}
	
	void StopBlink () {
		// Each step stores its tween in blinkTween, so killing the current one breaks the chain.
		// The alpha is then reset to 1 and applied, leaving the prompt fully opaque.
		if (blinkTween != null) {
			HOTween.Kill(blinkTween);
		}
		blinkTween = null;
		continueAlpha = 1;
		BlinkUpdate();
	}
}
