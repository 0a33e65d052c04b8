// A plain stand-in for the Unity engine, which cannot run here. Engine plays the host's part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable CS0660, CS0661, CS9113

namespace UnityEngine;

public class AddComponentMenu(string menuName) : Attribute;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class HeaderAttribute(string header) : Attribute;

public class RangeAttribute(float min, float max) : Attribute;

public class HideInInspector : Attribute;

public struct Vector2
{
	public float x, y;
}

public struct Vector3
{
	public float x, y, z;

	public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

	public static Vector3 up => new(0f, 1f, 0f);
	public static Vector3 down => new(0f, -1f, 0f);
	public static Vector3 right => new(1f, 0f, 0f);
	public static Vector3 forward => new(0f, 0f, 1f);

	public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);

	public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));

	public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
	{
		float distance = Distance(current, target);
		return distance <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / distance);
	}

	public override string ToString() => FormattableString.Invariant($"({x:F1}, {y:F1}, {z:F1})");
}

public struct Quaternion
{
	public static Quaternion identity => default;
}

public struct Color;

public static class Mathf
{
	public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
}

public static class Random
{
	private static readonly System.Random random = new();

	public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);

	public static int Range(int min, int max) => random.Next(min, max);

	public static Vector2 insideUnitCircle
	{
		get
		{
			float angle = Range(0f, 2f * MathF.PI), radius = MathF.Sqrt(Range(0f, 1f));
			return new Vector2 { x = radius * MathF.Cos(angle), y = radius * MathF.Sin(angle) };
		}
	}
}

public static class Time
{
	public static float time, deltaTime;
}

public static class Gizmos
{
	public static readonly List<string> Drawn = new();
	public static Color color;

	public static void DrawWireSphere(Vector3 center, float radius) => Drawn.Add(FormattableString.Invariant($"wire sphere {center} {radius}"));
	public static void DrawSphere(Vector3 center, float radius) => Drawn.Add(FormattableString.Invariant($"sphere {center} {radius}"));
	public static void DrawLine(Vector3 from, Vector3 to) => Drawn.Add($"line {from} {to}");
}

public class Object
{
	public string name;
	internal bool destroyed;

	private static bool Dead(Object o) => o is null || o.destroyed || o is Component c && c.gameObject.destroyed;

	public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
	public static bool operator !=(Object a, Object b) => !(a == b);

	public static void Destroy(Object obj)
	{
		// Destruction is immediate here, and the transform stays in its parent's child list with
		// its children untouched. Unity destroys at the end of the frame and then removes the
		// object and its children from the hierarchy.
		obj.destroyed = true;
		Engine.objects.Remove(obj as GameObject);
	}

	public static T[] FindObjectsOfType<T>() where T : Object => Engine.objects.SelectMany(o => o.components).OfType<T>().ToArray();

	/// <summary>
	/// Rotation is ignored and child objects are not copied, unlike Unity's Instantiate, which
	/// clones the whole hierarchy and applies the rotation.
	/// </summary>
	public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
	{
		GameObject copy = new GameObject(original.name) { tag = original.tag };
		foreach (Component component in original.components.Skip(1))
		{
			Component clone = (Component)component.MemberwiseClone();
			clone.gameObject = copy;
			copy.components.Add(clone);
		}
		copy.transform.position = position;
		copy.transform.SetParent(parent);
		return copy;
	}
}

public class GameObject : Object
{
	public string tag = "Untagged";
	internal readonly List<Component> components = new();

	public GameObject(string name)
	{
		this.name = name;
		AddComponent<Transform>();
		Engine.objects.Add(this);
	}

	public Transform transform => (Transform)components[0];

	public T AddComponent<T>() where T : Component, new()
	{
		components.Add(new T { gameObject = this });
		return (T)components[^1];
	}

	public T GetComponent<T>() where T : Component => (T)components.Find(c => c is T);

	public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.FindAll(o => o.tag == tag).ToArray();

	/// <summary>
	/// Any tag without a match gives null here, including a tag that is not defined, for which
	/// Unity throws.
	/// </summary>
	public static GameObject FindWithTag(string tag) => Engine.objects.Find(o => o.tag == tag);
}

public class Component : Object
{
	public GameObject gameObject { get; internal set; }
	public Transform transform => gameObject.transform;
	public string tag => gameObject.tag;

	public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
}

