/*
 * Drives the game through held input and frames to check collection: coins, chests, pots, scrolls,
 * guardians, orbs, doors and shards, and the achievements and GUI counters they feed. Each test
 * starts from Game.ToGame with an index, moves the player by holding input or by setting its
 * position, and reads state from GameProgress, AchievementsManager and found components. Named
 * looks components up by object name, so the tests depend on the names in the built scenes. Some
 * tests call CollectCoin directly to reach a count without walking.
 */
using System.Linq;
using JalroVio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static JalroVio.AchievementsManager;
using Mode = GameProgress.GameMode;

public class CollectibleTests
{
	/// <summary>
	/// First throws when no component of that type has the name, so a renamed object fails the test
	/// at the lookup; with duplicate names, the first one returned is used.
	/// </summary>
	static T Named<T>(string name) where T : Component { return Object.FindObjectsOfType<T>().First(c => c.name == name); }
	static bool Unlocked(AchievementID id) { return AchievementsManager.Instance.IsAchievementUnlocked(id); }
	static Player Player { get { return Game.Find<Player>(); } }
	static GameProgress Progress { get { return GameProgress.Instance; } }

	/// <summary>Holds right until the player passes x (or a time limit), as a player would.</summary>
	static void WalkTo(float x)
	{
		// At most 80 holds of 5, so a player who is blocked ends the loop instead of hanging the
		// test; callers then assert on what was reached.
		for (int i = 0; i < 80 && Player.transform.position.x < x; i++) Game.Hold("Horizontal", 5);
	}

	/// <summary>Puts the player on the floor at x of an Original room and lets the camera move there.</summary>
	static void Put(float x, float y = 1068)
	{
		Player.transform.position = new Vector3(x, y, 0);
		Game.Frames(150);
	}

	[Fact]
	public void WalkingOverFiveCoinsCountsEachOnceAndUnlocksHighFiveWithItsNotification()
	{
		Game.ToGame(0);
		Game.Frames(60);
		WalkTo(50);
		Game.Hold("Horizontal-", 60);
		Assert.Equal(5, Progress.CoinsCollected);
		Assert.Equal("5/" + Progress.totalCoins, Game.Find<GUIManager>().coinsCounter.text);
		Assert.True(Unlocked(AchievementID.HighFive));
		Assert.Equal("Achievement unlocked!", Game.Text("NotificationText"));
		// No coin with a five-character name starting with Coin is still found, so collected coins
		// are gone from the scene and not merely counted.
		Assert.DoesNotContain(Object.FindObjectsOfType<Coin>(), c => c.name.StartsWith("Coin") && c.name.Length == 5);
		// The notification is shown only for a while: after 200 more frames its text is gone.
		Game.Frames(200);
		Assert.Null(Game.Text("NotificationText"));
	}

