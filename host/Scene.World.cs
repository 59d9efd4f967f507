/*
 * Builds the world half of the Game scene: the progress tracker, music, the player and its HUD, a
 * camera that follows the player, the simulated display and one room per map cell. BuildWorld runs
 * these steps in order and relies on gameContainer and canvas already existing. The player is
 * built before the camera and progress so both can point at it. Each room is stored in rooms by
 * its grid cell, and each mode's first room is also stored in startRooms.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

public static partial class GameScene
{
	/// <summary>
	/// One room's size in world units. The camera's orthographicSize of ScreenH / 2 = 80 shows
	/// exactly 160 units, one room high.
	/// </summary>
	public const float ScreenW = 240, ScreenH = 160;

	/// <summary>The rooms by screen (column, row): a room's centre is (column × 240, row × 160), its floor's top 60 below.</summary>
	static readonly System.Collections.Generic.Dictionary<(int, int), LevelScreen> rooms = new System.Collections.Generic.Dictionary<(int, int), LevelScreen>();

	/// <summary>The world: progress, player, cameras, music, display, and the start room of each mode.</summary>
	static void BuildWorld()
	{
		Transform world = gameContainer.transform;
		progress = Add<GameProgress>(Obj("GameProgress", world));
		music = BuildMusic(world);
		// The player has to exist before the next line and the camera setup below reference it.
		player = BuildPlayer(world);
		progress.player = player;

		// 1440 is 9 × ScreenH, the height of a room centre in row 9.
		GameObject cam = Obj("GameCamera", world, 0, 1440);
		gameCamera = Add<Camera>(cam);
		gameCamera.orthographicSize = ScreenH / 2;
		CameraFollow follow = Add<CameraFollow>(cam);
		follow.player = player;
		// Both points are children that BuildPlayer creates by these exact names. Renaming either
		// one makes Find return null.
		follow.playerFollowFront = player.transform.Find("followFront");
		follow.playerFollowBack = player.transform.Find("followBack");

		simulation = BuildDisplay(world);

		// The map: screens by (column, row); each mode's start room first, then the rooms east of it.
		startRooms[0] = Room("Original start", GameProgress.GameMode.Original, 0, 7);
		Room("Original east", GameProgress.GameMode.Original, 1, 7);
		Room("Original far east", GameProgress.GameMode.Original, 2, 7);
		startRooms[1] = Room("Neo start", GameProgress.GameMode.Neo, 7, 6);
		Room("Neo east", GameProgress.GameMode.Neo, 8, 6);
		startRooms[2] = Room("Morpheus start", GameProgress.GameMode.Morpheus, 7, 2);
		Room("Morpheus east", GameProgress.GameMode.Morpheus, 8, 2);
	}

	/// <summary>The music: three songs of 20 s, each a 2 s Start loop, then 4 s loops for the room tags and the forced tags (boss room, intro logo, outro, credits), which play twice.</summary>
	static MusicManager BuildMusic(Transform world)
	{
		GameObject go = Obj("MusicManager", world);
		Sound(go).loop = true;
		MusicManager m = Add<MusicManager>(go);
		m.isDemo = demo;
		// An empty array rather than null, so code that reads the current tags always has an
		// array.
		m.currentTags = new MusicManager.MusicTag[0];
		m.songs = new MusicManager.Song[3];
		for (int i = 0; i < m.songs.Length; i++)
		{
			var loops = new System.Collections.Generic.List<MusicManager.Loop>();
			foreach (MusicManager.MusicTag tag in new[] { MusicManager.MusicTag.Start, MusicManager.MusicTag.Normal, MusicManager.MusicTag.Variation,
				MusicManager.MusicTag.Boss1, MusicManager.MusicTag.Secrets, MusicManager.MusicTag.Outro, MusicManager.MusicTag.Credits })
				loops.Add(new MusicManager.Loop { tag = tag, clip = Clip("Song" + (i + 1) + " " + tag, tag == MusicManager.MusicTag.Start ? 2f : 4f), loopRepeats = tag >= MusicManager.MusicTag.Boss1 ? 2 : 1 });
			m.songs[i] = new MusicManager.Song { length = 20f, loops = loops.ToArray() };
		}
		return m;
	}

	static Player BuildPlayer(Transform world)
	{
		// Inside the Original start room: its centre is (0, 7 × 160 = 1120), so the player spawns
		// 70 above it and 97 left of it, within the 120 half-width.
		GameObject go = Obj("Player", world, -97, 1190);
		go.tag = "Player";
		go.layer = LayerMask.NameToLayer("Player");
		Drawn(go).sortingOrder = 5;
		Rigidbody2D body = Add<Rigidbody2D>(go);
		body.mass = 6;
		body.gravityScale = 40;
		// A 12 × 16 box, so the feet are at local y = -8.
		Box(go, 12, 16);
		// From any state, Die = true goes to Die. The transitions below are tied to particular
		// states and give (from, parameter, value, state).
		Animator anim = Anim(go, ("Die", true, "Die"));
		foreach (var t in new (string from, string parameter, object value, string state)[] {
			("Die", "Respawn", true, "Idle"), ("Idle", "Jump", true, "Jump"), ("Walk", "Jump", true, "Jump"), ("Land", "Jump", true, "Jump"),
			("Jump", "Jump", false, "Land"), ("Land", "Moving", true, "Walk"), ("Land", "Moving", false, "Idle"),
			("Idle", "Moving", true, "Walk"), ("Walk", "Moving", false, "Idle") })
			anim.transitions.Add(t);
		// One behaviour instance is shared by Land and Walk.
		var behaviour = new PlayerAnimatorBehavior();
		anim.behaviours["Land"] = behaviour;
		anim.behaviours["Walk"] = behaviour;
		AudioSource voice = Sound(go);
		Player p = Add<Player>(go);
		PlayerControl control = Add<PlayerControl>(go);
		control.maxSpeed = 60;
		control.walkSoundSource = Sound(Obj("Steps", go.transform), Clip("step", 0.2f));
		control.landSound = Clip("land", 0.3f);
		control.jumpSounds = new[] { Clip("jump1", 0.3f), Clip("jump2", 0.3f) };
		control.shootSound = Clip("shoot", 0.3f);
		control.emptyClipSound = Clip("empty clip", 0.3f);
		control.bulletShot = BulletPrefab();
		// The ground checks sit at y = -10, 2 units below the box's bottom edge at -8, so ground
		// is sensed just under the feet.
		Obj("groundCheckBack", go.transform, -4, -10);
		Obj("groundCheckFront", go.transform, 4, -10);
		Obj("followFront", go.transform, 6, 0);
		Obj("followBack", go.transform, -6, 0);
		p.deathSound = Clip("death", 0.5f);
		// The full and empty icons of each slot share a position, 19 above centre and clear of the
		// head at 8.
		p.bulletIcon1 = Obj("BulletIcon1", go.transform, -2, 19);
		p.bulletIcon2 = Obj("BulletIcon2", go.transform, 1, 19);
		p.bulletEmpty1 = Obj("BulletEmpty1", go.transform, -2, 19);
		p.bulletEmpty2 = Obj("BulletEmpty2", go.transform, 1, 19);
		foreach (GameObject icon in new[] { p.bulletIcon1, p.bulletIcon2, p.bulletEmpty1, p.bulletEmpty2 }) Drawn(icon);

		GameObject hud = Ui("PlayerHud", canvas.transform);
		GameObject orbs = Ui("OrbHud", hud.transform);
		p.orbIconContainer = Ui("OrbIcon", orbs.transform);
		p.orbCountContainer = Ui("OrbCount", orbs.transform);
		p.orbCountLabel = Label("OrbCountLabel", p.orbCountContainer.transform, "x2");
		GameObject lives = Ui("Lives", hud.transform);
		p.livesUIBackgroundGame = Picture("LivesBackground", lives.transform);
		Anim(p.livesUIBackgroundGame.gameObject, ("Show", true, "Shown"), ("Show", false, "Hidden"));
		p.livesUIBackgroundGUI = Picture("LivesBackgroundMenu", lives.transform);
		p.lifeFullSprite = Art("heart full");
		p.lifeHalfSprite = Art("heart half");
		p.lifeEmptySprite = Art("heart empty");
		// Ten hearts each for the in-game HUD and the menu, in matching order.
		p.livesUIIconsGame = new Image[10];
		p.livesUIIconsGUI = new Image[10];
		for (int i = 0; i < 10; i++)
		{
			p.livesUIIconsGame[i] = Picture("Heart" + (i + 1), p.livesUIBackgroundGame.transform);
			p.livesUIIconsGUI[i] = Picture("MenuHeart" + (i + 1), p.livesUIBackgroundGUI.transform);
		}
		// The death message starts inactive.
		p.deathMessage = Label("DeathMessage", hud.transform, "You died", false).gameObject;
		return p;
	}

	static GameObject BulletPrefab()
	{
		// Registered as a prefab template rather than used as a live object, and so is the impact
		// below.
		GameObject go = Prefab(Obj("Bullet"));
		go.tag = "Bullet";
		Drawn(go);
		Rigidbody2D body = Add<Rigidbody2D>(go);
		// Zero gravity makes the bullet fly in a straight line.
		body.gravityScale = 0;
		body.mass = 0.5f;
		// A trigger, so the bullet detects hits without pushing bodies.
		Box(go, 4, 2, true);
		Sound(go, Clip("bullet impact", 0.2f));
		Bullet b = Add<Bullet>(go);
		b.impactPrefab = Prefab(Obj("Impact"));
		return go;
	}

	/// <summary>Per virtual platform, in enum order: background, interlace, start zoom floor, zoom-in limit, camera floor (ColorNSBOS: ceiling), reference aspect.</summary>
	static readonly (Color background, bool interlace, int minOrtho, int minimestOrtho, float minY, float aspect)[] displayPlatforms =
	{
		(new Color(0.61f, 0.74f, 0.06f), false, 300, 200, -200, 10 / 9f),	// SomeToy
		(new Color(0.55f, 0.68f, 0.06f), false, 300, 200, -200, 10 / 9f),	// SomeToyAdvanced
		(new Color(0, 0, 0), true, 270, 180, -200, 4 / 3f),	// Maple
		(new Color(0.1f, 0.1f, 0.1f), true, 270, 180, -200, 4 / 3f),	// BlackWhiteTV
		(new Color(0.2f, 0.9f, 0.3f), true, 270, 180, -200, 4 / 3f),	// InvertedGreenPC
		(new Color(0.05f, 0.05f, 0.2f), false, 320, 240, 100, 10 / 9f),	// ColorNSBOS
		(new Color(0, 0, 0), false, 360, 270, -60, 16 / 9f),	// Emulator
	};

	/// <summary>The simulated screen: far below the world, one camera per virtual platform.</summary>
	static SimulatedPlatform BuildDisplay(Transform world)
	{
		// At y = -10000, far below the rooms (row 9's centre is at 1440), so the game camera's
		// 160-unit view never reaches it.
		GameObject go = Obj("SimulatedPlatform", world, 0, -10000);
		Add<Camera>(go);
		Add<PostProcessingBehaviour>(go);
		SimulatedPlatform s = Add<SimulatedPlatform>(go);
		s.masterAudio = mixer;
		// The table's length sets every per-platform array, so adding a row adds a platform. Rows
		// must follow the VirtualPlatform enum order because each index is cast to that enum for
		// naming.
		int n = displayPlatforms.Length;
		s.bgColors = new Color[n];
		s.materials = new Material[n];
		s.guiMaterials = new Material[n];
		s.interlaceSprites = new Sprite[n];
		s.platformCameras = new Camera[n];
		s.minOrthos = new int[n];
		s.minimestOrthos = new int[n];
		s.minYPos = new float[n];
		s.referenceAspectRatios = new float[n];
		for (int i = 0; i < n; i++)
		{
			string platform = ((SimulatedPlatform.VirtualPlatform) i).ToString();
			var p = displayPlatforms[i];
			s.bgColors[i] = p.background;
			s.materials[i] = Mat(platform + " display");
			s.guiMaterials[i] = Mat(platform + " menu display");
			// Only interlaced platforms get a sprite. The others leave their slot null.
			s.interlaceSprites[i] = p.interlace ? Art(platform + " interlace") : null;
			GameObject holder = Obj(platform + " camera", go.transform);
			// Each platform camera sits at the origin of its own holder object.
			s.platformCameras[i] = Add<Camera>(Obj("Camera", holder.transform, 0, 0));
			s.minOrthos[i] = p.minOrtho;
			s.minimestOrthos[i] = p.minimestOrtho;
			s.minYPos[i] = p.minY;
			s.referenceAspectRatios[i] = p.aspect;
		}
		s.display = Obj("Display", go.transform);
		Drawn(s.display);
		s.shadowDisplay = Obj("ShadowDisplay", go.transform);
		Drawn(s.shadowDisplay);
		s.interlaceCamera = Obj("InterlaceCamera", go.transform);
		s.interlace = Obj("Interlace", s.interlaceCamera.transform);
		Drawn(s.interlace);
		s.guiDisplay = Obj("MenuDisplay", go.transform);
		Drawn(s.guiDisplay);
		s.guiShadowDisplay = Obj("MenuShadowDisplay", go.transform);
		Drawn(s.guiShadowDisplay);
		GUIShadow shadow = Add<GUIShadow>(s.guiShadowDisplay);
		shadow.guiDisplay = s.guiDisplay;
		s.guiDisplayBg = Obj("MenuDisplayBackground", go.transform);
		Drawn(s.guiDisplayBg);
		s.guiScreenCamera = Obj("MenuScreenCamera", go.transform);
		Add<Camera>(s.guiScreenCamera);
		Add<PostProcessingBehaviour>(s.guiScreenCamera);
		return s;
	}

	/// <summary>A room: its LevelScreen at the centre of screen (column, row), a floor on the Ground layer, a minimap cell.</summary>
	static LevelScreen Room(string name, GameProgress.GameMode mode, int column, int row, float floorY = -70)
	{
		GameObject go = Obj(name, gameContainer.transform, column * ScreenW, row * ScreenH);
		LevelScreen level = Add<LevelScreen>(go);
		level.levelType = mode;
		// Example: "Original east" at (1, 7) gives 107 + (int) Original × 10000. Ids stay distinct
		// while rows and columns are below 100.
		level.levelId = column * 100 + row + (int) mode * 10000;
		level.extraCollectibles = new Collectible[0];
		// Each room plays the Normal and Variation tags by default.
		level.musicTags = new[] { MusicManager.MusicTag.Normal, MusicManager.MusicTag.Variation };
		level.minimapCellFog = Picture(name + " fog", canvas.transform).gameObject;
		// A detached UI prefab with no parent, unlike the fog cell, which goes on the canvas.
		GameObject icon = Prefab(Ui(name + " completed", null));
		Add<Image>(icon);
		level.completedIcon = icon;
		// A 20-high box centred at floorY. The default of -70 puts its top at -60 from the room
		// centre.
		Floor(go.transform, 0, floorY, ScreenW, 20);
		// A second room in the same cell replaces the first here, although its object stays in the
		// scene.
		rooms[(column, row)] = level;
		return level;
	}

	static GameObject Floor(Transform room, float x, float y, float w, float h)
	{
		GameObject floor = Obj("Floor", room, x, y);
		// On the Ground layer and not a trigger, so bodies stand on it.
		floor.layer = LayerMask.NameToLayer("Ground");
		Drawn(floor);
		Box(floor, w, h);
		return floor;
	}
}
