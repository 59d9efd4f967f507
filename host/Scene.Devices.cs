using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static JalroVio.AchievementsManager;

public static partial class GameScene
{
	/// <summary>What a crumbling platform's animation does: "Crumble" drops it after a moment, "Appear" brings it back and ends in "Idle".</summary>
	class CrumbleState : StateMachineBehaviour
	{
		public bool appear;
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (appear)
			{
				Show(animator, true);
				animator.state = "Idle";
			}
			else animator.GetComponent<PlatformCrumbling>().StartCoroutine(Fall(animator));
		}

		static System.Collections.IEnumerator Fall(Animator animator)
		{
			yield return new WaitForSeconds(0.6f);
			if (animator.state == "Crumble") Show(animator, false);
		}

		static void Show(Animator animator, bool on)
		{
			animator.GetComponent<Collider2D>().enabled = on;
			animator.GetComponent<SpriteRenderer>().enabled = on;
		}
	}

	/// <summary>Rooms, platforms and devices: the bridge over the cellar, the pressure lift and its calling plate, teleporters, checkpoints, hints, triggers.</summary>
	static partial void BuildDevices()
	{
		// The device rooms, on the map's edges: west of the Original start (a negative screen index), east of the far east room a
		// bridge over a cellar, a lift room with a forced song and an exit; west of the Neo start; above the Morpheus start.
		Room("Original west", GameProgress.GameMode.Original, -1, 7);
		LevelScreen east = Room("Original bridge", GameProgress.GameMode.Original, 3, 7);
		LevelScreen cellar = Room("Original cellar", GameProgress.GameMode.Original, 3, 6);
		LevelScreen farEast = Room("Original lift", GameProgress.GameMode.Original, 4, 7);
		LevelScreen exit = Room("Original exit", GameProgress.GameMode.Original, 5, 7);
		LevelScreen neoWest = Room("Neo west", GameProgress.GameMode.Neo, 6, 6);
		LevelScreen tower = Room("Morpheus tower", GameProgress.GameMode.Morpheus, 7, 3);
		LevelScreen start = rooms[(0, 7)];

		// Start room: a hint, a checkpoint, the per-mode sign and the controls hints.
		Text hint = Label("JumpHint", start.transform, "Hint: press Jump to jump", false);
		hint.transform.localPosition = new Vector3(-40, 0, 0);
		TutorialTrigger tutorial = Add<TutorialTrigger>(Trigger("TutorialTrigger", start.transform, -40, -30, 16, 60));
		tutorial.linkedObject = hint.gameObject;
		Checkpoint(start, 60);
		Checkpoint(tower, 60);

		GameObject sign = Obj("TempleSign", start.transform, -90, 0);
		Drawn(sign);
		GameModeSelector selector = Add<GameModeSelector>(sign);
		selector.handleObjects = selector.changeSprite = true;
		selector.gameModeSprites = new[] { Art("Original sign"), Art("Neo sign"), Art("Morpheus sign") };
		selector.gameModeObjects = new[] { "Original", "Neo", "Morpheus" }
			.Select(m => Label("TempleSign" + m, sign.transform, m + " temple").gameObject).ToArray();

		TargetedImage controlsImage = Add<TargetedImage>(Picture("ControlsImage", canvas.transform).gameObject);
		foreach (string platform in new[] { "nintendoSwitch", "xboxOne", "steam", "windows", "ps4", "psVita", "nintendo3ds" })
			typeof(TargetedImage).GetField(platform + "Sprite").SetValue(controlsImage, Art(platform + " controls"));
		TargetedObject controls = Add<TargetedObject>(Obj("ControlsHints", start.transform, 0, 40));
		GameObject ControlsText(string name, string text) { return Label(name, controls.transform, text, false).gameObject; }
		controls.windowsKeyboardObject = ControlsText("KeyboardControls", "Arrows: move, Space: jump, Ctrl: shoot");
		controls.windowsControllerObject = ControlsText("ControllerControls", "Stick: move, A: jump, X: shoot");
		controls.nintendoSwitchObject = ControlsText("SwitchControls", "Stick: move, B: jump, Y: shoot");
		controls.xboxOneObject = ControlsText("XboxControls", "Stick: move, A: jump, X: shoot");
		controls.ps4Object = ControlsText("PS4Controls", "Stick: move, Cross: jump, Square: shoot");
		controls.psVitaObject = ControlsText("VitaControls", "Stick: move, Cross: jump, Square: shoot");
		controls.nintendo3dsObject = ControlsText("3DSControls", "Pad: move, B: jump, Y: shoot");

		// Bridge room: the floor leaves a pit over the cellar, bridged by two crumbling, an on/off and a switching platform.
		Transform floor = east.transform.Find("Floor");
		floor.localPosition = new Vector3(-80, -70, 0);
		floor.GetComponent<BoxCollider2D>().size = new Vector2(80, 20);
		Floor(east.transform, 100, -70, 40, 20);
		Crumbling(east, "Crumbling", -25, -1);
		PlatformOnOff onOff = Add<PlatformOnOff>(Piece(east, "PlatformOnOff", 5));
		(onOff.myLevel, onOff.timeOn, onOff.timeOff, onOff.onSprite, onOff.offSprite) = (east, 4, 2, Art("on"), Art("off"));
		PlatformSwitching switching = Add<PlatformSwitching>(Piece(east, "PlatformSwitching", 35));
		(switching.myLevel, switching.onSprite, switching.offSprite) = (east, Art("on"), Art("off"));
		Crumbling(east, "CrumblingTimed", 65, 1.5f);

		// Cellar: a lift up to a ledge.
		Mover(Floor(cellar.transform, 60, -63, 30, 6), cellar, "Lift", new Vector3(60, -63, 0), new Vector3(60, 7, 0), 2.5f);
		Floor(cellar.transform, 105, 5, 30, 10);

		// Lift room: a forced song; a platform that rises while stood on, a ledge with the plate that calls it and the professionals' corner.
		farEast.musicTags = new[] { MusicManager.MusicTag.Boss1 };
		farEast.forceFadeOutMusic = true;
		GameObject lift = Floor(farEast.transform, 5, -63, 30, 6);
		Mover(lift, farEast, "PressurePlatform", new Vector3(5, -63, 0), new Vector3(5, 17, 0), 1.5f);
		PlatformPressure pressure = Add<PlatformPressure>(lift);
		(pressure.myLevel, pressure.pressureForward, pressure.pressureBackward) = (farEast, true, false);
		Floor(farEast.transform, 75, 15, 90, 10).name = "Ledge";
		GameObject plate = Floor(farEast.transform, 60, 18, 20, 4);
		plate.name = "CallingPlate";
		Anim(plate, ("Pressed", true, "Pressed"), ("Pressed", false, "Idle"));
		Sound(plate, Clip("plate", 0.3f));
		Add<CallingPlate>(plate).target = pressure;
		Add<AchievementTrigger>(Trigger("ProfessionalsTrigger", farEast.transform, 112, 35, 10, 30)).id = AchievementID.ProfessionalsOnly;

		// Exit: the forced song ends, a falling stone shakes the screen, a bat to stay beside without killing it.
		Add<ForcedSongDeactivate>(Trigger("ForcedSongDeactivate", exit.transform, -100, 0, 10, 160));
		GameObject stone = Trigger("FallingStone", exit.transform, 0, 50, 20, 10);
		stone.tag = "Enemy";
		Drawn(stone);
		Add<Rigidbody2D>(stone).isKinematic = true;
		Mover(stone, exit, "FallingStone", new Vector3(0, 50, 0), new Vector3(0, -50, 0), 1f);
		GameObject shaker = Trigger("Shaker", exit.transform, 0, -57, 30, 6);
		Sound(shaker, Clip("rumble", 1f));
		Add<Shaker>(shaker);
		GameObject bat = Trigger("Bat", exit.transform, 60, 60, 10, 10);
		bat.tag = "Enemy";
		Drawn(bat);
		Anim(bat, ("Dead", true, "Dead"), ("Dead", false, "Idle"));
		Damager batDamager = Add<Damager>(bat);
		batDamager.myLevel = exit;
		AchievementTimer timer = Add<AchievementTimer>(Trigger("BatWomanArea", exit.transform, 60, -20, 80, 80));
		(timer.myLevel, timer.id, timer.doNotKill) = (exit, AchievementID.BatWoman, new[] { batDamager });

		// Morpheus: a teleporter up high beside the start point, that a jump reaches, and its twin on the tower's floor.
		Teleporter a = Teleport(rooms[(7, 2)], "TeleporterLow", -70, -15), b = Teleport(tower, "TeleporterHigh", 0, -50);
		(a.linkedTeleporter, b.linkedTeleporter) = (b, a);

		// Neo: the rhino.
		Add<RhinoEasterEgg>(Trigger("Rhino", neoWest.transform, -60, -45, 20, 30)).unlockMessage =
			Label("RhinoMessage", neoWest.transform, "You found the rhino! Rhino armor unlocked", false).gameObject;
	}

	static GameObject Trigger(string name, Transform room, float x, float y, float w, float h)
	{
		GameObject go = Obj(name, room, x, y);
		Box(go, w, h, true);
		return go;
	}

	static void Checkpoint(LevelScreen room, float x)
	{
		GameObject go = Trigger("RespawnPoint", room.transform, x, -30, 10, 60);
		RespawnPoint r = Add<RespawnPoint>(go);
		r.myLevel = room;
		r.respawnLocation = Obj("RespawnLocation", go.transform, 0, -20);
	}

	/// <summary>A piece of the east bridge at floor height.</summary>
	static GameObject Piece(LevelScreen room, string name, float x)
	{
		GameObject go = Floor(room.transform, x, -65, 30, 10);
		go.name = name;
		return go;
	}

	static void Crumbling(LevelScreen room, string name, float x, float respawnTime)
	{
		GameObject go = Piece(room, name, x);
		Animator anim = Anim(go, ("Crumble", true, "Crumble"), ("Respawn", true, "Appear"));
		anim.behaviours["Crumble"] = new CrumbleState();
		anim.behaviours["Appear"] = new CrumbleState { appear = true };
		Sound(go, Clip("crumble", 2f));
		PlatformCrumbling c = Add<PlatformCrumbling>(go);
		(c.myLevel, c.respawnTime) = (room, respawnTime);
	}

	static Moving Mover(GameObject go, LevelScreen room, string name, Vector3 begin, Vector3 end, float pathTime)
	{
		go.name = name;
		Moving m = Add<Moving>(go);
		(m.myLevel, m.beginPos, m.endPos, m.pathTime) = (room, begin, end, pathTime);
		return m;
	}

	static Teleporter Teleport(LevelScreen room, string name, float x, float y)
	{
		GameObject go = Trigger(name, room.transform, x, y, 10, 10);
		Drawn(go);
		Sound(go);
		Teleporter t = Add<Teleporter>(go);
		t.teleportInSound = Clip("teleport in", 0.3f);
		t.teleportOutSound = Clip("teleport out", 0.3f);
		t.effectPosition = new Vector3(6, 0, 0);
		t.shineEffect = Prefab(Obj("TeleportShine"));
		Drawn(t.shineEffect);
		Anim(t.shineEffect);
		return t;
	}
}
