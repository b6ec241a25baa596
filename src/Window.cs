/*
 * Base for sliding UI windows. On Awake, each transform in parts records its rest position and a
 * start position shifted up by a screen-dependent amount, and showing or hiding tweens the parts
 * between the two with a small stagger. Show and Hide guard on the shown flag, can delay a show by
 * 0.4 s, and hand off to the virtual ShowWindow and HideWindow, whose completion callbacks
 * deactivate the object and raise the matching events. Subclasses extend it through OnAwake,
 * OnStart and the virtual show/hide methods, and report clicks through DispatchOnButtonClick.
 */
using UnityEngine;
using Holoville.HOTween;

public class Window : MonoBehaviour {
	
	 /*=============================================================
	;      EVENTS
	 ==============================================================*/

	public event WindowEventHandler OnCancel;
	
	public event WindowEventHandler OnShowStart;
	public event WindowEventHandler OnShowComplete;

	public event WindowEventHandler OnHideStart;
	public event WindowEventHandler OnHideComplete;

	public event WindowButtonEventHandler OnButtonClick;

	
	
	 /*=============================================================
	;      FIELDS
	 ==============================================================*/

	public Transform[] parts;
	
	[HideInInspector]
	public WindowType type;

	private bool mShown;
	private bool showWindowImmediate;
	/// <summary>
	/// Offset positions the parts slide in from and out to. endPositions are the local positions
	/// the parts had at Awake, so the prefab must be laid out in its shown state.
	/// </summary>
	protected Vector3[] startPositions;
	protected Vector3[] endPositions;
	/// <summary>
	/// One running tween per part, indexed like parts; kept so that Show can stop a hide that is
	/// still running.
	/// </summary>
	private Tweener[] tweens;

	/*=============================================================
	;      INIT
	 ==============================================================*/
	 
    protected void Awake() {
        // размеры экрана
		float screenRatio = (float)Screen.width / (float)Screen.height;
		// The shift in local units grows as the screen gets narrower. For example, 2048×1536 gives
		// a ratio of 1.333 and deltaY 1152, while 1920×1080 gives 1.778 and 864.
		float deltaY = 1536f / screenRatio;
        var delta = new Vector3(0, deltaY, 0);
		
		// tweens
		tweens = new Tweener[parts.Length];
		
		// стартовые и конечные положения частей
		startPositions = new Vector3[parts.Length];
		endPositions = new Vector3[parts.Length];
		
		for(int i = 0;i < parts.Length;i++) {
			startPositions[i] = parts[i].localPosition + delta;			
			endPositions[i] = parts[i].localPosition;			
		}
		
		// The hook runs after the position arrays are filled, so a subclass OnAwake can rely on
		// them.
		OnAwake();
	}
	
    protected void Start() {
		OnStart();
	}
		
	protected virtual void OnAwake() {}
	
	protected virtual void OnStart() {}
		
	/*=============================================================
	;      SHOWED / HIDDEN
	 ==============================================================*/
		
	public bool shown {
		get {
			return mShown;
		}
		// Show and Hide flip this at their start, so it tracks the requested state, not whether
		// the animation has finished.
		protected set {
			mShown = value;
		}
	}
	
	/*=============================================================
	;      EVENTS
	 ==============================================================*/
	
	public void OnBackgroundClick () {
		// A background click counts only for a shown window: it raises OnCancel first, then closes
		// through WindowsManager.
		if(shown) {
			DispatchOnCancel();
			
			// Закрыть окно
			Close();
		}
	}
	
	protected void DispatchOnCancel () {
		if(OnCancel != null) {
			OnCancel(this);
		}
	}
	
	protected void DispatchOnShowStart () {
		if(OnShowStart != null) {
			OnShowStart(this);
		}
	}

	protected void DispatchOnShowComplete () {
		if(OnShowComplete != null) {
			OnShowComplete(this);
		}
	}

	protected void DispatchOnHideStart () {
		if(OnHideStart != null) {
			OnHideStart(this);
		}
	}

	protected void DispatchOnHideComplete () {
		if(OnHideComplete != null) {
			OnHideComplete(this);
		}
	}

	protected void DispatchOnButtonClick (WindowButtonType buttonType) {
		// Button clicks are not reported while the window is hidden or hiding.
		if(shown && OnButtonClick != null) {
			OnButtonClick(this, buttonType);
		}
	}

	
	
	 /*=============================================================
	;      CONTROL
	 ==============================================================*/

