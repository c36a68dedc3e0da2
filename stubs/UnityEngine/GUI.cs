// Stand-in for Unity's immediate-mode GUI and input: no drawing; every control of an OnGUI pass is recorded
// for the host's screen dump, buttons answer the host's pending click, sliders its pending value,
// and Input plays the touches, mouse, keys and tilt the host scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width, height;
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public sealed class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public sealed class GUIText : Behaviour
	{
		public string text = string.Empty;
	}

	public sealed class GUIStyleState
	{
		public Texture2D background;
	}

	public sealed class GUIStyle
	{
		public string name;
		public GUIStyleState normal = new GUIStyleState();
		public float fixedWidth;

		public GUIStyle(string name) { this.name = name; }

		public static implicit operator GUIStyle(string name) { return GUI.skin.GetStyle(name); }
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle button = new GUIStyle("button");
		public GUIStyle label = new GUIStyle("label");
		public GUIStyle box = new GUIStyle("box");
		public GUIStyle horizontalSlider = new GUIStyle("horizontalslider");
		public GUIStyle verticalScrollbar = new GUIStyle("verticalscrollbar");
		public GUIStyle[] customStyles = new GUIStyle[0];

		public GUIStyle FindStyle(string styleName)
		{
			foreach (GUIStyle s in new GUIStyle[] { button, label, box, horizontalSlider, verticalScrollbar })
				if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			foreach (GUIStyle s in customStyles)
				if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			return null;
		}

		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = FindStyle(styleName);
			if (s != null) return s;
			Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return new GUIStyle(styleName);
		}
	}

	public static class GUI
	{
		static GUISkin current;
		static readonly GUISkin builtin = new GUISkin();
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Color color = Color.white;
		public static bool enabled = true;
		public static int depth;

		public static GUISkin skin
		{
			get { return current ?? builtin; }
			set { current = value; }
		}

		public static void Label(Rect position, string text) { Gui.Record("label", text); }
		public static void Box(Rect position, string text) { Gui.Record("box", text); }
		public static bool Button(Rect position, string text) { return Gui.Button(string.IsNullOrEmpty(text) ? "[" + skin.button.name + "]" : text); }
		public static bool Button(Rect position, Texture image) { return Gui.Button("[" + image.name + "]"); }
		public static void DrawTexture(Rect position, Texture image) { Gui.Record("texture", image.name); }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { Gui.Record("texture", image.name); }
		/// <summary>
		/// Nothing types into the text fields here, so both return the text unchanged, unlike
		/// Unity, where they return the edited text.
		/// </summary>
		public static string TextArea(Rect position, string text) { Gui.Record("textfield", text); return text; }
		public static string TextField(Rect position, string text) { Gui.Record("textfield", text); return text; }
		/// <summary>
		/// The scroll position comes back unchanged, unlike Unity, where scrolling moves it.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			value = Gui.Slider(value);
			Gui.Record("slider", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
			return value;
		}

		internal static void Reset()
		{
			current = null;
			matrix = Matrix4x4.identity;
			color = Color.white;
			enabled = true;
		}
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void Label(string text, GUIStyle style) { Gui.Record("label", text); }
		public static void Box(string text, GUIStyle style) { Gui.Record("box", text); }
		public static bool Button(string text, GUIStyle style) { return Gui.Button(string.IsNullOrEmpty(text) ? "[" + style.name + "]" : text); }
	}

	// the recorder behind GUI, and the host's pending click and slider value
	static class Gui
	{
		internal static List<string> lines = new List<string>();
		static string click;
		static int clickNth, clickSeen, slider, sliderSeen;
		static float sliderValue;

		internal static void Click(string text, int nth) { click = text; clickNth = nth; }
		internal static void SetSlider(int index, float value) { slider = index; sliderValue = value; }

		internal static void BeginFrame()
		{
			lines = new List<string>();
			clickSeen = sliderSeen = 0;
		}

		internal static void BeginOnGUI() { GUI.Reset(); }

		internal static void EndFrame()
		{
			if (click != null) Debug.LogWarning("click: no enabled button '" + click + "' in this pass");
			if (slider > 0) Debug.LogWarning("slider: there is no slider " + slider + " in this pass");
			click = null;
			slider = 0;
		}

		internal static void Record(string kind, string text)
		{
			lines.Add(kind + ":" + (string.IsNullOrEmpty(text) ? string.Empty : " " + text.Replace("\n", "\\n")));
		}

		internal static bool Button(string name)
		{
			lines.Add("button: " + name.Replace("\n", "\\n") + (GUI.enabled ? string.Empty : " (disabled)"));
			if (click == null || !GUI.enabled) return false;
			if (name != click && name != "[" + click + "]") return false;
			if (++clickSeen < clickNth) return false;
			click = null;
			return true;
		}

		internal static float Slider(float value)
		{
			if (!GUI.enabled || ++sliderSeen != slider) return value;
			slider = 0;
			return sliderValue;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	/// <summary>
	/// Only None, T and Y exist here, with Unity's values, while Unity's KeyCode names every key.
	/// </summary>
	public enum KeyCode { None = 0, T = 116, Y = 121 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly Queue<Touch> pointer = new Queue<Touch>();
		static readonly Queue<string> keys = new Queue<string>();
		static Touch[] current = new Touch[0];
		static bool held, down, up;
		static string keyUp;
		static Vector3 mouse;

		// the device tilt, from the host
		public static Vector3 acceleration;

		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetKeyUp(string name) { return keyUp != null && keyUp == name.ToLowerInvariant(); }
		public static bool GetKeyUp(KeyCode key) { return GetKeyUp(key.ToString()); }

		// host: a touch (and mouse press) at a screen point (origin bottom-left), released the next frame
		public static void Tap(float x, float y) { Swipe(x, y, x, y, 1); }

		// host: press at the first point, move over the frames between, release at the second
		public static void Swipe(float x1, float y1, float x2, float y2, int frames)
		{
			Vector2 last = new Vector2(x1, y1);
			for (int i = 0; i <= frames; i++)
			{
				Touch t = new Touch();
				t.position = new Vector2(x1 + (x2 - x1) * i / frames, y1 + (y2 - y1) * i / frames);
				t.deltaPosition = t.position - last;
				t.phase = i == 0 ? TouchPhase.Began : (i == frames ? TouchPhase.Ended : TouchPhase.Moved);
				last = t.position;
				pointer.Enqueue(t);
			}
		}

		// host: the key (by Unity's name: "1", "t") is released in the next frame
		public static void Key(string name) { keys.Enqueue(name.ToLowerInvariant()); }

		internal static void NextFrame()
		{
			keyUp = keys.Count > 0 ? keys.Dequeue() : null;
			down = up = false;
			if (pointer.Count == 0)
			{
				current = new Touch[0];
				held = false;
				return;
			}
			Touch t = pointer.Dequeue();
			current = new Touch[] { t };
			mouse = t.position;
			down = t.phase == TouchPhase.Began;
			up = t.phase == TouchPhase.Ended;
			held = !up;
		}
	}
}
