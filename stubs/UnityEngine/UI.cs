// Stand-in of the Unity engine: UI text and images, and events. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	/// <summary>
	/// UI state is plain fields; UnityEvent calls a copy of its listener list.
	/// </summary>
	public class Graphic : Behaviour
	{
		public Color color = new Color(1, 1, 1, 1);
		public Material material;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public enum Type { Simple, Filled = 3 }
		public enum FillMethod { Horizontal, Vertical }
		public Sprite sprite;
		public Type type;
		public FillMethod fillMethod;
		public float fillAmount = 1f;
		public int fillOrigin;
	}
}

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		readonly List<Action> calls = new List<Action>();
		public void AddListener(Action call) { calls.Add(call); }
		public void Invoke() { foreach (Action call in calls.ToArray()) call(); }
	}
}
