using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits beside a horizontal ScrollRect of equal screens and, while the pointer is up, eases it to
/// the nearest screen.
/// </summary>
public class ScrollSnapper : MonoBehaviour {

	private const float SNAP_SPEED = 10f;
	private const float SNAP_DISTANCE = 0.001f;

	public int screens = 1;

	private ScrollRect scroll;

	private void Awake() {
		scroll = GetComponent<ScrollRect>();
	}

	private void Update() {
		if (screens <= 1 || Input.GetMouseButton(0)) {
			return;
		}

		// Screen stops are evenly spaced: with 3 screens they are 0, 0.5 and 1.
		float step = 1f / (screens - 1);
		float position = scroll.horizontalNormalizedPosition;
		float target = Mathf.Clamp01(Mathf.Round(position / step) * step);

		if (Mathf.Abs(target - position) < SNAP_DISTANCE) {
			if (position != target) {
				scroll.horizontalNormalizedPosition = target;
			}
		} else {
			scroll.horizontalNormalizedPosition = Mathf.Lerp(position, target, SNAP_SPEED * Time.deltaTime);
		}
	}
}
