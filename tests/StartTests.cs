/*
 * Tests the start flow: intro, platform selection and its exit dialog, the modes and modifier
 * screens, and the pause menu's options, restart and exit. Every step uses inputs through Game and
 * reads UI text by object name; a null text means the element is no longer shown. One test runs
 * the game twice through RunHost on the same data folder, so the mode chosen in the first run is
 * checked in the second run's output.
 */
using System.IO;
using JalroVio;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>The start: intro, platform selection, mode and modifier screens, pause menu.</summary>
public class StartTests
{
	[Fact]
	public void SubmitThroughTheIntroPutsThePlayerInTheChosenModesStartRoom()
	{
		Game.ToGame(2);
		Assert.Equal(GameProgress.GameMode.Morpheus, GameProgress.Instance.gameMode);
		Assert.Equal(1f, Time.timeScale);
		Game.Frames(60);
		Vector3 p = Game.Find<Player>().transform.position;
		// After 60 frames the player is in the Morpheus start room, with a full clip.
		Assert.InRange(p.x, 1560, 1800);
		Assert.InRange(p.y, 240, 400);
		Assert.Equal("2/2", GUIManager.Instance.bulletsCounter.text);
	}

	[Fact]
	public void SelectionMovesBetweenPlatformsAndItsExitDialogClosesOrQuits()
	{
		Game.Start();
		Game.Frames(60);
		Assert.Equal("Press Submit", Game.Text("IntroText"));
		Game.Press("Submit");
		Game.Frames(90);
		string first = Game.Text("DescriptionText");
		Game.Hold("Horizontal", 1);
		Game.Frames(60);
		// One step right changes the platform description.
		Assert.NotEqual(first, Game.Text("DescriptionText"));
		Game.Press("Cancel");
		Assert.Equal("Exit the game?", Game.Text("SelectionExitQuestion"));
		// From the exit question, one step right and Submit closes the dialog without quitting;
		// one step left and Submit quits.
		Game.Hold("Horizontal", 1);
		Game.Press("Submit");
		Assert.Null(Game.Text("SelectionExitQuestion"));
		Assert.False(Engine.quitRequested);
		Game.Press("Cancel");
		Game.Hold("Horizontal-", 1);
		Game.Press("Submit");
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void ChosenModeIsWhereTheNextRunStarts()
	{
		string data = Directory.CreateTempSubdirectory("game").FullName;
		// The first run enters mode 1, pauses, goes down three entries, submits and quits. The
		// second run passes the intro and screens and prints what is shown.
		Game.RunHost(data, Game.ToGameCommands(1) + "press Pause;wait 40;hold Vertical- 1;wait 20;hold Vertical- 1;wait 20;hold Vertical- 1;wait 20;press Submit;wait 5;quit");
		string output = Game.RunHost(data, "wait 60;press Submit;wait 90;press Submit;wait 150;press Submit;wait 5;look");
		Assert.Contains("NeoDescription:", output);
		Assert.DoesNotContain("OriginalDescription:", output);
	}

	[Fact]
	public void ModifierScreenTogglesAModifierThatActsOnThePlayer()
	{
		Game.Start();
		CustomPlayerPrefs.SetInt("GameModifierUnlocked2", 1);
		Game.ToModes();
		Game.Press("Submit");
		Game.Frames(25);
		// The first modifier is still locked; two steps right reach the unlocked modifier 2.
		Assert.Equal("Locked", Game.Text("ModifierToggleButtonText"));
		Game.Menu("Horizontal", 2, 25);
		Assert.Equal("Toggle", Game.Text("ModifierToggleButtonText"));
		Game.Press("Submit");
		Game.Frames(25);
		Game.Menu("Vertical-", 1, 25);
		Game.Press("Submit");
		Game.Frames(90);
		Game.Press("Submit");
		Game.Frames(10);
		// The toggle reaches the player's control as double jump and unlocks an achievement.
		Assert.True(GameProgress.Instance.player.playerControl.DoubleJumpEnabled);
		Assert.True(AchievementsManager.Instance.IsAchievementUnlocked(AchievementsManager.AchievementID.GameChanger));
	}

	[Fact]
	public void PauseMenuOptionsStepTheVolumesAndCancelStepsBack()
	{
		Game.ToGame();
		Game.PauseMenu(1);
		Assert.NotNull(Game.Text("SoundBtnText"));
		Game.Menu("Horizontal-");
		// One step left lowers sound from 5 to 4, and the mixer reads -5 dB.
		Assert.Equal("Sound: 4/5", Game.Text("SoundBtnText"));
		GUIManager.Instance.audioMixer.GetFloat("SoundVol", out float decibels);
		Assert.Equal(-5f, decibels);
		Game.Menu("Vertical-");
		Game.Menu("Horizontal");
		Assert.Equal("Music: 5/5", Game.Text("MusicBtnText"));
		Game.Menu("Horizontal");
		// Music at 5 wraps to 0 when stepped up.
		Assert.Equal("Music: 0/5", Game.Text("MusicBtnText"));
		Game.Press("Cancel");
		Assert.Equal("Paused", Game.Text("PauseTitle"));
		// The first Cancel returns to the pause title, and the second resumes play at normal
		// speed.
		Game.Press("Cancel");
		Game.Frames(60);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void RestartYesResetsTheModeAndReloadsTheScene()
	{
		Game.ToGame();
		GameProgress old = GameProgress.Instance;
		Game.PauseMenu(2);
		Assert.NotNull(Game.Text("RestartMessage"));
		Game.Menu("Vertical-");
		Game.Press("Submit");
		Game.Frames(10);
		// Unity's == treats the destroyed old instance as null once the scene reloads.
		Assert.True(old == null);
		Assert.NotNull(Game.Text("IntroText"));
	}

	[Fact]
	public void ExitSavesAndFadesBackToTheSelection()
	{
		Game.ToGame();
		Game.PauseMenu(3);
		Assert.NotNull(Game.Text("ExitMessage"));
		Game.Menu("Vertical-");
		Game.Press("Submit");
		Game.Frames(150);
		// Exiting writes both the progress file and the settings file before fading back to the
		// selection.
		Assert.True(File.Exists(Path.Combine(Game.Data, "progress.dat")));
		Assert.True(File.Exists(Path.Combine(Game.Data, "settings.dat")));
		Assert.Equal("Choose your platform", Game.Text("TitleText"));
	}
}