	public virtual void Close () {
		// Closing goes through the manager so that its opened-window list and background follow
		// along; calling Hide directly skips both.
		WindowsManager.HideWindow(this);
	}
	
	public void Show (bool immediate = false, bool deferred = false) {
		// Repeated calls while shown are ignored, so OnShowStart fires once per show.
		if(shown) {return;}
		
		shown = true;
		
		// A hide still sliding out is stopped, so its end cannot deactivate the reopened window.
		for(int i = 0; i < tweens.Length; i++) {
			HOTween.Kill(tweens[i]);
		}
		
		if(deferred) {
			// Invoke cannot pass arguments, so the flag is parked in a field for
			// DefferedShowWindow. A hide of n parts ends 0.3 + 0.02·(n−1) s after it starts, for
			// example 0.34 s for three parts, which fits within this 0.4 s wait.
			showWindowImmediate = immediate;
			// Invoke finds the method by its name string, so renaming DefferedShowWindow requires
			// changing this string and the one in Hide.
			Invoke("DefferedShowWindow", 0.4f);
		} else {
			ShowWindow(immediate);		
		}
	}

	public void Hide (bool immediate = false) {
		if(!shown) {return;}
		
		shown = false;

		// A deferred show that is still waiting is cancelled, so a window hidden within 0.4 s of a
		// deferred Show never appears.
		CancelInvoke("DefferedShowWindow");
		
		HideWindow(immediate);
	}

	
	
	 /*=============================================================
	;      SHOW / HIDE
	 ==============================================================*/
	
	private void DefferedShowWindow() {
		ShowWindow(showWindowImmediate);
	}
		
	protected virtual void ShowWindow (bool immediate = false) {
		// events
		DispatchOnShowStart();
			
		// объект
		gameObject.SetActive(true);
		
		if(immediate) {
			// переместить сразу в конечные позиции
			for(int i = parts.Length - 1;i >=0;i--) {
				parts[i].localPosition = endPositions[i];
			}
			
			DispatchOnShowComplete();
		} else {
			float step = 0.02f;
			float delay = 0;
			float duration = 0.3f;

			// анимация
			for(int j = parts.Length - 1;j >=0;j--) {
				// Each part is first snapped to its start position, so the show looks the same
				// whatever position an earlier hide or a killed tween left it in.
				parts[j].localPosition = startPositions[j];
			
				TweenParms outTweenParms = new TweenParms();
		
				outTweenParms.Prop("localPosition", endPositions[j]);
				outTweenParms.Ease(EaseType.EaseOutCubic);
				outTweenParms.Delay(delay);
				// Time-scale-independent updates keep the slide running while Time.timeScale is 0.
				outTweenParms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
				
				if(j == 0) {
					outTweenParms.OnComplete(ShowWindowComplete);
				}
				
				tweens[j] = HOTween.To(parts[j], duration, outTweenParms);
				
				delay += step;
			}
		}
	}
	
	protected virtual void ShowWindowComplete () {
		DispatchOnShowComplete();
	}
	
	protected virtual void HideWindow (bool immediate = false) {
		// events
		DispatchOnHideStart();
		
		// An immediate hide leaves the parts where they are; the next animated show resets them.
		if(immediate) {
			// objects
			gameObject.SetActive(false);
			
			DispatchOnHideComplete();
		} else {
			float step = 0.02f;
			float delay = 0;
			float duration = 0.3f;

			// анимация
			for(int j = 0; j < parts.Length; j++) {
				TweenParms inTweenParms = new TweenParms();
		
				inTweenParms.Prop("localPosition", startPositions[j]);
				inTweenParms.Ease(EaseType.EaseInCubic);
				inTweenParms.Delay(delay);
				inTweenParms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
				
				if(j == parts.Length - 1) {
					inTweenParms.OnComplete(HideWindowComplete);
				}
				
				tweens[j] = HOTween.To(parts[j], duration, inTweenParms);
				
				delay += step;
			}
		}
	}
	
	protected virtual void HideWindowComplete () {
		// Overrides must call base, which deactivates the object and raises OnHideComplete.
		gameObject.SetActive(false);
		
		DispatchOnHideComplete();
	}
}

public delegate void WindowEventHandler(Window window);
public delegate void WindowButtonEventHandler(Window window, WindowButtonType buttonType);

public enum WindowButtonType {
	/// <summary>
	/// This is the only value, so every OnButtonClick carries Ok.
	/// </summary>
	Ok
}
