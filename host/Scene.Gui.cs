/*
 * Builds the in-game interface under one "GUI" object: a camera that draws only the UI layer, the
 * GUIManager with its map counters and menu pages, the exit fade, the demo dialog's holder, the
 * achievements window, the save icon and the FPS counter. BuildGui stores the manager in the
 * static gui and fills its fields as it builds each page, and buttons call back into it through
 * lambdas. The stats page gets its fields by name through reflection. The achievements window
 * takes one icon per AchievementID, with text from achievementTexts and secretAchievements.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static JalroVio.AchievementsManager;

public static partial class GameScene
{
	/// <summary>The pause menu (GUIManager), the achievements window, the save icon and the FPS counter.</summary>
	static void BuildGui()
	{
		// The camera's culling mask comes from LayerMask.GetMask("UI"), so it renders only objects
		// on that layer.
		GameObject go = Obj("GUI", gameContainer.transform, -4000, -4000);
		Camera guiCamera = Add<Camera>(go);
		guiCamera.cullingMask = LayerMask.GetMask("UI");
		Sound(go);
		// BuildDemo reads gui.demoMessage, which is set further down, so BuildGui has to run
		// before BuildDemo, or gui is still null there.
		GUIManager g = gui = Add<GUIManager>(go);
		g.audioMixer = mixer;
		g.buttonSelectSound = Clip("ButtonSelect", 0.2f);
		g.buttonPressSound = Clip("ButtonPress", 0.2f);
		g.transitionTimeStep = 0.1f;
		g.transitionSlices = 5;
		g.guiDisplay = Obj("GUIDisplay", go.transform);
		// The display is scaled to 240 by 160 units.
		g.guiDisplay.transform.localScale = new Vector3(240, 160, 1);
		Drawn(g.guiDisplay);
		g.guiCanvas = Add<Canvas>(Ui("GUICanvas", go.transform, false));
		Transform gc = g.guiCanvas.transform;

		Transform map = Ui("Map", gc).transform;
		g.bulletsCounter = Label("BulletsCounter", map, "0/2");
		g.gemsCounter = Label("GemsCounter", map, "0/0");
		g.orbSocketsCounter = Label("OrbSocketsCounter", map, "0/0");
		g.coinsCounter = Label("CoinsCounter", map, "0/0");
		g.orbShardsCounter = Label("OrbShardsCounter", map, "0/4");
		// Enumerable.Range(1, 4) gives the four icons "OrbShardIcon1" to "OrbShardIcon4", which
		// matches the "0/4" placeholder of the shard counter.
		g.orbShardsIcons = Enumerable.Range(1, 4).Select(i => Picture("OrbShardIcon" + i, map, false).gameObject).ToArray();
		g.playerIcon = Picture("PlayerIcon", map);
		g.completedIconsContainer = Ui("CompletedIcons", map);
		g.completedIconsContainerNeo = Ui("CompletedIconsNeo", map);
		g.completedIconsContainerMorpheus = Ui("CompletedIconsMorpheus", map);
		g.chestsIconsContainer = Ui("ChestIcons", map);
		g.shortcutsContainer = Ui("Shortcuts", map);

		Transform m = (g.mainMenu = Ui("MainMenu", gc)).transform;
		Label("PauseTitle", m, "Paused");
		// Each lambda captures g, so the buttons call the manager built here and need no other
		// lookup at click time.
		g.continueBtn = Button("ContinueBtn", m, "Continue", () => g.ResumeGame());
		g.optionsBtn = Button("OptionsBtn", m, "Options", () => g.ShowOptions());
		g.restartBtn = Button("RestartBtn", m, "Restart", () => g.ShowRestartDialog());
		g.exitBtn = Button("ExitBtn", m, "Exit", () => g.ShowExitDialog());
		Link(false, g.continueBtn, g.optionsBtn, g.restartBtn, g.exitBtn);

		Transform o = (g.optionsMenu = Ui("OptionsMenu", gc, false)).transform;
		Label("OptionsTitle", o, "Options");
		g.soundBtn = Button("SoundBtn", o, "Sound: 5/5", () => g.SoundVolumeUp());
		g.musicBtn = Button("MusicBtn", o, "Music: 4/5", () => g.MusicVolumeUp());
		g.helpBtn = Button("HelpBtn", o, "Help", () => g.ShowHelp());
		// The Back button is only part of the link chain and is not stored on the manager.
		Link(false, g.soundBtn, g.musicBtn, g.helpBtn, Button("OptionsBackBtn", o, "Back", () => g.HideOptions()));

		Transform h = (g.helpMenu = Ui("HelpMenu", gc, false)).transform;
		Label("HelpTitle", h, "Help");
		CustomButton controlsTab = Button("ControlsBtn", h, "Controls", () => g.ShowControls());
		CustomButton statsTab = Button("StatsBtn", h, "Stats", () => g.ShowStats());
		g.helpBackBtn = Button("HelpBackBtn", h, "Back", () => g.HideHelp());
		// The two Link calls set up the tab row and the column from Controls to Back; the lines
		// below add the routes these calls do not give, namely Stats down to Back and Back left
		// and right to the two tabs.
		Link(true, controlsTab, statsTab);
		Link(false, controlsTab, g.helpBackBtn);
		statsTab.navigation.selectOnDown = g.helpBackBtn;
		(g.helpBackBtn.navigation.selectOnLeft, g.helpBackBtn.navigation.selectOnRight) = (controlsTab, statsTab);
		Transform c = (g.controls = Ui("Controls", h)).transform;
		// Each pair gives a label name suffix and its text, so ("Move", ...) becomes the label
		// "ControlsMove" under the Controls page.
		foreach (var (name, text) in new[] { ("Move", "Move: Left / Right"), ("Jump", "Jump: Jump"), ("Shoot", "Shoot: Fire"),
			("Pause", "Pause: Pause"), ("Achievements", "Achievements: Achievements"), ("Zoom", "Zoom: Zoom In / Zoom Out"),
			("Machine", "Change machine: Machine Left / Right") })
			Label("Controls" + name, c, text);
		// The stats page sits next to the controls page under the help menu, and the ShowControls
		// and ShowStats buttons switch between them.
		BuildStats(g.stats = Ui("Stats", h, false));

		Transform r = (g.restartDialog = Ui("RestartDialog", gc, false)).transform;
		Label("RestartMessage", r, "Restart from the beginning? All progress in this game mode will be lost.");
		g.restartNoBtn = Button("RestartNoBtn", r, "No", () => g.HideRestartDialog());
		Link(false, g.restartNoBtn, Button("RestartYesBtn", r, "Yes", () => g.RestartGame()));

		Transform e = (g.exitDialog = Ui("ExitDialog", gc, false)).transform;
		g.exitMessage = Label("ExitMessage", e, "Exit to the platform selection? Your progress is saved.").gameObject;
		// The exit dialog holds three alternative messages, and the manager keeps each one as a
		// GameObject rather than as a Text.
		g.exitMessageCampfires = Label("ExitMessageCampfires", e, "Exit to the platform selection? You will go on from the last campfire.", false).gameObject;
		g.exitMessageLoseAll = Label("ExitMessageLoseAll", e, "Exit to the platform selection? With limited lives this run's progress will be lost.", false).gameObject;
		g.exitNoBtn = Button("ExitNoBtn", e, "No", () => g.HideExitDialog());
		Link(false, g.exitNoBtn, Button("ExitYesBtn", e, "Yes", () => g.ExitGame()));

		// The white fade and the demo dialog hang under the shared canvas, not under the GUI
		// canvas, and the fade's material is kept apart from it in whiteFadeMat.
		Image white = Picture("ExitWhiteFade", canvas.transform, false);
		g.whiteFade = white.gameObject;
		g.whiteFadeMat = white.material;
		g.whiteSound = Clip("ExitWhite", 1.5f);
		g.demoMessage = Ui("DemoMessage", canvas.transform, false);

		BuildAchievementsWindow();

		GameObject saving = Ui("SaveIcon", canvas.transform);
		SaveIcon saveIcon = Add<SaveIcon>(saving);
		saveIcon.saveContainer = Ui("SaveContainer", saving.transform);
		Picture("SaveSpinner", saveIcon.saveContainer.transform);
		Label("SaveText", saveIcon.saveContainer.transform, "Saving...");

		// The text starts at 60 FPS for both current and average, the same value as the averageFps
		// seed.
		FPSCounter fps = Add<FPSCounter>(Ui("FPSCounter", canvas.transform));
		fps.averageFps = 60;
		fps.fpsText = Label("FPSText", fps.transform, "Current: 60 FPS\nAverage: 60 FPS\n-");
	}

	/// <summary>The pause menu's stats page: current, target and best per row, a medal for current and best.</summary>
	static void BuildStats(GameObject page)
	{
		StatsUpdater s = Add<StatsUpdater>(page);
		s.creditsStats = false;
		Transform t = page.transform;
		// Set writes a public field of the StatsUpdater by name through reflection. Type.GetField
		// returns null for a name that does not exist, and SetValue then throws, so every name
		// built below must match a field exactly.
		void Set(string field, object value) { typeof(StatsUpdater).GetField(field).SetValue(s, value); }
		foreach (string column in new[] { "Current", "Target", "Best" }) Label("Stats" + column + "Header", t, column);
		// For the row "Deaths" the loop fills currentDeaths, targetDeathsLabel, bestDeaths,
		// medalCurrentDeaths and medalBestDeaths, so adding a row needs all five fields on
		// StatsUpdater.
		foreach (string row in new[] { "Time", "Deaths", "Coins", "Scrolls", "Rooms", "Shots", "Enemies" })
		{
			// Only the time row uses the minutes and seconds form "00'00''". Every other row
			// starts at "0".
			string zero = row == "Time" ? "00'00''" : "0";
			Label("Stats" + row + "Row", t, row);
			Set("current" + row, Label("StatsCurrent" + row, t, zero));
			Set("target" + row + "Label", Label("StatsTarget" + row, t, zero));
			Set("best" + row, Label("StatsBest" + row, t, zero));
			Set("medalCurrent" + row, Picture("MedalCurrent" + row, t, false).gameObject);
			Set("medalBest" + row, Picture("MedalBest" + row, t, false).gameObject);
		}
	}

	/// <summary>Title and goal per achievement; the secret ones hide their goal until unlocked.</summary>
	static readonly Dictionary<AchievementID, (string title, string goal)> achievementTexts = new Dictionary<AchievementID, (string, string)>
	{
		// The dictionary is indexed by every AchievementID from 0 up to Count - 1 while the window
		// is built, so each such id needs an entry here, or the indexer throws
		// KeyNotFoundException.
		[AchievementID.HighFive] = ("High Five", "Collect 5 coins."),
		[AchievementID.Got99] = ("Got 99", "Collect 99 coins."),
		[AchievementID.Hoarder] = ("Get Rich", "Collect every coin of the temple."),
		[AchievementID.Shiny] = ("Oooh, Shiny!", "Find your first gem."),
		[AchievementID.ChestMaster] = ("Chest Master", "Find the gems of all 8 chests."),
		[AchievementID.ProfessionalsOnly] = ("Professionals Only", "Reach the place only professionals get to."),
		[AchievementID.WatchYourHead] = ("Watch Your Head", "Find what hangs above your head."),
		[AchievementID.FreshAir] = ("Fresh Air", "Finish the Original game."),
		[AchievementID.ShortcutsScroll] = ("Shortcuts Scroll", "Find the scroll of shortcuts."),
		[AchievementID.TreasuresScroll] = ("Treasures Scroll", "Find the scroll of treasures."),
		[AchievementID.CompletionScroll] = ("Completion Scroll", "Find the scroll of completion."),
		[AchievementID.Check] = ("Check!", "Complete all 55 rooms of the Original map."),
		[AchievementID.ColdHeart] = ("Cold Heart", "Kill 50 enemies."),
		[AchievementID.FlyingShooter] = ("Flying Shooter", "Hit the hidden target with a shot."),
		[AchievementID.BatWoman] = ("Bat Woman", "Stay 20 seconds among the enemies without killing any."),
		[AchievementID.Shots] = ("Sharpshooter", "Finish the Original game with 99 shots or fewer."),
		[AchievementID.Pacifist] = ("Pacifist", "Finish the Original game killing 20 enemies or fewer."),
		[AchievementID.Deaths] = ("Survivor", "Finish the Original game with 20 deaths or fewer."),
		[AchievementID.Sprinter] = ("Sprinter", "Finish the Original game in 40 minutes or less."),
		[AchievementID.Medals] = ("Medals", "Win every medal of the Original game."),
		[AchievementID.NeoHoarder] = ("Neo Hoarder", "Collect every coin in Neo."),
		[AchievementID.Socketeer] = ("Socketeer", "Place all 12 orbs in their sockets."),
		[AchievementID.InTheGarden] = ("In the Garden", "Finish the Neo game."),
		[AchievementID.NeoCompletionist] = ("Neo Completionist", "Complete all 20 rooms of the Neo map."),
		[AchievementID.NeoMedals] = ("Neo Medals", "Win every medal of the Neo game."),
		[AchievementID.MorpheusHoarder] = ("Morpheus Hoarder", "Collect every coin in Morpheus."),
		[AchievementID.ItsMagic] = ("It's Magic", "Teleport 50 times."),
		[AchievementID.DontRestInPeace] = ("Don't Rest in Peace", "Wake 50 ghosts."),
		[AchievementID.GateCrasher] = ("Gate Crasher", "Open every door in Morpheus."),
		[AchievementID.Healed] = ("Healed", "Finish the Morpheus game."),
		[AchievementID.IDontDie] = ("I Don't Die", "Finish the Morpheus game without a revive."),
		[AchievementID.MorpheusCheck] = ("Morpheus Check", "Complete all 27 rooms of the Morpheus map."),
		[AchievementID.MorpheusMedals] = ("Morpheus Medals", "Win every medal of the Morpheus game."),
		[AchievementID.GameChanger] = ("Game Changer", "Play with a game modifier on."),
		[AchievementID.ThatsHigh] = ("That's High!", "Jump again in mid-air."),
		[AchievementID.UselessJunk] = ("Useless Junk", "Pick up bullets while your ammo is infinite."),
		[AchievementID.NewWayToPlay] = ("A New Way to Play", "Play with limited lives and campfires."),
		[AchievementID.EasyMode] = ("Easy Mode", "Play with double jump and infinite ammo."),
		[AchievementID.MasterFinish] = ("Master of Endings", "See all three endings."),
		[AchievementID.MasterMedals] = ("Master of Medals", "Win every medal of all three games."),
	};

	/// <summary>
	/// Icons for these ids show "A secret of the temple." as their locked description instead of
	/// their goal.
	/// </summary>
	static readonly AchievementID[] secretAchievements = { AchievementID.ProfessionalsOnly, AchievementID.WatchYourHead, AchievementID.FlyingShooter, AchievementID.BatWoman };

	/// <summary>The achievements window: a 10-wide grid of icons, a selection frame, title and description, and the unlock notification.</summary>
	static void BuildAchievementsWindow()
	{
		GameObject go = Ui("AchievementsWindow", gameContainer.transform);
		Sound(go, Clip("AchievementSelect", 0.2f));
		AchievementsWindow w = Add<AchievementsWindow>(go);
		w.openSound = Clip("AchievementsOpen", 0.5f);
		w.unlockedSound = Clip("AchievementUnlocked", 1f);
		w.window = Ui("AchievementsPanel", go.transform, false);
		Anim(w.window, ("Show", true, "Shown"), ("Show", false, "Hidden"));
		Transform p = w.window.transform;
		Label("AchievementsHeader", p, "Achievements");
		w.selection = Picture("AchievementSelection", p).rectTransform;
		// The title and description start out showing HighFive's text.
		w.achievementTitle = Label("AchievementTitle", p, achievementTexts[AchievementID.HighFive].title);
		w.achievementDescription = Label("AchievementDescription", p, achievementTexts[AchievementID.HighFive].goal);
		// The array length is AchievementID.Count, and index i is cast back to an id, so icon i
		// always stands for the achievement whose value is i.
		w.achievements = new AchievementIcon[(int) AchievementID.Count];
		for (int i = 0; i < w.achievements.Length; i++)
		{
			var id = (AchievementID) i;
			Image image = Picture("Achievement" + id, p);
			image.rectTransform.sizeDelta = new Vector2(30, 30);
			// Icons fill rows of 10 with steps of 33 across and 32 down, which leaves 3 and 2
			// units between the 30-unit icons. For i = 13 the column is 3 and the row is 1, which
			// gives x = -149 + 99 = -50 and y = 87 - 32 = 55.
			image.rectTransform.anchoredPosition = new Vector2(-149 + 33 * (i % 10), 87 - 32 * (i / 10));
			AchievementIcon icon = w.achievements[i] = Add<AchievementIcon>(image.gameObject);
			icon.achievementId = id;
			// Sprite names come from the enum name, so the art for Got99 must be named "Got99
			// locked" and "Got99 unlocked".
			icon.lockedSprite = Art(id + " locked");
			icon.unlockedSprite = Art(id + " unlocked");
			(icon.title, icon.unlockedDescription) = achievementTexts[id];
			icon.lockedDescription = secretAchievements.Contains(id) ? "A secret of the temple." : icon.unlockedDescription;
		}
		GameObject note = Ui("AchievementNotification", go.transform, false);
		// The notification has its own animator with the same Show parameter as the window, so
		// both are driven the same way.
		w.notificationAnim = Anim(note, ("Show", true, "Shown"), ("Show", false, "Hidden"));
		w.notificationLocked = Picture("NotificationLocked", note.transform);
		w.notificationUnlocked = Picture("NotificationUnlocked", note.transform);
		Label("NotificationText", note.transform, "Achievement unlocked!");
	}
}
