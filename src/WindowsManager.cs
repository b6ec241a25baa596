/*
 * Singleton kept across scene loads that owns the windows listed in WindowType. It instantiates
 * each type once from a prefab loaded from UI/Windows/ through Resources and caches it. It keeps a
 * stack of opened windows in which only the top one is shown, and dims the screen behind them with
 * a background image whose alpha is tweened. A second full-screen image is faded over scene
 * changes; once the screen is covered, all windows are hidden immediately and OnFadeOutComplete
 * fires. The static methods forward to the single instance, so they need one to exist.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Holoville.HOTween;

public class WindowsManager : MonoBehaviour {
	
	/*=============================================================
	;      СИНГЛТОН
	 ==============================================================*/

    static private WindowsManager instance;

	/*=============================================================
	;      EVENTS
	 ==============================================================*/

	public static event WindowsManagerEventHandler OnFadeInComplete;
	public static event WindowsManagerEventHandler OnFadeOutComplete;
		
	
	
	/// <summary>
	/// Background alpha at full strength: factor 1 gives 0.95, and factor 0.5 gives 0.475.
	/// </summary>
	private float backgroundAlpha = 0.95f;
    /// <summary>
    /// Animated 0..1 factors for the background and the fade overlay. Both start at 0, so the
    /// overlays are transparent until first shown.
    /// </summary>
    private TweenValue backgroundValue = new TweenValue();
    private TweenValue fadeValue = new TweenValue();
	
	 /*=============================================================
	;      FIELDS
	 ==============================================================*/

	public Image background;
	public Transform windowsLayer;
	public Image fade;

    private Dictionary<WindowType, Window> windows;
    /// <summary>
    /// Windows in the order they were opened. The last entry is the one on screen; earlier ones
    /// were hidden and are shown again when the windows above them close.
    /// </summary>
    private List<Window> openedWindows;

	private GameObject backgroundObject;
	/// <summary>
	/// True from _ShowBackground until _HideBackground; HideBackgroundComplete checks it before
	/// deactivating.
	/// </summary>
	private bool backgroundShown;
    private Tweener backgroundTween;
	
	private GameObject fadeObject;
	private Tweener fadeTween;

	
	
	 /*=============================================================
	;      INIT
	 ==============================================================*/

    private void Awake() {		
        if(instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
		} else {
            // A duplicate manager from a reloaded scene destroys itself and goes no further.
            DestroyImmediate(gameObject);
            return;
		}
		
		// background
		backgroundObject = background.gameObject;
		// Both overlays start inactive and are switched on only while shown or fading.
		backgroundObject.SetActive(false);
		
		// fade
		fadeObject = fade.gameObject;
		fadeObject.SetActive(false);
		
		// список окон
		windows = new Dictionary<WindowType, Window>();
		openedWindows = new List<Window>();

		// Color scheme
		OnColorSchemeChange();
		// Colours are applied once now and again on each scheme change.
		Settings.OnColorSchemeChange += OnColorSchemeChange;
	}
	
    private void OnDestroy() {
        // Only the live instance clears the reference, so a duplicate destroyed in Awake leaves it
        // alone.
        if(instance == this) {
            instance = null;
        }
    }

	 /*=============================================================
	;      COLOR SCHEME
	 ==============================================================*/

	private void OnColorSchemeChange () {
		Color backColor = Settings.backColor;
		
		// Only the RGB comes from the scheme. Alpha keeps the current tween factor, so a recolour
		// in mid-animation does not change the opacity.
		backColor.a = backgroundValue.factor * backgroundAlpha;
		
		background.color = backColor;	
		
		Color fadeColor = Settings.backColor;
		
		fadeColor.a = fadeValue.factor;
		
		fade.color = fadeColor;	
	}
		
	
	 /*=============================================================
	;      WINDOWS
	 ==============================================================*/
	 
	 /**
	 * Создать окно
	 */		  

	public static Window CreateWindow(WindowType type) {
		// Each static entry point forwards to the instance set in Awake.
		return instance._CreateWindow(type);
	}

	 /**
	 * Показать окно
	 */		  
	public static Window ShowWindow(WindowType type, bool immediate = false) {
		return instance._ShowWindow(type, immediate);
	}

	 /**
	 * Показать только одно окно
	 */		  
	public static Window ShowWindowSolo(WindowType type, bool immediate = false) {
		return instance._ShowWindowSolo(type, immediate);
	}

	 /**
	 * Скрыть окно
	 */	  
	public static void HideWindow(Window window, bool immediate = false) {
		instance._HideWindow(window, immediate);
	}

	 /**
	 * Скрыть все окна
	 */		  
	public static void HideAllWindows(bool immediate = false) {
		instance._HideAllWindows(immediate);
	}
	
	 /**
	 * Создать окно
	 */		  
	private Window _CreateWindow(WindowType type)	{
		// окно уже существует
		if(windows.ContainsKey(type)) {
			// Windows are created once per type and reused; closing only deactivates them.
			return windows[type];
		}

		string url = string.Empty;
		
		// Each WindowType maps to a prefab of the same name. A type with no case leaves url empty,
		// and the method returns null.
		switch(type) {
			case WindowType.SettingsWindow:
				url="SettingsWindow";
				break;	
				
			case WindowType.ResetWindow:
				url = "ResetWindow";
				break;	

			case WindowType.PauseWindow:
				url = "PauseWindow";
				break;	
				
			case WindowType.WinWindow:
				url = "WinWindow";
				break;	

			case WindowType.PageHelpWindow:
				url = "PageHelpWindow";
				break;	
				
			case WindowType.DifficultyWindow:
				url = "DifficultyWindow";
				break;	

			case WindowType.AchievWindow:
				url = "AchievWindow";
				break;	

			case WindowType.MessageWindow:
				url = "MessageWindow";
				break;	
		}

		if(url != string.Empty) {
			// Загрузить окно
			var windowObject = Instantiate(Resources.Load<GameObject>("UI/Windows/" + url));

			windowObject.name = url;
			// Window.Awake has already run inside Instantiate, and passing false keeps the local
			// positions it captured as the parts' rest positions.
			windowObject.transform.SetParent (windowsLayer, false);
			
			Window window = windowObject.GetComponent<Window>();			
			
			// Сохранить в списке
			windows[type] = window;
			
			return window;
		}

		return null;
	}
	
	
	 /**
	 * Открыть окно
	 */	  
	private Window _ShowWindow(WindowType type, bool immediate = false)	{
		// подложка
		this._ShowBackground(immediate);
		
		// закрыть текущие окна
		var deferred = false;
		
		// Only a top window that is still shown is hidden, and the new window's show is then
		// delayed 0.4 s so that it enters after the old one slides out. The hidden window stays in
		// the stack.
		if(openedWindows.Count > 0 && openedWindows[openedWindows.Count - 1].shown) {
			openedWindows[openedWindows.Count - 1].Hide(immediate);
			
			deferred = true;
		}

		Window window;
			
		// окно существует и скрыто
		if(windows.ContainsKey(type)) {
			window = windows[type];
		} else {
			// CreateWindow also returns a cached window, so this branch differs only for types not
			// yet loaded.
			window = CreateWindow(type);
		}

		// контроллинг
		openedWindows.Add(window);
		
		// параметры
        window.transform.SetAsLastSibling();

		// если есть еще окна, то ждать, пока они закроются
		window.Show(immediate, deferred);
		
		return window;
	}

	 /**
	 * Открыть только одно окно
	 */	  
	private Window _ShowWindowSolo(WindowType type, bool immediate = false)	{
		Window window = _ShowWindow(type, immediate);
		
		// закрыть все остальные (только одно окно можно показать)
		openedWindows.Clear();
		openedWindows.Add(window);
		
		return window;
	}

	 /**
	 * Закрыть окно
	 */	  
	private void _HideWindow(Window window, bool immediate = false) {
		// Hide returns early for a window already hidden, but the list and background are still
		// updated below.
		window.Hide(immediate);
		
		// контроллинг
		openedWindows.Remove(window);
		
		// If windows remain, the new top is shown again, delayed when animated so that it waits
		// for the closing slide-out. For example, closing a window opened over the pause window
		// brings the pause window back after 0.4 s.
		if(openedWindows.Count == 0) {
			// скрыть подложку
			_HideBackground(immediate);
		} else {
			// перетащить на передний план
			openedWindows[openedWindows.Count - 1].transform.SetAsLastSibling();
			
			// открыть последнее окно
			openedWindows[openedWindows.Count - 1].Show(immediate, !immediate);
		}
	}

	 /**
	 * Закрыть все окна
	 */	  
	private void _HideAllWindows(bool immediate = false) {
		// Each window is hidden but stays cached. The list is cleared after the loop rather than
		// during it, since modifying a list inside foreach over it throws.
		foreach(Window window in openedWindows) {
			window.Hide(immediate);
		}
		
		// контроллинг
		openedWindows.Clear();
		
		// скрыть подложку
		_HideBackground(immediate);
	}
	
	
	 /*=============================================================
	;      BACKGROUND
	 ==============================================================*/
	 
	 /**
	 * Подложка
	 */		  
	public static void ShowBackground(bool immediate = false) {
		instance._ShowBackground(immediate);
	}
	
	public static void HideBackground(bool immediate = false) {
		instance._HideBackground(immediate);
	}
	
	private void _ShowBackground(bool immediate = false) {
		backgroundShown = true;
		
		// отменить возможный твин
		if(backgroundTween != null) {
			// A running hide tween is killed so that its completion cannot switch the background
			// off after this show.
			HOTween.Kill(backgroundTween);
		}
		
		// activate gameObject
        backgroundObject.SetActive(true);
        
        // первоначальное обновление твина
        BackgroundTweenUpdate();
	
		// The tween starts from the current factor, so a show that interrupts a hide fades back up
		// from the partly faded alpha. The update above applies that alpha before the first frame.
		if(immediate) {
			backgroundValue.factor = 1;
			
			BackgroundTweenUpdate();
			
			ShowBackgroundComplete();
		} else {
			TweenParms outTweenParms = new TweenParms();
	
			// The factor goes from its current value to 1 over 0.4 s. OnUpdate copies it into the
			// image alpha on each step, because the tween changes only the field.
			outTweenParms.Prop("factor", 1f);
			outTweenParms.Ease(EaseType.EaseOutCubic);
			outTweenParms.UpdateType(UpdateType.TimeScaleIndependentUpdate);	

			outTweenParms.OnUpdate(BackgroundTweenUpdate);
			outTweenParms.OnComplete(ShowBackgroundComplete);
			
			backgroundTween = HOTween.To(backgroundValue, 0.4f, outTweenParms);
		}
	}

	private void _HideBackground(bool immediate = false) {
		backgroundShown = false;
		
		// Killing the show tween keeps its completion from running after the hide has started.
		if(this.backgroundTween != null) {
			HOTween.Kill(backgroundTween);
		}
		
		if(immediate) {
			backgroundValue.factor = 0;
			
			BackgroundTweenUpdate();
			
			HideBackgroundComplete();
		} else {
			TweenParms inTweenParms = new TweenParms();
	
			inTweenParms.Prop("factor", 0f);
			inTweenParms.Ease(EaseType.EaseInCubic);
			inTweenParms.UpdateType(UpdateType.TimeScaleIndependentUpdate);	

			inTweenParms.OnUpdate(BackgroundTweenUpdate);
			inTweenParms.OnComplete(HideBackgroundComplete);
			
			backgroundTween = HOTween.To(backgroundValue, 0.4f, inTweenParms);
		}
	}
	
	/**
	 * Обновление твина
	 */	 
    private void BackgroundTweenUpdate() {
		Color backColor = Settings.backColor;
		
		backColor.a = backgroundValue.factor * backgroundAlpha;
		
		background.color = backColor;			
	}

	/**
	 * Обработчик: показ подложки завершён
	 */	 
    private void ShowBackgroundComplete() {
		// очистить ссылку
        backgroundTween = null;
	}

	/**
	 * Обработчик: скрытие подложки завершено
	 */	 
    private void HideBackgroundComplete() {
		// окно открылось до завершения анимации закрытия
		if(backgroundShown) {
			return;
		}
		
		// очистить ссылку
        backgroundTween = null;
		
		// отключить фон
	    backgroundObject.SetActive(false);
	}
	
	
	 /*=============================================================
	;      FADE IN / FADE OUT
	 ==============================================================*/

	public static void FadeIn () {
		instance._FadeIn();
	}

	public static void FadeOut () {
		instance._FadeOut();
	}
	
	/// <summary>
	/// Fade-in clears the cover: after a 0.1 s delay the factor drops from its current value to 0
	/// over 0.4 s, then the overlay is switched off and OnFadeInComplete fires. It neither
	/// activates the overlay nor applies its colour first, so it acts on an overlay left active by
	/// _FadeOut.
	/// </summary>
	private void _FadeIn () {
		if(fadeTween != null) {
			HOTween.Kill(fadeTween);
		}
	
		TweenParms inTweenParms = new TweenParms();

		inTweenParms.Prop("factor", 0f);
		inTweenParms.Ease(EaseType.EaseInCubic);
		inTweenParms.Delay(0.1f);
		inTweenParms.UpdateType(UpdateType.TimeScaleIndependentUpdate);	

		inTweenParms.OnUpdate(FadeTweenUpdate);
		inTweenParms.OnComplete(FadeInComplete);
		
		fadeTween = HOTween.To(fadeValue, 0.4f, inTweenParms);
	}

	private void _FadeOut () {
		if(fadeTween != null) {
			HOTween.Kill(fadeTween);
		}
		
		// The overlay is activated and given the current alpha before tweening up to 1, so it
		// starts from the current factor rather than from whatever colour the image last had.
		fadeObject.SetActive(true);
		
		FadeTweenUpdate();
	
		TweenParms inTweenParms = new TweenParms();

		inTweenParms.Prop("factor", 1f);
		inTweenParms.Ease(EaseType.EaseOutCubic);
		inTweenParms.UpdateType(UpdateType.TimeScaleIndependentUpdate);	

		inTweenParms.OnUpdate(FadeTweenUpdate);
		inTweenParms.OnComplete(FadeOutComplete);
		
		fadeTween = HOTween.To(fadeValue, 0.4f, inTweenParms);
	}
	
	private void FadeTweenUpdate() {
		Color fadeColor = Settings.backColor;
		
		// Unlike the background, the fade is fully opaque at factor 1.
		fadeColor.a = fadeValue.factor;
		
		fade.color = fadeColor;			
	}
	
	private void FadeInComplete() {
		fadeTween = null;
		
		fadeObject.SetActive(false);
		
		// dispatch event
		if(OnFadeInComplete != null) {
			OnFadeInComplete();
		}
	}
	
	private void FadeOutComplete() {
		fadeTween = null;
		
		// Once the cover is fully opaque, a further 0.1 s passes before the windows are removed.
		// The method is found by its name string, so a rename must change both.
		Invoke("DeferredFadeOutComplete", 0.1f);
	}

	private void DeferredFadeOutComplete() {
		// Windows are hidden immediately while the screen is covered, with no slide-out, and
		// listeners then get OnFadeOutComplete.
		_HideAllWindows(true);
		
		// dispatch event
		if(OnFadeOutComplete != null) {
			OnFadeOutComplete();
		}
	}
}

public delegate void WindowsManagerEventHandler();

/// <summary>
/// The names match the prefab names chosen in _CreateWindow.
/// </summary>
public enum WindowType {
	SettingsWindow,
	ResetWindow,
	PauseWindow,
	WinWindow,
	PageHelpWindow,
	DifficultyWindow,
	AchievWindow,
	MessageWindow
}

/// <summary>
/// A lone float for HOTween to animate by name where there is no object property to drive.
/// </summary>
public class TweenValue {
	/// <summary>
	/// The manager's tweens keep it between 0 and 1 and multiply it into an alpha.
	/// </summary>
	public float factor;
}
