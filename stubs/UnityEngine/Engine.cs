// Stand-in for the Unity engine's player loop, with the host's own calls (not Unity's): run a frame
// or a span of seconds, set the screen, pointer, button and keys, and clear everything between runs.
// It calls Awake, Start, Update, OnGUI, OnMouseDown/Up and OnDestroy on the game's MonoBehaviours,
// runs Invoke and coroutines, fills the fields that scenes and prefabs would hold, clones objects
// for Instantiate and loads the named scene's root object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Each frame advances time by exactly this step, times Time.timeScale, and unscaledTime by
		/// the step alone, unlike Unity, where frame length varies from frame to frame.
		/// </summary>
		public const float FrameTime = 1f / 60f;

		/// <summary>Where the engine prints (Debug.Log, sounds, URLs, exceptions).</summary>
		public static TextWriter output = Console.Out;

		/// <summary>Exceptions thrown by the game's callbacks since the last Reset.</summary>
		public static List<Exception> exceptions = new List<Exception>();

		public static string persistentDataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "tile-puzzle");

		public static string sceneName = string.Empty;

		internal static List<GameObject> roots = new List<GameObject>();
		internal static int frameCount;
		internal static float time, unscaledTime;
		internal static Vector3 mousePosition;
		internal static bool button, prevButton;
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>();
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		static List<Invocation> invokes = new List<Invocation>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Object> destroyQueue = new List<Object>();
		static List<GameObject> pressed = new List<GameObject>();
		static Dictionary<string, Type> behaviourTypes;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		class Invocation
		{
			public MonoBehaviour owner;
			public string methodName;
			public float time;
		}

		/* The host's calls */

		public static void Print(string line) { output.WriteLine(line); }

		/// <summary>An exception in a callback is printed and the frame goes on, as in Unity.</summary>
		public static void Report(Exception e)
		{
			exceptions.Add(e);
			Print("Exception: " + e);
		}

		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		public static void SetPointer(float x, float y) { mousePosition = new Vector3(x, y, 0); }

		public static void SetButton(bool down) { button = down; }

		public static void SetKey(KeyCode key, bool down)
		{
			if (down) keys.Add(key);
			else keys.Remove(key);
		}

		public static void RunSeconds(float seconds)
		{
			for (int i = 0; i < Mathf.RoundToInt(seconds / FrameTime); i++) RunFrame();
		}

		/// <summary>Destroys every object and forgets all state, as a new start of the player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in roots.ToList()) Destroy(go, true);
			roots.Clear();
			invokes.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			pressed.Clear();
			prefabs.Clear();
			keys.Clear();
			prevKeys.Clear();
			button = prevButton = false;
			mousePosition = Vector3.zero;
			frameCount = 0;
			time = unscaledTime = 0;
			Time.timeScale = 1;
			SetScreen(1536, 2048);
			PlayerPrefs.Forget();
			sceneName = string.Empty;
			exceptions.Clear();
		}

		/// <summary>Every live object below the roots, in hierarchy order.</summary>
		public static IEnumerable<GameObject> AllObjects()
		{
			foreach (GameObject root in roots.ToList())
			{
				foreach (GameObject go in Tree(root)) yield return go;
			}
		}

		public static IEnumerable<GameObject> Tree(GameObject root)
		{
			if (root.destroyed) yield break;
			yield return root;
			foreach (Transform child in root.transform.children.ToList())
			{
				foreach (GameObject go in Tree(child.gameObject)) yield return go;
			}
		}

		public static T FindComponent<T>(GameObject go) where T : Component { return (T)go.FindComponent(typeof(T)); }

		public static IEnumerable<Component> Components(GameObject go) { return go.components.Where(c => !c.destroyed).ToList(); }

		public static void RunFrame()
		{
			frameCount++;
			time += FrameTime * Time.timeScale;
			unscaledTime += FrameTime;

			StartPass();

			// Unlike Unity, which sends OnMouseDown only to the nearest collider under the
			// pointer, every active object whose enabled BoxCollider the ray hits gets it here,
			// and no other collider type is ever hit.
			if (Input.GetMouseButtonDown(0))
			{
				pressed.Clear();
				Ray ray = Camera.ScreenRay(mousePosition);
				foreach (GameObject go in AllObjects().Where(o => o.activeInHierarchy).ToList())
				{
					BoxCollider box = FindComponent<BoxCollider>(go);
					RaycastHit hit;
					if (box != null && box.enabled && box.Raycast(ray, out hit, float.MaxValue)) pressed.Add(go);
				}
				foreach (GameObject go in pressed) SendMessage(go, "OnMouseDown");
			}
			if (Input.GetMouseButtonUp(0))
			{
				foreach (GameObject go in pressed) SendMessage(go, "OnMouseUp");
				pressed.Clear();
			}

			// FixedUpdate and LateUpdate, which Unity also calls each frame, are never called
			// here.
			foreach (MonoBehaviour b in Behaviours().Where(b => b.started).ToList())
			{
				if (Live(b)) Call(b, "Update");
			}

			foreach (Coroutine c in coroutines.ToList()) Step(c);
			coroutines.RemoveAll(c => c.done);

			foreach (Invocation inv in invokes.Where(i => i.time <= time).OrderBy(i => i.time).ToList())
			{
				invokes.Remove(inv);
				if (!inv.owner.destroyed) Call(inv.owner, inv.methodName);
			}

			foreach (MonoBehaviour b in Behaviours().Where(b => b.started).ToList())
			{
				if (Live(b)) Call(b, "OnGUI");
			}

			foreach (Object obj in destroyQueue.ToList()) Destroy(obj, true);
			destroyQueue.Clear();

			prevButton = button;
			prevKeys = new HashSet<KeyCode>(keys);
		}

		/* Life cycle */

		static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (GameObject go in AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToList())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && !b.destroyed && b.enabled) yield return b;
				}
			}
		}

		/// <summary>Start runs before a behaviour's first Update, also for objects made by another Start.</summary>
		static void StartPass()
		{
			// After 16 rounds of Start calls that keep adding new behaviours, the remaining ones
			// wait for the next frame's pass; Unity has no such cap.
			for (int pass = 0; pass < 16; pass++)
			{
				List<MonoBehaviour> fresh = Behaviours().Where(b => !b.started).ToList();
				if (fresh.Count == 0) return;
				foreach (MonoBehaviour b in fresh)
				{
					if (!Live(b) || b.started) continue;
					b.started = true;
					IEnumerator routine = Call(b, "Start") as IEnumerator;
					if (routine != null) AddCoroutine(b, routine, "Start");
				}
			}
		}

		static void SendMessage(GameObject go, string methodName)
		{
			foreach (Component c in go.components.ToList())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && Live(b)) Call(b, methodName);
			}
		}

		internal static MethodInfo FindMethod(Type type, string methodName)
		{
			MethodInfo method;
			if (methods.TryGetValue((type, methodName), out method)) return method;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == methodName);
				if (method != null) break;
			}
			methods[(type, methodName)] = method;
			return method;
		}

		/// <summary>Calls a message such as Update where the behaviour has it; an exception is printed and the frame goes on.</summary>
		internal static object Call(MonoBehaviour b, string methodName)
		{
			MethodInfo method = FindMethod(b.GetType(), methodName);
			if (method == null) return null;
			object[] args = method.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : null).ToArray();
			return Guard(() => method.Invoke(b, args));
		}

		internal static object CallMethod(MonoBehaviour b, string methodName, object[] args)
		{
			MethodInfo method = FindMethod(b.GetType(), methodName);
			if (method == null) throw new MissingMethodException(b.GetType().Name, methodName);
			return method.Invoke(b, args);
		}

		public static object Guard(Func<object> action)
		{
			try
			{
				return action();
			}
			catch (Exception e)
			{
				Report(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
				return null;
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay)
		{
			invokes.Add(new Invocation { owner = owner, methodName = methodName, time = time + delay });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string methodName)
		{
			invokes.RemoveAll(i => i.owner == owner && i.methodName == methodName);
		}

		/// <summary>Runs the routine up to its first yield at once, as Unity does.</summary>
		internal static Coroutine AddCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { owner = owner, methodName = methodName };
			c.routines.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == owner && c.methodName == methodName))
			{
				c.done = true;
			}
		}

		static void Step(Coroutine c)
		{
			if (c.done || c.frame == frameCount) return;
			// Only destruction of the owner ends a coroutine here; Unity also stops a behaviour's
			// coroutines when its GameObject is deactivated.
			if (c.owner.destroyed) { c.done = true; return; }
			object wait = c.routines.Peek().Current;
			WaitForSeconds seconds = wait as WaitForSeconds;
			if (seconds != null && time < seconds.until) return;
			AsyncOperation operation = wait as AsyncOperation;
			if (operation != null && !operation.isDone) return;
			Advance(c);
		}

		static void Advance(Coroutine c)
		{
			c.frame = frameCount;
			while (!c.done)
			{
				IEnumerator top = c.routines.Peek();
				object moved = Guard(() => top.MoveNext());
				if (!(moved is bool) || !(bool)moved)
				{
					c.routines.Pop();
					if (c.routines.Count == 0) c.done = true;
					continue;
				}
				WaitForSeconds seconds = top.Current as WaitForSeconds;
				if (seconds != null) seconds.until = time + seconds.seconds;
				IEnumerator nested = top.Current as IEnumerator;
				if (nested != null) { c.routines.Push(nested); continue; }
				return;
			}
		}

		/* Components, clones and destruction */

		internal static Component AddComponent(GameObject go, Type type, int depth)
		{
			Component c = NewComponent(go, type);
			Fill(c, depth);
			// Awake runs at once even on an inactive object, where Unity waits until the object
			// becomes active; a prefab's components get no Awake at all.
			if (!go.isPrefab) Awake(c);
			return c;
		}

		static Component NewComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = go;
			go.components.Add(c);
			return c;
		}

		static void Awake(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			b.awoken = true;
			Call(b, "Awake");
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					yield return f;
				}
			}
		}

		static bool IsEngineObject(Type type)
		{
			return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
		}

		/// <summary>
		/// What the scene or prefab would hold: each empty public field of an object or component
		/// type gets a child object named after the field, holding that component.
		/// </summary>
		static void Fill(Component c, int depth)
		{
			// Unity leaves an unassigned reference null; here it is filled, at most 8 levels deep,
			// fields marked HideInInspector excepted, and an array field gets one element, so a
			// public GameObject[] named buttons holds one child named buttons.
			if (depth > 8) return;
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				if (!f.IsPublic || f.IsDefined(typeof(HideInInspector)) || f.GetValue(c) != null) continue;
				Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
				if (!IsEngineObject(element)) continue;
				GameObject child = new GameObject(f.Name, c.gameObject.isPrefab);
				child.transform.SetParent(c.transform, false);
				Object value = element == typeof(GameObject) ? child : (Object)(child.FindComponent(element) ?? AddComponent(child, element, depth + 1));
				if (f.FieldType.IsArray)
				{
					Array array = Array.CreateInstance(element, 1);
					array.SetValue(value, 0);
					f.SetValue(c, array);
				}
				else
				{
					f.SetValue(c, value);
				}
			}
		}

		internal static Object Clone(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(source, null, map);
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
			{
				if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			}
			foreach (GameObject go in Tree(copy).ToList())
			{
				// As with AddComponent, every cloned component wakes, including those under
				// inactive copies, which Unity would not wake until they became active.
				foreach (Component c in go.components.ToList()) Awake(c);
			}
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
			copy.SetActive(source.activeSelf);
			map[source] = copy;
			RectTransform from = (RectTransform)source.transform, to = (RectTransform)copy.transform;
			if (parent != null) to.SetParent(parent, false);
			to.localPosition = from.localPosition;
			to.localScale = from.localScale;
			to.localEulerAngles = from.localEulerAngles;
			to.sizeDelta = from.sizeDelta;
			foreach (Component c in source.components)
			{
				if (!c.destroyed) map[c] = NewComponent(copy, c.GetType());
			}
			foreach (Transform child in source.transform.children.ToList()) CopyTree(child.gameObject, to, map);
			return copy;
		}

		/// <summary>Serialized fields (public or [SerializeField]) are copied; references into the tree point at the copies.</summary>
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Transform) return;
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
				object value = f.GetValue(from);
				Object obj = value as Object;
				Object mapped;
				if (obj != null && map.TryGetValue(obj, out mapped))
				{
					value = mapped;
				}
				else if (value is Object[])
				{
					Array array = (Array)((Array)value).Clone();
					for (int i = 0; i < array.Length; i++)
					{
						Object item = array.GetValue(i) as Object;
						if (item != null && map.TryGetValue(item, out mapped)) array.SetValue(mapped, i);
					}
					value = array;
				}
				// A field holding an array of plain values, or any other reference not mapped into
				// the tree, keeps the original's reference here, where Unity's Instantiate gives
				// the clone its own copy.
				f.SetValue(to, value);
			}
		}

		internal static void Destroy(Object obj, bool immediate)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (!immediate)
			{
				destroyQueue.Add(obj);
				return;
			}
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = (Component)obj;
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.awoken) Call(b, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			foreach (Transform child in go.transform.children.ToList()) Destroy(child.gameObject, true);
			foreach (Component c in go.components.ToList())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.awoken) Call(b, "OnDestroy");
				c.destroyed = true;
			}
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			roots.Remove(go);
			go.destroyed = true;
			invokes.RemoveAll(i => i.owner.gameObject == go);
		}

		/* Scenes and prefabs */

		internal static Type BehaviourType(string typeName)
		{
			if (behaviourTypes == null)
			{
				behaviourTypes = new Dictionary<string, Type>();
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
					foreach (Type t in types)
					{
						if (typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly != typeof(Engine).Assembly) behaviourTypes[t.Name] = t;
					}
				}
			}
			Type type;
			return behaviourTypes.TryGetValue(typeName, out type) ? type : null;
		}

		/// <summary>Loads the scene of that name: every root not kept goes, and a root object of that name holds the game's behaviour of that name.</summary>
		internal static void LoadScene(string name)
		{
			// The scene changes at once, while Unity's LoadScene finishes on the next frame; the
			// scene's behaviour is found only by its exact class name.
			foreach (GameObject go in roots.Where(r => !r.keep).ToList()) Destroy(go, true);
			sceneName = name;
			GameObject root = new GameObject(name);
			Type type = BehaviourType(name);
			if (type != null) root.AddComponent(type);
		}

		/// <summary>A prefab: an object named after the path's last part, holding the game's behaviour of that name where there is one.</summary>
		internal static GameObject LoadPrefab(string path)
		{
			GameObject prefab;
			if (prefabs.TryGetValue(path, out prefab)) return prefab;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			prefab = new GameObject(name, true);
			Type type = BehaviourType(name);
			if (type != null) prefab.AddComponent(type);
			prefabs[path] = prefab;
			return prefab;
		}
	}
}
