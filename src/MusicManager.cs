/*
 * Plays background music from a shuffled list of songs, each made of tagged loops, using two
 * AudioSources: one audible and one kept in step so a new loop can be swapped in at the same
 * playback position. Start waits for currentTags, shuffles the songs and starts one. UpdateMusic
 * then runs until a fade stops it, counting loop repeats, picking the next tag from currentTags
 * and crossfading near the end of each pass. Once the song's length has elapsed, it fades to the
 * next song. Tags from Boss1 onward are forced: other scripts set currentTags and call
 * ForceFadeOutSong to restart the current song on them, or FadeOutMusic to stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoBehaviour {

	/// <summary>
	/// Order matters: IsForcedTag treats every value from Boss1 onward as forced, so moving or
	/// inserting members changes which tags are forced.
	/// </summary>
	public enum MusicTag
	{
		Start,
		Normal,
		Variation,
		Snakes,
		Scorpions,
		Spikes,
		Bats,
		Arrows,
		Platforms,
		Boss1,
		Boss2,
		Boss3,
		Secrets,
		Outro,
		Credits
	}

	[System.Serializable]
	public class Loop
	{
		public MusicTag tag;
		public AudioClip clip;
		/// <summary>
		/// Number of full passes of the clip before UpdateMusic picks a new tag; values of 1 or
		/// less give a single pass.
		/// </summary>
		public int loopRepeats = 1;
	}

	[System.Serializable]
	public class Song
	{
		/// <summary>
		/// Seconds of playback, counted in unscaled time by UpdateMusic, after which the song fades
		/// out at the end of the current pass.
		/// </summary>
		public float length;
		public Loop[] loops;
	}

	private static MusicManager instance;

	public bool isDemo;
	public Song[] songs;
	/// <summary>
	/// Tags the music may pick from; Start waits until this is non-empty, and other scripts replace
	/// it to steer the music.
	/// </summary>
	public MusicTag[] currentTags;

	public float songFadeInTime = 3.0f;
	public float songFadeOutTime = 5.0f;
	public float pauseBetweenSongsTime = 5.0f;

	/// <summary>
	/// Two sources used in turn; activeAudioSrc indexes the audible one and (activeAudioSrc + 1) %
	/// 2 the other.
	/// </summary>
	protected AudioSource[] audioSrcs;
	protected int activeAudioSrc;
	protected int currentSongIndex;
	protected float currentSongTime;
	protected MusicTag currentTag;
	protected MusicTag oldTag;
	protected int currentRepeats;

	protected int shuffleIndex;
	protected int[] shuffleList;

	protected bool fadingOut;

	public static MusicManager Instance
	{
		get
		{
			return instance;
		}
	}

	void Awake () 
	{
		// The last MusicManager to wake becomes the instance.
		instance = this;
	}

	IEnumerator Start () 
	{
		audioSrcs = new AudioSource[2];
		audioSrcs[0] = GetComponent<AudioSource>();
		audioSrcs[1] = gameObject.AddComponent<AudioSource>();
		audioSrcs[1].playOnAwake = false;
		audioSrcs[1].loop = true;
		// The added source copies the first one's mixer group so both go through the same output.
		audioSrcs[1].outputAudioMixerGroup = audioSrcs[0].outputAudioMixerGroup;

		if(isDemo)
		{
			// Demo builds keep only the first two configured songs.
			songs = new Song[] { songs[0], songs[1] };
		}

		while(currentTags == null || currentTags.Length == 0)
		{
			yield return null;
		}

		ShuffleSongs();
		// The first song starts at a random point of the shuffled order; later songs follow that
		// order cyclically from there.
		shuffleIndex = Random.Range(0, songs.Length);
		PlaySong(shuffleList[shuffleIndex]);

		StartCoroutine(UpdateMusic());
	}

	/// <summary>
	/// Fills shuffleList with a random permutation of song indices by drawing each remaining index
	/// once, so every song plays once per cycle through the list.
	/// </summary>
	protected void ShuffleSongs()
	{
		List<int> availableSongs = new List<int>();
		shuffleList = new int[songs.Length];

		for(int i = 0; i < songs.Length; i++)
		{
			availableSongs.Add(i);
		}

		int rndIndex;

		for(int i = 0; i < songs.Length; i++)
		{
			rndIndex = Random.Range(0, availableSongs.Count);
			shuffleList[i] = availableSongs[rndIndex];
			availableSongs.RemoveAt(rndIndex);
		}
	}

	/// <summary>
	/// Returns the first loop of the song with the given tag; if none matches, the last Normal loop
	/// seen, and null if the song has neither.
	/// </summary>
	protected Loop FindLoop(int songIndex, MusicTag tag)
	{
		Loop fallback = null;

		foreach(Loop loop in songs[songIndex].loops)
		{
			if(loop.tag == tag)
			{
				return loop;
			}
			else if(loop.tag == MusicTag.Normal)
			{
				fallback = loop;
			}
		}

		return fallback;
	}

	protected void PlaySong(int songIndex)
	{
		currentSongIndex = songIndex;
		currentSongTime = 0;

		currentTag = MusicTag.Start;
		oldTag = currentTag;
		currentRepeats = 1;

		activeAudioSrc = 0;

		// A forced first tag gives both sources the loop of a random current tag and skips the
		// Start intro; otherwise source 0 plays Start and the silent source 1 holds Normal ready.
		if(IsForcedTag(currentTags[0]))
		{
			currentTag = currentTags[Random.Range(0, currentTags.Length)];
			audioSrcs[0].clip = FindLoop(currentSongIndex, currentTag).clip;
			audioSrcs[1].clip = FindLoop(currentSongIndex, currentTag).clip;
		}
		else
		{
			audioSrcs[0].clip = FindLoop(currentSongIndex, MusicTag.Start).clip;
			audioSrcs[1].clip = FindLoop(currentSongIndex, MusicTag.Normal).clip;
		}

		audioSrcs[0].volume = 1;
		audioSrcs[1].volume = 0;
		// Both sources start at time 0 so their positions stay aligned for later swaps.
		audioSrcs[0].time = 0;
		audioSrcs[1].time = 0;

		audioSrcs[0].Play();
		audioSrcs[1].Play();

		StartCoroutine(FadeInSong());
	}

	/// <summary>
	/// Ramps the active source linearly from 0 to 1 in unscaled time; with songFadeInTime 3, volume
	/// is 0.5 after 1.5 s. It quits early once fadingOut is set.
	/// </summary>
	private IEnumerator FadeInSong()
	{
		float currentFadeTime = 0;

		while(currentFadeTime < songFadeInTime)
		{
			if(fadingOut)
				yield break;

			currentFadeTime += Time.unscaledDeltaTime;
			audioSrcs[activeAudioSrc].volume = currentFadeTime / songFadeInTime;

			yield return null;
		}

		audioSrcs[activeAudioSrc].volume = 1;
	}

	public void FadeOutMusic()
	{
		// StopAllCoroutines also ends UpdateMusic, so the music stays silent after this fade.
		StopAllCoroutines();
		StartCoroutine(FadeOutSong());
	}

	public bool IsPlayingForcedSong()
	{
		return IsForcedTag(currentTag);
	}

	/// <summary>
	/// Does nothing when currentTag is already one of currentTags; otherwise ends UpdateMusic and
	/// any fade, then fades and restarts on the new tags.
	/// </summary>
	public void ForceFadeOutSong()
	{
		if(IsAlreadyPlaying())
			return;

		StopAllCoroutines();
		StartCoroutine(FadeOutSongAndRestart());
	}

	public bool IsAlreadyPlaying()
	{
		bool alreadyPlaying = false;

		foreach(MusicTag forcedTag in currentTags)
		{
			if(currentTag == forcedTag)
			{
				alreadyPlaying = true;
				break;
			}
		}

		return alreadyPlaying;
	}

	private IEnumerator FadeOutSongAndRestart()
	{
		// Waits until Start has created both sources and PlaySong has given them clips, since this
		// can be called before Start finishes.
		while(audioSrcs == null || audioSrcs[0] == null || audioSrcs[1] == null || audioSrcs[0].clip == null || audioSrcs[1].clip == null)
		{
			yield return null;
		}

		if(IsAlreadyPlaying())
			yield break;

		yield return StartCoroutine(FadeOutSong());

		yield return new WaitForSecondsRealtime(0.5f);
		// Restarts the same song index; PlaySong then picks a loop from the new currentTags.
		PlaySong(currentSongIndex);
		StartCoroutine(UpdateMusic());
	}
		
	private IEnumerator FadeOutSong()
	{
		float currentFadeTime = 0;

		// Silences the idle source at once and takes the active one to 0 over 0.8 s; Mathf.Min
		// stops the fade from raising a quieter source, e.g. at 0.4 s the cap is 0.5.
		audioSrcs[(activeAudioSrc + 1) % 2].volume = 0;
		fadingOut = true;

		while(currentFadeTime < 0.8f)
		{
			currentFadeTime += Time.unscaledDeltaTime;
			audioSrcs[activeAudioSrc].volume = Mathf.Min(Mathf.Clamp01(0.8f -  currentFadeTime) / 0.8f, audioSrcs[activeAudioSrc].volume);

			yield return null;
		}

		audioSrcs[activeAudioSrc].volume = 0;
		fadingOut = false;
	}

	private IEnumerator UpdateMusic()
	{
		while(true)
		{
			// Until 90% of the active clip has played, this only counts song time each frame.
			if(audioSrcs[activeAudioSrc].time < audioSrcs[activeAudioSrc].clip.length * 0.9f)
			{
				currentSongTime += Time.unscaledDeltaTime;
				yield return null;
			}
			else if(currentSongTime < songs[currentSongIndex].length)
			{
				// For an extra repeat it waits until the looping clip wraps back below 90%, so
				// this branch is not taken twice in one pass.
				if(currentRepeats < FindLoop(currentSongIndex, currentTag).loopRepeats)
				{
					currentRepeats++;
					while(audioSrcs[activeAudioSrc].time >= audioSrcs[activeAudioSrc].clip.length * 0.9f)
					{
						currentSongTime += Time.unscaledDeltaTime;
						yield return null;
					}
				}
				else
				{
					if(IsForcedTag(currentTag))
					{
						// Forced loops never change tag; pushing song time past the length sends
						// the next pass to the end-of-song branch.
						currentSongTime = songs[currentSongIndex].length + 10;
					}
					else
					{
						currentRepeats = 1;
						oldTag = currentTag;
						currentTag = currentTags[Random.Range(0, currentTags.Length)];

						// After the intro the next tag is always Normal; a repeat of the previous
						// tag becomes Variation if it was Normal, else Normal.
						if(oldTag == MusicTag.Start)
						{
							currentTag = MusicTag.Normal;
						}
						else if(oldTag == currentTag)
						{
							if(oldTag == MusicTag.Normal)
							{
								currentTag = MusicTag.Variation;
							}
							else
							{
								currentTag = MusicTag.Normal;
							}
						}

						activeAudioSrc = (activeAudioSrc + 1) % 2;

						audioSrcs[activeAudioSrc].clip = FindLoop(currentSongIndex, currentTag).clip;
						audioSrcs[activeAudioSrc].Play();
						// The new clip starts at the old source's position so the swap stays in
						// time.
						audioSrcs[activeAudioSrc].time = audioSrcs[(activeAudioSrc + 1) % 2].time;

						while(audioSrcs[activeAudioSrc].time >= audioSrcs[activeAudioSrc].clip.length * 0.9f)
						{
							currentSongTime += Time.unscaledDeltaTime;
							// Outgoing volume is ten times the seconds left in the clip, so it
							// only falls below 1 in the last 0.1 s; with 0.05 s left both sources
							// sit at 0.5. If the song's time runs out meanwhile, the incoming
							// source stays silent.
							audioSrcs[(activeAudioSrc + 1) % 2].volume = (audioSrcs[activeAudioSrc].clip.length - audioSrcs[activeAudioSrc].time) * 10;
							if(currentSongTime >= songs[currentSongIndex].length)
							{
								audioSrcs[activeAudioSrc].volume = 0;
							}
							else
							{
								audioSrcs[activeAudioSrc].volume = 1 - audioSrcs[(activeAudioSrc + 1) % 2].volume;
							}
							yield return null;
						}
						audioSrcs[(activeAudioSrc + 1) % 2].volume = 0;
						audioSrcs[activeAudioSrc].volume = 1;
					}
				}
			}
			else
			{
				float currentFadeTime = 0;
				// End of song: linear fade in unscaled time; with songFadeOutTime 5, volume is 0.6
				// after 2 s.
				while(currentFadeTime < songFadeOutTime)
				{
					currentFadeTime += Time.unscaledDeltaTime;
					audioSrcs[activeAudioSrc].volume = (songFadeOutTime - currentFadeTime) / songFadeOutTime;

					yield return null;
				}
				audioSrcs[(activeAudioSrc + 1) % 2].volume = 0;
				audioSrcs[activeAudioSrc].volume = 0;

				// This pause uses scaled time, unlike the fades.
				yield return new WaitForSeconds(pauseBetweenSongsTime);

				shuffleIndex = (shuffleIndex + 1) % songs.Length;

				if(IsForcedTag(currentTag))
				{
					// The next song keeps a forced tag, but a different one where possible: if the
					// random pick equals the previous tag, the next entry is used, so with a
					// single entry the same tag repeats.
					MusicTag forcedTag = currentTag;
					PlaySong(shuffleList[shuffleIndex]);
					oldTag = forcedTag;
					int tagIndex = Random.Range(0, currentTags.Length);
					currentTag = currentTags[tagIndex];
					if(oldTag == currentTag)
					{
						currentTag = currentTags[(tagIndex + 1) % currentTags.Length];
					}
					audioSrcs[0].clip = FindLoop(currentSongIndex, currentTag).clip;
					audioSrcs[1].clip = FindLoop(currentSongIndex, currentTag).clip;
					audioSrcs[0].Play();
					audioSrcs[1].Play();
				}
				else
				{
					PlaySong(shuffleList[shuffleIndex]);
				}
			}
		}
	}

	protected bool IsForcedTag(MusicTag tag)
	{
		// True for Boss1 and every later member of MusicTag.
		return tag >= MusicTag.Boss1;
	}
}
