// Blank placeholder art, named after the fields that hold it: textures, skins with the styles the code names,
// audio clips, materials and animation clips.
using UnityEngine;

static class Art
{
	public static Texture2D Tex(string name, int width = 64, int height = 64)
	{
		Texture2D t = new Texture2D(width, height);
		t.name = name;
		return t;
	}

	public static GUIStyle Style(string skin, string name)
	{
		GUIStyle s = new GUIStyle(name);
		s.normal.background = Tex(skin + "." + name, 200, 80);
		return s;
	}

	public static GUISkin Skin(string name, params string[] styles)
	{
		GUISkin skin = new GUISkin();
		skin.name = name;
		foreach (GUIStyle s in new GUIStyle[] { skin.button, skin.label, skin.box, skin.horizontalSlider, skin.verticalScrollbar })
			s.normal.background = Tex(name + "." + s.name, 200, 80);
		skin.verticalScrollbar.fixedWidth = 20;
		skin.customStyles = new GUIStyle[styles.Length];
		for (int i = 0; i < styles.Length; i++) skin.customStyles[i] = Style(name, styles[i]);
		return skin;
	}

	public static AudioClip Clip(string name)
	{
		AudioClip c = new AudioClip();
		c.name = name;
		return c;
	}

	public static Material Mat(string name)
	{
		Material m = new Material();
		m.name = name;
		return m;
	}

	public static Material[] Mats(string prefix, int n)
	{
		Material[] m = new Material[n];
		for (int i = 0; i < n; i++) m[i] = Mat(prefix + (i + 1));
		return m;
	}

	// an Animation with clips of these names and lengths; the states named in 'loops' loop
	public static Animation Anim(GameObject go, string[] names, float[] lengths, params string[] loops)
	{
		Animation a = go.AddComponent<Animation>();
		for (int i = 0; i < names.Length; i++)
		{
			a.AddClip(new AnimationClip(names[i], lengths[i]), names[i]);
			if (System.Array.IndexOf(loops, names[i]) >= 0) a[names[i]].wrapMode = WrapMode.Loop;
		}
		return a;
	}

	public static GameObject Go(string name, Transform parent, Vector3 position)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}

	// a box with a visible mesh and a collider of that size
	public static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size)
	{
		GameObject go = Go(name, parent, position);
		go.AddComponent<MeshRenderer>().sharedMaterial = Mat(name);
		BoxCollider c = go.AddComponent<BoxCollider>();
		c.center = new Vector3(0, size.y * 0.5f, 0);
		c.size = size;
		return go;
	}
}
