using UnityEngine;

public static partial class GameScene
{
	/// <summary>
	/// The pickups and what they work: coins, chests and a pot by seed, a scroll, a guardian with its
	/// plates, plates pressed by the player and by a bullet, Neo orbs and sockets, Morpheus doors,
	/// shards and a heart, a collect trigger, the chalice and the golden spider.
	/// </summary>
	static partial void BuildCollectibles()
	{
		// The orb HUD shows only while an orb is carried.
		player.orbIconContainer.SetActive(false);
		player.orbCountContainer.SetActive(false);

		// Original start: five coins along the floor, east of the start point.
		LevelScreen room = rooms[(0, 7)];
		for (int i = 0; i < 5; i++) Pickups.Coin("Coin" + i, room, -40 + 20 * i, Pickups.OnFloor, i);

		// Original east: a chest that holds the gem on every seed, one that pays three coins, a pot
		// holding a coin, and a coin up high that a trigger below collects.
		room = rooms[(1, 7)];
		GameObject coinPrefab = Pickups.Prefab<Coin>("Coin", 0), gemPrefab = Pickups.Prefab<Gem>("Gem", 0);
		Chest chest = Pickups.Chest("ChestGem", room, -70, 0, new[] { 0, 1, 2, 3 }, 1, coinPrefab, gemPrefab);
		Pickups.Chest("ChestCoins", room, -20, 1, new int[0], 3, coinPrefab, gemPrefab);
		room.chest = chest;
		room.chestIcon = Picture("ChestIcon", gui.chestsIconsContainer.transform).gameObject;
		Pickups.Pot("Pot", room, 50, 0, new[] { 0, 1, 2, 3 }, coinPrefab);
		Coin high = Pickups.Coin("CoinHigh", room, 100, 60, 5);
		GameObject trigger = Obj("CollectTrigger", room.transform, 100, -40);
		Box(trigger, 8, 40, true);
		Add<CollectTrigger>(trigger).collectible = high;
		high.respawnPoint = trigger.transform;

		// Original far east: a plate in the floor opens a wall, then the scroll, the guardian behind
		// its arrows (its plates, out of reach, move two walls up high), and a plate that only a shot
		// presses.
		room = rooms[(2, 7)];
		GameObject wall = Pickups.Wall("PlateWall", room, -60, -40, 8, 40);
		Pickups.Plate("FloorPlate", room, -90, -62, false, wall, new Vector3(-60, 0, 0), 0);
		Amulet scroll = Pickups.Amulet("Scroll", room, -30, 0, GameProgress.GameMode.Original);
		GameObject bridge = Floor(room.transform, 20, 10, 40, 6);
		bridge.name = "ScrollBridge";
		scroll.linkedContainer = bridge;
		scroll.collectedDisplay = Label("ScrollFoundMessage", room.transform, "You found the Treasures Scroll!", false).gameObject;
		scroll.effectDisplay = Label("ScrollEffectMessage", room.transform, "A bridge appears above the guardian.", false).gameObject;
		Pickups.Guardian("Guardian", room, 30, 0, 5, Pickups.Plate("GuardianPlate1", room, -90, 70, false, Pickups.Wall("GuardianWall1", room, -90, 50, 30, 6), new Vector3(-60, 50, 0), 1),
			Pickups.Plate("GuardianPlate2", room, 0, 70, false, Pickups.Wall("GuardianWall2", room, 0, 50, 30, 6), new Vector3(30, 50, 0), 2));
		Pickups.Plate("ShotPlate", room, 100, -55, true, Pickups.Wall("ShotWall", room, 100, 30, 8, 20), new Vector3(100, 60, 0), 3);

		// Neo start: two orbs, two coins, two sockets whose plates open hatches up high; the chalice east.
		room = rooms[(7, 6)];
		Pickups.Orb("Orb1", room, -60, 0);
		Pickups.Orb("Orb2", room, -30, 1);
		Pickups.Coin("NeoCoin1", room, 0, Pickups.OnFloor, 6);
		Pickups.Coin("NeoCoin2", room, 20, Pickups.OnFloor, 7);
		Pickups.Socket("Socket1", room, 60, 0, Pickups.Plate("SocketPlate1", room, 40, 70, false, Pickups.Wall("SocketHatch1", room, 40, 50, 20, 6), new Vector3(40, 70, 0), 4));
		Pickups.Socket("Socket2", room, 90, 1, Pickups.Plate("SocketPlate2", room, 80, 70, false, Pickups.Wall("SocketHatch2", room, 80, 50, 20, 6), new Vector3(80, 70, 0), 5));
		progress.chalice = Pickups.Amulet("Chalice", rooms[(8, 6)], 60, 1, GameProgress.GameMode.Neo);

		// Morpheus start and east: coins, a door in each room, a heart, four shards; the golden spider.
		room = rooms[(7, 2)];
		Pickups.Coin("MorpheusCoin1", room, -60, Pickups.OnFloor, 8);
		Pickups.Coin("MorpheusCoin2", room, -40, Pickups.OnFloor, 9);
		Pickups.Door("Door1", room, 0, 0);
		LifeCollectible heart = Pickups.Pickup<LifeCollectible>("Heart", room, 40, Pickups.OnFloor);
		heart.lifeCollectibleId = 0;
		heart.lockedId = true;
		heart.currentLivesIncrease = 1;
		heart.maxLivesIncrease = 1;
		heart.linkedLevel = rooms[(8, 2)];
		heart.linkedLevel.extraCollectibles = new Collectible[] { heart };
		Pickups.Shard("Shard1", room, 70, 0);
		Pickups.Shard("Shard2", room, 100, 1);
		room = rooms[(8, 2)];
		Pickups.Shard("Shard3", room, -60, 2);
		Pickups.Shard("Shard4", room, -30, 3);
		Pickups.Door("Door2", room, 20, 1);
		progress.goldenSpider = Pickups.Amulet("GoldenSpider", room, 60, 2, GameProgress.GameMode.Morpheus);
	}

