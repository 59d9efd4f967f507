// Stand-in of the Unity engine: time, input, logging, application, screen and scene loading.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Time and input are static state that the host sets; input is copied at the start of each
	/// frame, so down and up compare this frame with the last.
	/// </summary>
	public static class Time
	{
		internal static double scaledClock, unscaledClock;
		public static float deltaTime, unscaledDeltaTime;
		public static float time { get { return (float) scaledClock; } }
		public static float unscaledTime { get { return (float) unscaledClock; } }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount;
	}

	public enum KeyCode
	{
		Backspace = 8, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55,
		UpArrow = 273, DownArrow = 274, LeftAlt = 308
	}

	/// <summary>Buttons, axes and keys as the host holds them; down and up are the edges of this frame.</summary>
	public static class Input
	{
		static readonly Dictionary<string, float> fed = new Dictionary<string, float>();
		static Dictionary<string, float> now = new Dictionary<string, float>(), before = new Dictionary<string, float>();
		static bool reset;

		/// <summary>The host holds a button, axis ("Horizontal" = -1..1) or key ("LeftAlt") until it sets 0.</summary>
		public static void Set(string name, float value)
		{
			if (value == 0) fed.Remove(name);
			else fed[name] = value;
		}

		internal static void BeginFrame()
		{
			before = now;
			now = new Dictionary<string, float>(fed);
			reset = false;
		}

		static bool Held(Dictionary<string, float> state, string name) { return state.ContainsKey(name); }

		public static bool GetButton(string name) { return !reset && Held(now, name); }
		public static bool GetButtonDown(string name) { return !reset && Held(now, name) && !Held(before, name); }
		public static bool GetButtonUp(string name) { return !reset && !Held(now, name) && Held(before, name); }
		/// <summary>
		/// Returns the held value at once, with no smoothing, unlike Unity, which eases keyboard
		/// axes toward it.
		/// </summary>
		public static float GetAxis(string name) { return reset ? 0 : now.TryGetValue(name, out float v) ? v : 0; }
		public static bool GetKey(KeyCode key) { return GetButton(key.ToString()); }
		public static bool GetKeyUp(KeyCode key) { return GetButtonUp(key.ToString()); }
		public static void ResetInputAxes() { reset = true; }
	}

	public enum LogType { Error, Warning, Log, Exception }

	public static class Debug
	{
		static void Write(object message, LogType type) { Application.Log(message?.ToString() ?? "Null", type); }
		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }
		public static void LogException(Exception exception) { Write(exception, LogType.Exception); }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		/// <summary>
		/// The stack trace is always empty here; Unity passes one for exceptions.
		/// </summary>
		internal static void Log(string message, LogType type) { logMessageReceived?.Invoke(message, "", type); }

		/// <summary>The host's --data folder.</summary>
		public static string persistentDataPath { get; set; } = ".";
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate = -1;
		public static void Quit() { Engine.quitRequested = true; }
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static class Cursor
	{
		public static bool visible = true;
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public static class SceneManager
	{
		/// <summary>Loads at the end of the frame: every object not kept is destroyed and the registered builder runs.</summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Engine.sceneToLoad = sceneName; }
	}
}
