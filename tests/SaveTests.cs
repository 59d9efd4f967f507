/*
 * Tests the progress and settings files. GameProgress's writer fills a MemoryStream, and a new run
 * feeds the bytes back to its reader, so saving, loading, cut-off data and per-mode skipping can
 * be checked against scene objects. As ProgressUpToSockets writes it, a progress file begins with
 * an Int32 coin count and one Int32 id plus one bool per coin, then further counted sections. The
 * settings tests run the game on fresh temporary folders and restart it to read what was written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The progress file's rules, through GameProgress's writer and reader with the scene's own saved objects.</summary>
public class SaveTests
{
	/// <summary>Original mode with three coins, the gem chest and a door taken; what the writer makes of it.</summary>
	static byte[] PlayAndSave()
	{
		Game.ToGame();
		Game.Frames(30);
		// Coin0, Coin1 and Coin2.
		Coin[] coins = Enumerable.Range(0, 3).Select(i => Game.Named<Coin>("Coin" + i)).ToArray();
		foreach (Coin coin in coins) Game.Touch(coin);
		Game.Touch(Game.Named<Chest>("ChestGem"), 240);
		Game.Touch(Game.Named<Door>("Door1"));
		var stream = new MemoryStream();
		GameProgress.Instance.BinaryWriterPushData(new BinaryWriter(stream));
		return stream.ToArray();
	}

	/// <summary>A new run in Original mode reads the bytes, as LoadProgress reads the file.</summary>
	static void Load(byte[] data, bool start = true)
	{
		if (start) Game.ToGame();
		var stream = new MemoryStream(data);
		GameProgress.Instance.BinaryReaderPullData(new BinaryReader(stream), stream);
	}

	/// <summary>
	/// A collected coin leaves no Coin object of that name, so absence counts as collected.
	/// </summary>
	static bool Collected(string coin) { return UnityEngine.Object.FindObjectsOfType<Coin>().All(c => c.name != coin); }

	[Fact]
	public void ProgressIsSavedOnItsTimerAndComesBackOnTheNextStart()
	{
		string data = Directory.CreateTempSubdirectory("game").FullName, file = Path.Combine(data, "progress.dat");
		Game.Start(data);
		Game.ToGame(0, false);
		Game.Hold("Horizontal", 120);
		Assert.True(Collected("Coin3"));
		int frames = 0;
		while (!File.Exists(file) && frames++ < 1500) Game.Frames(1);
		Assert.InRange(frames, 600, 1300);
		Assert.Equal("Saving...", Game.Text("SaveText"));
		Game.Frames(60);
		// The "Saving..." text is gone 60 frames later.
		Assert.Null(Game.Text("SaveText"));

		Game.Start(data);
		Game.ToGame(0, false);
		// A new start on the same folder restores the coins taken by walking, and the counter
		// shows 4.
		Assert.True(Collected("Coin0") && Collected("Coin3"));
		Assert.False(Collected("Coin4"));
		Assert.StartsWith("4/", GUIManager.Instance.coinsCounter.text);
	}

	[Fact]
	public void RoundTripRestoresCoinsChestsDoorsAndCounters()
	{
		Load(PlayAndSave());
		Assert.True(Collected("Coin0") && Collected("Coin2"));
		Assert.False(Collected("Coin3"));
		Assert.True(Game.Named<Chest>("ChestGem").collected);
		Assert.True(Game.Named<Door>("Door1").opened);
		Assert.StartsWith("3/", GUIManager.Instance.coinsCounter.text);
		Assert.Equal(1, GameProgress.Instance.Gems);
	}

	[Fact]
	public void SavedIdWithNoObjectIsSkippedAndWhatFollowsStillLoads()
	{
		byte[] data = PlayAndSave();
		Game.ToGame();
		// The saved record for id 0 now matches no object, so Coin0 stays in the scene while the
		// records after it still apply.
		Game.Named<Coin>("Coin0").coinId = 100;
		var stream = new MemoryStream(data);
		GameProgress.Instance.BinaryReaderPullData(new BinaryReader(stream), stream);
		Assert.False(Collected("Coin0"));
		Assert.True(Collected("Coin1") && Collected("Coin2"));
		Assert.True(Game.Named<Chest>("ChestGem").collected);
		Assert.True(Game.Named<Door>("Door1").opened);
	}

	[Fact]
	public void FileEndingAfterTheCoinsLeavesTheRestAtDefaults()
	{
		byte[] data = PlayAndSave();
		int coinCount = System.BitConverter.ToInt32(data, 0);
		// Each coin record takes 5 bytes, so a count of 3 keeps 4 + 15 = 19 bytes. The chest and
		// door sections are then cut off and keep their defaults.
		Load(data.Take(4 + coinCount * 5).ToArray());
		Assert.True(Collected("Coin1"));
		Assert.False(Game.Named<Chest>("ChestGem").collected);
		Assert.False(Game.Named<Door>("Door1").opened);
	}

	[Fact]
	public void APressedPlateThatHandlesItsWallsColliderSetsItOnLoad()
	{
		Game.ToGame();
		Game.Named<PressurePlate>("FloorPlate").activated = true;
		var stream = new MemoryStream();
		GameProgress.Instance.BinaryWriterPushData(new BinaryWriter(stream));
		Game.ToGame();
		PressurePlate plate = Game.Named<PressurePlate>("FloorPlate");
		(plate.handleCollider, plate.activateCollider) = (true, false);
		// start is false so the bytes load into the scene just set up, not a new one.
		Load(stream.ToArray(), false);
		Assert.False(plate.target.GetComponent<Collider2D>().enabled);
	}

	static IEnumerable<(Component item, Func<bool> saved, Action set, GameProgress.GameMode mode)> Rows<T>(Func<T, bool> saved, Action<T> set, Func<T, GameProgress.GameMode> mode) where T : Component
	{
		// Each lambda captures its own component, so saved and set act on that object when called
		// later.
		return UnityEngine.Object.FindObjectsOfType<T>().Select(c => ((Component) c, (Func<bool>) (() => saved(c)), (Action) (() => set(c)), mode(c)));
	}

	/// <summary>Every saved object of the scene: its saved flag, how to set it, and the mode it belongs to.</summary>
	static (Component item, Func<bool> saved, Action set, GameProgress.GameMode mode)[] SavedObjects()
	{
		// Chests and pots take their mode from their coin prefab's coinType.
		GameProgress.GameMode Of(GameObject prefab) { return prefab.GetComponent<Coin>().coinType; }
		// Coins with id -1 are left out of the saved set.
		return Rows<Coin>(c => c.collected, c => c.collected = true, c => c.coinType).Where(r => ((Coin) r.item).coinId != -1)
			.Concat(Rows<Chest>(c => c.collected, c => c.collected = true, c => Of(c.coinPrefab)))
			.Concat(Rows<Pot>(c => c.collected, c => c.collected = true, c => Of(c.coinPrefab)))
			.Concat(Rows<Destructible>(c => c.isBroken, c => c.isBroken = true, c => c.destructibleType))
			.Concat(Rows<PressurePlate>(c => c.activated, c => c.activated = true, c => c.plateType))
			.Concat(Rows<LevelScreen>(c => c.visited, c => c.visited = true, c => c.levelType))
			.Concat(Rows<Amulet>(c => c.collected, c => c.collected = true, c => c.amuletType))
			.Concat(Rows<Guardian>(c => c.collected, c => c.collected = true, c => c.guardianType))
			.Concat(Rows<Socket>(c => c.activated, c => c.activated = true, c => c.socketType))
			.Concat(Rows<Orb>(c => c.collected, c => c.collected = true, c => c.orbType))
			.Concat(Rows<Door>(c => c.opened, c => c.opened = true, c => c.doorType))
			.Concat(Rows<LifeCollectible>(c => c.collected, c => c.collected = true, c => c.lifeCollectibleType))
			.Concat(Rows<OrbShard>(c => c.collected, c => c.collected = true, c => c.orbShardType))
			.ToArray();
	}

	[Theory]
	[InlineData(GameProgress.GameMode.Original)]
	[InlineData(GameProgress.GameMode.Neo)]
	[InlineData(GameProgress.GameMode.Morpheus)]
	public void EverySavedObjectOfTheSkippedModeKeepsItsDefault(GameProgress.GameMode skipped)
	{
		Game.ToGame(2);
		// Marks every saved object in every mode before writing.
		foreach (var saved in SavedObjects()) saved.set();
		GameProgress.Instance.currentTime[0] = 100;
		var stream = new MemoryStream();
		GameProgress.Instance.BinaryWriterPushData(new BinaryWriter(stream));
		Game.ToGame(2);
		var objects = SavedObjects();
		// All 13 kinds must occur in the scene, so no section goes untested.
		Assert.Equal(13, objects.Select(o => o.item.GetType()).Distinct().Count());
		bool[] before = objects.Select(o => o.saved()).ToArray();
		GameProgress.noLoadOnReset = (int) skipped;
		Load(stream.ToArray(), false);
		// Objects of the skipped mode must keep their earlier value and all others must load as
		// set. The joined names list every mismatch, and an empty string means none.
		Assert.Equal("", string.Join(", ", objects.Where((o, i) => o.saved() != (o.mode == skipped ? before[i] : true)).Select(o => o.item.name)));
		// The reader resets the flag to -1 after use.
		Assert.Equal(-1, GameProgress.noLoadOnReset);
	}
}

/// <summary>The settings file and the progress file's fallbacks.</summary>
public class SettingsAndFallbackTests
{
	static string Fresh() { return Directory.CreateTempSubdirectory("game").FullName; }

	/// <summary>A new run on the folder: the selection's Start reads settings.dat.</summary>
	static void Restart(string data)
	{
		Game.Start(data);
		Game.Frames(2);
	}

	[Fact]
	public void SettingsRoundTripThroughTheFileBringsVolumesRecordsAndUnlocksBack()
	{
		string data = Fresh();
		Restart(data);
		// Values are set in memory, written by SaveSettingsToDisk, and read back by the next
		// start.
		CustomPlayerPrefs.SetInt("SoundVol", 2);
		CustomPlayerPrefs.SetInt("SelectedPlatform", 3);
		GameProgress.bestTime[2] = 1234f;
		ZoomMessage.timesShown = 2;
		PlatformSelection.SaveSettingsToDisk();
		Restart(data);
		Assert.Equal(2, CustomPlayerPrefs.GetInt("SoundVol", -1));
		Assert.Equal(3, Game.Find<PlatformSelection>().selectedIndex);
		Assert.Equal(1234f, GameProgress.bestTime[2]);
		Assert.Equal(2, ZoomMessage.timesShown);
		Assert.Equal(1, CustomPlayerPrefs.GetInt("GameModifierUnlocked0"));
		Assert.Equal(0, CustomPlayerPrefs.GetInt("GameModifierUnlocked3"));
		Game.Find<PlatformSelection>().audioMixer.GetFloat("SoundVol", out float decibels);
		// Sound level 2 gives -15 dB; in the pause-menu test, level 4 gives -5 dB.
		Assert.Equal(-15f, decibels);
	}

	[Fact]
	public void FilesCutShortInsideASectionStillLetTheGameStartAndSaveAgain()
	{
		string data = Fresh(), progress = Path.Combine(data, "progress.dat");
		// The settings file holds the sound level and then only two bytes of the next value.
		File.WriteAllBytes(Path.Combine(data, "settings.dat"), BitConverter.GetBytes(2).Concat(new byte[2]).ToArray());
		File.WriteAllBytes(progress, BitConverter.GetBytes(1).Concat(BitConverter.GetBytes(0)).ToArray()); // one coin, its flag cut off
		Game.Start(data);
		Game.ToGame(0, false);
		Assert.Equal(2, CustomPlayerPrefs.GetInt("SoundVol", -1));
		Game.Hold("Horizontal", 120);
		// Waits until the timed save rewrites the 8-byte file with a longer one.
		for (int i = 0; i < 1500 && new FileInfo(progress).Length == 8; i++) Game.Frames(1);
		Assert.True(new FileInfo(progress).Length > 8);
	}

	[Fact]
	public void BestTimeUnderTenSecondsEndsTheSettingsRead()
	{
		string data = Fresh();
		Restart(data);
		GameProgress.bestTime[0] = 5f;
		GameProgress.bestDeaths[0] = 3;
		ZoomMessage.timesShown = 2;
		PlatformSelection.SaveSettingsToDisk();
		Restart(data);
		// A best time under ten seconds stops the read, so this time and every later value keep
		// their defaults: 36000, 999 and 0.
		Assert.Equal(36000f, GameProgress.bestTime[0]);
		Assert.Equal(999, GameProgress.bestDeaths[0]);
		Assert.Equal(0, ZoomMessage.timesShown);
	}

	/// <summary>A progress file written by hand, section by section, up to the sockets.</summary>
	static byte[] ProgressUpToSockets(float timeOriginal, int sockets)
	{
		var stream = new MemoryStream();
		var w = new BinaryWriter(stream);
		w.Write(1); w.Write(0); w.Write(true);        // one coin: id 0, collected
		for (int i = 0; i < 5; i++) w.Write(0);        // chests, pots, destructibles, plates, rooms
		w.Write(1); w.Write(10f); w.Write(1100f);      // bullets, respawn point
		w.Write(0); w.Write(0); w.Write(7);            // amulets, guardians, enemies killed
		// Two counted runs of booleans, 15 and then 25, all false.
		w.Write(15); for (int i = 0; i < 15; i++) w.Write(false);
		w.Write(25); for (int i = 0; i < 25; i++) w.Write(false);
		w.Write(timeOriginal); w.Write(4); w.Write(9); // time, deaths, shots
		w.Write(sockets);
		return stream.ToArray();
	}

	static void Pull(byte[] data)
	{
		var stream = new MemoryStream(data);
		GameProgress.Instance.BinaryReaderPullData(new BinaryReader(stream), stream);
	}

	[Fact]
	public void ProgressFileFallbacks()
	{
		Game.ToGame();
		Pull(ProgressUpToSockets(0.5f, 0));
		// A time of 0.5 is replaced by 9000, and deaths by 100.
		Assert.Equal(9000f, GameProgress.Instance.currentTime[0]);
		Assert.Equal(100, GameProgress.Instance.currentDeaths[0]);

		Game.ToGame();
		byte[] data = ProgressUpToSockets(50f, 0);
		// Dropping the last 16 bytes removes time, deaths, shots and the socket count. The enemies
		// killed survive, and shots fall back to 500.
		Pull(data.Take(data.Length - 4 * 4).ToArray());
		Assert.Equal(7, GameProgress.Instance.enemiesKilled[0]);
		Assert.Equal(500, GameProgress.Instance.currentShots[0]);

		Game.ToGame();
		// Filler bytes after the socket count do not change the values read before it, and mode
		// 1's time stays 0.
		Pull(ProgressUpToSockets(50f, 0).Concat(Enumerable.Repeat((byte) 0x41, 64)).ToArray());
		Assert.Equal(4, GameProgress.Instance.currentDeaths[0]);
		Assert.Equal(1, GameProgress.Instance.Bullets);
		Assert.Equal(0f, GameProgress.Instance.currentTime[1]);
	}
}
