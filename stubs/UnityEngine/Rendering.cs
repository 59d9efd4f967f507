// Stand-in of the Unity engine: renderers, sprites, materials, shaders, cameras, particles and attributes. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Renderers, materials and cameras are plain state. Reading a renderer's material makes its
	/// own copy once, and visibility checks the object's position against each enabled camera's
	/// orthographic view.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponentAttribute : Attribute { public RequireComponentAttribute(Type type) { } }

	public enum HideFlags { None = 0, DontSave = 52 }

	public class Sprite : Object { }
	public class Texture : Object { }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		/// <summary>The host names the shaders the build holds.</summary>
		public static void Register(string name) { shaders[name] = new Shader { name = name }; }
		public static Shader Find(string name) { return shaders.TryGetValue(name, out Shader s) ? s : null; }
		public static int PropertyToID(string name) { return name.GetHashCode(); }
	}

	public class Material : Object
	{
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		public Shader shader;
		public HideFlags hideFlags;
		public Vector2 mainTextureScale = new Vector2(1, 1), mainTextureOffset;
		public Material(Shader shader) { this.shader = shader; name = shader?.name; }
		public Material(Material source) { shader = source.shader; name = source.name; floats = new Dictionary<int, float>(source.floats); colors = new Dictionary<string, Color>(source.colors); mainTextureScale = source.mainTextureScale; mainTextureOffset = source.mainTextureOffset; }
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string name, Color value) { colors[name] = value; }
		public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : new Color(1, 1, 1, 1); }
		public void SetFloat(int id, float value) { floats[id] = value; }
		public float GetFloat(int id) { return floats.TryGetValue(id, out float v) ? v : 0; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		[NonSerialized] Material instance;
		public Material sharedMaterial;
		/// <summary>Reading it gives the renderer its own copy, as in the engine.</summary>
		public Material material
		{
			get { return instance ?? (instance = sharedMaterial == null ? null : new Material(sharedMaterial)); }
			set { sharedMaterial = value; instance = null; }
		}

		/// <summary>True while enabled, active, and inside the view of an enabled camera.</summary>
		public bool isVisible
		{
			get
			{
				if (!enabled || !gameObject.activeInHierarchy) return false;
				Vector3 p = transform.position;
				return Object.FindObjectsOfType<Camera>().Where(c => c.enabled).Any(c =>
				{
					Vector3 cp = c.transform.position;
					float h = c.orthographicSize, w = h * Screen.width / Screen.height;
					return Math.Abs(p.x - cp.x) <= w && Math.Abs(p.y - cp.y) <= h;
				});
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
		public bool flipX, flipY;
		public Vector2 size;
	}

	public enum CameraClearFlags { SolidColor = 2, Depth = 3 }

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Color backgroundColor;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
	}

	public class Canvas : Behaviour { }

	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		/// <summary>
		/// Both arguments are ignored, so child systems keep playing, unlike Unity, which stops
		/// them too when withChildren is true.
		/// </summary>
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { isPlaying = false; }
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		/// <summary>Linear between the keys, held flat outside them.</summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			return keys[keys.Length - 1].value;
		}
	}
}

namespace UnityEngine.Rendering
{
	public static class SplashScreen
	{
		/// <summary>
		/// Always true here, while in Unity it is false as long as the splash screen is shown.
		/// </summary>
		public static bool isFinished { get { return true; } }
	}
}
