// Stand-in of the Unity engine: audio clips, sources and mixers. No sound is made; play time advances.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;
		float level = 1f;
		/// <summary>Kept within 0..1, as the engine clamps it.</summary>
		public float volume { get { return level; } set { level = Mathf.Clamp01(value); } }
		public bool loop, playOnAwake = true;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		[NonSerialized] float playTime;
		[NonSerialized] bool playing;

		public bool isPlaying { get { return playing; } }
		/// <summary>Seconds into the clip.</summary>
		public float time { get { return playTime; } set { playTime = value; } }
		/// <summary>The clip last started by Play or PlayOneShot, for the host to name.</summary>
		public AudioClip lastPlayed { get; private set; }

		public void Play()
		{
			playing = clip != null;
			playTime = 0;
			lastPlayed = clip;
		}
		public void Stop() { playing = false; playTime = 0; }
		public void Pause() { playing = false; }
		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) { lastPlayed = oneShot; }

		internal void Advance(float dt)
		{
			if (!playing || !enabled) return;
			playTime += dt * Math.Abs(pitch);
			if (playTime < clip.length) return;
			if (loop && clip.length > 0) playTime %= clip.length;
			else Stop();
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }

	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();
		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
	}
}