public class Transform : Component
{
	private readonly List<Transform> children = new();
	/// <summary>
	/// position is stored as is, so moving a parent does not move its children. forward is a
	/// separate field here rather than derived from a rotation as in Unity.
	/// </summary>
	public Vector3 position;
	public Vector3 forward = Vector3.forward;

	public Transform parent { get; private set; }
	public int childCount => children.Count;

	public Transform GetChild(int index) => children[index];

	public void SetParent(Transform newParent)
	{
		parent?.children.Remove(this);
		parent = newParent;
		newParent?.children.Add(this);
	}

	public void LookAt(Transform target) => forward = (target.position - position) * (1f / Vector3.Distance(target.position, position));
}

public class MonoBehaviour : Component
{
	public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

	public bool IsInvoking(string methodName) => Engine.invokes.Exists(i => i.behaviour == this && i.method == methodName);

	public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.behaviour == this && i.method == methodName);
}

public class Collider : Component
{
	public bool isTrigger;
	public Vector3 size = new Vector3(1f, 1f, 1f);

	internal bool Overlaps(Collider other)
	{
		Vector3 gap = transform.position - other.transform.position, reach = (size + other.size) * 0.5f;
		return MathF.Abs(gap.x) <= reach.x && MathF.Abs(gap.y) <= reach.y && MathF.Abs(gap.z) <= reach.z;
	}
}

public struct RaycastHit
{
	public Vector3 point;
	public Collider collider;
}

public static class Physics
{
	/// <summary>
	/// direction is ignored: the ray always goes straight down and hits the highest box top under
	/// origin, unlike Unity, which casts along direction.
	/// </summary>
	public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
	{
		hitInfo = default;
		foreach (Collider box in Object.FindObjectsOfType<Collider>())
		{
			Vector3 gap = box.transform.position - origin, top = origin + Vector3.up * (gap.y + box.size.y / 2f);
			if (!box.isTrigger && MathF.Abs(gap.x) <= box.size.x / 2f && MathF.Abs(gap.z) <= box.size.z / 2f
				&& top.y <= origin.y && origin.y - top.y <= maxDistance && (hitInfo.collider is null || top.y > hitInfo.point.y))
			{
				hitInfo = new RaycastHit { point = top, collider = box };
			}
		}
		return hitInfo.collider is not null;
	}
}

public static class Engine
{
	internal static readonly List<GameObject> objects = new();
	internal static readonly List<(MonoBehaviour behaviour, string method, float time)> invokes = new();
	private static readonly HashSet<MonoBehaviour> started = new();
	private static HashSet<(Collider, Collider)> touching = new();

	public static void Step(float deltaTime)
	{
		Time.deltaTime = deltaTime;
		Time.time += deltaTime;
		MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
		foreach (MonoBehaviour behaviour in behaviours.Where(b => started.Add(b)))
		{
			Send(behaviour, "Start");
		}
		Collider[] colliders = Object.FindObjectsOfType<Collider>();
		HashSet<(Collider, Collider)> now = new();
		foreach (Collider a in colliders)
		{
			foreach (Collider b in colliders)
			{
				// Trigger messages are sent here without any Rigidbody, whereas Unity requires one
				// on at least one of the two objects.
				if (a != b && (a.isTrigger || b.isTrigger) && a.Overlaps(b))
				{
					now.Add((a, b));
					Message(a, touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter", b);
				}
			}
		}
		foreach ((Collider a, Collider b) in touching.Except(now))
		{
			Message(a, "OnTriggerExit", b);
		}
		touching = now;
		foreach (MonoBehaviour behaviour in behaviours.Where(b => b != null))
		{
			Send(behaviour, "Update");
		}
		foreach (var due in invokes.FindAll(i => i.time <= Time.time))
		{
			if (invokes.Remove(due) && due.behaviour != null)
			{
				Send(due.behaviour, due.method);
			}
		}
	}

	public static void DrawGizmos()
	{
		Gizmos.Drawn.Clear();
		foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
		{
			Send(behaviour, "OnDrawGizmos");
		}
	}

	public static void NewScene()
	{
		objects.Clear();
		invokes.Clear();
		started.Clear();
		touching.Clear();
		Gizmos.Drawn.Clear();
		Time.time = 0f;
	}

	private static void Message(Collider target, string method, Collider other)
	{
		foreach (MonoBehaviour behaviour in target.gameObject.components.OfType<MonoBehaviour>().ToArray())
		{
			Send(behaviour, method, other);
		}
	}

	private static void Send(MonoBehaviour behaviour, string method, params object[] args)
	{
		behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, args);
	}
}
