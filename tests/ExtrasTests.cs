/*
 * Drives the game through the Game helper to check several features: the demo build's dialog, gate
 * and platform list; the contest countdown and final score; the modal info dialogs and their input
 * stack; a new user's reset; the example wheel's motion amount; and the post-processing material
 * factory. Each test begins with Game.Start or Game.ToGame, which rebuild the scene with fresh
 * static fields and a new data folder. It then advances frames, feeds named inputs, and reads the
 * results from shown texts, Time.timeScale, CustomPlayerPrefs and component fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

/// <summary>The demo build, the contest counter, the info dialogs, a new user, the post-processing pieces.</summary>
public class ExtrasTests
{
	/// <summary>CustomInput's modal stack, read as a subclass may.</summary>
	class Modals : CustomInput { public static int Count { get { return modals.Count; } } }

	/// <summary>
	/// Starts the game, waits out the intro, then submits and waits 90 more frames so the platform
	/// selection is on screen. The demo flag is passed on to Game.Start.
	/// </summary>
	static void ToSelection(bool demo = false)
	{
		Game.Start(demo: demo);
		Game.Frames(60);
		Game.Press("Submit");
		Game.Frames(90);
	}

	/// <summary>
	/// Reads the value the wheel has written to its motion-vector material, so the test sees what
	/// the shader receives rather than a field on the wheel.
	/// </summary>
	static float Motion(ExampleWheelController w) { return w.motionVectorRenderer.material.GetFloat(Shader.PropertyToID("_MotionAmount")); }

	[Fact]
	public void DemoShowsItsDialogOnFirstPlayUpgradeOpensTheAddressAndTheCoinOpensTheGate()
	{
		Game.Start(demo: true);
		// start: false keeps the demo scene built just above, because ToGame would otherwise call
		// Start again without the demo flag.
		Game.ToGame(0, false);
		Game.Frames(70);
		Assert.NotNull(Game.Text("DemoMessageText"));
		// A near-zero time scale shows the dialog has paused the game.
		Assert.Equal(0.00001f, Time.timeScale);
		Assert.Equal(2, MusicManager.Instance.songs.Length);
		// Moving right selects the close option, so only its arrows are shown.
		Game.Hold("Horizontal", 2);
		Assert.NotNull(Game.Text("DemoCloseArrows"));
		Assert.Null(Game.Text("DemoUpgradeArrows"));
		Game.Hold("Horizontal-", 2);
		// The upgrade choice is seen only as a printed OpenURL line, so console output is captured
		// for that one press and restored in finally even if the press throws.
		TextWriter console = Console.Out;
		var printed = new StringWriter();
		Console.SetOut(printed);
		try { Game.Press("Submit"); }
		finally { Console.SetOut(console); }
		Assert.StartsWith("OpenURL: https://", printed.ToString());
		Assert.NotNull(Game.Text("DemoMessageText"));
		Game.Hold("Horizontal", 2);
		// Closing the dialog must restore the time scale to 1 and show the gate message.
		Game.Press("Submit");
		Assert.Null(Game.Text("DemoMessageText"));
		Assert.Equal(1f, Time.timeScale);
		Assert.NotNull(Game.Text("DemoGateText"));
		Game.Hold("Horizontal", 60);
		Assert.Null(Game.Text("DemoGateText"));
	}

	[Fact]
	public void DemoSelectionRefusesAPlatformOutsideTheDemoList()
	{
		// Each move right is followed by the selection's wait; the second move lands on a platform
		// outside the demo list.
		ToSelection(demo: true);
		Game.Hold("Horizontal", 1);
		Game.Frames(40);
		Game.Hold("Horizontal", 1);
		Game.Frames(60);
		Assert.Equal("Not available in the demo", Game.Text("NotAvailableText"));
		// Submitting on the refusal returns to the platform choice, and the game container stays
		// inactive.
		Game.Press("Submit");
		Game.Frames(60);
		Assert.Equal("Choose your platform", Game.Text("TitleText"));
		Assert.False(PlatformSelection.instance.gameContainer.activeSelf);
	}

	/// <summary>
	/// seen is the stored flag before play. With 0 the dialog shows on first play, and having shown
	/// in that scene it does not show again on exit. With 1 it is skipped on play, so exit shows
	/// it.
	/// </summary>
	[Theory]
	[InlineData(0, true, false)]
	[InlineData(1, false, true)]
	public void DemoDialogShowsOnFirstPlayUntilSeenAndOnExitOnlyIfNotShownInThatScene(int seen, bool onFirstPlay, bool onExit)
	{
		Game.Start(demo: true);
		// Set after Start, so the fresh statics and new data folder don't wipe it, and before
		// ToGame, so the first play reads it.
		CustomPlayerPrefs.SetInt("DemoDialogShown", seen);
		Game.ToGame(0, false);
		Game.Frames(70);
		Assert.Equal(onFirstPlay, Game.Text("DemoMessageText") != null);
		Game.Press("Cancel");
		// Either way, the flag ends at 1 once the dialog has been dismissed.
		Assert.Equal(1, CustomPlayerPrefs.GetInt("DemoDialogShown"));
		GUIManager.Instance.ExitGame();
		Game.Frames(2);
		Assert.Equal(onExit, Game.Text("DemoMessageText") != null);
	}

	[Fact]
	public void ContestCountsDownAndLeftAltBackspaceResetsAndReloads()
	{
		Game.Start(contest: true);
		Game.ToGame(0, false);
		string shown = Game.Text("ContestTime");
		// The clock starts between 04:00 and 04:59.
		Assert.Matches("^04:[0-5][0-9]$", shown);
		Game.Frames(60);
		// At 60 frames per second, one second of frames must lower the seconds digits by exactly
		// one.
		Assert.Equal(int.Parse(shown.Substring(3)) - 1, int.Parse(Game.Text("ContestTime").Substring(3)));
		// Kept so the reset can be shown to create a new GameProgress rather than keep the old
		// one.
		GameProgress before = GameProgress.Instance;
		Game.Hold("LeftAlt+Backspace", 1);
		Game.Frames(1);
		Assert.Equal("Press Submit", Game.Text("IntroText"));
		Assert.Null(Game.Text("ContestTime"));
		Assert.NotSame(before, GameProgress.Instance);
	}

	/// <summary>
	/// Writes the private remaining-time field by reflection, so a test can place the clock
	/// anywhere without waiting for it to count down.
	/// </summary>
	static void SetContestTime(ContestCounter counter, float seconds)
	{
		typeof(ContestCounter).GetField("currentTime", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(counter, seconds);
	}

	/// <summary>
	/// Worked cases: 125.5 s rounds up to 126 s, shown as 02:06. 59.5 s becomes 60 s, shown as
	/// 01:00. 9.5 s becomes 10 s, shown as 00:10.
	/// </summary>
	[Theory]
	[InlineData(125.5f, "02:06")]
	[InlineData(59.5f, "01:00")]
	[InlineData(9.5f, "00:10")]
	public void ContestTimeShowsWholeSecondsRoundedUp(float left, string text)
	{
		Game.Start(contest: true);
		Game.ToGame(0, false);
		SetContestTime(Game.Find<ContestCounter>(), left);
		// One frame lets the counter redraw; losing about 1/60 s doesn't carry any case past a
		// whole second.
		Game.Frames(1);
		Assert.Equal(text, Game.Text("ContestTime"));
	}

	[Fact]
	public void ContestAtZeroScoresCoinsGemsAndScrollsAndFreezesTheGame()
	{
		Game.Start(contest: true);
		Game.ToGame(0, false);
		ContestCounter counter = Game.Find<ContestCounter>();
		Player player = Game.Find<Player>();
		// Only two Original-mode coins are taken, by calling DoCollect as touching them would.
		foreach (Coin coin in UnityEngine.Object.FindObjectsOfType<Coin>().Where(c => c.coinType == GameProgress.GameMode.Original).Take(2))
			coin.DoCollect(player);
		GameProgress.Instance.Gems = 2;
		counter.secretScrolls[0].collected = true;
		GameProgress.Instance.chalice.collected = GameProgress.Instance.goldenSpider.collected = true; // no scrolls: they score nothing
		// Half a second remains, and 40 frames run it down to zero.
		SetContestTime(counter, 0.5f);
		Game.Frames(40);
		Assert.Equal("00:00", Game.Text("ContestTime"));
		// Worked score: 2 coins × 1 + 2 gems × 3 + 1 scroll × 5 = 2 + 6 + 5 = 13.
		Assert.EndsWith("Coins: 2 x 1pt. | Gems: 2 x 3pt. | Secret Scrolls: 1 x 5PT. | ------------------------------ | Your final score: 13",
			Game.Text("ContestResultsText"));
		Assert.Equal(0.00001f, Time.timeScale);
	}

	/// <summary>
	/// For both dialogs, Pause must not open the pause GUI while the dialog is up. Submit closes it
	/// and empties the modal stack, after which Pause works again.
	/// </summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void InfoDialogTakesAllInputUntilSubmitClosesIt(bool signIn)
	{
		Game.ToGame();
		string text = signIn ? "UserSignInRequiredText" : "ControllerMessageText";
		if (signIn) UserSignInRequiredMessage.Show();
		else ControllerMessage.Show();
		Game.Press("Pause");
		Assert.NotNull(Game.Text(text));
		Assert.False(GUIManager.guiShown);
		Game.Press("Submit");
		Assert.Null(Game.Text(text));
		Assert.Equal(0, Modals.Count);
		Game.Press("Pause");
		Assert.True(GUIManager.guiShown);
	}

	[Fact]
	public void ModalStackGivesInputToTheLastDialogOnlyAndShowingTwiceDoesNotStack()
	{
		Game.ToGame();
		ControllerMessage.Show();
		// A second Show of the same dialog does not push it again, so the two dialogs make a stack
		// of 2.
		ControllerMessage.Show();
		UserSignInRequiredMessage.Show();
		Assert.Equal(2, Modals.Count);
		// Only the last shown dialog, the sign-in one, takes this Submit; the controller dialog
		// stays open.
		Game.Press("Submit");
		Assert.Null(Game.Text("UserSignInRequiredText"));
		Assert.NotNull(Game.Text("ControllerMessageText"));
		Game.Press("Submit");
		Assert.Null(Game.Text("ControllerMessageText"));
		Assert.Equal(0, Modals.Count);
	}

	[Fact]
	public void UserSignedOutWarnsOfLostProgressAndSubmitExitsToThePlatformSelection()
	{
		Game.ToGame();
		// Setting progressChanged makes the dialog pick the lost-progress text over the saved one.
		UserSignedOutMessage.progressChanged = true;
		UserSignedOutMessage.Show();
		Game.Frames(1);
		Assert.NotNull(Game.Text("SignedOutProgress"));
		Assert.Null(Game.Text("SignedOutSaved"));
		Game.Press("Submit");
		Assert.NotNull(Game.Text("SignedOutExiting"));
		Game.Frames(60);
		Assert.Equal("Choose your platform", Game.Text("TitleText"));
		// Exiting clears the flag and leaves no modal open.
		Assert.False(UserSignedOutMessage.progressChanged);
		Assert.Equal(0, Modals.Count);
	}

	[Fact]
	public void NewUserSignedInResetsRecordsAndUnlocksAndReselectsTheFirstPlatform()
	{
		ToSelection();
		// One move right leaves the first platform, so the reset's reselection can be seen.
		Game.Hold("Horizontal", 1);
		Game.Frames(60);
		// Seeds a best-deaths record and a modifier unlock for the new-user path to clear.
		GameProgress.bestDeaths[0] = 3;
		CustomPlayerPrefs.SetInt("GameModifierUnlocked2", 1);
		PlatformSelection.instance.StartCoroutine(PlatformSelection.instance.OnNewUserSignedIn());
		Assert.Equal("Syncing user...", Game.Text("SyncingUserText"));
		Game.Frames(60);
		Assert.Null(Game.Text("SyncingUserText"));
		// 999 is the value an empty best-deaths row holds.
		Assert.Equal(999, GameProgress.bestDeaths[0]);
		Assert.Equal(0, CustomPlayerPrefs.GetInt("GameModifierUnlocked2"));
		Assert.EndsWith("_PLATFORMS", PresenceManager.currentPresenceId);
		Assert.StartsWith("Black and white TV", Game.Text("DescriptionText"));
	}

	[Fact]
	public void ArrowKeysSpinTheWheelAndItsMotionAmountReachesTheMaterialClamped()
	{
		Game.Start();
		ExampleWheelController wheel = Game.Find<ExampleWheelController>();
		Game.Hold("UpArrow", 10);
		// Ten frames of the up arrow reach about 0.06, compared to three decimals.
		Assert.Equal(0.06f, Motion(wheel), 3);
		Game.Hold("UpArrow", 60);
		// Sixty more frames reach the 0.25 cap exactly.
		Assert.Equal(0.25f, Motion(wheel));
		Game.Hold("DownArrow", 200);
		// Two hundred frames of the down arrow pass through zero to the -0.25 floor.
		Assert.Equal(-0.25f, Motion(wheel));
	}

	[Fact]
	public void MaterialFactoryGivesOneNamedMaterialPerShaderAndDestroysThemOnDispose()
	{
		Game.Start();
		// Built directly rather than taken from the scene, so the factory's own caching and
		// disposal can be tested.
		var factory = new MaterialFactory();
		Material uber = factory.Get("Hidden/Post FX/Uber Shader");
		Assert.Same(uber, factory.Get("Hidden/Post FX/Uber Shader"));
		// The material is named from the shader's last path part: Hidden/Post FX/Uber Shader gives
		// PostFX - Uber Shader.
		Assert.Equal("PostFX - Uber Shader", uber.name);
		Assert.Equal("Hidden/Post FX/Uber Shader", uber.shader.name);
		Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Missing"));
		factory.Dispose();
		// Unity's overloaded == reports a destroyed object as null while the C# reference still
		// exists.
		Assert.True(uber == null);
		// Dispose also empties the cache, so Get builds a new material.
		Assert.NotSame(uber, factory.Get("Hidden/Post FX/Uber Shader"));
	}
}
