using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the host does, with its own data folder, and drives it by input.</summary>
static class Game
{
	public static string Data;

	static Dictionary<FieldInfo, object> freshStatics;

	/// <summary>The game's static fields as a new process has them, kept from before the first run.</summary>
	static void FreshStatics()
	{
		IEnumerable<FieldInfo> fields = typeof(GameProgress).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => !f.IsLiteral && !f.IsInitOnly);
		freshStatics ??= fields.ToDictionary(f => f, f => Copy(f.GetValue(null)));
		foreach (var pair in freshStatics) pair.Key.SetValue(null, Copy(pair.Value));
		SocialPlatformManager.ActivePlatform.ResetAllStatsAndAchievements();
	}

	static object Copy(object value)
	{
		return value is Array a ? a.Clone() : value is System.Collections.ICollection ? Activator.CreateInstance(value.GetType(), value) : value;
	}

	public static void Start(string data = null, bool demo = false, bool contest = false)
	{
		Engine.Clear();
		FreshStatics();
		Time.timeScale = 1;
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
	public static T Named<T>(string name) where T : Component { return UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name); }

	/// <summary>Puts the player on an object, as walking into it would, and lets the physics touch it.</summary>
	public static void Touch(Component target, int frames = 3)
	{
		Find<Player>().transform.position = target.transform.position;
		Frames(frames);
	}

	/// <summary>A whole run of the host in its own process, on typed commands: what it printed.</summary>
	public static string RunHost(string data, string commands)
	{
		var start = new System.Diagnostics.ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
		start.ArgumentList.Add(typeof(Program).Assembly.Location);
		start.ArgumentList.Add("--data");
		start.ArgumentList.Add(data);
		using var host = System.Diagnostics.Process.Start(start);
		host.StandardInput.Write(commands.Replace(";", "\n"));
		host.StandardInput.Close();
		string output = host.StandardOutput.ReadToEnd();
		host.WaitForExit();
		return output;
	}

	/// <summary>Host commands from the intro into the game in mode 0, 1 or 2 (as ToGame does).</summary>
	public static string ToGameCommands(int mode = 0)
	{
		string moves = "";
		for (int i = 0; i < mode; i++) moves += "hold Horizontal+ 1;wait 25;";
		return "wait 60;press Submit;wait 90;press Submit;wait 150;press Submit;wait 25;" + moves + "press Submit;wait 90;press Submit;wait 10;";
	}

	/// <summary>From the intro through the platform and the logo to the game-mode buttons.</summary>
	public static void ToModes()
	{
		Frames(60);
		Press("Submit");
		Frames(90);
		Press("Submit");
		Frames(150);
		Press("Submit");
		Frames(25);
	}

	/// <summary>From the intro through the platform, mode (0 Original, 1 Neo, 2 Morpheus) and intro text into the game.</summary>
	public static void ToGame(int mode = 0, bool start = true)
	{
		if (start) Start();
		ToModes();
		Menu("Horizontal", mode, 25);
		Press("Submit");
		Frames(90);
		Press("Submit");
		Frames(10);
	}

	/// <summary>Opens the pause menu and submits its item (0 Continue, 1 Options, 2 Restart, 3 Exit), then waits.</summary>
	public static void PauseMenu(int item, int wait = 20)
	{
		Press("Pause");
		Frames(40);
		Menu("Vertical-", item);
		Press("Submit");
		Frames(wait);
	}

	/// <summary>A menu move: the input for one frame, then the menu's wait before it takes the next.</summary>
	public static void Menu(string input, int times = 1, int wait = 20)
	{
		for (int i = 0; i < times; i++)
		{
			Hold(input, 1);
			Frames(wait);
		}
	}
}
