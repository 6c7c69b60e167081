// Stands in for the Unity engine so that the game's scripts build and run without it: the members the scripts call,
// plus what the host needs (the scene, the keys, the fixed step). World coordinates only, no physics engine, no renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int count;

		internal int id = ++count;

		internal bool destroyed;

		public string name;

		public int GetInstanceID() => id;

		public static implicit operator bool(Object o) => o is not null && !o.destroyed;

		public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;

		public static bool operator !=(Object a, Object b) => !(a == b);

		public override bool Equals(object o) => ReferenceEquals(this, o);

		public override int GetHashCode() => id;

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var made = new List<GameObject>();
			var o = (GameObject)original;
			var copy = Copy(o, position - o.transform.position, made);
			copy.transform.rotation = rotation;
			made.ForEach(g => g.SendMessage("Awake"));
			return copy;
		}

		static GameObject Copy(GameObject o, Vector3 shift, List<GameObject> made)
		{
			var g = new GameObject(o.name) { tag = o.tag };
			g.components.Clear();
			foreach (var c in o.components)
			{
				var k = (Component)c.MemberwiseClone();
				k.gameObject = g;
				k.id = ++count;
				if (k is Renderer r)
				{
					r.material = new Material { color = r.material.color };
				}
				g.components.Add(k);
			}
			g.transform = (Transform)g.GetComponent(typeof(Transform));
			g.transform.children = new List<Transform>();
			g.transform.parent = null;
			g.transform.position += shift;
			made.Add(g);
			foreach (Transform c in o.transform)
			{
				Copy(c.gameObject, shift, made).transform.parent = g.transform;
			}
			return g;
		}

		// Removed at the end of the step in which `seconds` of game time have passed (at the end of this step for 0).
		public static void Destroy(Object obj, float seconds = 0f) => Scene.doomed.Add(((GameObject)obj, Time.frameCount + (int)MathF.Round(seconds / Time.fixedDeltaTime)));
	}

	// The host's side: the objects in the scene, Awake once the host has built them, and the fixed step.
	public static class Scene
	{
		public static readonly List<GameObject> objects = new List<GameObject>();

		internal static readonly List<(GameObject obj, int step)> doomed = new List<(GameObject, int)>();

		static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

		public static void Reset()
		{
			objects.Clear();
			doomed.Clear();
			started.Clear();
			Input.held.Clear();
			Time.frameCount = 0;
		}

		// Keeps a GameObject and its children out of the scene, as a prefab: no messages, Find skips it.
		public static GameObject Prefab(GameObject g)
		{
			objects.Remove(g);
			foreach (Transform c in g.transform)
			{
				Prefab(c.gameObject);
			}
			return g;
		}

		public static void Awake() => objects.ToList().ForEach(g => g.SendMessage("Awake"));

		/// <summary>
		/// Only public methods are found here, so a private Start, Update or message handler is
		/// never called in this stub, unlike Unity, which calls them whatever their access.
		/// </summary>
		internal static void Call(Component c, string method, object arg) => c.GetType().GetMethod(method)?.Invoke(c, arg == null ? null : new[] { arg });

		static T[] All<T>() => objects.SelectMany(g => g.components).OfType<T>().ToArray();

		public static void Step()
		{
			foreach (var m in All<MonoBehaviour>().Where(m => m.enabled && started.Add(m)))
			{
				Call(m, "Start", null);
			}
			foreach (var m in All<MonoBehaviour>().Where(m => m.enabled))
			{
				Call(m, "FixedUpdate", null);
			}
			foreach (var r in All<Rigidbody>())
			{
				if (r.useGravity)
				{
					r.velocity += new Vector3(0f, -9.81f, 0f) * Time.fixedDeltaTime;
				}
				r.transform.position += r.velocity * Time.fixedDeltaTime;
			}
			Time.frameCount++;
			foreach (var m in All<MonoBehaviour>().Where(m => m.enabled))
			{
				Call(m, "Update", null);
			}
			foreach (var d in doomed.Where(d => d.step <= Time.frameCount).ToList())
			{
				doomed.Remove(d);
				Kill(d.obj);
			}
		}

		static void Kill(GameObject g)
		{
			g.destroyed = true;
			objects.Remove(g);
			g.components.ForEach(c => c.destroyed = true);
			foreach (Transform c in g.transform)
			{
				Kill(c.gameObject);
			}
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		public string tag = "Untagged";

		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)AddComponent(typeof(Transform));
			Scene.objects.Add(this);
		}

		public Collider collider => (Collider)GetComponent(typeof(Collider));

		public static GameObject Find(string name) => Scene.objects.Find(g => g.name == name);

		public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

		public Component GetComponent(string type) => components.Find(c => c.GetType().Name == type);

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public bool CompareTag(string tag) => this.tag == tag;

		/// <summary>
		/// A method that no behaviour defines is passed over silently in this stub, unlike Unity's
		/// SendMessage, which by default logs an error when nothing receives the message.
		/// </summary>
		public void SendMessage(string methodName, object value = null) => components.OfType<MonoBehaviour>().ToList().ForEach(c => Scene.Call(c, methodName, value));
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform => gameObject.transform;

		public Rigidbody rigidbody => (Rigidbody)gameObject.GetComponent(typeof(Rigidbody));

		public Collider collider => gameObject.collider;

		public Renderer renderer => (Renderer)gameObject.GetComponent(typeof(Renderer));

		public Component GetComponent(string type) => gameObject.GetComponent(type);
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class Transform : Component, IEnumerable
	{
		internal List<Transform> children = new List<Transform>();

		Transform parentTransform;

		/// <summary>
		/// Setting a parent's position leaves its children where they are in this stub, unlike
		/// Unity, where children keep their local offset and move with the parent.
		/// </summary>
		public Vector3 position;

		public Quaternion rotation;

		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		// A copy of the list, so that children can be detached while it is walked.
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		public void Translate(Vector3 translation) => position += rotation * translation;

		public void LookAt(Vector3 worldPosition)
		{
			var d = worldPosition - position;
			rotation.eulerAngles = new Vector3(MathF.Atan2(-d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)), MathF.Atan2(d.x, d.z), 0f) * (180f / MathF.PI);
		}

		public void DetachChildren() => children.ToList().ForEach(c => c.parent = null);
	}

	public record struct Vector3(float x, float y, float z)
	{
		public static Vector3 forward => new Vector3(0f, 0f, 1f);

		public static Vector3 up => new Vector3(0f, 1f, 0f);

		public static Vector3 left => new Vector3(-1f, 0f, 0f);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

		public static float Distance(Vector3 a, Vector3 b)
		{
			var d = a - b;
			return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
		}

		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	// Held as Euler angles in degrees; turns a vector as Unity does: about z, then x, then y.
	public struct Quaternion
	{
		public Vector3 eulerAngles;

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			var e = q.eulerAngles * (MathF.PI / 180f);
			float x = v.x * MathF.Cos(e.z) - v.y * MathF.Sin(e.z), y = v.x * MathF.Sin(e.z) + v.y * MathF.Cos(e.z);
			float z = y * MathF.Sin(e.x) + v.z * MathF.Cos(e.x);
			y = y * MathF.Cos(e.x) - v.z * MathF.Sin(e.x);
			return new Vector3(x * MathF.Cos(e.y) + z * MathF.Sin(e.y), y, z * MathF.Cos(e.y) - x * MathF.Sin(e.y));
		}
	}

	public static class Mathf
	{
		public static int RoundToInt(float f) => (int)MathF.Round(f);
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 1, so every run draws the same numbers in this stub, unlike Unity, whose
		/// Random starts from a different seed each session.
		/// </summary>
		static readonly System.Random random = new System.Random(1);

		public static int Range(int min, int max) => random.Next(min, max);

		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);

		public static Quaternion rotation => new Quaternion { eulerAngles = new Vector3(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)) };
	}

	public static class Input
	{
		// The keys the host holds down.
		public static readonly HashSet<string> held = new HashSet<string>();

		public static bool GetKey(string name) => held.Contains(name);
	}

	public static class Time
	{
		public static int frameCount;

		public static float fixedDeltaTime = 0.02f;

		public static float time => frameCount * fixedDeltaTime;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;

		public bool useGravity = true;

		/// <summary>
		/// Stored only: constraints have no effect in this stub, unlike Unity, where FreezeRotation
		/// stops physics from turning the body.
		/// </summary>
		public RigidbodyConstraints constraints;

		// Mass 1: the force changes the velocity along the body's own axes over one step.
		public void AddRelativeForce(Vector3 force) => velocity += transform.rotation * force * Time.fixedDeltaTime;
	}

	public enum RigidbodyConstraints
	{
		None = 0,
		FreezeRotation = 112
	}

	public class Collider : Component
	{
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public class ParticleEmitter : Component
	{
		public bool emit;
	}

	public class Renderer : Component
	{
		public Material material = new Material();

		public bool enabled = true;
	}

	public class Material
	{
		public Color color = Color.white;
	}

	public record struct Color(float r, float g, float b, float a = 1f)
	{
		public static Color white => new Color(1f, 1f, 1f);

		public static Color red => new Color(1f, 0f, 0f);
	}

	public class TextMesh : Component
	{
		public string text;
	}
}
