// Stand-in for the Unity player: scenes the host registers, the player loop in Unity's order
// (Start, triggers, Update, coroutines, animation, LateUpdate, OnGUI), magic methods found by name,
// and the input, clicks and sliders the host hands in. No renderer: OnGUI passes are recorded for the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static int suspended;
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
		static readonly HashSet<KeyValuePair<Collider, Collider>> overlaps = new HashSet<KeyValuePair<Collider, Collider>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static AsyncOperation loading;
		static int pendingLevel = -1;

		public static int frameCount;
		public const float LoadSeconds = 1.0f;	// how long LoadLevelAsync takes

		// what the last OnGUI pass drew, one line an element
		public static List<string> screen = new List<string>();

		// the host's pending click (the Nth enabled button named so) and slider value, for the next OnGUI pass
		public static void Click(string text, int nth) { Gui.Click(text, nth); }
		public static void Slider(int index, float value) { Gui.SetSlider(index, value); }

		public static void AddLevel(string name, Action build) { levels.Add(new KeyValuePair<string, Action>(name, build)); }

		public static int LevelIndex(string name)
		{
			for (int i = 0; i < levels.Count; i++)
				if (levels[i].Key == name) return i;
			return -1;
		}

		// objects built by a level's builder that are assets (prefabs): no calls, not found, only instantiated
		public static void Prefab(GameObject go)
		{
			foreach (GameObject g in go.Tree())
			{
				g.isAsset = true;
				scene.Remove(g);
			}
		}

		public static void LoadLevel(int index)
		{
			foreach (GameObject go in scene.ToArray())
				if (go.transform.parent == null) go.DestroyTree();
			scene.Clear();
			coroutines.Clear();
			overlaps.Clear();
			loading = null;
			Time.timeSinceLevelLoad = 0;
			suspended++;
			try
			{
				levels[index].Value();
			}
			finally
			{
				suspended--;
			}
			foreach (GameObject go in scene.ToArray())
				if (go.transform.parent == null) go.Activate();
		}

		internal static AsyncOperation LoadLevelAsync(int index)
		{
			loading = new AsyncOperation();
			pendingLevel = index;
			return loading;
		}

		public static void Frame()
		{
			frameCount++;
			Input.NextFrame();
			Gui.BeginFrame();

			foreach (MonoBehaviour mb in Scripts())
				if (!mb.started && mb.Running)
				{
					mb.started = true;
					object r = Call(mb, "Start");
					if (r is IEnumerator) StartCoroutine(mb, (IEnumerator)r);
				}
			Triggers();
			foreach (MonoBehaviour mb in Scripts())
				if (mb.started && mb.Running) Call(mb, "Update");
			foreach (Coroutine c in coroutines.ToArray()) Step(c);
			coroutines.RemoveAll(c => c.done);
			foreach (GameObject go in scene.ToArray())
				if (go.activeInHierarchy)
					foreach (Animation a in go.GetComponents<Animation>()) a.Advance(Time.deltaTime);
			foreach (MonoBehaviour mb in Scripts())
				if (mb.started && mb.Running) Call(mb, "LateUpdate");
			foreach (MonoBehaviour mb in Scripts())
				if (mb.started && mb.Running)
				{
					Gui.BeginOnGUI();
					Call(mb, "OnGUI");
				}
			Gui.EndFrame();
			foreach (GameObject go in scene)
				if (go.activeInHierarchy)
					foreach (GUIText t in go.GetComponents<GUIText>())
						if (t.enabled) Gui.Record("guitext", t.text);
			screen = Gui.lines;

			Time.timeSinceLevelLoad += Time.deltaTime;
			if (loading != null && Time.timeSinceLevelLoad >= LoadSeconds)
			{
				loading.isDone = true;
				loading = null;
				LoadLevel(pendingLevel);
			}
		}

		static List<MonoBehaviour> Scripts()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in scene.ToArray())
				foreach (Component c in go.components)
					if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}

		// a magic method by name, private or public, declared anywhere below MonoBehaviour
		internal static object Call(Component c, string name, params object[] args)
		{
			if (!(c is MonoBehaviour) || c.destroyed) return null;
			Type type = c.GetType();
			string key = type.FullName + "." + name;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (candidate.Name == name && candidate.GetParameters().Length == args.Length) { m = candidate; break; }
				methods[key] = m;
			}
			if (m == null) return null;
			try
			{
				return m.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			c.steppedFrame = -1;
			Step(c);
			if (!c.done) coroutines.Add(c);
			return c;
		}

		// runs the routine to its next yield: null or any value waits a frame, a WWW, AsyncOperation or Coroutine until done
		static void Step(Coroutine c)
		{
			if (c.done) return;
			if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
			if (c.steppedFrame == frameCount) return;
			WWW www = c.waitFor as WWW;
			AsyncOperation op = c.waitFor as AsyncOperation;
			Coroutine inner = c.waitFor as Coroutine;
			if ((www != null && !www.isDone) || (op != null && !op.isDone) || (inner != null && !inner.done)) return;
			c.steppedFrame = frameCount;
			try
			{
				if (c.routine.MoveNext()) c.waitFor = c.routine.Current;
				else c.done = true;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				c.done = true;
			}
		}

		// OnTriggerEnter on both objects when two box colliders start to overlap and one of them has a Rigidbody
		static void Triggers()
		{
			// Enabled colliders count whenever their boxes overlap, with no isTrigger check, and
			// only Enter is sent, whereas Unity needs an isTrigger collider for trigger messages
			// and also sends Stay and Exit.
			List<Collider> all = new List<Collider>();
			foreach (GameObject go in scene)
				if (go.activeInHierarchy)
					foreach (Collider c in go.GetComponents<Collider>())
						if (c.enabled) all.Add(c);
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
					if (!a.bounds.Intersects(b.bounds)) continue;
					KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
					now.Add(pair);
					if (overlaps.Contains(pair)) continue;
					Send(a, b);
					Send(b, a);
				}
			overlaps.Clear();
			overlaps.UnionWith(now);
		}

		static void Send(Collider self, Collider other)
		{
			foreach (Component c in self.gameObject.components.ToArray())
				if (c is MonoBehaviour && ((MonoBehaviour)c).Running) Call(c, "OnTriggerEnter", other);
		}
	}

	public sealed class AsyncOperation
	{
		public bool isDone;
	}

	public static class Time
	{
		/// <summary>
		/// Each frame advances a fixed 0.02 seconds here, whereas Unity's deltaTime is the measured
		/// length of the last frame.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1024 by 768 unless code assigns it, whereas Unity reports the real screen size.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Application
	{
		/// <summary>
		/// Always false here, whereas Unity returns true when running in the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static string persistentDataPath = System.IO.Path.Combine(Environment.CurrentDirectory, "save");
		public static string dataPath = AppContext.BaseDirectory;
		public static int targetFrameRate;
		/// <summary>
		/// Completes once LoadSeconds of simulated level time have passed in Frame, not when
		/// loading work is done as in Unity.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(int index) { return Host.LoadLevelAsync(index); }
	}

	public static class SystemInfo
	{
		// a phone's id: derived from this machine and user
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
		/// <summary>
		/// Both overloads do nothing here, whereas Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace() { return Environment.StackTrace; }
	}

	public static class Resources
	{
		// the game's Resources folder, copied beside the program by the build
		public static string root = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>
		/// Only text comes back: the first file named after the path's last part with any extension
		/// is read as a TextAsset, whereas Unity loads any asset type from Resources.
		/// </summary>
		public static Object Load(string path)
		{
			string dir = System.IO.Path.Combine(root, System.IO.Path.GetDirectoryName(path) ?? string.Empty);
			if (!System.IO.Directory.Exists(dir)) return null;
			foreach (string file in System.IO.Directory.GetFiles(dir, System.IO.Path.GetFileName(path) + ".*"))
			{
				TextAsset t = new TextAsset(System.IO.File.ReadAllText(file));
				t.name = System.IO.Path.GetFileName(path);
				return t;
			}
			return null;
		}
	}
}
