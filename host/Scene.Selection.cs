/*
 * Builds the platform selection screen and its intro canvas, then wires every object, text and
 * sound into one PlatformSelection component that is kept in the static platformSelection. The
 * platform, mode and modifier tables feed parallel arrays on that component, and the arrays are
 * indexed by the order of the tables. Platform i therefore has its image, border, virtual platform
 * and description at index i, and modifier i is built for ModifierType value i. Demo builds
 * restrict the platforms and show the extra demo objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VP = SimulatedPlatform.VirtualPlatform;

public static partial class GameScene
{
	/// <summary>The selection screen, for the parts of the scene built after it (demo content).</summary>
	static PlatformSelection platformSelection;

	/// <summary>The virtual platforms in SimulatedPlatform's machine order, which "SelectedPlatform" indexes.</summary>
	static readonly (VP platform, string description)[] selectionPlatforms =
	{
		(VP.BlackWhiteTV, "Black and white TV: grey shades on a glowing tube, with a deeper sound"),
		(VP.InvertedGreenPC, "Green PC monitor: inverted green phosphor, dark pixels on a bright screen"),
		(VP.Maple, "Maple home computer: a few bold colours on black"),
		(VP.SomeToy, "Green handheld: four shades of green"),
		(VP.SomeToyAdvanced, "Handheld plus: four shades with a ghosting shadow"),
		(VP.ColorNSBOS, "Colour handheld: a small screen in bright colours"),
		(VP.Emulator, "Emulator: sharp, clean pixels on a modern screen"),
	};

	/// <summary>
	/// The mode loop in BuildSelection always reads three entries, so this table needs at least
	/// three rows, and any rows past the third are not used.
	/// </summary>
	static readonly (string mode, string description)[] selectionModes =
	{
		("Original", "The temple as it first was: coins, gems and scrolls"),
		("Neo", "A new temple: carry the orbs to their sockets"),
		("Morpheus", "A dream of the temple, with limited lives and campfires"),
	};

	/// <summary>Per GameModifier.ModifierType: title, locked description, description, special descriptions 1 and 2.</summary>
	static readonly (string title, string locked, string description, string special1, string special2)[] selectionModifiers =
	{
		("Limited lives", "Finish the game in Morpheus mode to unlock", "Limited lives: lose them all and you go back to the last campfire",
			"Limited lives without campfires: lose them all and you go back to your last save", "Unlimited lives, but every death takes you back to the last campfire"),
		("Campfires", "Finish the game in Morpheus mode to unlock", "Campfires: they refill your lives and keep your place",
			"Campfires: every death takes you back to the last campfire you lit", "No campfires: lose all your lives and you go back to your last save"),
		("Double jump", "Finish the game in any mode to unlock", "Double jump: jump once more in mid-air", "Double jump on: press Jump again in mid-air", ""),
		("Infinite ammo", "Finish the game in Neo mode to unlock", "Infinite ammo: shoot as much as you like", "", ""),
		("Rhino armor", "Find the rhino to unlock", "Rhino armor: nothing can hurt you", "Rhino armor on: nothing can hurt you", ""),
	};

	/// <summary>What the play prompt's animation does: its text shows in "Shown" and hides in "Hidden".</summary>
	class PromptState : StateMachineBehaviour
	{
		/// <summary>
		/// The prompt text is a separate object, which this behaviour turns on or off whenever the
		/// animator enters the state it is attached to.
		/// </summary>
		public GameObject text;
		public bool show;
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { text.SetActive(show); }
	}

	static void BuildSelection()
	{
		GameObject root = Obj("PlatformSelection");
		// The static field is set before anything else, so the parts of the scene built later can
		// reach the screen even though it is still being filled in.
		PlatformSelection s = platformSelection = Add<PlatformSelection>(root);
		Transform ui = Ui("SelectionUI", root.transform).transform;
		s.speed = 2f;
		s.fadeSpeed = 2f;
		// The two keys give a straight line from (0, 0) to (1, 1), which makes the movement run at
		// an even pace.
		s.movementCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		s.gameContainer = gameContainer;
		s.simulationMgr = simulation;
		s.gameCamera = gameCamera.gameObject;
		s.musicManager = music.gameObject;
		s.audioMixer = mixer;

		GameObject cam = Obj("SelectionCamera");
		// The camera sits at y -10000, the same offset as the platforms container below, and at z
		// -10 so it is in front of the sprites at z 0.
		cam.transform.localPosition = new Vector3(0, -10000, -10);
		s.selectionCamera = Add<Camera>(cam);
		// An orthographic size of 360 is half the view height, so the camera shows 720 units from
		// top to bottom.
		s.selectionCamera.orthographicSize = 360;

		s.introText = Label("IntroText", ui, "Press Submit");
		s.titleText = Label("TitleText", ui, "Choose your platform", false);
		s.logoImage = Picture("Logo", ui, false);
		s.description = Label("DescriptionText", ui, "", false);
		s.description.rectTransform.sizeDelta = new Vector2(600, 48);

		GameObject platforms = s.platformsContainer = Obj("Platforms", root.transform, 0, -10000, false);
		// The four arrays get one slot per entry in selectionPlatforms, which is 7 here, and index
		// i means the same platform in each of them.
		int n = selectionPlatforms.Length;
		s.platforms = new VP[n];
		s.selectionImages = new GameObject[n];
		s.selectionBorders = new SpriteRenderer[n];
		s.descriptionTexts = new string[n];
		for (int i = 0; i < n; i++)
		{
			(VP p, string text) = selectionPlatforms[i];
			// Names come from the enum, so the first slot is "BlackWhiteTVSlot", and it holds
			// "BlackWhiteTVImage" and "BlackWhiteTVBorder".
			Transform slot = Obj(p + "Slot", platforms.transform).transform;
			Drawn(s.selectionImages[i] = Obj(p + "Image", slot));
			// Drawn returns a value that is stored straight into the SpriteRenderer array, so the
			// border's renderer is kept without a second lookup.
			s.selectionBorders[i] = Drawn(Obj(p + "Border", slot));
			s.platforms[i] = p;
			s.descriptionTexts[i] = text;
		}

		// The play prompt is a child of the title text, so it moves with the title.
		s.playContainer = Ui("PlayContainer", s.titleText.transform);
		Animator play = Anim(s.playContainer, ("Show", true, "Shown"), ("Show", false, "Hidden"));
		GameObject playText = Label("PlayText", s.playContainer.transform, "Press Submit to play", false).gameObject;
		// Both the "Shown" and "Hidden" states toggle the same text object, so the prompt's
		// visibility follows whatever state the animator is in.
		play.behaviours["Shown"] = new PromptState { text = playText, show = true };
		play.behaviours["Hidden"] = new PromptState { text = playText, show = false };
		s.notAvailableText = Label("NotAvailableText", ui, "Not available in the demo", false);
		s.isDemo = demo;
		s.demoObjects = new[] { Label("SelectionDemoText", ui, "Demo version", false).gameObject, Picture("SelectionDemoBadge", ui, false).gameObject };
		// In a demo only the first two platforms, BlackWhiteTV and InvertedGreenPC, are offered; a
		// full build gets an empty list.
		s.demoPlatforms = demo ? new List<VP> { s.platforms[0], s.platforms[1] } : new List<VP>();
		s.demoStartIndex = 0;

		s.userAvatar = Picture("UserAvatar", ui, false).gameObject;
		s.userName = Label("UserName", s.userAvatar.transform, "Player");
		s.signInButton = Button("SignInButton", ui, "Sign in").gameObject;
		// Both user buttons are switched off right after they are built, so neither shows until
		// something turns it on.
		s.signInButton.SetActive(false);
		s.changeUserButton = Button("ChangeUserButton", ui, "Change user").gameObject;
		s.changeUserButton.SetActive(false);
		Transform syncing = Ui("Syncing", ui, false).transform;
		s.syncingUserText = Label("SyncingUserText", syncing, "Syncing user...");
		s.syncingProgressText = Label("SyncingProgressText", syncing, "Syncing progress...");

		Transform exit = (s.exitDialog = Ui("SelectionExitDialog", ui, false)).transform;
		Label("SelectionExitQuestion", exit, "Exit the game?");
		Label("SelectionExitYes", exit, "Yes");
		s.exitYesArrows = Label("SelectionExitYesArrows", exit, ">     <", false).gameObject;
		Label("SelectionExitNo", exit, "No");
		s.exitNoArrows = Label("SelectionExitNoArrows", exit, ">    <").gameObject;

		s.selectionMusic = Sound(Obj("SelectionMusic", root.transform));
		s.selectionMusic.loop = true;
		s.selectionMusic.playOnAwake = false;
		s.selectionMusicClips = new[] { Clip("Selection music 1", 4f), Clip("Selection music 2", 4f), Clip("Selection music 3", 4f) };
		// The order plays the three clips as 1, 2, 3, 2, and every entry must stay below 3 because
		// it indexes selectionMusicClips.
		s.selectionMusicOrder = new[] { 0, 1, 2, 1 };
		s.changeSelectionSound = Sound(Obj("ChangeSelectionSound", root.transform));
		s.changeSelectionSound.playOnAwake = false;
		s.changeSelectionClips = new[] { Clip("Change selection 1", 0.2f), Clip("Change selection 2", 0.2f) };
		s.playSelectionSound = Sound(Obj("PlaySelectionSound", root.transform), Clip("Play selection"));
		s.playSelectionSound.playOnAwake = false;
		s.logoSoundLight = Clip("Logo light", 1.5f);
		s.logoSoundHeavy = Clip("Logo heavy", 1.5f);
		s.introTextSound = Clip("Intro text");
		s.continueTextSound = Clip("Continue text");
		s.exitDialogMoveSound = Clip("Exit dialog move", 0.2f);
		s.exitDialogPressSound = Clip("Exit dialog press", 0.2f);
		s.buttonSelectSound = Clip("Button select", 0.2f);
		s.buttonPressSound = Clip("Button press", 0.2f);

		Transform intro = (s.introCanvas = Ui("IntroCanvas", canvas.transform, false)).transform;
		s.introLogo = Picture("IntroLogo", intro, false).gameObject;
		Label("IntroLogoText", s.introLogo.transform, "Press Submit");
		s.introGameText = Label("IntroGameText", intro, "The heroine enters the temple to find its treasures. Press Submit", false).gameObject;
		s.continueText = Label("ContinueText", intro, "Welcome back to the temple. Press Submit to continue", false).gameObject;
		s.loadingProgressText = Label("LoadingProgressText", intro, "Loading progress...", false);

		Transform modes = (s.gameModesContainer = Ui("GameModes", intro, false)).transform;
		Label("GameModesTitle", modes, "Choose a game mode");
		// The three arrays use a fixed length of 3, one slot per entry read from selectionModes.
		s.gameModeButtons = new CustomButton[3];
		s.gameModesOnContainers = new GameObject[3];
		s.gameModesOffContainers = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			(string mode, string text) = selectionModes[i];
			CustomButton b = s.gameModeButtons[i] = Button(mode + "Button", modes, mode);
			// The buttons sit 80 apart at x -80, 0 and 80, centred on the container.
			b.transform.localPosition = new Vector3(-80 + 80 * i, 0, 0);
			s.gameModesOnContainers[i] = Ui(mode + "On", b.transform, false);
			Label(mode + "Description", s.gameModesOnContainers[i].transform, text);
			s.gameModesOffContainers[i] = Picture(mode + "Off", b.transform).gameObject;
		}
		Link(true, s.gameModeButtons);

		Transform mods = (s.gameModifiersContainer = Ui("GameModifiers", intro, false)).transform;
		Label("GameModifiersTitle", mods, "Game modifiers");
		s.modifierIconsContainer = (RectTransform) Ui("ModifierIcons", mods).transform;
		s.modifierIconsContainer.localPosition = new Vector3(12, 20, 0);
		// The count comes from selectionModifiers, which has 5 rows, and index i is cast to
		// ModifierType, so row i must describe the enum value i.
		s.gameModifiers = new GameModifier[selectionModifiers.Length];
		for (int i = 0; i < s.gameModifiers.Length; i++)
		{
			// The enum name becomes part of the object names and the three art lookups, so each
			// name needs sprites ending in " locked", " on" and " off".
			string type = ((GameModifier.ModifierType) i).ToString();
			GameModifier m = s.gameModifiers[i] = Add<GameModifier>(Ui(type + "Modifier", s.modifierIconsContainer));
			// With 5 modifiers the icons sit at x -88, -44, 0, 44 and 88, 44 apart around the
			// middle.
			m.transform.localPosition = new Vector3(44 * i - 88, 0, 0);
			m.modifierType = (GameModifier.ModifierType) i;
			(m.titleUnlocked, m.lockedDescription, m.description, m.specialDescription1, m.specialDescription2) = selectionModifiers[i];
			m.titleLocked = "???";
			m.lockedImage = Art(type + " locked");
			m.unlockedImage = Art(type + " on");
			m.inactiveImage = Art(type + " off");
			m.icon = Picture(type + "Icon", m.transform);
			// Each title starts out as titleLocked, which is "???".
			m.title = Label(type + "Title", m.transform, m.titleLocked);
			m.selection = Picture(type + "Selection", m.transform, false).gameObject;
		}
		s.arrowRightTowardsRhino = Picture("ArrowRightTowardsRhino", mods, false).gameObject;
		s.gameModifierDescription = Label("ModifierDescription", mods, "");
		CustomButton toggle = Button("ModifierToggleButton", mods, "Toggle"), confirm = Button("ModifierConfirmButton", mods, "Start");
		// The toggle's label is reached through the button's text object, so the screen can
		// rewrite it.
		s.gameModifiersToggle = toggle.text.GetComponent<Text>();
		s.gameModifierButtons = new[] { toggle, confirm };
		Link(false, toggle, confirm);

		// The white fade is the last child added under the selection UI.
		s.whiteFade = Picture("WhiteFade", ui);
	}
}
