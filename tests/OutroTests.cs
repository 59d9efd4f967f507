/*
 * Plays each mode's ending and checks the outro text, credits, unlocked modifiers, stats page,
 * achievements and what was saved; it then tests StatsUpdater and GameProgress.UpdateBestStats
 * directly. PutBeside moves the player to the floor near an ending's spot in the nearest room and
 * waits for the camera. Next waits out each screen's guard before submitting, which steps the
 * ending through outro, credits, modifiers and stats. Achievements are read through
 * AchievementsManager's Instance, and saved values are checked by starting again on the same data
 * folder.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static JalroVio.AchievementsManager;
using Mode = GameProgress.GameMode;

/// <summary>The endings: outro, credits, unlocked modifiers, stats with medals and records, restart or exit.</summary>
public class OutroTests
{
	static bool Unlocked(AchievementID id) { return Instance.IsAchievementUnlocked(id); }
	/// <summary>
	/// Single requires exactly one outro of that mode in the scene.
	/// </summary>
	static Outro Ending(Mode mode) { return Object.FindObjectsOfType<Outro>().Single(o => o.outroType == mode); }
	static StatsUpdater Stats(Outro outro) { return outro.statsScreen.GetComponent<StatsUpdater>(); }

	/// <summary>Puts the player on the floor some way east (west if negative) of a spot and lets the camera settle on its screen.</summary>
	static void PutBeside(Vector3 spot, float distance = -30)
	{
		// The nearest room is found by the summed x and y distance from its position to the spot.
		LevelScreen room = Object.FindObjectsOfType<LevelScreen>().OrderBy(r => Mathf.Abs(r.transform.position.x - spot.x) + Mathf.Abs(r.transform.position.y - spot.y)).First();
		// The player is placed 50 units below the room's position and offset sideways by distance.
		GameProgress.Instance.player.transform.position = new Vector3(spot.x + distance, room.transform.position.y - 50, 0);
		Game.Frames(120);
	}

	/// <summary>Waits out the screen's one-second guard and presses Submit.</summary>
	static void Next()
	{
		// 65 frames pass the one-second guard at 60 frames per second.
		Game.Frames(65);
		Game.Press("Submit");
	}

	[Fact]
	public void OriginalEndingUnlocksFreshAirShowsCreditsModifierAndStatsThenExitsToTheSelection()
	{
		Game.ToGame(0);
		Outro outro = Ending(Mode.Original);
		PutBeside(outro.transform.position);
		// 754 s is 12 min 34 s, later shown as the best time 12'34''.
		GameProgress.Instance.currentTime[0] = 754f;
		// Walking right carries the player into the ending.
		Game.Hold("Horizontal", 40);
		Assert.True(Time.timeScale < 0.001f);
		Assert.True(Unlocked(AchievementID.FreshAir));
		Assert.False(Unlocked(AchievementID.MasterFinish));
		Assert.StartsWith("You found the way out", Game.Text("OriginalOutroText"));
		Next();
		Assert.StartsWith("Credits", Game.Text("OriginalCreditsText"));
		Assert.Null(Game.Text("OriginalOutroText"));
		Next();
		Assert.StartsWith("New game modifier unlocked", Game.Text("OriginalModifiersText"));
		Assert.Equal("DoubleJump unlocked", outro.modifierIcon.sprite.name);
		Next();
		Assert.Null(Game.Text("OriginalModifiersText"));
		Assert.Equal("0", Game.Text("StatsCurrentDeaths"));
		Assert.Equal("20", Game.Text("StatsTargetDeaths"));
		Assert.Equal("99", Game.Text("StatsTargetShots"));
		Assert.Equal("12'34''", Game.Text("StatsBestTime"));
		// The player died 0 times, at or under the target of 20, so the deaths medal shows.
		Assert.True(Stats(outro).medalBestDeaths.activeSelf);
		Assert.True(Unlocked(AchievementID.Deaths) && Unlocked(AchievementID.Sprinter) && Unlocked(AchievementID.Pacifist));
		Assert.False(Unlocked(AchievementID.Medals));
		// Submit on the stats page exits to the selection and restores the time scale.
		Game.Press("Submit");
		Game.Frames(80);
		Assert.Equal("Choose your platform", Game.Text("TitleText"));
		Assert.Equal(1f, Time.timeScale);

		float best = GameProgress.bestTime[0];
		// Restarting on the same folder shows the record, the achievement and modifier 2 were
		// saved to disk.
		Game.Start(Game.Data);
		Game.Frames(1);
		Assert.Equal(best, GameProgress.bestTime[0]);
		Assert.Equal(0, GameProgress.bestDeaths[0]);
		Assert.Equal(1, CustomPlayerPrefs.GetInt("Achievement" + (int) AchievementID.FreshAir));
		Assert.Equal(1, CustomPlayerPrefs.GetInt("GameModifierUnlocked2"));
	}

	[Fact]
	public void NeoLiftCarriesThePlayerToTheGardenAndRestartBeginsTheModeAgain()
	{
		Game.ToGame(1);
		// 500 s before the ride, so the best time lands between 500 and 540 s.
		GameProgress.Instance.currentTime[1] = 500;
		OutroPlatform lift = Game.Find<OutroPlatform>();
		Moving moving = lift.GetComponent<Moving>();
		PutBeside(lift.transform.position, -24);
		// Waits up to 400 frames for the lift to come back near its start before the player
		// boards.
		for (int i = 0; i < 400 && moving.transform.localPosition.y > moving.beginPos.y + 0.5f; i++) Game.Frames(1);
		Game.Hold("Jump+Horizontal", 20);
		Game.Frames(40);
		// While the lift moves, every dust emitter and its sound must be playing.
		Assert.True(lift.dustEmitters.All(d => d.isPlaying));
		Assert.True(lift.GetComponent<AudioSource>().isPlaying);
		Game.Frames(180);
		Assert.True(Unlocked(AchievementID.InTheGarden));
		// The sound has stopped by the time the lift arrives.
		Assert.False(lift.GetComponent<AudioSource>().isPlaying);
		Assert.StartsWith("The lift carries you up", Game.Text("NeoOutroText"));
		Next();
		// Outro, then credits, lead to the modifiers screen.
		Next();
		Assert.StartsWith("New game modifiers unlocked", Game.Text("NeoModifiersText"));
		Assert.Equal(1, CustomPlayerPrefs.GetInt("GameModifierUnlocked3"));
		Next();
		Assert.Equal("12", Game.Text("StatsTargetShots"));
		// 500 s plus the ride reads as 8 minutes.
		Assert.StartsWith("08'", Game.Text("StatsBestTime"));
		Assert.True(File.Exists(Path.Combine(Game.Data, "progress.dat")));
		Game.Frames(25);
		// Moving left selects Restart instead of Exit.
		Game.Hold("Horizontal-", 1);
		Game.Press("Submit");
		Game.Frames(80);
		Assert.Equal("Press Submit", Game.Text("IntroLogoText"));
		Assert.True(GameProgress.Instance.gameLoaded);
		// Restart begins the mode again with the time reset.
		Assert.True(GameProgress.Instance.currentTime[1] < 1);
		Assert.InRange(GameProgress.bestTime[1], 500, 540);
	}

	[Fact]
	public void ShrineBlinksWithFewerShardsAndWithFourHealsTheDreamerAndGrantsMasterFinish()
	{
		Game.ToGame(2);
		// The two other endings are granted first; the Morpheus finish then also yields
		// MasterFinish.
		Instance.UnlockAchievement(AchievementID.FreshAir, false);
		Instance.UnlockAchievement(AchievementID.InTheGarden, false);
		OrbOfLife shrine = Game.Find<OrbOfLife>();
		// With three of four shards the shrine blinks, shows one empty shard and turns off,
		// without freezing the game.
		GameProgress.Instance.orbShardsCollected = 3;
		PutBeside(shrine.transform.position, 17);
		Game.Hold("Horizontal-", 10);
		Assert.True(shrine.myAnim.gameObject.activeSelf);
		Assert.Equal(new[] { "Shard full", "Shard full", "Shard full", "Shard empty" }, shrine.shards.Select(s => s.sprite.name));
		Game.Frames(130);
		Assert.False(shrine.myAnim.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);

		GameProgress.Instance.orbShardsCollected = 4;
		// Walking away and back retriggers the shrine, now with all four shards.
		Game.Hold("Horizontal", 16);
		Game.Hold("Horizontal-", 16);
		Assert.Equal("Complete", shrine.myAnim.state);
		Game.Frames(200);
		Assert.True(Unlocked(AchievementID.Healed));
		Assert.True(Unlocked(AchievementID.MasterFinish));
		Next();
		Next();
		Assert.StartsWith("New game modifiers unlocked", Game.Text("MorpheusModifiersText"));
		Image[] icons = shrine.myOutro.modifiersText.GetComponentsInChildren<Image>();
		Assert.Equal(new[] { "LimitedLives unlocked", "Campfires unlocked", "DoubleJump unlocked" }, icons.Select(i => i.sprite.name));
		// Three modifier icons, centred 44 units apart.
		Assert.Equal(new[] { -44f, 0f, 44f }, icons.Select(i => i.transform.localPosition.x));
		Next();
		Assert.Equal("0", Game.Text("StatsCurrentDeaths"));
		Assert.Equal("11", Game.Text("StatsTargetShots"));
		Assert.True(Unlocked(AchievementID.IDontDie));
	}

	[Fact]
	public void ASecondFinishUnlocksNothingNewAndGoesFromTheCreditsToTheStats()
	{
		Game.ToGame(0);
		// Modifier 2 is already unlocked, so the modifiers screen is skipped and the second Next
		// goes from the credits straight to the stats.
		CustomPlayerPrefs.SetInt("GameModifierUnlocked2", 1);
		PutBeside(Ending(Mode.Original).transform.position);
		Game.Hold("Horizontal", 40);
		Next();
		Next();
		Assert.Null(Game.Text("OriginalModifiersText"));
		Assert.Equal("20", Game.Text("StatsTargetDeaths"));
	}

	[Theory]
	[InlineData(Mode.Original)]
	[InlineData(Mode.Neo)]
	[InlineData(Mode.Morpheus)]
	public void BestStatsKeepTheLowestTimeAndDeathsTheHighestRoomsAndOnlyTheModesOwnRows(Mode mode)
	{
		Game.Start();
		GameProgress p = GameProgress.Instance;
		int m = (int) mode;
		p.gameMode = mode;
		// Two runs. Worked case: times 900 and 1200 keep 900, deaths 3 and 1 keep 1, and rooms 10
		// and 5 keep 10.
		foreach (var (time, deaths, rooms, shots, orbs, lives, revives) in new[] { (900f, 3, 10, 40, 6, 7, 2), (1200f, 1, 5, 60, 4, 6, 4) })
		{
			(p.currentTime[m], p.currentDeaths[m], p.currentRooms[m], p.currentShots[m], p.orbSocketsCollected, p.currentRevives[m]) = (time, deaths, rooms, shots, orbs, revives);
			// The second argument sets the maximum lives: 7, then 6.
			p.player.SetLivesOnLoad(5, lives);
			p.UpdateBestStats();
		}
		Assert.Equal((900f, 1, 10), (GameProgress.bestTime[m], GameProgress.bestDeaths[m], GameProgress.bestRooms[m]));
		// Only the mode's own rows change; other modes' rows keep their starting values of 999, 0,
		// 5 and 999.
		Assert.Equal(mode == Mode.Original ? 40 : 999, GameProgress.bestShots[m]);
		Assert.Equal(mode == Mode.Neo ? 6 : 0, GameProgress.bestOrbs[m]);
		Assert.Equal(mode == Mode.Morpheus ? (7, 2) : (5, 999), (GameProgress.bestMaxLives[m], GameProgress.bestRevives[m]));
		// The next mode's best time keeps its starting 36000.
		Assert.Equal(36000f, GameProgress.bestTime[(m + 1) % 3]);
	}

	/// <summary>
	/// 754.9 s truncates to 12'34''. 6000 s reads 100'00'', with minutes allowed past two digits.
	/// </summary>
	[Theory]
	[InlineData(754.9f, "12'34''")]
	[InlineData(5f, "00'05''")]
	[InlineData(6000f, "100'00''")]
	public void StatsTimesReadInMinutesAndSeconds(float seconds, string text)
	{
		Game.Start();
		GameProgress.Instance.currentTime[0] = seconds;
		StatsUpdater page = GUIManager.Instance.stats.GetComponent<StatsUpdater>();
		page.UpdateStats();
		Assert.Equal(text, page.currentTime.text);
	}

	[Theory]
	[InlineData(Mode.Original, 2400, 20, 99, "StatsCurrentEnemies")]
	[InlineData(Mode.Neo, 900, 10, 12, null)]
	[InlineData(Mode.Morpheus, 1200, 0, 11, null)]
	public void PauseStatsShowAMedalExactlyAtTheModesTargetsAndGrantNothing(Mode mode, float time, int deaths, int own, string enemies)
	{
		Game.Start();
		Game.Frames(1);
		GameProgress p = GameProgress.Instance;
		int m = (int) mode;
		p.gameMode = mode;
		StatsUpdater page = GUIManager.Instance.stats.GetComponent<StatsUpdater>();
		// Pass 0 sits exactly on every target; pass 1 is one worse in every stat, so each medal
		// must turn off.
		foreach (int worse in new[] { 0, 1 })
		{
			(p.currentTime[m], p.currentRooms[m], p.currentShots[m], p.enemiesKilled[m]) = (time + worse, StatsUpdater.targetRooms[m] - worse, own + worse, 20 + worse);
			p.currentDeaths[m] = p.currentRevives[m] = deaths + worse;
			p.orbSocketsCollected = own - worse;
			p.player.SetLivesOnLoad(5, own - worse);
			p.UpdateBestStats();
			page.UpdateStats();
			// The target label shows the mode's own number: shots, orbs or lives.
			Assert.Equal(own.ToString(), page.targetShotsLabel.text);
			Assert.All(new[] { page.medalCurrentTime, page.medalCurrentDeaths, page.medalCurrentRooms, page.medalCurrentShots }, medal => Assert.Equal(worse == 0, medal.activeSelf));
			if (enemies != null) Assert.Equal(worse == 0, page.medalCurrentEnemies.activeSelf);
		}
		// Stats shown from the pause page grant none of these achievements.
		Assert.False(Unlocked(AchievementID.Deaths) || Unlocked(AchievementID.IDontDie) || Unlocked(AchievementID.Sprinter));
	}

	/// <summary>
	/// A record in Original unlocks modifier 2, Neo unlocks 2 and 3, and Morpheus unlocks 0, 1 and
	/// 2.
	/// </summary>
	[Theory]
	[InlineData(Mode.Original, new[] { 2 })]
	[InlineData(Mode.Neo, new[] { 2, 3 })]
	[InlineData(Mode.Morpheus, new[] { 0, 1, 2 })]
	public void ARecordInAModeUnlocksItsModifiersWhenAModeIsChosen(Mode mode, int[] unlocked)
	{
		Game.Start();
		// Set before reaching the modes, where choosing a mode turns records into unlocks.
		GameProgress.bestTime[(int) mode] = 1000;
		Game.ToModes();
		Game.Press("Submit");
		Game.Frames(5);
		Assert.Equal("Game modifiers", Game.Text("GameModifiersTitle"));
		// Keys 0 to 4 are checked, so any extra unlock fails the comparison.
		Assert.Equal(unlocked, Enumerable.Range(0, 5).Where(i => CustomPlayerPrefs.GetInt("GameModifierUnlocked" + i) == 1));
	}
}
