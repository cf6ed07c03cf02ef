// Stand-in for Unity's built-in components and assets: Camera (with its screen mapping), Renderer, Material,
// Texture, Mesh, Collider, AudioSource/AudioClip (state only, no sound), Animation, Animator, Light, particles,
// NavMeshAgent. Nothing is drawn or heard; each keeps the state the scripts set and read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public float pixelWidth { get { return Screen.width; } }
		public float pixelHeight { get { return Screen.height; } }
		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

		/// <summary>
		/// If no camera is tagged MainCamera, this falls back to the first camera found. Unity
		/// returns null then.
		/// </summary>
		public static Camera main
		{
			get
			{
				Camera[] all = allCameras;
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
			}
		}
		/// <summary>
		/// This is always main here. Unity gives the camera currently rendering, or null outside
		/// rendering.
		/// </summary>
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }

		float HalfHeight(float distance) { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * Math.Max(distance, 1e-3f); }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float hh = HalfHeight(local.z);
			return new Vector3(0.5f + local.x / (2f * hh * aspect), 0.5f + local.y / (2f * hh), local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float hh = HalfHeight(v.z);
			var local = new Vector3((v.x - 0.5f) * 2f * hh * aspect, (v.y - 0.5f) * 2f * hh, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, farClipPlane));
			return new Ray(near, far - near);
		}
		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
		public void Render() { }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public int renderQueue = 2000;
		public Texture mainTexture;
		public Shader shader;
		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; renderQueue = source.renderQueue; mainTexture = source.mainTexture; shader = source.shader; }
		public Material(Shader shader) { this.shader = shader; }
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public void SetColor(string prop, Color c) { properties[prop] = c; if (prop == "_Color") color = c; }
		public Color GetColor(string prop) { return properties.TryGetValue(prop, out object v) ? (Color)v : color; }
		public void SetFloat(string prop, float f) { properties[prop] = f; }
		public float GetFloat(string prop) { return properties.TryGetValue(prop, out object v) ? (float)v : 0f; }
		public void SetTexture(string prop, Texture t) { properties[prop] = t; if (prop == "_MainTex") mainTexture = t; }
		/// <summary>
		/// True for any name. Unity answers true only for properties the shader has.
		/// </summary>
		public bool HasProperty(string prop) { return true; }
	}
	/// <summary>
	/// Any name gives a new shader. Unity returns null when no shader has that name.
	/// </summary>
	public class Shader : Object { public static Shader Find(string name) { return new Shader { name = name }; } }

	public class Texture : Object
	{
		public int width = 256, height = 256;
		public int anisoLevel;
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
	}
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// This only checks that data is non-empty. Nothing is decoded and width and height stay as
		/// they were. Unity decodes the image and resizes the texture.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		public void Apply() { }
	}
	public class RenderTexture : Texture { }

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] mats = { new Material() };
		/// <summary>
		/// material and sharedMaterial are the same slot here. Unity's material getter gives the
		/// renderer its own copy.
		/// </summary>
		public Material material { get { return mats[0]; } set { mats[0] = value; } }
		public Material sharedMaterial { get { return mats[0]; } set { mats[0] = value; } }
		public Material[] materials { get { return mats; } set { mats = value; } }
		public Material[] sharedMaterials { get { return mats; } set { mats = value; } }
		/// <summary>
		/// This is a box at the transform's position sized by its lossy scale, not the mesh's world
		/// bounds as in Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public int sortingOrder;
		public bool castShadows, receiveShadows;
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public bool updateWhenOffscreen; public Mesh sharedMesh; }
	public class ParticleRenderer : Renderer { }
	public class LineRenderer : Renderer
	{
		public void SetPosition(int index, Vector3 position) { }
		public void SetVertexCount(int count) { }
		public void SetWidth(float start, float end) { }
	}
	public class TrailRenderer : Renderer { public float time; }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public int vertexCount { get { return vertices.Length; } }
		Bounds? boundsSet;
		/// <summary>Set bounds are kept; otherwise they enclose the vertices.</summary>
		public Bounds bounds
		{
			set { boundsSet = value; }
			get
			{
				if (boundsSet.HasValue) return boundsSet.Value;
				if (vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
				var b = new Bounds(vertices[0], Vector3.zero);
				foreach (Vector3 v in vertices) b.Encapsulate(v);
				return b;
			}
		}
		/// <summary>
		/// This does nothing: bounds given through the setter stay even after the vertices change,
		/// where Unity would recompute them.
		/// </summary>
		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
		/// <summary>
		/// colors and any set bounds survive Clear here. Unity clears all vertex data.
		/// </summary>
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
	}
	public class MeshFilter : Component
	{
		public Mesh sharedMesh = new Mesh();
		/// <summary>
		/// This is the same instance as sharedMesh. Unity's mesh getter makes a copy on first use.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		/// <summary>
		/// This never hits, so sphere, capsule and mesh colliders never report a hit here, unlike
		/// Unity.
		/// </summary>
		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
	}

	/// <summary>A box that answers rays: the first point where a ray from outside enters it, as Unity's Collider.Raycast.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy) return false;
			Quaternion toLocal = Quaternion.Inverse(transform.rotation);
			Vector3 scale = transform.lossyScale;
			Vector3 origin = toLocal * (ray.origin - transform.position) - Vector3.Scale(center, scale);
			Vector3 direction = toLocal * ray.direction;
			Vector3 half = Vector3.Scale(size, scale) * 0.5f;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = origin[axis], d = direction[axis], h = Math.Abs(half[axis]);
				if (Math.Abs(d) < 1e-7f)
				{
					if (o < -h || o > h) return false;
					continue;
				}
				float t1 = (-h - o) / d, t2 = (h - o) / d;
				enter = Math.Max(enter, Math.Min(t1, t2));
				exit = Math.Min(exit, Math.Max(t1, t2));
			}
			// A ray that starts inside the box, or misses it, or ends before it, does not hit.
			if (enter > exit || enter < 0f || enter > distance) return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(enter), distance = enter, collider = this };
			return true;
		}
	}
	public class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; }
	public class CapsuleCollider : Collider { public float radius = 0.5f, height = 2f; }
	public class MeshCollider : Collider { public Mesh sharedMesh; }
	public class Rigidbody : Component
	{
		public bool isKinematic, useGravity = true;
		public Vector3 velocity;
		/// <summary>
		/// The force is added straight to velocity, with no mass and no time step. Unity's default
		/// force mode divides by mass over the physics step.
		/// </summary>
		public void AddForce(Vector3 force) { velocity += force; }
	}

	public class AudioClip : Object
	{
		public float length = 1f;
		public int samples, channels = 1, frequency = 44100;
	}
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }
	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
	/// <summary>Keeps what it is told to play; the clock says when a clip has run out.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f, panLevel = 1f, time;
		public bool loop, mute, playOnAwake = true, ignoreListenerVolume;
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		float playStarted = -1f;
		public bool isPlaying { get { return playStarted >= 0f && clip != null && (loop || Time.time - playStarted < clip.length); } }
		public void Play() { playStarted = Time.time; }
		/// <summary>
		/// The delay is ignored and play starts at once. Unity waits that many samples.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { playStarted = Time.time + delay; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() { playStarted = -1f; }
		/// <summary>
		/// This acts like Stop: the play position is lost, unlike Unity's Pause.
		/// </summary>
		public void Pause() { playStarted = -1f; }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
	}

	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers, BasedOnClipBounds, BasedOnUserBounds }
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time, speed = 1f, weight, normalizedSpeed = 1f;
		public bool enabled;
		public int layer;
		public WrapMode wrapMode;
		public float length { get { return clip != null ? clip.length : 1f; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
	}

	/// <summary>Keeps its states by name; the one playing advances with the clock until its length.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public AnimationCullingType cullingType;
		string playing;
		float startedAt;

		public AnimationState this[string name]
		{
			get
			{
				// An unknown name makes a new state with a one-second clip. Unity returns null.
				if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState { name = name, clip = new AnimationClip { name = name } };
				return s;
			}
		}
		public bool isPlaying { get { return playing != null && IsPlaying(playing); } }
		public bool IsPlaying(string name)
		{
			if (playing != name) return false;
			AnimationState s = this[name];
			return s.wrapMode == WrapMode.Loop || wrapMode == WrapMode.Loop || (Time.time - startedAt) * Math.Abs(s.speed) < s.length;
		}
		public bool Play() { return Play(clip != null ? clip.name : "default"); }
		/// <summary>
		/// This always returns true, even with no such clip, where Unity returns false. The state's
		/// time never advances.
		/// </summary>
		public bool Play(string name) { playing = name; startedAt = Time.time; this[name].enabled = true; return true; }
		public bool Play(string name, PlayMode mode) { return Play(name); }
		public bool Play(PlayMode mode) { return Play(); }
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void CrossFade(string name, float fadeLength, PlayMode mode) { Play(name); }
		public AnimationState CrossFadeQueued(string name) { Play(name); return this[name]; }
		/// <summary>
		/// This plays at once instead of after the current animation, as Unity would.
		/// </summary>
		public AnimationState PlayQueued(string name) { Play(name); return this[name]; }
		public AnimationState PlayQueued(string name, QueueMode mode) { Play(name); return this[name]; }
		public void Blend(string name) { }
		public void Blend(string name, float target, float fadeLength) { }
		public void Stop() { playing = null; }
		public void Stop(string name) { if (playing == name) playing = null; }
		public void Sample() { }
		public void Rewind() { startedAt = Time.time; }
		public void AddClip(AnimationClip c, string name) { this[name].clip = c; }
		public int GetClipCount() { return states.Count; }
		public IEnumerator GetEnumerator() { return states.Values.ToList().GetEnumerator(); }
	}

	public class RuntimeAnimatorController : Object { }

	public struct AnimatorStateInfo
	{
		internal string stateName;
		internal float startTime;
		public bool IsName(string name) { return stateName == name || (stateName != null && stateName.EndsWith("." + name)); }
		/// <summary>
		/// This gives seconds since the state started, which matches Unity's fraction only because
		/// length is 1. Play(name, -1, 0.25f) at Time.time 10 gives 0.25 at 10 and 1.25 at 11.
		/// </summary>
		public float normalizedTime { get { return Time.time - startTime; } }
		public float length { get { return 1f; } }
		public bool loop { get { return false; } }
	}

	/// <summary>Keeps its current state and parameters; a cross-fade switches at once.</summary>
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		public bool applyRootMotion;
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		AnimatorStateInfo current;

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { current = new AnimatorStateInfo { stateName = stateName, startTime = Time.time - normalizedTime }; }
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return current; }
		/// <summary>
		/// This returns the current state. Unity gives empty info when no transition runs.
		/// </summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) { return current; }
		public bool IsInTransition(int layer) { return false; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out float f) ? f : 0f; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { return bools.TryGetValue(name, out bool b) && b; }
		public void SetInteger(string name, int value) { floats[name] = value; }
		/// <summary>
		/// The trigger stays true until SetBool clears it. Unity resets a trigger once a transition
		/// uses it.
		/// </summary>
		public void SetTrigger(string name) { bools[name] = true; }
	}

	public enum LightRenderMode { Auto, ForcePixel, ForceVertex }
	public enum LightType { Spot, Directional, Point, Area }
	public class Light : Behaviour
	{
		public LightRenderMode renderMode;
		public LightType type;
		public Color color = Color.white;
		public float intensity = 1f, range = 10f;
	}

	public class ParticleSystem : Component
	{
		bool playing;
		public bool isPlaying { get { return playing; } }
		public bool loop = true, playOnAwake = true;
		public float duration = 5f, startSpeed, startSize = 1f, emissionRate = 10f, startLifetime = 5f;
		public Color startColor = Color.white;
		public bool enableEmission = true;
		public void Play() { playing = true; }
		public void Play(bool withChildren) { playing = true; }
		public void Stop() { playing = false; }
		public void Stop(bool withChildren) { playing = false; }
		public void Pause() { playing = false; }
		public void Clear() { }
		public void Emit(int count) { }
	}
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minSize, maxSize, minEnergy, maxEnergy, minEmission, maxEmission;
		public void Emit() { }
		public void Emit(int count) { }
		public void ClearParticles() { }
	}
	public class ParticleAnimator : Component { public bool autodestruct; }

	public class NavMeshAgent : Behaviour
	{
		public Vector3 destination;
		public float speed = 3.5f, stoppingDistance;
		/// <summary>
		/// The agent only records the target and never moves. Unity plans a path and moves the
		/// agent along it.
		/// </summary>
		public bool SetDestination(Vector3 target) { destination = target; return true; }
		public void Stop() { }
		public void Resume() { }
	}
}
