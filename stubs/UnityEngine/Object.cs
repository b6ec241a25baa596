// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform. The life cycle that calls into them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	public class Object
	{
		[NonSerialized] internal bool destroyed;

		public virtual string name { get; set; }

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			// Two distinct destroyed objects compare equal here; in Unity they compare unequal,
			// because its destroyed-equals-null rule applies only when one side is a real null
			// reference.
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return other is Object && this == (Object)other; }

		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original); }

		public static void Destroy(Object obj) { Engine.Destroy(obj, false); }

		public static void DestroyImmediate(Object obj) { Engine.Destroy(obj, true); }

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			while (go.transform.parent != null) go = go.transform.parent.gameObject;
			// Marks the root of the hierarchy. Unity instead keeps only root objects and warns
			// when given a child.
			go.keep = true;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool isPrefab;
		[NonSerialized] internal bool keep;
		[NonSerialized] private bool mActive = true;
		[NonSerialized] private RectTransform mTransform;

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool isPrefab)
		{
			this.name = name;
			this.isPrefab = isPrefab;
			// Every object gets a RectTransform here, whereas Unity gives a plain new GameObject
			// an ordinary Transform.
			mTransform = new RectTransform();
			mTransform.gameObject = this;
			components.Add(mTransform);
			if (!isPrefab) Engine.roots.Add(this);
		}

		public Transform transform { get { return mTransform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return mActive; } }

		public bool activeInHierarchy
		{
			get { return mActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Only sets the flag. Unlike Unity, it calls no OnEnable or OnDisable on the components.
		/// </summary>
		public void SetActive(bool value) { mActive = value; }

		/// <summary>
		/// As the scenes and prefabs would hold it: an object that lacks the component gets one.
		/// </summary>
		public T GetComponent<T>() where T : Component
		{
			// Unity returns null here rather than adding the component.
			return (T)(FindComponent(typeof(T)) ?? AddComponent(typeof(T)));
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) { return Engine.AddComponent(this, type, 0); }

		internal Component FindComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			}
			return null;
		}
	}

	public class Component : Object
	{
		[NonSerialized] private GameObject mGameObject;

		public GameObject gameObject { get { return mGameObject; } internal set { mGameObject = value; } }

		public Transform transform { get { return mGameObject.transform; } }

		public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }

		public T GetComponent<T>() where T : Component { return mGameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		[SerializeField] private bool m_Enabled = true;

		/// <summary>
		/// Unlike Unity, setting this calls no OnEnable or OnDisable.
		/// </summary>
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }

		public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = (IEnumerator)Engine.CallMethod(this, methodName, value == null ? new object[0] : new object[] { value });
			return Engine.AddCoroutine(this, routine, methodName);
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.AddCoroutine(this, routine, null); }

		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
	}

	public class Transform : Component
	{
		[NonSerialized] internal Transform mParent;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		public Transform parent { get { return mParent; } }

		public Vector3 lossyScale
		{
			get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); }
		}

		// Rotation is left out: only childless frame lines are rotated.
		public Vector3 position
		{
			get { return mParent == null ? localPosition : mParent.position + Vector3.Scale(mParent.lossyScale, localPosition); }
			set { localPosition = mParent == null ? value : Divide(value - mParent.position, mParent.lossyScale); }
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 world = position;
			Vector3 worldScale = lossyScale;
			if (mParent != null) mParent.children.Remove(this);
			else Engine.roots.Remove(gameObject);
			mParent = newParent;
			if (mParent != null) mParent.children.Add(this);
			else if (!gameObject.isPrefab) Engine.roots.Add(gameObject);
			if (worldPositionStays)
			{
				position = world;
				localScale = mParent == null ? worldScale : Divide(worldScale, mParent.lossyScale);
			}
		}

		public void SetAsLastSibling()
		{
			List<Transform> siblings = mParent != null ? mParent.children : null;
			if (siblings != null)
			{
				siblings.Remove(this);
				siblings.Add(this);
			}
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal Stack<IEnumerator> routines = new Stack<IEnumerator>();
		internal bool done;
		internal int frame;
	}
}
