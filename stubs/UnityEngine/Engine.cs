// Stand-in of the Unity engine: the player loop that the host drives (frames, messages, coroutines, destroys, scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static bool building;
		internal static string sceneToLoad;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static double fixedTime;

		/// <summary>Set by Application.Quit: the host ends its run.</summary>
		public static bool quitRequested;

		public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }
		public static void MarkPrefab(GameObject go) { go.isPrefab = true; }

		/// <summary>Destroys every object, kept ones too, and ends every coroutine: a fresh start.</summary>
		public static void Clear()
		{
			foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
			coroutines.Clear();
			pendingDestroy.Clear();
			sceneToLoad = null;
			quitRequested = false;
			fixedTime = 0;
		}

		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => !g.destroyed).ToList(); }

		/// <summary>Runs the builder registered for a scene; the scene's objects wake once it is built.</summary>
		public static void BuildScene(string name)
		{
			building = true;
			try { scenes[name](); }
			finally { building = false; }
			foreach (GameObject g in objects.ToList())
				foreach (Component c in g.components.ToList())
					if (g.activeInHierarchy && !(c is Behaviour b && b.awoken)) Activate(c);
		}

		/// <summary>One frame of 1/60 s of unscaled time.</summary>
		public static void Step()
		{
			Time.frameCount++;
			// Each frame here lasts exactly 1/60 s of unscaled time, so deltaTime is always 1/60
			// times timeScale, where Unity measures the real time that passed.
			Time.unscaledDeltaTime = 1f / 60f;
			Time.unscaledClock += Time.unscaledDeltaTime;
			float dt = Time.unscaledDeltaTime * Time.timeScale;
			Time.deltaTime = dt;
			Time.scaledClock += dt;
			Input.BeginFrame();
			foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
			{
				b.started = true;
				Send(b, "Start");
			}
			fixedTime += dt;
			while (fixedTime >= Time.fixedDeltaTime)
			{
				fixedTime -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Physics2D.Simulate(Time.fixedDeltaTime);
				Time.deltaTime = dt;
			}
			Broadcast("Update");
			RunCoroutines(false);
			foreach (GameObject g in LiveObjects().Where(g => g.activeInHierarchy))
			{
				foreach (Animator a in g.components.OfType<Animator>().Where(a => a.enabled).ToList()) a.Evaluate();
				foreach (AudioSource a in g.components.OfType<AudioSource>()) a.Advance(Time.unscaledDeltaTime);
			}
			Broadcast("LateUpdate");
			RunCoroutines(true);
			if (sceneToLoad != null)
			{
				string name = sceneToLoad;
				sceneToLoad = null;
				foreach (GameObject g in LiveObjects().Where(g => g.transform.parent == null && !g.keepOnLoad)) DestroyNow(g);
				BuildScene(name);
			}
			// After a scene load, so what the new scene's Awake destroys is gone before it is drawn.
			foreach (Object o in pendingDestroy.ToList().Where(o => o.destroyAt <= Time.scaledClock))
			{
				pendingDestroy.Remove(o);
				DestroyNow(o);
			}
		}

		static List<MonoBehaviour> Behaviours()
		{
			return LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled && b.awoken).ToList();
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour b in Behaviours())
				if (b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Send(b, message);
		}

		internal static MethodInfo Find(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			return methods[(type, name)] = m;
		}

		/// <summary>Calls a message on a script, the way the engine does: private or inherited, errors logged.</summary>
		internal static void Send(Component c, string message, object arg = null)
		{
			if (!(c is MonoBehaviour b) || b.destroyed) return;
			MethodInfo m = Find(b.GetType(), message, arg == null ? 0 : 1);
			if (m == null) return;
			try
			{
				object result = m.Invoke(b, arg == null ? null : new[] { arg });
				if (result is IEnumerator routine) b.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal static void Activate(Component c)
		{
			if (!(c is Behaviour b)) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake");
			}
			if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Send(b, "OnEnable");
		}

		static IEnumerable<GameObject> Tree(GameObject g)
		{
			yield return g;
			foreach (Transform t in g.transform.children.ToList())
				foreach (GameObject d in Tree(t.gameObject)) yield return d;
		}


		internal static void ActivationChanged(GameObject go, bool was)
		{
			if (building || was == go.activeInHierarchy) return;
			if (!was)
				foreach (GameObject g in Tree(go).Where(g => g.activeInHierarchy).ToList())
					foreach (Component c in g.components.ToList()) Activate(c);
			else
				foreach (GameObject g in Tree(go).Where(g => g.active).ToList()) Deactivate(g);
		}

		static void Deactivate(GameObject g)
		{
			foreach (Behaviour b in g.components.OfType<Behaviour>().Where(b => b.awoken && b.enabled).ToList()) Send(b, "OnDisable");
			foreach (Coroutine c in coroutines.Where(c => c.owner.go == g)) c.done = true;
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (GameObject g in Tree(go).Reverse().ToList())
				{
					if (g.activeInHierarchy) Deactivate(g);
					foreach (Behaviour b in g.components.OfType<Behaviour>().Where(b => b.awoken)) Send(b, "OnDestroy");
					foreach (Component c in g.components) c.destroyed = true;
					foreach (Coroutine c in coroutines.Where(c => c.owner.go == g)) c.done = true;
					g.destroyed = true;
					objects.Remove(g);
				}
				go.transform.parentTransform?.children.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				if (c is Behaviour b && b.awoken)
				{
					if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnDisable");
					Send(b, "OnDestroy");
				}
				c.destroyed = true;
				c.go.components.Remove(c);
				foreach (Coroutine co in coroutines.Where(co => co.owner == c)) co.done = true;
			}
			else obj.destroyed = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
					c.stack.Clear();
				}
				if (!more)
				{
					if (c.stack.Count > 0) c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				c.waitFor = current;
				c.frame = Time.frameCount;
				if (current is WaitForSeconds w) c.waitUntil = Time.scaledClock + w.seconds;
				if (current is WaitForSecondsRealtime r) c.waitUntil = Time.unscaledClock + r.waitTime;
				return;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (!c.done && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)) c.done = true;
				if (c.done)
				{
					coroutines.Remove(c);
					continue;
				}
				object w = c.waitFor;
				bool ready = c.frame < Time.frameCount && (endOfFrame ? w is WaitForEndOfFrame :
					w is WaitForEndOfFrame ? false :
					w is WaitForSeconds ? Time.scaledClock >= c.waitUntil :
					w is WaitForSecondsRealtime ? Time.unscaledClock >= c.waitUntil :
					w is Coroutine other ? other.done : true);
				if (endOfFrame && w is WaitForEndOfFrame) ready = true;
				if (ready) Advance(c);
			}
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object waitFor;
		internal double waitUntil;
		internal int frame;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForSecondsRealtime : YieldInstruction
	{
		public float waitTime;
		public WaitForSecondsRealtime(float time) { waitTime = time; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>Copies a hierarchy the way Instantiate does: serialized fields copied, references inside it pointed at the copies.</summary>
	static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Transform parent, bool worldPositionStays = false)
		{
			GameObject source = original as GameObject ?? ((Component) original).gameObject;
			var map = new Dictionary<Object, Object>();
			bool wasBuilding = Engine.building;
			Engine.building = true;
			GameObject copy;
			try
			{
				copy = CloneTree(source, map);
				copy.name = source.name + "(Clone)";
				foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields(pair.Key, pair.Value, map);
				if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
				if (position.HasValue) copy.transform.position = position.Value;
			}
			finally { Engine.building = wasBuilding; }
			if (!wasBuilding && copy.activeInHierarchy) Engine.ActivationChanged(copy, false);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var g = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
			g.tag = source.tag;
			g.layer = source.layer;
			g.active = source.active;
			map[source] = g;
			map[source.transform] = g.transform;
			foreach (Component c in source.components.Skip(1)) map[c] = g.AddInternal((Component) Activator.CreateInstance(c.GetType()));
			foreach (Transform child in source.transform.children) CloneTree(child.gameObject, map).transform.SetParent(g.transform, false);
			return g;
		}

		static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
		{
			Assembly engine = typeof(Object).Assembly;
			for (Type t = source.GetType(); t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					// A public or [SerializeField] field is copied here whatever its type, while
					// Unity's Instantiate copies only fields of types it can serialize.
					if (t.Assembly != engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(target, Map(f.GetValue(source), map));
				}
		}

		static object Map(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
			if (value is Array array)
			{
				var result = (Array) array.Clone();
				for (int i = 0; i < array.Length; i++) result.SetValue(Map(array.GetValue(i), map), i);
				return result;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				var result = (IList) Activator.CreateInstance(value.GetType());
				foreach (object item in list) result.Add(Map(item, map));
				return result;
			}
			// A dictionary is copied entry by entry with its values remapped; Unity does not
			// serialize dictionaries, so its clone keeps whatever the field initializer made.
			if (value is IDictionary dict)
			{
				var result = (IDictionary) Activator.CreateInstance(value.GetType());
				foreach (DictionaryEntry e in dict) result[e.Key] = Map(e.Value, map);
				return result;
			}
			return value;
		}
	}
}
