using UnityEngine;
using System.Collections.Generic;

public class TouchData {
	public int fingerId;
	public Vector3 position;
	public TouchPhase phase;
}

/// <summary>
/// Gathers this frame's touches into one list, from the touch screen on phones or from the mouse
/// elsewhere.
/// </summary>
public class TouchManager : MonoBehaviour {
	public static List<TouchData> touches;
	private static TouchManager instance;
	private bool touched;
	private bool multitouch;
	private Vector3 firstTouch;
	private Vector3 secondTouch;
	private Vector3 touchesCenter;

	public static bool touchDevice { get; private set; }

	public static bool simulateTouches {
		get { return false; }
	}

	void Start() {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		} else {
			DestroyImmediate(gameObject);
		}
		touchDevice = (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) ? true : false;
    }

    void Update() {
		// в этом списке будут собраны все нажатия за текущий фрейм, очищаем с собержимое
		touches = new List<TouchData>();
		// для устройств с сенсорным экраном
		if (touchDevice) {
            ProcessTouches();
		} else {
            ProcessMouse();
		}
	}

	void AddTouch(int fingerId, Vector3 pos, TouchPhase phase) {
		TouchData tTouch = new TouchData();
		tTouch.fingerId = fingerId;
        tTouch.position = pos;
		tTouch.phase = phase;
		touches.Add(tTouch);
	}

	void ProcessTouches() {
		foreach (Touch t in Input.touches) {
			AddTouch(t.fingerId, t.position, t.phase);
		}
	}

	void ProcessMouse() {
        if (!touched) {
			// выставляем флаг использования мультитач, и засекаем выбранный центр поиска второго касания
			if (Input.GetKeyDown(KeyCode.LeftAlt)) {
				multitouch = true;
				touchesCenter = Input.mousePosition;
			} else if (Input.GetKeyUp(KeyCode.LeftAlt)) {
				multitouch = false;
			}
		}
		// With Left Shift held during a simulated pinch, the centre follows the pointer's movement
		// since the last frame, so both fingers pan together.
		if (touched && multitouch && Input.GetKey(KeyCode.LeftShift)) {
			// пока стоит флаг использования мультитач, пока нажат shift, изменяем центр поиска первого касания
			Vector3 tCurrPos = Input.mousePosition;
			Vector3 tOffset = tCurrPos - firstTouch;
			touchesCenter += tOffset;
        }
        if (Input.GetMouseButtonDown(0)) { 
            // начинаем касание
			// вычисляем и добавлем первое касание
			touched = true;
			firstTouch = Input.mousePosition;
			AddTouch(0, firstTouch, TouchPhase.Began);
			// вычисляем и добавлем второе касание, если выбран мультитач
			if (multitouch) {
				secondTouch = GetSecondTouch(firstTouch);
				AddTouch(1, secondTouch, TouchPhase.Began);
			}
		} else if (Input.GetMouseButton(0)) {
			// касание в процессе
			// вычисляем и добавлем первое касание
			firstTouch = Input.mousePosition;
			AddTouch(0, firstTouch, TouchPhase.Moved);
			// вычисляем и добавлем второе касание, если выбран мультитач
			if (multitouch) {
				secondTouch = GetSecondTouch(firstTouch);
				AddTouch(1, secondTouch, TouchPhase.Moved);
			}
		} else if (Input.GetMouseButtonUp(0)) {
			// касание закончено
			// вычисляем и добавлем первое касание
			touched = false;
			firstTouch = Input.mousePosition;
			AddTouch(0, firstTouch, TouchPhase.Ended);
			// вычисляем и добавлем второе касание, если выбран мультитач
			if (multitouch) {
				secondTouch = GetSecondTouch(firstTouch);
				AddTouch(1, secondTouch, TouchPhase.Ended);
			}
			// Pinch mode ends with every release; Left Alt must be pressed again before the next
			// click.
			multitouch = false;
		}
	}

	/// <summary>
	/// Mirrors the first touch through the centre, e.g. centre (100,100) and first (130,90) give
	/// (70,110).
	/// </summary>
	Vector3 GetSecondTouch(Vector3 firstTouch) {
		Vector3 tOffset = firstTouch - touchesCenter;
        return touchesCenter - tOffset;
	}
}
