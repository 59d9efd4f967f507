/*
 * Checks the music manager and the simulated platform display by running frames and sampling
 * state. Heard picks the loudest playing source on a music object. Listen turns one such sample
 * per frame into a list of clip changes with their start frames, which the tests match against
 * song orders, loop alternation, fades and pauses. The display tests press platform and zoom keys
 * and read the active platform camera's orthographic size and position. They also call the private
 * UpdateCameraOrthoSize by reflection to reach the zoom limits.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Tag = MusicManager.MusicTag;
using VP = SimulatedPlatform.VirtualPlatform;

/// <summary>Music (shuffled songs, tagged loops, forced songs, selection music) and the simulated platforms' display, zoom, FPS counter and save icon.</summary>
public class MusicTests
{
	/// <summary>The clip heard from a music object: the louder of its playing sources, or null in silence.</summary>
	static string Heard(GameObject music)
	{
		// Sources at zero volume are skipped so a faded-out source doesn't count; during a
		// crossfade the louder source wins.
		AudioSource s = music.GetComponents<AudioSource>().Where(a => a.isPlaying && a.volume > 0).OrderByDescending(a => a.volume).FirstOrDefault();
		// Null when nothing audible plays; Listen records that as "-".
		return s?.clip.name;
	}

	/// <summary>Runs frames, noting each change of the heard clip ("-" for silence) with the frame it began on.</summary>
	static List<(string clip, int frame)> Listen(GameObject music, int frames)
	{
		var heard = new List<(string, int)>();
		for (int i = 0; i < frames; i++)
		{
			Game.Frames(1);
			string clip = Heard(music) ?? "-";
			// An entry is added only when the clip differs from the last one. For example, 600
			// frames of one song give a single entry at its first frame.
			if (heard.Count == 0 || heard[^1].Item1 != clip) heard.Add((clip, i));
		}
		return heard;
	}

	static GameObject GameMusic { get { return MusicManager.Instance.gameObject; } }

	[Fact]
	public void SelectionMusicPlaysItsOrderThenFadesOutWhenAPlatformIsChosen()
	{
		Game.Start();
		GameObject music = PlatformSelection.instance.selectionMusic.gameObject;
		// Thirteen seconds of selection music must play tracks 1, 2, 3 and then 2 again.
		var heard = Listen(music, 60 * 13).Select(h => h.clip);
		Assert.Equal(new[] { "Selection music 1", "Selection music 2", "Selection music 3", "Selection music 2" }, heard);
		Game.Press("Submit");
		Game.Frames(60);
		// One second after a platform is chosen, every source is at volume zero.
		Assert.All(music.GetComponents<AudioSource>(), s => Assert.Equal(0f, s.volume));
	}

	[Fact]
	public void GameSongStartsThenAlternatesTheRoomLoopsAndFadesToAPauseBeforeTheNextShuffledSong()
	{
		Game.ToGame();
		// 38 seconds cover a whole song, the pause after it and the next song's start.
		var heard = Listen(GameMusic, 60 * 38);
		// The song name is the first word of a clip named like "<song> Start".
		int start = heard.FindIndex(h => h.clip.EndsWith(" Start"));
		string song = heard[start].clip.Split(' ')[0];
		// The first silence after the start marks the song's fade-out.
		int silence = heard.FindIndex(start, h => h.clip == "-");
		Assert.Equal(new[] { " Start", " Normal", " Variation", " Normal" }.Select(t => song + t), heard.Skip(start).Take(4).Select(h => h.clip));
		Assert.All(heard.Skip(start + 1).Take(silence - start - 1), h => Assert.Matches(song + " (Normal|Variation)$", h.clip));
		// The song must last 20 to 30 seconds from its Start to the silence, and the pause must
		// last 5 to 6 seconds.
		Assert.InRange(heard[silence].frame - heard[start].frame, 60 * 20, 60 * 30);
		Assert.InRange(heard[silence + 1].frame - heard[silence].frame, 60 * 5, 60 * 6);
		Assert.EndsWith(" Start", heard[silence + 1].clip);
		// The next shuffled song differs from the one that just ended.
		Assert.NotEqual(song, heard[silence + 1].clip.Split(' ')[0]);
	}

	/// <summary>As a room with a forced tag and then ForcedSongDeactivate call the music: a forced tag starts on its loop, no Start; without one, FindLoop falls back to Normal.</summary>
	[Theory]
	[InlineData(Tag.Boss1, "Boss1")]
	[InlineData(Tag.Boss2, "Normal")]
	public void ForcedTagFadesStraightToItsLoopAndLeavingItFadesBackToTheSongStart(Tag forced, string loop)
	{
		Game.ToGame();
		Game.Frames(120);
		MusicManager m = MusicManager.Instance;
		// Tags are set directly, as entering a room would.
		m.currentTags = new[] { forced };
		m.ForceFadeOutSong();
		var heard = Listen(GameMusic, 120);
		string song = heard[0].clip.Split(' ')[0];
		// heard[0] is the song still playing when the fade begins. It must be followed by silence
		// and then that song's loop for the forced tag, with no Start.
		Assert.Equal(new[] { "-", song + " " + loop }, heard.Skip(1).Select(h => h.clip));
		Assert.True(m.IsPlayingForcedSong());
		m.ForceFadeOutSong();
		// A second fade request while the forced tag is still set changes nothing: one clip is
		// heard for the whole second.
		Assert.Single(Listen(GameMusic, 60));
		m.currentTags = new[] { Tag.Normal, Tag.Variation };
		// The guard fades out only while a forced song plays.
		if (m.IsPlayingForcedSong()) m.ForceFadeOutSong();
		// Leaving the forced tag fades the loop to silence and then restarts the same song from
		// its Start.
		Assert.Equal(new[] { song + " " + loop, "-", song + " Start" }, Listen(GameMusic, 120).Select(h => h.clip));
		Assert.False(m.IsPlayingForcedSong());
	}

	/// <summary>
	/// Subclass that can reach the protected songs array, ShuffleSongs and shuffleList. Only the
	/// array's length is used, so its slots stay null.
	/// </summary>
	class Shuffler : MusicManager
	{
		public int[] Shuffle(int songCount)
		{
			songs = new Song[songCount];
			ShuffleSongs();
			return shuffleList;
		}
	}

	[Theory]
	[InlineData(1)]
	[InlineData(7)]
	public void ShufflePlaysEverySongOnce(int songs)
	{
		Shuffler s = new GameObject("Shuffler").AddComponent<Shuffler>();
		// Each of 20 draws must be a permutation of 0 to n-1; with one song the only result is
		// [0].
		for (int i = 0; i < 20; i++) Assert.Equal(Enumerable.Range(0, songs), s.Shuffle(songs).OrderBy(n => n));
	}

	static SimulatedPlatform Display { get { return Game.Find<SimulatedPlatform>(); } }
	/// <summary>
	/// The selected platform's enum value indexes its camera in platformCameras.
	/// </summary>
	static Camera PlatformCamera { get { return Display.platformCameras[(int) Display.selectedPlatform]; } }

	[Fact]
	public void PlatformKeysSetTheDisplayAndZoomStaysWithinItsLimits()
	{
		Game.ToGame();
		SimulatedPlatform s = Display;
		Assert.Equal(VP.BlackWhiteTV, s.selectedPlatform);
		Assert.True(s.interlaceCamera.activeSelf);
		// MachineLeft from the first platform lands on Emulator.
		Game.Press("MachineLeft");
		Assert.Equal(VP.Emulator, s.selectedPlatform);
		// A number key selects its platform directly.
		Game.Press("Alpha4");
		Assert.Equal(VP.SomeToy, s.selectedPlatform);
		Assert.Equal("SomeToy display", s.display.GetComponent<Renderer>().sharedMaterial.name);
		Assert.Equal(s.bgColors[(int) VP.SomeToy], s.GetComponent<Camera>().backgroundColor);
		Assert.False(s.interlaceCamera.activeSelf);
		// Only the selected platform's camera is active. Its array index is cast back to the enum
		// to compare.
		Assert.Equal(new[] { VP.SomeToy }, s.platformCameras.Where(c => c.gameObject.activeInHierarchy).Select(c => (VP) System.Array.IndexOf(s.platformCameras, c)));
		// The choice is stored as the enum's number, 3 for SomeToy.
		Assert.Equal(3, CustomPlayerPrefs.GetInt("SelectedPlatform", -1));
		Assert.Equal(400f, PlatformCamera.orthographicSize);
		Game.Hold("ZoomIn", 30);
		// The shrink over the first 30 frames of zooming in.
		float slow = 400f - PlatformCamera.orthographicSize;
		Game.Hold("ZoomIn", 30);
		// The zoom speeds up: the next 30 frames must shrink the view 1.5 to 5 times as much as
		// the first 30.
		Assert.InRange(400f - slow - PlatformCamera.orthographicSize, slow * 1.5f, slow * 5);
		Game.Hold("ZoomIn", 600);
		// Holding long enough stops at SomeToy's limit of 200, the same as its row in the
		// per-platform theory.
		Assert.Equal(200f, PlatformCamera.orthographicSize);
	}

	[Fact]
	public void ExitDialogSavesWithTheIconAndTheZoomComesBackOnTheNextStartAtTheSameHeight()
	{
		Game.ToGame();
		Game.Hold("ZoomIn", 60);
		float zoom = PlatformCamera.orthographicSize;
		// Exit is pause item 3; only 4 frames pass, so the saving icon and text are still shown.
		Game.PauseMenu(3, 4);
		Assert.Equal("Saving...", Game.Text("SaveText"));
		Assert.EndsWith("Saving progress to disk", Game.Text("FPSText"));
		Assert.StartsWith("Current: 60 FPS | Average: 60 FPS", Game.Text("FPSText"));
		Game.Frames(60);
		Assert.Null(Game.Text("SaveText"));

		// Reusing the data folder lets the saved zoom load on the new start.
		Game.Start(Game.Data);
		Game.ToGame(start: false);
		Assert.Equal(zoom, PlatformCamera.orthographicSize);
		// A new screen height takes effect on the next frame and rescales the kept zoom.
		Screen.height = 720;
		Game.Frames(1);
		Assert.Equal(360f, PlatformCamera.orthographicSize);
	}

	/// <summary>The zoom limits and camera offset of each kind of platform (screen 1200 × 800; 540 is the widest zoom).</summary>
	[Theory]
	[InlineData("Alpha1", VP.BlackWhiteTV, 180, 0, -200)]
	[InlineData("Alpha4", VP.SomeToy, 200, 11, -200)]
	[InlineData("Alpha6", VP.ColorNSBOS, 240, 0, 100)]
	[InlineData("Alpha7", VP.Emulator, 320, 4, -57.6f)]
	public void CameraSizeIsClampedAndPlacedPerPlatform(string key, VP platform, float min, float x, float y)
	{
		Game.Start();
		Game.Frames(60);
		Game.Press("Submit");
		Game.Frames(90);
		Game.Press("Submit");
		// Waits until the platform keys take effect on the selection screen.
		Game.Frames(90);
		Game.Press(key);
		Assert.Equal(platform, Display.selectedPlatform);
		MethodInfo update = typeof(SimulatedPlatform).GetMethod("UpdateCameraOrthoSize", BindingFlags.Instance | BindingFlags.NonPublic);
		// An argument of 0 gives the platform's closest zoom and its camera offset.
		update.Invoke(Display, new object[] { 0f });
		Assert.Equal(min, PlatformCamera.orthographicSize, 3);
		Assert.Equal(x, PlatformCamera.transform.localPosition.x, 3);
		Assert.Equal(y, PlatformCamera.transform.localPosition.y, 3);
		// 1000 is past the far end; it clamps to 540 and centres the camera.
		update.Invoke(Display, new object[] { 1000f });
		Assert.Equal(540f, PlatformCamera.orthographicSize);
		Assert.Equal(Vector3.zero, PlatformCamera.transform.localPosition);
	}

	[Fact]
	public void DescriptionCollapsesWhileItsTextChanges()
	{
		Game.Start();
		Game.Frames(60);
		Game.Press("Submit");
		Game.Frames(90);
		UnityEngine.UI.Text description = PlatformSelection.instance.description;
		string first = description.text;
		Game.Hold("Horizontal", 1);
		// Starts with the height before the first frame after the move.
		var heights = new List<float> { description.rectTransform.sizeDelta.y };
		for (int i = 0; i < 40; i++)
		{
			Game.Frames(1);
			float h = description.rectTransform.sizeDelta.y;
			// -10 is the collapsed height; the text may change only once the box has reached it.
			if (description.text != first) Assert.True(h == -10 || heights.Contains(-10), "the text changed before the description collapsed");
			heights.Add(h);
		}
		Assert.NotEqual(first, description.text);
		Assert.Equal(48f, heights[^1]);
		// Before the collapse the heights never grow: the part before the first -10 must already
		// be in descending order.
		Assert.Equal(heights.Take(heights.IndexOf(-10)).OrderByDescending(h => h), heights.Take(heights.IndexOf(-10)));
	}

	[Fact]
	public void SelectionMusicCrossFadesOverTheLastTenthOfASecond()
	{
		Game.Start();
		AudioSource[] sources = PlatformSelection.instance.selectionMusic.GetComponents<AudioSource>();
		// Runs to just before the first track change.
		Game.Frames(60 * 3 + 40);
		var blends = new List<(float old, float now)>();
		for (int i = 0; i < 30; i++)
		{
			Game.Frames(1);
			blends.Add((sources[0].volume, sources[1].volume));
		}
		// The two volumes always sum to 1, to four decimals.
		Assert.All(blends, b => Assert.Equal(1f, b.old + b.now, 4));
		Assert.All(blends, b => Assert.InRange(b.old, 0f, 1f));
		Assert.Contains(blends, b => b.old > 0 && b.now > 0);
		// One to six frames of overlap is about a tenth of a second at 60 frames per second.
		Assert.InRange(blends.Count(b => b.old > 0 && b.now > 0), 1, 6);
		// The blend ends with the old source silent and the new one at full volume.
		Assert.Equal((0f, 1f), blends[^1]);
	}
}
