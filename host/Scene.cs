using System;
using System.Collections.Generic;
using JalroVio;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the "Game" scene: the objects and references a scene file would hold. Art is blank
/// placeholders named after their role; clips have a length.
/// </summary>
public static partial class GameScene
{
	public static bool demo, contest;

	// What more than one part of the scene points at.
	static GameObject gameContainer, canvas;
	static GameProgress progress;
	static Player player;
	static GUIManager gui;
	static SimulatedPlatform simulation;
	static MusicManager music;
	static AudioMixer mixer;
	static Camera gameCamera;
	static readonly LevelScreen[] startRooms = new LevelScreen[3];

	/// <summary>Registers the builder for "Game", as the host and the tests do.</summary>
	public static void Register(bool demoBuild = false, bool contestBuild = false)
	{
		demo = demoBuild;
		contest = contestBuild;
		Engine.RegisterScene("Game", Build);
	}

	static void Build()
	{
		rooms.Clear();
		new GameObject("AchievementsManager").AddComponent<AchievementsManager>();
		mixer ??= new AudioMixer { name = "Master" };
		gameContainer = Obj("Game");
		canvas = Ui("Canvas", null);
		BuildWorld();
		BuildGui();
		BuildEnemies();
		BuildCollectibles();
		BuildDevices();
		BuildEndings();
		BuildSelection();
		BuildExtras();
	}

	// The parts of the scene, each built in its own file.
	static partial void BuildEnemies();
	static partial void BuildCollectibles();
	static partial void BuildDevices();
	static partial void BuildEndings();
	static partial void BuildExtras();

	// Placeholders and plain objects.
	static Sprite Art(string name) { return new Sprite { name = name }; }
	static AudioClip Clip(string name, float length = 1f) { return new AudioClip { name = name, length = length }; }
	static Material Mat(string name) { return new Material((Shader) null) { name = name }; }

	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		go.SetActive(active);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>A UI element: its transform is a RectTransform.</summary>
	static GameObject Ui(string name, Transform parent, bool active = true)
	{
		var go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	static Text Label(string name, Transform parent, string text = "", bool active = true)
	{
		Text t = Add<Text>(Ui(name, parent, active));
		t.text = text;
		return t;
	}

	static Image Picture(string name, Transform parent, bool active = true)
	{
		Image i = Add<Image>(Ui(name, parent, active));
		i.sprite = Art(name);
		i.material = Mat(name);
		return i;
	}

	static AudioSource Sound(GameObject go, AudioClip clip = null)
	{
		AudioSource s = Add<AudioSource>(go);
		s.clip = clip;
		return s;
	}

	static SpriteRenderer Drawn(GameObject go)
	{
		SpriteRenderer r = Add<SpriteRenderer>(go);
		r.sprite = Art(go.name);
		r.sharedMaterial = Mat(go.name);
		return r;
	}

	static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false)
	{
		BoxCollider2D c = Add<BoxCollider2D>(go);
		c.size = new Vector2(w, h);
		c.isTrigger = trigger;
		return c;
	}

	/// <summary>An animator with the transitions its controller holds, from any state: parameter value → state.</summary>
	static Animator Anim(GameObject go, params (string parameter, object value, string state)[] transitions)
	{
		Animator a = Add<Animator>(go);
		foreach (var t in transitions) a.transitions.Add((null, t.parameter, t.value, t.state));
		return a;
	}

	/// <summary>A menu button whose action calls the method it names.</summary>
	static CustomButton Button(string name, Transform parent, string text, Action action = null)
	{
		GameObject go = Ui(name, parent);
		Add<Image>(go);
		CustomButton b = Add<CustomButton>(go);
		b.normalSprite = Art(name + " normal");
		b.pressedSprite = Art(name + " pressed");
		b.highlightedSprite = Art(name + " highlighted");
		b.text = Label(name + "Text", go.transform, text).gameObject;
		b.textPressedOffset = new Vector3(0, -1, 0);
		b.navigation = new CustomButton.CustomNavigation();
		b.action = new UnityEvent();
		if (action != null) b.action.AddListener(action);
		return b;
	}

	/// <summary>Links buttons in a row (left/right) or a column (up/down).</summary>
	static void Link(bool row, params CustomButton[] buttons)
	{
		for (int i = 0; i + 1 < buttons.Length; i++)
		{
			if (row)
			{
				buttons[i].navigation.selectOnRight = buttons[i + 1];
				buttons[i + 1].navigation.selectOnLeft = buttons[i];
			}
			else
			{
				buttons[i].navigation.selectOnDown = buttons[i + 1];
				buttons[i + 1].navigation.selectOnUp = buttons[i];
			}
		}
	}

	static GameObject Prefab(GameObject go)
	{
		Engine.MarkPrefab(go);
		return go;
	}
}
