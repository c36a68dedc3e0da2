// Stand-in for the Unity engine's scene components (Camera, Light, renderers, materials, Animation,
// audio, particles, colliders): the members TTx Revolution calls. Nothing is drawn or heard:
// animation time runs, what plays is logged, box colliders have real bounds.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float far = 1000f;
		public float fieldOfView = 60f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Host.scene)
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() != null && go.GetComponent<Camera>().enabled)
						return go.GetComponent<Camera>();
				return null;
			}
		}

		// perspective projection onto the screen (pixels, origin bottom-left), z the distance in front of the camera
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float t = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			float z = Math.Abs(v.z) < 1e-5f ? 1e-5f : v.z;
			return new Vector3((v.x / (z * t * aspect) + 1f) * 0.5f * Screen.width, (v.y / (z * t) + 1f) * 0.5f * Screen.height, v.z);
		}
	}

	public sealed class Light : Behaviour
	{
		public Color color = Color.white;
	}

	public class Material : Object
	{
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = new Vector2(1, 1);

		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		bool instanced;

		// the renderer's own copy of its material, made on first use
		public Material material
		{
			get
			{
				if (!instanced && sharedMaterial != null)
				{
					sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
					instanced = true;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				instanced = true;
			}
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class SkinnedMeshRenderer : Renderer { }

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public sealed class AnimationClip : Object
	{
		public float length;
		public AnimationClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public sealed class AnimationState
	{
		public string name;
		public float time;
		public float speed = 1f;
		public float length;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;
		internal bool queued;

		public float normalizedTime { get { return length > 0 ? time / length : 0; } }
		public float normalizedSpeed { get { return length > 0 ? speed / length : 0; } }

		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in states)
					if (s.name == name) return s;
				return null;
			}
		}

		public bool isPlaying { get { return states.Exists(s => s.enabled); } }
		public int GetClipCount() { return states.Count; }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = new AnimationState();
			s.name = newName;
			s.length = clip.length;
			states.Add(s);
		}

		// plays the first clip
		public bool Play()
		{
			if (states.Count == 0) return false;
			// Unity's parameterless Play plays the component's default clip. This stub has no
			// default clip and starts the first state added instead.
			CrossFade(states[0].name);
			return true;
		}

		// the clip plays, the others of its layer stop (their fade is not modelled)
		public void CrossFade(string name)
		{
			AnimationState target = this[name];
			if (target == null)
			{
				Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
				return;
			}
			foreach (AnimationState s in states)
				if (s != target && s.layer == target.layer) Stop(s);
			if (!target.enabled) target.time = 0;
			target.enabled = true;
			target.queued = false;
		}

		// the clip plays once the clips of its layer that play now have ended
		public AnimationState CrossFadeQueued(string name)
		{
			AnimationState target = this[name];
			if (target == null) return null;
			if (states.Exists(s => s.enabled && s.layer == target.layer && s != target && s.wrapMode != WrapMode.Loop)) target.queued = true;
			else CrossFade(name);
			// Unity's CrossFadeQueued returns a new queued copy of the state, so one clip can be
			// queued more than once. Here the named state itself is flagged and returned.
			return target;
		}

		static void Stop(AnimationState s)
		{
			s.enabled = false;
			s.queued = false;
			s.time = 0;
		}

		internal void Advance(float dt)
		{
			if (!enabled) return;
			foreach (AnimationState s in states)
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong || s.time < s.length) continue;
				if (s.wrapMode == WrapMode.ClampForever)
				{
					s.time = s.length;
					continue;
				}
				Stop(s);
				AnimationState next = states.Find(q => q.queued && q.layer == s.layer);
				if (next != null) CrossFade(next.name);
			}
		}

		internal override void CopyFrom(Component source, Dictionary<object, object> map)
		{
			base.CopyFrom(source, map);
			states = ((Animation)source).states.ConvertAll(s => s.Copy());
		}
	}

	public sealed class AudioClip : Object { }

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;

		public void Play()
		{
			if (clip != null) Debug.Log("audio: " + name + " plays " + clip.name + " at volume " + volume.ToString("F2"));
		}

		public void PlayOneShot(AudioClip oneShot)
		{
			if (oneShot != null) Debug.Log("audio: " + name + " plays " + oneShot.name + " once at volume " + volume.ToString("F2"));
		}

		public void Stop() { Debug.Log("audio: " + name + " stops"); }
	}

	public sealed class ParticleEmitter : Component
	{
		public float minEmission = 10f;
		public float maxEmission = 10f;
		public bool emit = true;
	}

	public sealed class Rigidbody : Component { }

	public class Collider : Component
	{
		public bool enabled = true;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.gameObject.GetComponent<Rigidbody>() != null) return t.gameObject.GetComponent<Rigidbody>();
				return null;
			}
		}

		/// <summary>
		/// Unity works out every collider's bounds from its shape. Here only BoxCollider does;
		/// other colliders give an empty box at the object's position.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		// axis-aligned world bounds (rotation is not taken into account)
		public override Bounds bounds
		{
			get
			{
				// Unity gives empty bounds for a disabled collider or an inactive object. This
				// stub ignores both enabled and activity.
				Vector3 s = transform.lossyScale;
				Vector3 scale = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
				return new Bounds(transform.position + Vector3.Scale(s, center), Vector3.Scale(scale, size));
			}
		}
	}
}