	/// <summary>The builders of the pickups; positions are local to their room's centre.</summary>
	static class Pickups
	{
		/// <summary>A pickup's centre resting on its room's floor.</summary>
		public const float OnFloor = -52;

		/// <summary>The animator of a pickup: collected it plays "Collect", then reaches "Hidden", whose behaviour hides it.</summary>
		static void Hiding(GameObject go)
		{
			Animator a = Add<Animator>(go);
			a.transitions.Add((null, "Respawn", true, "Idle"));
			a.transitions.Add((null, "Collected", true, "Collect"));
			a.transitions.Add(("Collect", "Collected", true, "Hidden"));
			a.transitions.Add((null, "CollectedOnLoad", true, "Hidden"));
			a.behaviours["Hidden"] = new CollectibleAnimatorBehavior();
		}

		static GameObject Body(string name, Transform parent, float x, float y, float w, float h, string sound)
		{
			GameObject go = Obj(name, parent, x, y);
			Drawn(go);
			Box(go, w, h, true);
			Sound(go, Clip(sound, 0.5f));
			return go;
		}

		public static T Pickup<T>(string name, LevelScreen room, float x, float y, float size = 8) where T : Collectible
		{
			GameObject go = Body(name, room.transform, x, y, size, size, typeof(T).Name + " collect");
			Hiding(go);
			T c = Add<T>(go);
			c.myLevel = room;
			return c;
		}

		public static Coin Coin(string name, LevelScreen room, float x, float y, int id)
		{
			Coin c = Pickup<Coin>(name, room, x, y);
			c.coinId = id;
			c.lockedId = true;
			c.coinType = room.levelType;
			return c;
		}

		/// <summary>What a chest or pot spawns: a pickup of no room (a coin of the given mode, or a gem).</summary>
		public static GameObject Prefab<T>(string name, GameProgress.GameMode mode) where T : Collectible
		{
			GameObject go = GameScene.Prefab(Body(name, null, 0, 0, 8, 8, name + " collect"));
			Hiding(go);
			T c = Add<T>(go);
			if (c is Coin coin) coin.coinType = mode;
			return go;
		}

		public static Chest Chest(string name, LevelScreen room, float x, int id, int[] seedsForGem, int coinsCount, GameObject coinPrefab, GameObject gemPrefab)
		{
			GameObject go = Body(name, room.transform, x, -54, 14, 12, "chest open");
			Anim(go, ("Collected", true, "Open"), ("CollectedOnLoad", true, "Opened"));
			Chest c = Add<Chest>(go);
			c.myLevel = room;
			c.chestId = id;
			c.seedsForGem = seedsForGem;
			c.coinsCount = coinsCount;
			c.coinPrefab = coinPrefab;
			c.gemPrefab = gemPrefab;
			c.contentOffset = new Vector3(0, 8, 0);
			c.respawnOffset = new Vector3(0, 10, 0);
			return c;
		}

		public static Pot Pot(string name, LevelScreen room, float x, int id, int[] seedsForCoin, GameObject coinPrefab)
		{
			GameObject go = Body(name, room.transform, x, -54, 10, 12, "pot break");
			Anim(go, ("Collected", true, "Broken"), ("CollectedOnLoad", true, "Broken"));
			Pot p = Add<Pot>(go);
			p.myLevel = room;
			p.potId = id;
			p.lockedId = true;
			p.seedsForCoin = seedsForCoin;
			p.coinPrefab = coinPrefab;
			p.showCoinSound = Clip("pot coin", 0.4f);
			p.contentOffset = new Vector3(0, 6, 0);
			p.respawnOffset = new Vector3(0, 10, 0);
			return p;
		}

