using UnityEngine;

/// <summary>
/// Size helpers for RectTransform, through sizeDelta, so they give the real size only where the
/// anchors meet.
/// </summary>
public static class RectTransformUtils {

	public static void SetWidth(this RectTransform transform, float width) {
		transform.sizeDelta = new Vector2(width, transform.sizeDelta.y);
	}

	public static void SetHeight(this RectTransform transform, float height) {
		transform.sizeDelta = new Vector2(transform.sizeDelta.x, height);
	}

	public static float GetHeight(this RectTransform transform) {
		return transform.sizeDelta.y;
	}
}
