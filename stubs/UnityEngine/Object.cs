// Stand-in of the Unity engine: objects, game objects, components, behaviours and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal double destroyAt = -1;
		[NonSerialized] private string objectName;
		[NonSerialized] static int created;
		[NonSerialized] internal readonly int id = ++created;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object other) { return other is Object o ? this == o : base.Equals(other); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public static T Instantiate<T>(T original) where T : Object { return (T) Cloner.Clone(original, null, null); }
		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		/// <summary>
		/// The rotation argument of this overload and of the one with a parent is ignored here,
		/// while Unity gives the clone that rotation.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T) Cloner.Clone(original, position, null); }
		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace = false) where T : Object { return (T) Cloner.Clone(original, null, parent, instantiateInWorldSpace); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T) Cloner.Clone(original, position, parent); }

		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj is null || obj.destroyed) return;
			double at = Time.scaledClock + t;
			obj.destroyAt = obj.destroyAt < 0 ? at : Math.Min(obj.destroyAt, at);
			Engine.pendingDestroy.Add(obj);
		}
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// The root of any object is marked here, while Unity keeps only root objects and warns
			// when given a child.
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			// Only components are gathered, so asking for GameObject finds nothing here, while
			// Unity returns the active game objects.
			return Engine.LiveObjects().SelectMany(g => g.activeInHierarchy ? g.components.OfType<T>() : Enumerable.Empty<T>()).ToArray();
		}
		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		/// <summary>
		/// Gives the bare name, where Unity adds the type in parentheses.
		/// </summary>
		public override string ToString() { return name; }
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool active = true, isPrefab, keepOnLoad;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name = "New Game Object", params Type[] types)
		{
			this.name = name;
			AddInternal(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			Engine.objects.Add(this);
			foreach (Type t in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddInternal((Component) Activator.CreateInstance(t));
		}

		internal T AddInternal<T>(T c) where T : Component { c.go = this; components.Add(c); return c; }

		public Transform transform { get { return (Transform) components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return !destroyed && active && !isPrefab && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			Engine.ActivationChanged(this, was);
		}

		public bool CompareTag(string t) { return tag == t; }

		/// <summary>A UI component turns the object's transform into a RectTransform, in place.</summary>
		void UseRectTransform()
		{
			Transform old = transform;
			var rect = new RectTransform { go = this, localPosition = old.localPosition, localScale = old.localScale, localRotation = old.localRotation, parentTransform = old.parentTransform };
			rect.children.AddRange(old.children);
			foreach (Transform child in rect.children) child.parentTransform = rect;
			if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rect;
			components[0] = rect;
		}

		public T AddComponent<T>() where T : Component
		{
			if (typeof(UI.Graphic).IsAssignableFrom(typeof(T)) && !(transform is RectTransform)) UseRectTransform();
			T c = AddInternal(Activator.CreateInstance<T>());
			if (activeInHierarchy && !Engine.building) Engine.Activate(c);
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(transform, list, includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, List<T> list, bool includeInactive)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			list.AddRange(t.gameObject.components.OfType<T>());
			foreach (Transform c in t.children) Collect(c, list, includeInactive);
		}
		public T GetComponentInParent<T>()
		{
			// Inactive objects are searched too, unlike Unity's default, which skips components on
			// inactive game objects.
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public bool CompareTag(string t) { return go.tag == t; }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool awoken, started;
		private bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (go != null && go.activeInHierarchy && awoken) Engine.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.coroutines) if (c.owner == this && c.stack.Contains(routine)) c.done = true; }
		public void StopAllCoroutines() { foreach (var c in Engine.coroutines) if (c.owner == this) c.done = true; }
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		/// <summary>
		/// This is only the local rotation and it is never applied to positions, while Unity's
		/// rotation combines the parents' rotations.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

		/// <summary>
		/// Points are scaled and offset but not rotated, unlike Unity's TransformPoint.
		/// </summary>
		internal Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, d = p - position;
			return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
		}

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			bool was = gameObject.activeInHierarchy;
			Vector3 world = position;
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
			if (worldPositionStays) position = world;
			Engine.ActivationChanged(gameObject, was);
		}

		public void Translate(Vector3 translation) { position += translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
	}

	public struct Rect
	{
		public float width, height;
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }
		public Vector2 sizeDelta, anchorMin, anchorMax;
		/// <summary>
		/// Here anchoredPosition is just localPosition and rect is sizeDelta, whatever the anchors;
		/// in Unity both depend on anchors and pivot, and rect matches sizeDelta only when the
		/// anchors meet.
		/// </summary>
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Rect rect { get { return new Rect { width = sizeDelta.x, height = sizeDelta.y }; } }
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal) sizeDelta.x = size;
			else sizeDelta.y = size;
		}
	}
}
