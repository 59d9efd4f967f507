using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the host does, with its own data folder, and drives it by input.</summary>
static class Game
{
	public static string Data;

	public static void Start(string data = null, bool demo = false, bool contest = false)
	{
		Engine.Clear();
		Time.timeScale = 1;
		GUIManager.guiShown = false;
		PlatformSelection.showSelection = true;
		PlatformSelection.straightToSelection = false;
		PlatformSelection.reloadingCheckpoint = false;
		Data = data ?? Directory.CreateTempSubdirectory("game").FullName;
		Application.persistentDataPath = Data;
		Screen.width = 1200;
		Screen.height = 800;
		GameScene.Register(demo, contest);
		Engine.BuildScene("Game");
	}

	public static void Frames(int n) { Program.Frames(n); }
	public static void Hold(string name, int frames) { Program.Hold(name, frames); }
	public static void Press(string name) { Program.Hold(name, 1); Program.Frames(1); }
	public static string Text(string name) { return Program.Texts().TryGetValue(name, out string t) ? t : null; }
	public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	/// <summary>From the intro through the platform, mode (0 Original, 1 Neo, 2 Morpheus) and intro text into the game.</summary>
	public static void ToGame(int mode = 0, bool start = true)
	{
		if (start) Start();
		Frames(60);
		Press("Submit");
		Frames(90);
		Press("Submit");
		Frames(150);
		Press("Submit");
		Frames(25);
		for (int i = 0; i < mode; i++)
		{
			Hold("Horizontal", 1);
			Frames(25);
		}
		Press("Submit");
		Frames(90);
		Press("Submit");
		Frames(10);
	}
}
