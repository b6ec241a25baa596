// Stand-in for Unity's UI (UnityEngine.UI), event system (UnityEngine.EventSystems) and scene
// manager (UnityEngine.SceneManagement): the members the game calls, with nothing drawn.
// Clicks on UI are the host's calls of the handlers, so the pointer is never over UI.
using UnityEngine;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		float fadeFrom = 1, fadeTo = 1, fadeStart, fadeDuration;

		public Color color { get { return m_Color; } set { m_Color = value; } }

		/// <summary>The alpha that CrossFadeAlpha has reached by now.</summary>
		public float fadeAlpha
		{
			get
			{
				if (fadeDuration <= 0) return fadeTo;
				return Mathf.Lerp(fadeFrom, fadeTo, (Time.unscaledTime - fadeStart) / fadeDuration);
			}
		}

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			fadeFrom = fadeAlpha;
			fadeTo = alpha;
			fadeStart = Time.unscaledTime;
			fadeDuration = duration;
		}
	}

	public class Text : Graphic
	{
		[SerializeField] private string m_Text = string.Empty;

		public string text { get { return m_Text; } set { m_Text = value; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Selectable : Behaviour
	{
		[SerializeField] private bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
	}

	public class Button : Selectable
	{
	}

	public class Slider : Selectable
	{
		public float normalizedValue;
	}

	/// <summary>Dragging with the left button moves the content: a drag across the whole screen moves it by one.</summary>
	public class ScrollRect : MonoBehaviour
	{
		public float horizontalNormalizedPosition;
		public float verticalNormalizedPosition = 1;
		Vector3 lastPointer;

		void Update()
		{
			if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0))
			{
				Vector3 delta = Input.mousePosition - lastPointer;
				horizontalNormalizedPosition = Mathf.Clamp01(horizontalNormalizedPosition - delta.x / Screen.width);
				verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition - delta.y / Screen.height);
			}
			lastPointer = Input.mousePosition;
		}
	}

	public class CanvasScaler : Behaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

		public ScaleMode uiScaleMode;
		public float scaleFactor = 1;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem
	{
		public static EventSystem current = new EventSystem();

		public bool IsPointerOverGameObject() { return false; }

		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
	}
}
