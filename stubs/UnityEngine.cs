// Stand-in for the Unity engine (namespace UnityEngine), which cannot be had here: a plain
// replacement written from what the scripts in src/ and the example call, not the engine itself.
// Objects, components, a translation-only transform tree, one frame loop (Engine.Frame), the
// keyboard and mouse, a perspective camera with ray casts, and the maths the scripts use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";
		public virtual string name { get => objectName; set => objectName = value; }

		// A destroyed object compares equal to null and is false as a bool, as in the engine.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>
		/// Clones the object with its components and children; fields that pointed inside the
		/// original point at the matching clones.
		/// </summary>
		public static GameObject Instantiate(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(original, null, map);
			foreach (Object o in map.Values)
			{
				if (o is Transform || o is not Component c)
				{
					continue;
				}
				for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object v = f.GetValue(c);
						if (v is Object r && map.TryGetValue(r, out Object m))
						{
							f.SetValue(c, m);
						}
						else if (v is Object[] arr && arr.Any(e => e is not null && map.ContainsKey(e)))
						{
							var copy = (Object[])arr.Clone();
							for (int i = 0; i < copy.Length; i++)
							{
								if (copy[i] is not null && map.TryGetValue(copy[i], out Object e))
								{
									copy[i] = e;
								}
							}
							f.SetValue(c, copy);
						}
					}
				}
			}
			Engine.Wake();
			return clone;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			// The clone keeps the original's name, unlike Unity, which appends "(Clone)".
			var clone = new GameObject(original.name) { activeSelf = original.activeSelf };
			map[original] = clone;
			map[original.transform] = clone.transform;
			clone.transform.parent = parent;
			clone.transform.localPosition = parent == null ? original.transform.position : original.transform.localPosition;
			clone.transform.localScale = original.transform.localScale;
			clone.transform.localEulerAngles = original.transform.localEulerAngles;
			foreach (Component c in original.components.Where(c => c is not Transform && !c.destroyed))
			{
				var copy = (Component)c.MemberwiseClone();
				if (copy is MonoBehaviour b)
				{
					b.awoken = b.started = false;
				}
				map[c] = clone.Attach(copy);
			}
			foreach (Transform child in original.transform.children.ToArray())
			{
				CloneTree(child.gameObject, clone.transform, map);
			}
			return clone;
		}

		/// <summary>
		/// Takes effect at once, so the object compares equal to null straight after the call,
		/// unlike Unity, which destroys at the end of the frame; Engine's lists drop it only at the
		/// next Frame.
		/// </summary>
		public static void Destroy(Object o)
		{
			if (o is GameObject g)
			{
				foreach (Transform child in g.transform.children.ToArray())
				{
					Destroy(child.gameObject);
				}
				g.transform.parent = null;
				g.components.ForEach(c => c.destroyed = true);
			}
			if (o is not null)
			{
				o.destroyed = true;
			}
		}

		/// <summary>
		/// Every live component of type T on an active object, in creation order.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public bool activeSelf { get; internal set; } = true;
		public Transform transform { get; }

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = (Transform)Attach(new Transform());
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			activeSelf = value;
			Engine.Wake();
		}

		internal Component Attach(Component c)
		{
			c.gameObject = this;
			c.destroyed = false;
			components.Add(c);
			if (c is MonoBehaviour b)
			{
				Engine.behaviours.Add(b);
			}
			return c;
		}

		public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new()
		{
			var c = (T)Attach(new T());
			Engine.Wake();
			return c;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
	}

	/// <summary>
	/// Position under a parent is translation only; a rotation is kept as angles and not applied.
	/// </summary>
	public class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 world = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = world;
			}
		}

		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}

		public Vector3 eulerAngles
		{
			get => parentTransform == null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles;
			set => localEulerAngles = parentTransform == null ? value : value - parentTransform.eulerAngles;
		}

		public int childCount => children.Count;
	}

	/// <summary>
	/// The frame loop that the engine runs: one call of Frame is one rendered frame.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		static bool Live(MonoBehaviour b) => !b.destroyed && b.gameObject.activeInHierarchy;

		/// <summary>
		/// Awake, once, for each behaviour whose object is now active.
		/// </summary>
		internal static void Wake()
		{
			foreach (MonoBehaviour b in behaviours.Where(b => !b.awoken && Live(b)).ToList())
			{
				b.awoken = true;
				Call(b, "Awake");
			}
		}

		/// <summary>
		/// Only Awake, Start, Update and LateUpdate are ever called; unlike Unity there is no
		/// FixedUpdate, OnEnable, OnDisable or OnDestroy, and changing enabled runs nothing.
		/// </summary>
		public static void Frame()
		{
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			foreach (MonoBehaviour b in behaviours.ToList())
			{
				if (!b.started && b.enabled && Live(b))
				{
					b.started = true;
					Call(b, "Start");
				}
			}
			foreach (string step in new[] { "Update", "LateUpdate" })
			{
				foreach (MonoBehaviour b in behaviours.ToList())
				{
					if (b.started && b.enabled && Live(b))
					{
						Call(b, step);
					}
				}
			}
			Time.frameCount++;
			Time.time += Time.deltaTime;
		}

		static void Call(MonoBehaviour b, string name)
		{
			var key = (b.GetType(), name);
			if (!methods.TryGetValue(key, out MethodInfo m))
			{
				methods[key] = m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			}
			m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at one sixtieth of a second for every frame, unlike Unity, where it is the
		/// measured length of the last frame.
		/// </summary>
		public static float deltaTime => 1f / 60f;
		public static float time { get; set; }
		public static int frameCount { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// These are writable fields fixed at 1280 by 720, whereas Unity's are read-only properties
		/// that report the real window.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
	}

	/// <summary>
	/// The keyboard and mouse: the keys held, each with the frame it went down in ("mouse 0" is the
	/// left button).
	/// </summary>
	public static class Input
	{
		internal static readonly Dictionary<string, int> held = new Dictionary<string, int>();
		public static Vector3 mousePosition;

		public static void SetKey(string key, bool down)
		{
			if (!down)
			{
				held.Remove(key);
			}
			else
			{
				held.TryAdd(key, Time.frameCount);
			}
		}

		public static bool GetKey(string key) => held.ContainsKey(key);
		public static bool GetKeyDown(string key) => held.TryGetValue(key, out int frame) && frame == Time.frameCount;
	}

	public static class Application
	{
		public static int targetFrameRate;
		public static event Action quitting;
		/// <summary>
		/// Only raises quitting, and nothing shuts down, unlike a built Unity player.
		/// </summary>
		public static void Quit() => quitting?.Invoke();
		public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
	}

	public static class Debug
	{
		public static void LogError(object message) => Console.Error.WriteLine(message);
	}

	public static class Random
	{
		static System.Random generator = new System.Random();
		public static void InitState(int seed) => generator = new System.Random(seed);
		public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
		public static int Range(int min, int max) => generator.Next(min, max);
	}

	public static class Mathf
	{
		public static float Sin(float f) => MathF.Sin(f);
		public static float Cos(float f) => MathF.Cos(f);
		public static float Sqrt(float f) => MathF.Sqrt(f);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static int Max(int a, int b) => Math.Max(a, b);
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);
		// Halves round to the even number, as in the engine.
		public static int RoundToInt(float f) => (int)MathF.Round(f);
		public static int FloorToInt(float f) => (int)MathF.Floor(f);
		public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
	}

	public record struct Vector2(float x, float y)
	{
		public float magnitude => MathF.Sqrt(x * x + y * y);
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t));
	}

	public record struct Vector3(float x, float y, float z)
	{
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float this[int i] => i == 0 ? x : i == 1 ? y : z;
		/// <summary>
		/// A zero vector gives NaN components here, whereas Unity returns the zero vector.
		/// </summary>
		public Vector3 normalized => this * (1f / MathF.Sqrt(x * x + y * y + z * z));
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator *(float f, Vector3 a) => a * f;
	}

	public record struct Vector3Int(int x, int y, int z);

	public record struct Color(float r, float g, float b, float a)
	{
		public static Color white => new Color(1, 1, 1, 1);
	}

	public struct Matrix4x4
	{
		public float m00, m11, m22, m33;
		public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };
	}

	public record struct Keyframe(float time, float value);

	/// <summary>
	/// Straight lines between the keyframes, held flat before the first and after the last.
	/// </summary>
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

		public float Evaluate(float time)
		{
			if (time <= keys[0].time)
			{
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
				}
			}
			return keys[keys.Length - 1].value;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public float distance;
	}

	public struct Plane
	{
		public Vector3 normal;
		public float distance;
		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normal = inNormal.normalized;
			distance = -Vector3.Dot(normal, inPoint);
		}

		/// <summary>
		/// True when the ray meets the plane ahead of its origin; enter is the distance along it.
		/// </summary>
		public bool Raycast(Ray ray, out float enter)
		{
			float along = Vector3.Dot(ray.direction, normal);
			if (MathF.Abs(along) < 1e-6f)
			{
				enter = 0;
				return false;
			}
			enter = (-Vector3.Dot(ray.origin, normal) - distance) / along;
			return enter > 0;
		}
	}

	/// <summary>
	/// A perspective camera looking along +z, its view set by fieldOfView (degrees, top to bottom)
	/// and the screen's size.
	/// </summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public Ray ScreenPointToRay(Vector3 pixel)
		{
			float tan = MathF.Tan(fieldOfView * MathF.PI / 360f);
			float aspect = (float)Screen.width / Screen.height;
			var dir = new Vector3((pixel.x / Screen.width * 2f - 1f) * tan * aspect, (pixel.y / Screen.height * 2f - 1f) * tan, 1f);
			return new Ray(transform.position, dir);
		}
	}

	/// <summary>
	/// A box of the given size centred on its transform.
	/// </summary>
	public class Collider : Component
	{
		public Vector3 size = Vector3.one;

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			float near = 0f, far = maxDistance;
			Vector3 centre = transform.position;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i], lo = centre[i] - size[i] / 2f, hi = centre[i] + size[i] / 2f;
				if (MathF.Abs(d) < 1e-6f)
				{
					if (o < lo || o > hi)
					{
						return false;
					}
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
				if (near > far)
				{
					return false;
				}
			}
			hitInfo.distance = near;
			return true;
		}
	}

	public class Sprite : Object { }

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public bool flipX;
		public bool flipY;
		public Vector2 size = new Vector2(1, 1);
		public Color color = Color.white;
	}

	public class Animator : Behaviour
	{
		public float playbackTime;
	}

	public class AudioClip : Object { }

	/// <summary>
	/// Plays nothing aloud: each clip that starts is added to heard, so a caller can show it.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public static readonly List<AudioClip> heard = new List<AudioClip>();
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public bool spatialize;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = clip != null;
			if (isPlaying)
			{
				heard.Add(clip);
			}
		}

		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip oneShot) => heard.Add(oneShot);
	}

	public class ScriptableObject : Object { }

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class CreateAssetMenuAttribute : Attribute
	{
		public string fileName;
		public string menuName;
		public int order;
	}
}