	[Fact]
	public void ChestsPayAGemOrTheirCoinsAndAShotPotACoinMovingTheRespawnPoint()
	{
		Game.ToGame(0);
		Put(140);
		WalkTo(262);
		Game.Hold("Horizontal+Fire1", 1);
		Game.Frames(150);
		Assert.Equal(1, Progress.Gems);
		Assert.True(Unlocked(AchievementID.Shiny));
		// Four coins: three from ChestCoins, as the collect-trigger test counts, plus one from the
		// shot pot; the other chest pays the gem instead.
		Assert.Equal(4, Progress.CoinsCollected);
		Assert.All(Object.FindObjectsOfType<Chest>(), c => Assert.True(c.collected));
		Assert.True(Named<Pot>("Pot").collected);
		// Objects made by Instantiate carry the (Clone) suffix; none may be left once collection
		// has finished.
		Assert.DoesNotContain(Object.FindObjectsOfType<Collectible>(), c => c.name.EndsWith("(Clone)"));
		// Reads the private respawnPoint field by reflection; if it is renamed, GetField returns
		// null and the test fails with a null reference, not an assertion.
		Vector3 respawn = (Vector3) typeof(GameProgress).GetField("respawnPoint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Progress);
		Chest last = Named<Chest>("ChestCoins");
		// The respawn point follows ChestCoins: its position plus its respawnOffset.
		Assert.Equal(last.transform.position + last.respawnOffset, respawn);
	}

	[Fact]
	public void ACollectTriggerOnAChestCountsEachOfItsCoins()
	{
		Game.ToGame(0);
		CollectTrigger trigger = Game.Find<CollectTrigger>();
		// Points the trigger at ChestCoins, so touching the trigger collects that chest without
		// the player reaching it.
		trigger.collectible = Named<Chest>("ChestCoins");
		Game.Touch(trigger, 150);
		Assert.Equal(3, Progress.CoinsCollected);
	}

	[Fact]
	public void ScrollGuardianAndPlatesOpenTheirWallsInTurn()
	{
		Game.ToGame(0);
		Put(375);
		Assert.True(Named<Guardian>("Guardian").arrowsContainer.activeSelf);
		WalkTo(470);
		Assert.Equal(1, Progress.currentScrolls[0]);
		Assert.True(Named<Transform>("ScrollBridge").gameObject.activeSelf);
		Assert.Equal(new Vector3(-60, 0, 0), Named<Transform>("PlateWall").localPosition);
		// The scroll messages come in turn: the found message after 160 frames, and the effect
		// message only after 120 more.
		Game.Frames(160);
		Assert.NotNull(Game.Text("ScrollFoundMessage"));
		Assert.Null(Game.Text("ScrollEffectMessage"));
		Game.Frames(120);
		Assert.NotNull(Game.Text("ScrollEffectMessage"));

		// Five coins collected directly, with no walking, are enough here to hide the guardian's
		// arrows before the player reaches it.
		for (int i = 0; i < 5; i++) Progress.CollectCoin(null, false);
		Assert.False(Named<Guardian>("Guardian").arrowsContainer.activeSelf);
		WalkTo(500);
		Game.Hold("Horizontal+Fire1", 1);
		Assert.True(Named<Guardian>("Guardian").collected);
		Game.Frames(40);
		Assert.True(Named<PressurePlate>("GuardianPlate1").activated);
		Assert.False(Named<PressurePlate>("GuardianPlate2").activated);
		Game.Frames(120);
		Assert.Equal(new Vector3(-60, 50, 0), Named<Transform>("GuardianWall1").localPosition);
		Assert.Equal(new Vector3(30, 50, 0), Named<Transform>("GuardianWall2").localPosition);
		Assert.Equal(new Vector3(100, 60, 0), Named<Transform>("ShotWall").localPosition);
	}

	[Fact]
	public void NeoOrbsAreCarriedThenPlacedInSocketsUnlockingSocketeer()
	{
		Game.ToGame(1);
		Game.Frames(60);
		WalkTo(1660);
		Assert.Equal("2", Game.Text("OrbCountLabel"));
		WalkTo(1785);
		Game.Frames(60);
		Assert.Empty(Player.carryingOrbs);
		Assert.False(Player.orbIconContainer.activeSelf);
		Assert.Equal("2/2", Game.Find<GUIManager>().orbSocketsCounter.text);
		Assert.True(Unlocked(AchievementID.Socketeer));
		Assert.Equal(new Vector3(40, 70, 0), Named<Transform>("SocketHatch1").localPosition);
	}

	[Fact]
	public void MorpheusDoorsShardsAndHeartCountAndAllDoorsUnlockGateCrasher()
	{
		Game.ToGame(2);
		Game.Frames(60);
		WalkTo(1760);
		Game.Frames(60);
		// One tuple compares the int current lives with the float maximum; both are six once the
		// heart is taken.
		Assert.Equal((6, 6f), (Player.CurrentLives, Player.MaxLives));
		Assert.True(Named<Door>("Door1").opened);
		// One opened door is not enough for GateCrasher; it unlocks only after the walk to 1985,
		// when all four shards count.
		Assert.False(Unlocked(AchievementID.GateCrasher));
		Assert.Equal("1/4", Game.Find<GUIManager>().orbShardsCounter.text);
		WalkTo(1985);
		Assert.Equal("4/4", Game.Find<GUIManager>().orbShardsCounter.text);
		Assert.All(Game.Find<GUIManager>().orbShardsIcons, icon => Assert.True(icon.activeSelf));
		Assert.True(Unlocked(AchievementID.GateCrasher));
		Assert.True(Progress.goldenSpider.collected);
		// Nothing on this route counts as a scroll for index 2.
		Assert.Equal(0, Progress.currentScrolls[2]);
	}

	[Fact]
	public void AchievementsWindowMovesItsSelectionAndFillsALockedIconByProgress()
	{
		Game.ToGame(0);
		Progress.CollectCoin(null, false);
		Progress.CollectCoin(null, false);
		Game.Press("Achievements");
		Game.Frames(60);
		Assert.Equal("High Five", Game.Text("AchievementTitle"));
		Image[] images = Named<AchievementIcon>("AchievementHighFive").GetComponentsInChildren<Image>();
		Assert.Equal(3, images.Length);
		// Two of five coins give 0.4, mapped onto a fill that spans from 0.08 to 0.9: 0.08 + 0.4 ×
		// 0.82 = 0.408, checked to four decimal places.
		Assert.Equal(0.08f + 0.4f * 0.82f, images[1].fillAmount, 4);
		Assert.NotNull(images[1].rectTransform);
		// One frame of Horizontal moves the selection from High Five to Got 99, and one frame of
		// Vertical- then moves it to Check!.
		Game.Hold("Horizontal", 1);
		Game.Frames(20);
		Assert.Equal("Got 99", Game.Text("AchievementTitle"));
		Game.Hold("Vertical-", 1);
		Game.Frames(20);
		Assert.Equal("Check!", Game.Text("AchievementTitle"));
		Assert.Equal("Complete all 55 rooms of the Original map.", Game.Text("AchievementDescription"));
		Game.Press("Cancel");
		Game.Frames(60);
		// Cancel closes the window, so its header text is no longer found.
		Assert.Null(Game.Text("AchievementsHeader"));
	}

	[Theory]
	[InlineData(1, 0, true)]
	[InlineData(0, 1, false)]
	public void AChestHoldsTheGemOnlyWhenItsCoinsModeSeedIsListed(int originalSeed, int neoSeed, bool gem)
	{
		Game.ToGame(0);
		int gems = Progress.totalGems, coins = Progress.totalCoins;
		// With (1, 0) the Original seed is in seedsForGem {1}, so the totals gain one gem; with
		// (0, 1) only the Neo seed matches, so they gain ChestCoins's three coins instead.
		GameProgress.randomizeSeedOriginal = originalSeed;
		GameProgress.randomizeSeedNeo = neoSeed;
		Chest chest = Object.Instantiate(Named<Chest>("ChestCoins"));
		// Assigned before Game.Frames lets the copy run its first frame, where it decides what it
		// holds and adds to the totals.
		chest.seedsForGem = new[] { 1 };
		Game.Frames(1);
		Assert.Equal(gem, chest.holdsGem);
		Assert.Equal((gems + (gem ? 1 : 0), coins + (gem ? 0 : 3)), (Progress.totalGems, Progress.totalCoins));
	}

	[Theory]
	[InlineData(Mode.Neo, Mode.Original, Mode.Neo)]
	[InlineData(null, Mode.Morpheus, Mode.Morpheus)]
	[InlineData(null, Mode.Original, Mode.Original)]
	public void CollectCoinCountsByTheCoinsTypeOrElseTheGivenMode(Mode? coinType, Mode mode, Mode counted)
	{
		Game.ToGame(0);
		Coin coin = null;
		if (coinType.HasValue)
		{
			coin = Named<Coin>("Coin0");
			// The coin's own type wins over the mode argument: a Neo coin passed with Original
			// counts under Neo, while a null coin counts under the given mode.
			coin.coinType = coinType.Value;
		}
		Progress.CollectCoin(coin, false, mode);
		foreach (Mode m in new[] { Mode.Original, Mode.Neo, Mode.Morpheus })
			Assert.Equal(m == counted ? 1 : 0, Progress.GetCoinsForGameMode(m));
	}

	[Fact]
	public void EveryCoinOfTheTempleUnlocksHoarderOnlyWithNinetyNine()
	{
		Game.ToGame(0);
		for (int i = 0; i < Progress.totalCoins; i++) Progress.CollectCoin(null, false);
		Assert.True(Unlocked(AchievementID.HighFive));
		Assert.False(Unlocked(AchievementID.Hoarder));
		while (Progress.CoinsCollected < 99) Progress.CollectCoin(null, false);
		Assert.True(Unlocked(AchievementID.Got99));
		Assert.True(Unlocked(AchievementID.Hoarder));
	}

	[Theory]
	[InlineData(Mode.Original, true)]
	[InlineData(Mode.Neo, true)]
	[InlineData(Mode.Morpheus, false)]
	public void AGuardianWithoutCoinsCountsGemsInOriginalAndSocketsInNeo(Mode type, bool hides)
	{
		Game.ToGame(0);
		Guardian guardian = Named<Guardian>("Guardian");
		(guardian.guardianType, guardian.needsCoins, guardian.itemsCount) = (type, false, 1);
		Progress.Gems = 1;
		Progress.orbSocketsCollected = 1;
		Progress.CollectCoin(null, false, Mode.Neo);
		guardian.UpdateStatus();
		Assert.Equal(!hides, guardian.arrowsContainer.activeSelf);
	}

	[Fact]
	public void IconProgressClampsCountsDoorsAndMedals()
	{
		Game.ToGame(2);
		Game.Frames(60);
		// Indexes the window's icons by casting the id, so the achievements array must follow the
		// order of AchievementID.
		AchievementIcon Icon(AchievementID id) { return Game.Find<AchievementsWindow>().achievements[(int) id]; }
		for (int i = 0; i < 7; i++) Progress.CollectCoin(null, false);
		// Seven coins against HighFive's five would be 1.4; progress is clamped to 1, while
		// Hoarder shows 7 of 120.
		Assert.Equal(1f, Icon(AchievementID.HighFive).GetProgress());
		Assert.Equal(7 / 120f, Icon(AchievementID.Hoarder).GetProgress());
		WalkTo(1700);
		Assert.Equal(0.5f, Icon(AchievementID.GateCrasher).GetProgress());
		GameProgress.bestDeaths[0] = StatsUpdater.targetDeaths[0];
		GameProgress.bestCoins[0] = StatsUpdater.targetCoins[0];
		GameProgress.bestRevives[2] = StatsUpdater.targetDeaths[2];
		// Reaching the map-0 death and coin targets gives two medals of seven; the revive target
		// for index 2 gives one Morpheus medal of six; all three count toward the master total of
		// nineteen.
		Assert.Equal(2 / 7f, Icon(AchievementID.Medals).GetProgress());
		Assert.Equal(1 / 6f, Icon(AchievementID.MorpheusMedals).GetProgress());
		Assert.Equal(3 / 19f, Icon(AchievementID.MasterMedals).GetProgress());
	}
}
