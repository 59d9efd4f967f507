using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Mode = GameProgress.GameMode;

public static partial class GameScene
{
	/// <summary>Per mode: what the ending says, then the credits.</summary>
	static readonly string[] outroTexts =
	{
		"You found the way out of the temple and breathe fresh air again. Press Submit",
		"The lift carries you up out of the new temple, into the garden above it. Press Submit",
		"The orb of life is whole again: the dreamer wakes up healed. Press Submit",
	};

	const string creditsText = "Credits | Design, code and art: the developers | Music: the composer | Thank you for playing! Press Submit";

	/// <summary>
	/// The three endings: the Original trigger at the east end of the Original rooms (the easternmost
	/// of row 7); the Neo trigger above the outro lift at the east end of room (8,6); the Morpheus
	/// shrine of the orb of life at the east end of room (8,2).
	/// </summary>
	static partial void BuildEndings()
	{
		LevelScreen original = rooms.Where(r => r.Key.Item2 == 7 && r.Value.levelType == Mode.Original).OrderBy(r => r.Key.Item1).Last().Value;
		LevelScreen neo = rooms[(8, 6)], morpheus = rooms[(8, 2)];

		Outro end = Ending(Mode.Original, original.transform, 110, 0);
		Box(end.gameObject, 20, 120, true);

		// The lift's top starts level with the floor and rises 90 units; a wall keeps the player off the edge.
		Floor(neo.transform, 122, 0, 4, ScreenH);
		GameObject lift = Floor(neo.transform, 106, -64, 24, 8);
		lift.name = "OutroPlatform";
		Moving moving = Add<Moving>(lift);
		moving.myLevel = neo;
		moving.beginPos = new Vector3(106, -64, 0);
		moving.endPos = new Vector3(106, 26, 0);
		moving.pathTime = 2.5f;
		AudioSource rumble = Sound(lift, Clip("Lift rumble", 2f));
		rumble.loop = true;
		rumble.playOnAwake = false;
		OutroPlatform platform = Add<OutroPlatform>(lift);
		platform.dustEmitters = new[] { Add<ParticleSystem>(Obj("DustLeft", lift.transform, -10, -4)), Add<ParticleSystem>(Obj("DustRight", lift.transform, 10, -4)) };
		end = Ending(Mode.Neo, neo.transform, 106, 44);
		Box(end.gameObject, 20, 12, true);
		end.outroPlatform = platform;

		GameObject shrine = Obj("OrbOfLife", morpheus.transform, 92, -40);
		Drawn(shrine);
		Box(shrine, 16, 40, true);
		Sound(shrine);
		OrbOfLife orb = Add<OrbOfLife>(shrine);
		orb.completeSound = Clip("Orb of life complete", 3f);
		orb.shardEmpty = Art("Shard empty");
		orb.shardFull = Art("Shard full");
		GameObject shards = Obj("OrbOfLifeShards", shrine.transform, 0, 30, false);
		orb.myAnim = Anim(shards, ("Complete", true, "Complete"), ("Complete", false, "Incomplete"));
		orb.shards = new SpriteRenderer[4];
		for (int i = 0; i < 4; i++) orb.shards[i] = Drawn(Obj("ShrineShard" + (i + 1), shards.transform, -9 + 6 * i, 0));
		orb.myOutro = Ending(Mode.Morpheus, morpheus.transform, 92, -40);
		orb.myOutro.gameObject.SetActive(false);
	}

	/// <summary>An Outro in a room, with its own canvas: ending text, credits, unlocked modifiers, the stats screen with restart and exit.</summary>
	static Outro Ending(Mode mode, Transform room, float x, float y)
	{
		GameObject go = Obj(mode + "Outro", room, x, y);
		Sound(go);
		Outro o = Add<Outro>(go);
		o.outroType = mode;
		o.playerCamera = gameCamera.GetComponent<CameraFollow>();
		o.buttonSelectSound = Clip("Outro button select", 0.2f);
		o.buttonPressSound = Clip("Outro button press", 0.2f);
		o.outroSound = Clip(mode + " outro", 2f);
		o.creditsSound = Clip(mode + " credits", 2f);
		o.whiteSound = Clip("Outro white", 1.5f);

		Transform c = (o.outroCanvas = Ui(mode + "OutroCanvas", canvas.transform, false)).transform;
		o.outroText = Label(mode + "OutroText", c, outroTexts[(int) mode], false).gameObject;
		o.creditsText = Label(mode + "CreditsText", c, creditsText, false).gameObject;
		o.modifiersText = Label(mode + "ModifiersText", c, "New game modifier unlocked! Press Submit", false).gameObject;
		o.modifierIcon = Picture(mode + "ModifierIcon", o.modifiersText.transform);
		o.modifierSprites = new Sprite[(int) GameModifier.ModifierType.Count];
		for (int i = 0; i < o.modifierSprites.Length; i++) o.modifierSprites[i] = Art((GameModifier.ModifierType) i + " unlocked");

		o.statsScreen = Ui(mode + "OutroStats", c, false);
		BuildStats(o.statsScreen);
		o.statsScreen.GetComponent<StatsUpdater>().creditsStats = true;
		o.restartButton = Button(mode + "OutroRestartBtn", o.statsScreen.transform, "Restart");
		o.exitButton = Button(mode + "OutroExitBtn", o.statsScreen.transform, "Exit");
		Link(true, o.restartButton, o.exitButton);

		Image white = Picture(mode + "OutroWhiteFade", c, false);
		o.whiteFade = white.gameObject;
		o.whiteFadeMat = white.material;
		return o;
	}
}