		/// <summary>A scroll or a treasure that shines now and then until collected.</summary>
		public static Amulet Amulet(string name, LevelScreen room, float x, int id, GameProgress.GameMode mode)
		{
			Amulet a = Pickup<Amulet>(name, room, x, -51, 10);
			a.amuletId = id;
			a.amuletType = mode;
			a.myRenderer = a.GetComponent<SpriteRenderer>();
			a.shines = new Animator[2];
			for (int i = 0; i < 2; i++)
			{
				GameObject shine = Obj(name + "Shine" + (i + 1), a.transform, -3 + 6 * i, 3);
				Drawn(shine);
				a.shines[i] = Anim(shine, ("Shine", true, "Shine"));
			}
			return a;
		}

		/// <summary>A wall on the Ground layer; a plate moves it and its Repositioner puts it back when the room is left.</summary>
		public static GameObject Wall(string name, LevelScreen room, float x, float y, float w, float h)
		{
			GameObject wall = Floor(room.transform, x, y, w, h);
			wall.name = name;
			wall.GetComponent<SpriteRenderer>().size = new Vector2(w, h);
			Repositioner r = Add<Repositioner>(wall);
			r.myLevel = room;
			r.respawnPos = wall.transform.localPosition;
			r.respawnSize = new Vector2(w, h);
			return wall;
		}

		/// <summary>A plate (its origin at its bottom) that moves its wall to newPos in the room; a trigger plate only a shot presses.</summary>
		public static PressurePlate Plate(string name, LevelScreen room, float x, float y, bool trigger, GameObject wall, Vector3 newPos, int id)
		{
			GameObject go = Obj(name, room.transform, x, y);
			Drawn(go);
			Box(go, 12, 2, trigger).offset = new Vector2(0, 1);
			Sound(go, Clip("wall move", 2f)).loop = true;
			Anim(go, ("Pressed", true, "Pressed"), ("Reset", true, "Idle"));
			PressurePlate p = Add<PressurePlate>(go);
			p.target = wall;
			p.newPos = newPos;
			p.newSize = wall.GetComponent<SpriteRenderer>().size;
			p.useLocalPosition = true;
			p.transitionTime = 0.5f;
			p.pressSound = Clip("plate press", 0.3f);
			p.plateId = id;
			p.lockedId = true;
			p.plateType = room.levelType;
			p.dustEmitters = new ParticleSystem[0];
			wall.GetComponent<Repositioner>().deactivatingPlate = p;
			return p;
		}

		/// <summary>A guardian whose arrows go once its mode holds enough coins; collected, it presses its plates one after the other.</summary>
		public static Guardian Guardian(string name, LevelScreen room, float x, int id, int coins, params PressurePlate[] plates)
		{
			GameObject go = Body(name, room.transform, x, -50, 10, 20, "guardian collect");
			Anim(go, ("Collected", true, "Collected"));
			Guardian g = Add<Guardian>(go);
			g.myLevel = room;
			g.guardianId = id;
			g.itemsCount = coins;
			g.guardianType = room.levelType;
			g.arrowsContainer = Obj(name + "Arrows", room.transform, x - 20, -45);
			for (int i = 0; i < 3; i++) Drawn(Obj("Arrow" + (i + 1), g.arrowsContainer.transform, 0, -10 + 10 * i));
			g.pressurePlates = plates;
			g.platesStartTime = new float[plates.Length];
			for (int i = 0; i < plates.Length; i++) g.platesStartTime[i] = 0.5f + i;
			g.moveSound = Sound(Obj(name + "MoveSound", go.transform), Clip("walls move", 2f));
			g.moveSound.loop = true;
			return g;
		}

		public static Orb Orb(string name, LevelScreen room, float x, int id)
		{
			Orb o = Pickup<Orb>(name, room, x, OnFloor);
			o.orbId = id;
			o.lockedId = true;
			return o;
		}

		public static Socket Socket(string name, LevelScreen room, float x, int id, PressurePlate plate)
		{
			GameObject go = Body(name, room.transform, x, OnFloor, 10, 16, "socket");
			Socket s = Add<Socket>(go);
			s.socketId = id;
			s.lockedId = true;
			s.pressurePlate = plate;
			s.orbSprite = Obj(name + "Orb", go.transform, 0, 4);
			Drawn(s.orbSprite);
			return s;
		}

		public static OrbShard Shard(string name, LevelScreen room, float x, int id)
		{
			OrbShard s = Pickup<OrbShard>(name, room, x, OnFloor);
			s.orbShardId = id;
			return s;
		}

		public static Door Door(string name, LevelScreen room, float x, int id)
		{
			GameObject go = Body(name, room.transform, x, -45, 10, 30, "door open");
			Anim(go, ("Opened", true, "Open"), ("OpenedOnLoad", true, "Opened"));
			Door d = Add<Door>(go);
			d.doorId = id;
			d.lockedId = true;
			return d;
		}
	}
}
