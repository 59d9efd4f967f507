/*
 * Drives the game without a window, taking a script of commands from standard input. Main reads a
 * data directory from the arguments, stores persistent data there, fixes the screen size, hooks
 * the log and builds the "Game" scene, then reads one command per line. Each command steps frames
 * through Frames, which calls Listen after every engine step to note music changes. Report then
 * prints and clears the gathered log and music lines, volume changes, and the on-screen texts that
 * appeared, changed or vanished since the last report. Look prints a fuller snapshot on demand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds the "Game" scene, runs its frames and takes commands from standard input,
/// printing what the game logged and what changed on screen after each one.
/// </summary>
public static class Program
{
	/// <summary>
	/// Filled by the log hook in Main and emptied by Report, so each report shows only messages
	/// since the one before.
	/// </summary>
	static readonly List<string> logged = new List<string>();
	/// <summary>
	/// Texts seen at the previous report; Report compares against it, then replaces it with the new
	/// set.
	/// </summary>
	static Dictionary<string, string> shown = new Dictionary<string, string>();
	/// <summary>The clip each music source is heard playing (noted every frame) and its volume at the last report.</summary>
	static readonly Dictionary<string, string> musicClips = new Dictionary<string, string>(), musicVolumes = new Dictionary<string, string>();
	/// <summary>
	/// Music change lines gathered by Listen between reports.
	/// </summary>
	static readonly List<string> music = new List<string>();
	/// <summary>
	/// Frames calls Listen only once this is set, which Main does after building the scene and
	/// before the first report.
	/// </summary>
	static bool listening;

	public static int Main(string[] args)
	{
		string data = null;
		for (int i = 0; i < args.Length; i++)
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
		if (data == null)
		{
			Console.Error.WriteLine("usage: Host --data DIR [--demo] [--contest]");
			// Exit code 2 for bad usage; a normal end returns 0.
			return 2;
		}
		Directory.CreateDirectory(data);
		Application.persistentDataPath = Path.GetFullPath(data);
		Screen.width = 1200;
		Screen.height = 800;
		// Plain messages print bare; other kinds get their LogType name as a prefix, such as
		// "Warning: ...".
		Application.logMessageReceived += (message, stack, type) => logged.Add((type == LogType.Log ? "" : type + ": ") + message);
		GameScene.Register(args.Contains("--demo"), args.Contains("--contest"));
		Engine.BuildScene("Game");
		listening = true;
		Report();
		string line;
		// Ends when the game asks to quit, when input runs out, or when Run returns false for
		// "quit".
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with '#' are skipped without echo or report.
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			if (!Run(words)) break;
			Report();
		}
		Console.WriteLine(Engine.quitRequested ? "The game quit." : "End of input.");
		return 0;
	}

	/// <summary>
	/// A missing or non-numeric count gives 1: "wait" and "wait x" step one frame, "wait 30" steps
	/// thirty.
	/// </summary>
	static int Count(string[] words, int index) { return words.Length > index && int.TryParse(words[index], out int n) ? n : 1; }

	static bool Run(string[] words)
	{
		switch (words[0])
		{
			case "wait":
				Frames(Count(words, 1));
				break;
			case "hold":
				Hold(words[1], Count(words, 2));
				break;
			// Holds for one frame, then runs one more frame with everything released, so the game
			// also sees the release.
			case "press":
			case "key":
				Hold(words[1], 1);
				Frames(1);
				break;
			case "look":
				Look();
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("Commands: wait N, hold NAME N, press NAME, key KEY[+KEY], look, quit");
				break;
		}
		return true;
	}

	/// <summary>Holds buttons, keys or signed axes ("Horizontal+") joined by '+' for some frames.</summary>
	public static void Hold(string names, int frames)
	{
		var held = new List<string>();
		foreach (string part in names.Split('+', StringSplitOptions.RemoveEmptyEntries))
		{
			// A trailing '-' means the negative direction: "Horizontal-" sets Horizontal to -1,
			// while "Jump" sets Jump to 1. The name is kept without the sign so it can be reset to
			// 0 afterwards.
			held.Add(part.TrimEnd('-'));
			Input.Set(part.TrimEnd('-'), part.EndsWith("-") ? -1 : 1);
		}
		Frames(frames);
		foreach (string name in held) Input.Set(name, 0);
	}

	public static void Frames(int n)
	{
		// Stops early if the game quits partway through.
		for (int i = 0; i < n && !Engine.quitRequested; i++)
		{
			Engine.Step();
			if (listening) Listen();
		}
	}

	/// <summary>The game's music and the selection screen's: each plays on two sources that cross-fade; the louder one is heard.</summary>
	static IEnumerable<(string name, AudioSource heard)> MusicSources()
	{
		// A missing manager or selection screen is skipped; an inactive object yields a null
		// source, which counts as silent.
		foreach (GameObject go in new[] { MusicManager.Instance?.gameObject, PlatformSelection.instance?.selectionMusic.gameObject })
			if (go != null)
				yield return (go.name, go.activeInHierarchy ? go.GetComponents<AudioSource>().Where(a => a.isPlaying && a.enabled && a.volume > 0)
					.OrderByDescending(a => a.volume).FirstOrDefault() : null);
	}

	/// <summary>Notes the clip each music source is heard playing, at the time it changes.</summary>
	static void Listen()
	{
		foreach (var (name, heard) in MusicSources())
		{
			string clip = heard?.lastPlayed?.name;
			// A tracked source is skipped while its clip is unchanged; an untracked one is skipped
			// while silent, so it first appears when it starts playing.
			if (musicClips.TryGetValue(name, out string old) ? old == clip : clip == null) continue;
			musicClips[name] = clip;
			music.Add(name + (clip == null ? " is silent" : " plays " + clip) + " at " + Time.unscaledTime.ToString("0.00") + " s");
		}
	}

	/// <summary>The active texts on screen, by object name.</summary>
	public static Dictionary<string, string> Texts()
	{
		var texts = new Dictionary<string, string>();
		foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
			if (t.enabled && t.color.a > 0 && !string.IsNullOrEmpty(t.text)) texts[t.name] = t.text.Replace("\n", " | ");
		return texts;
	}

	static void Report()
	{
		foreach (string line in logged) Console.WriteLine("  log: " + line);
		logged.Clear();
		foreach (string line in music) Console.WriteLine("  music: " + line);
		music.Clear();
		foreach (var (name, heard) in MusicSources())
		{
			string volume = heard == null ? "0.0" : heard.volume.ToString("0.0");
			// Volumes are compared as one-decimal strings, so a change from 0.52 to 0.48 (both
			// "0.5") prints nothing.
			if (musicVolumes.TryGetValue(name, out string old) ? old == volume : heard == null) continue;
			musicVolumes[name] = volume;
			Console.WriteLine("  music: " + name + " volume " + volume);
		}
		Dictionary<string, string> now = Texts();
		// New or changed texts print as "shows"; names that are no longer present print as
		// "hides".
		foreach (var pair in now.Where(p => !shown.TryGetValue(p.Key, out string old) || old != p.Value))
			Console.WriteLine("  shows " + pair.Key + ": " + pair.Value);
		foreach (string gone in shown.Keys.Where(k => !now.ContainsKey(k)))
			Console.WriteLine("  hides " + gone);
		shown = now;
	}

	static void Look()
	{
		Console.WriteLine("  screen texts:");
		foreach (var pair in Texts().OrderBy(p => p.Key)) Console.WriteLine("    " + pair.Key + ": " + pair.Value);
		Player player = UnityEngine.Object.FindObjectOfType<Player>();
		if (player != null)
		{
			Console.WriteLine("  player at " + player.transform.position + (player.isDying ? " (dying)" : "") + ", lives " + player.CurrentLives + "/" + player.MaxLives);
			Console.WriteLine("  player faces " + (player.GetComponent<SpriteRenderer>().flipX ? "left" : "right") + ", animation " + player.GetComponent<Animator>().state + ", last sound " + player.GetComponent<AudioSource>().lastPlayed?.name);
		}
		// The enemies, hazards and arrows in view.
		foreach (Component c in UnityEngine.Object.FindObjectsOfType<Damager>().Concat<Component>(UnityEngine.Object.FindObjectsOfType<Arrow>()).Where(c => c.GetComponent<Renderer>().isVisible))
			Console.WriteLine("  " + c.name + " at " + c.transform.position + (c is Damager d && d.isDead ? " (dead)" : "") + (c.GetComponent<Collider2D>().enabled ? "" : " (harmless)"));
		CameraFollow camera = UnityEngine.Object.FindObjectOfType<CameraFollow>();
		// Position divided by the screen size and rounded gives the screen index: for example, x
		// at 2.4 screen widths reports screen 2.
		if (camera != null)
			Console.WriteLine("  camera on screen " + Mathf.RoundToInt(camera.transform.position.x / GameScene.ScreenW) + "," + Mathf.RoundToInt(camera.transform.position.y / GameScene.ScreenH) + " " + camera.transform.position);
		SimulatedPlatform display = UnityEngine.Object.FindObjectOfType<SimulatedPlatform>();
		if (display != null)
		{
			// The selected platform's enum value indexes platformCameras.
			Camera platformCamera = display.platformCameras[(int) display.selectedPlatform];
			Console.WriteLine("  platform " + display.selectedPlatform + ": display " + display.display.GetComponent<Renderer>().sharedMaterial.name
				+ ", background " + display.GetComponent<Camera>().backgroundColor + ", interlace " + (display.interlaceCamera.activeSelf ? "on" : "off")
				+ ", camera size " + platformCamera.orthographicSize.ToString("0.0") + " at " + platformCamera.transform.localPosition);
		}
		Console.WriteLine("  time scale " + Time.timeScale);
	}
}
