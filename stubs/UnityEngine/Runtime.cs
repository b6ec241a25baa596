// Stand-in for the Unity engine's services: Screen, Time, Input, GUI, Application, PlayerPrefs,
// Debug, WWW, Resources and the assets it gives (text, textures, placeholder sprites and clips),
// and the scene components the game uses (Camera, BoxCollider, SpriteRenderer, AudioSource).
// Nothing is rendered and no sound is played: sounds and addresses are printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 1536;
		public static int height = 2048;
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get { return Engine.FrameTime * timeScale; } }
		public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
		public static float unscaledTime { get { return Engine.unscaledTime; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, LeftShift, RightShift, LeftAlt, RightAlt, LeftControl, RightControl }

	public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, Android, IPhonePlayer }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>The host sets the pointer, the left button and keys; Down and Up are true on the frame the state changed.</summary>
	public static class Input
	{
		public static Vector3 mousePosition { get { return Engine.mousePosition; } }
		public static bool GetMouseButton(int button) { return button == 0 && Engine.button; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.button && !Engine.prevButton; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !Engine.button && Engine.prevButton; }
		public static bool GetKey(KeyCode key) { return Engine.keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return Engine.keys.Contains(key) && !Engine.prevKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !Engine.keys.Contains(key) && Engine.prevKeys.Contains(key); }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	public static class GUI
	{
		/// <summary>True on the frame the left button went down inside the rect; GUI rects count y from the top.</summary>
		public static bool Button(Rect rect, string text)
		{
			Vector2 guiPoint = new Vector2(Engine.mousePosition.x, Screen.height - Engine.mousePosition.y);
			return Input.GetMouseButtonDown(0) && rect.Contains(guiPoint);
		}
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string persistentDataPath { get { return Engine.persistentDataPath; } }
		public static void OpenURL(string url) { Engine.Print("Open URL: " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Print("Log: " + message); }
	}

	public static class WWW
	{
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}

	/// <summary>Kept as JSON in a file in Application.persistentDataPath, written on each change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static string GetString(string key, string defaultValue = "")
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}

		/// <summary>Drops what is held in memory, so the next read comes from the file (a new start).</summary>
		internal static void Forget() { values = null; }
	}

	public class WaitForSeconds
	{
		internal float seconds;
		internal float until;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation
	{
		internal int readyFrame;

		public bool isDone { get { return Engine.frameCount >= readyFrame; } }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object loaded;

		public Object asset { get { return isDone ? loaded : null; } }
	}

	public class TextAsset : Object
	{
		public string text;

		public override string ToString() { return text; }
	}

	public enum TextureFormat { ARGB32, RGBA32 }

	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture2D : Object
	{
		Color32[] pixels;

		public int width { get; private set; }
		public int height { get; private set; }
		public TextureWrapMode wrapMode;

		public Texture2D(int width, int height, TextureFormat format = TextureFormat.ARGB32, bool mipmap = false)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}

		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

		public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }

		public void Apply() { }
	}

	/// <summary>A blank placeholder: the game's art is missing here.</summary>
	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { name = texture.name };
		}

		internal static Sprite Placeholder(string name) { return new Sprite { name = name }; }
	}

	/// <summary>A blank placeholder named after its path: the game's sounds are missing here.</summary>
	public class AudioClip : Object
	{
	}

	public static class Resources
	{
		static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return new ResourceRequest { loaded = Load(path, typeof(T)), readyFrame = Engine.frameCount + 1 };
		}

		static Object Load(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			string file = Path.Combine(Folder, path);
			if (type == typeof(GameObject)) return Engine.LoadPrefab(path);
			if (type == typeof(Sprite)) return Sprite.Placeholder(name);
			if (type == typeof(AudioClip)) return new AudioClip { name = name };
			if (type == typeof(TextAsset))
			{
				foreach (string ext in new[] { ".json", ".txt" })
				{
					if (File.Exists(file + ext)) return new TextAsset { name = name, text = File.ReadAllText(file + ext) };
				}
				return null;
			}
			if (type == typeof(Texture2D) && File.Exists(file + ".png")) return LoadTexture(file + ".png", name);
			return null;
		}

		/// <summary>Reads a PNG into a texture whose first row is the image's bottom row, as Unity keeps them.</summary>
		static Texture2D LoadTexture(string file, string name)
		{
			BigGustave.Png png;
			using (FileStream stream = File.OpenRead(file)) png = BigGustave.Png.Open(stream);
			Texture2D texture = new Texture2D(png.Width, png.Height) { name = name };
			Color32[] pixels = new Color32[png.Width * png.Height];
			for (int y = 0; y < png.Height; y++)
			{
				for (int x = 0; x < png.Width; x++)
				{
					BigGustave.Pixel p = png.GetPixel(x, png.Height - 1 - y);
					pixels[y * png.Width + x] = new Color32(p.R, p.G, p.B, p.A);
				}
			}
			texture.SetPixels32(pixels);
			return texture;
		}
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	/// <summary>Orthographic, 100 screen pixels a world unit, centred on the origin.</summary>
	public class Camera : Behaviour
	{
		public Color backgroundColor;

		public Ray ScreenPointToRay(Vector3 position) { return ScreenRay(position); }

		internal static Ray ScreenRay(Vector3 position)
		{
			Vector3 origin = new Vector3((position.x - Screen.width / 2f) / 100f, (position.y - Screen.height / 2f) / 100f, -10f);
			return new Ray(origin, new Vector3(0, 0, 1));
		}
	}

	public class BoxCollider : Component
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public bool enabled = true;

		/// <summary>Hits the collider's box in world space (slab test).</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 scale = transform.lossyScale;
			Vector3 c = transform.position + Vector3.Scale(center, scale);
			Vector3 half = Vector3.Scale(size, scale) / 2f;
			float near = 0, far = maxDistance;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { c.x - Math.Abs(half.x), c.y - Math.Abs(half.y), c.z - Math.Abs(half.z) };
			float[] hi = { c.x + Math.Abs(half.x), c.y + Math.Abs(half.y), c.z + Math.Abs(half.z) };
			for (int i = 0; i < 3; i++)
			{
				if (d[i] == 0)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
				if (near > far) return false;
			}
			hitInfo.distance = near;
			hitInfo.point = ray.GetPoint(near);
			return true;
		}
	}

	/// <summary>Plays nothing: Play prints the clip's name.</summary>
	public class AudioSource : Behaviour
	{
		public bool playOnAwake = true;
		public bool loop;
		public AudioClip clip;
		public float volume { get; set; } = 1f;
		bool playing;

		// A placeholder clip has no length, so only a looping source keeps playing.
		public bool isPlaying { get { return playing && loop; } }

		public void Play()
		{
			playing = true;
			if (clip != null) Engine.Print("Sound: " + clip.name);
		}

		public void Pause() { playing = false; }

		public void Stop() { playing = false; }
	}
}
