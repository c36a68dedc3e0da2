// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform):
// the members TTx Revolution calls, with Unity 4's activation rules and Instantiate's cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	public class Object
	{
		internal bool destroyed;
		string objectName = string.Empty;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>
		/// Destruction happens at once here, with OnDisable called during this call, whereas Unity
		/// delays destroying the object until after the current frame's update loop.
		/// </summary>
		public static void Destroy(Object o)
		{
			if (!o) return;
			GameObject go = o as GameObject;
			if (go != null) go.DestroyTree();
			else if (o is Component) ((Component)o).gameObject.RemoveComponent((Component)o);
			else o.destroyed = true;
		}

		public static Object Instantiate(Object original) { return Instantiate(original, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Instantiate(original, (Transform t) => { t.position = position; t.rotation = rotation; });
			return o;
		}

		static Object Instantiate(Object original, Action<Transform> place)
		{
			GameObject src = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<object, object> map = new Dictionary<object, object>();
			Host.suspended++;
			GameObject copy;
			try
			{
				copy = src.CloneTree(map);
				copy.name = src.name + "(Clone)";
				foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
					if (pair.Key is Component && !(pair.Key is Transform)) ((Component)pair.Value).CopyFrom((Component)pair.Key, map);
				if (place != null) place(copy.transform);
			}
			finally
			{
				Host.suspended--;
			}
			copy.Activate();
			return (Object)map[original];
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool isAsset;
		/// <summary>
		/// Any string is accepted as a tag in this stub, whereas Unity's tag setter throws for a
		/// tag that is not defined.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			Host.scene.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public bool activeInHierarchy
		{
			get { return activeSelf && !destroyed && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		// Unity 4's obsolete 'active': reads the state in the hierarchy, sets this object's own state
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (activeSelf == value) return;
			activeSelf = value;
			Refresh();
		}

		public void SetActiveRecursively(bool value)
		{
			foreach (GameObject go in Tree()) go.activeSelf = value;
			Refresh();
		}

		// Awake on the first activation (also for disabled components), then OnEnable / OnDisable where the state changed
		internal void Activate() { Refresh(); }

		void Refresh()
		{
			if (Host.suspended > 0) return;
			foreach (GameObject go in Tree())
			{
				if (go.destroyed) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (go.activeInHierarchy && !c.awoken)
					{
						c.awoken = true;
						Host.Call(c, "Awake");
					}
					if (c is Behaviour) ((Behaviour)c).Refresh();
				}
			}
		}

		internal List<GameObject> Tree()
		{
			List<GameObject> list = new List<GameObject>();
			list.Add(this);
			for (int i = 0; i < list.Count; i++)
				foreach (Transform child in list[i].transform.children) list.Add(child.gameObject);
			return list;
		}

		void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		/// <summary>
		/// The new() constraint limits this stub to components with a public parameterless
		/// constructor, whereas Unity's AddComponent&lt;T&gt; has no such constraint.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			Attach(c);
			if (Host.suspended == 0 && activeInHierarchy)
			{
				c.awoken = true;
				Host.Call(c, "Awake");
				if (c is Behaviour) ((Behaviour)(Component)c).Refresh();
			}
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			if (c is Behaviour) ((Behaviour)c).Disable();
			c.destroyed = true;
			components.Remove(c);
		}

		internal void DestroyTree()
		{
			List<GameObject> tree = Tree();
			foreach (GameObject go in tree)
				foreach (Component c in go.components)
					if (c is Behaviour) ((Behaviour)c).Disable();
			foreach (GameObject go in tree)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
				Host.scene.Remove(go);
			}
			transform.parent = null;
		}

		internal GameObject CloneTree(Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(name);
			copy.activeSelf = activeSelf;
			copy.tag = tag;
			map[this] = copy;
			map[transform] = copy.transform;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			for (int i = 1; i < components.Count; i++)
			{
				Component c = (Component)Activator.CreateInstance(components[i].GetType());
				copy.Attach(c);
				map[components[i]] = c;
			}
			foreach (Transform child in transform.children)
				child.gameObject.CloneTree(map).transform.SetParent(copy.transform);
			return copy;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T) return (T)c;
			return null;
		}

		internal List<T> GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (c is T) list.Add((T)c);
			return list;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			foreach (GameObject go in Tree())
				if (go.activeInHierarchy && go.GetComponent<T>() != null) return go.GetComponent<T>();
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (GameObject go in Tree())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T) list.Add((T)c);
			return list.ToArray();
		}

		/// <summary>
		/// Only an exact name match is found here, whereas Unity's Find also accepts a path with
		/// slashes through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.scene)
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;

		public GameObject gameObject { get { return go; } }

		internal virtual void CopyFrom(Component source, Dictionary<object, object> map) { Cloning.CopyFields(source, this, map); }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }

		// Unity 4's shortcuts
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		[NonSerialized] internal bool live;	// OnEnable was called and OnDisable not since

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				isEnabled = value;
				Refresh();
			}
		}

		internal bool Running { get { return isEnabled && awoken && !destroyed && go.activeInHierarchy; } }

		internal void Refresh()
		{
			if (Host.suspended > 0) return;
			bool shouldLive = Running;
			if (shouldLive == live) return;
			live = shouldLive;
			Host.Call(this, live ? "OnEnable" : "OnDisable");
		}

		internal void Disable()
		{
			if (!live) return;
			live = false;
			Host.Call(this, "OnDisable");
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }

		public static void print(object message) { Debug.Log(message); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitFor;
		internal bool done;
		internal int steppedFrame;
	}

	public sealed class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		// keeps the world position and rotation, as Unity does
		public void SetParent(Transform p)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null) p.children.Add(this);
			position = pos;
			rotation = rot;
		}

		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition); }
			set
			{
				if (parentTransform == null) { localPosition = value; return; }
				Vector3 s = parentTransform.lossyScale;
				Vector3 p = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
				localPosition = new Vector3(s.x == 0 ? 0 : p.x / s.x, s.y == 0 ? 0 : p.y / s.y, s.z == 0 ? 0 : p.z / s.z);
			}
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public int childCount { get { return children.Count; } }
		public int GetChildCount() { return children.Count; }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// Unity 4's obsolete RotateAround(axis, angle): about the axis through this transform's position, angle in radians
		public void RotateAround(Vector3 axis, float angle)
		{
			rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation;
		}
	}

	// Instantiate's copy: engine components copy their state, scripts their public and [Serializable] state
	// (as Unity serializes it); references into the copied tree point at the copies.
	static class Cloning
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(All))
					if (!f.IsInitOnly && !f.IsNotSerialized && (engine || f.IsPublic))
						f.SetValue(to, Copy(f.GetValue(from), map));
			}
		}

		static object Copy(object v, Dictionary<object, object> map)
		{
			object mapped;
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (map.TryGetValue(v, out mapped)) return mapped;
			Array a = v as Array;
			if (a != null)
			{
				Array c = (Array)a.Clone();
				for (int i = 0; i < c.Length; i++) c.SetValue(Copy(a.GetValue(i), map), i);
				return c;
			}
			// An object of a class without [Serializable] stays the same instance in the clone,
			// shared with the original, whereas Unity does not serialize such a field, so the
			// clone keeps what its own construction set.
			if (v is Object || !v.GetType().IsSerializable || v.GetType().Assembly == typeof(Object).Assembly) return v;
			object copy = Activator.CreateInstance(v.GetType(), true);
			map[v] = copy;
			CopyFields(v, copy, map);
			return copy;
		}
	}
}
