using UnityEngine;

public static partial class GameScene
{
	/// <summary>What a spike's animation does: up ("On", "Up") it hurts and shows, down ("Off", "Down") it is harmless.</summary>
	class SpikeState : StateMachineBehaviour
	{
		public bool up;
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			animator.GetComponent<Collider2D>().enabled = up;
			if (up) animator.GetComponent<SpriteRenderer>().sprite = Art("spike up");
		}
	}

	/// <summary>
	/// Enemies and hazards. West of the Original start, past the west room: the armoury (a bullets
	/// pickup and a pot on the east floor, a pit of spikes that rise one after another, a scorpion on
	/// the west floor, a breakable wall into the next room) and the trap hall (a spider over its
	/// target, a wall arrow at walking height, an independent one on a moving carrier). Morpheus: a
	/// campfire west of the start, thorns in the room west of it. These rooms have no completed icon.
	/// </summary>
	static partial void BuildEnemies()
	{
		LevelScreen armoury = Room("Original armoury", GameProgress.GameMode.Original, -2, 7);
		LevelScreen hall = Room("Original trap hall", GameProgress.GameMode.Original, -3, 7);
		LevelScreen thorns = Room("Morpheus thorns", GameProgress.GameMode.Morpheus, 6, 2);
		armoury.hasCompletedIcon = hall.hasCompletedIcon = thorns.hasCompletedIcon = false;

		// Armoury: the floor leaves a pit 20 deep from x -5 to 25.
		Transform a = armoury.transform;
		Transform floor = a.Find("Floor");
		floor.localPosition = new Vector3(72.5f, -70, 0);
		floor.GetComponent<BoxCollider2D>().size = new Vector2(95, 20);
		Floor(a, -62.5f, -70, 115, 20);
		Floor(a, 10, -90, 30, 20).name = "PitFloor";

		GameObject bullets = Obj("Bullets", a, 100, -52);
		Drawn(bullets);
		Box(bullets, 8, 8, true);
		Sound(bullets, Clip("bullets collect", 0.5f));
		Hides(bullets);
		Add<Bullets>(bullets).myLevel = armoury;

		GameObject pot = Obj("ArmouryPot", a, 112, -54);
		Drawn(pot);
		Box(pot, 10, 12, true);
		Sound(pot, Clip("pot break", 0.5f));
		Anim(pot, ("Collected", true, "Broken"), ("CollectedOnLoad", true, "Broken"));
		Pot p = Add<Pot>(pot);
		(p.myLevel, p.potId, p.lockedId, p.seedsForCoin) = (armoury, 10, true, new[] { 0, 1, 2, 3 });
		p.coinPrefab = Prefab(Obj("PotCoin"));
		Drawn(p.coinPrefab);
		Box(p.coinPrefab, 8, 8, true);
		Sound(p.coinPrefab, Clip("coin collect", 0.5f));
		Hides(p.coinPrefab);
		Add<Coin>(p.coinPrefab).coinType = GameProgress.GameMode.Original;
		p.showCoinSound = Clip("pot coin", 0.4f);
		(p.contentOffset, p.respawnOffset) = (new Vector3(0, 6, 0), new Vector3(0, 10, 0));

		var sequence = Add<SpikesSequence>(Obj("SpikesSequence", a, 10, -77));
		sequence.spikes = new MovingSpikes[3];
		sequence.startOn = true;
		for (int i = 0; i < 3; i++)
		{
			GameObject spike = Obj("Spike" + (i + 1), sequence.transform, -10 + 10 * i, 0);
			Drawn(spike);
			Box(spike, 10, 6, true);
			Sound(spike, Clip("spikes", 1.5f));
			Animator anim = Anim(spike, ("StartOn", true, "On"), ("StartOff", true, "Off"), ("Active", true, "Up"), ("Active", false, "Down"));
			anim.behaviours["On"] = anim.behaviours["Up"] = new SpikeState { up = true };
			anim.behaviours["Off"] = anim.behaviours["Down"] = new SpikeState();
			(sequence.spikes[i] = Add<MovingSpikes>(spike)).myLevel = armoury;
			Add<Damager>(spike).myLevel = armoury;
		}

		GameObject scorpion = Enemy("Scorpion", a, -40, -55, 12, 8);
		Anim(scorpion, ("Dead", true, "Dead"), ("Dead", false, "Walk"));
		Scorpion s = Add<Scorpion>(scorpion);
		(s.myLevel, s.flipOnDeath) = (armoury, true);
		Moving path = Add<Moving>(scorpion);
		(path.myLevel, path.beginPos, path.endPos, path.pathTime) = (armoury, new Vector3(-40, -55, 0), new Vector3(-110, -55, 0), 2.5f);

		GameObject wall = Obj("BreakableWall", a, -116, -30);
		wall.tag = "Destructible";
		Drawn(wall);
		Box(wall, 8, 60);
		Destructible d = Add<Destructible>(wall);
		(d.destructibleId, d.destructibleType) = (10, GameProgress.GameMode.Original);

		// Trap hall: the spider hangs 80 above its target, under the world's root (its path is in world units).
		Transform h = hall.transform;
		GameObject thread = Obj("SpiderThread", gameContainer.transform, h.position.x + 40, h.position.y + 28);
		Moving drop = Add<Moving>(thread);
		(drop.myLevel, drop.enabled) = (hall, false);
		GameObject spider = Enemy("Spider", thread.transform, 0, 0, 10, 10);
		Anim(spider, ("Dead", true, "Dead"), ("Walk", true, "Walk"), ("Walk", false, "Idle"));
		Spider sp = Add<Spider>(spider);
		(sp.myLevel, sp.speed) = (hall, 40);
		GameObject target = Obj("SpiderTarget", h, 40, -52);
		Box(target, 10, 16, true);
		Add<SpiderTarget>(target).spider = sp;

		ArrowTrap(hall, h, "ArrowTrap", -100, -50, false);
		GameObject carrier = Obj("ArrowCarrier", h, -100, -20);
		Moving lift = Add<Moving>(carrier);
		(lift.myLevel, lift.beginPos, lift.endPos, lift.pathTime) = (hall, new Vector3(-100, -20, 0), new Vector3(-100, 20, 0), 2);
		ArrowTrap(hall, carrier.transform, "ArrowTrapHigh", 0, 0, true);

		// Morpheus: the campfire just west of the start point; thorns in the room west of it.
		GameObject fire = Obj("Campfire", startRooms[2].transform, -112, -50);
		Drawn(fire);
		Box(fire, 8, 20, true);
		Sound(fire, Clip("campfire", 3f));
		Anim(fire, ("Lit", true, "Lit"), ("Lit", false, "Out"));
		Campfire c = Add<Campfire>(fire);
		c.respawnPoint = Obj("CampfireRespawn", fire.transform, 4, -2).transform;
		c.heartsRefillSound = Clip("hearts refill", 1f);
		Add<Damager>(Enemy("Thorns", thorns.transform, 80, -56, 16, 8)).myLevel = thorns;
	}

	/// <summary>A pickup's animator: collected it plays "Collect", then reaches "Hidden", whose behaviour hides it.</summary>
	static void Hides(GameObject go)
	{
		Animator anim = Anim(go, ("Respawn", true, "Idle"), ("Collected", true, "Collect"), ("CollectedOnLoad", true, "Hidden"));
		anim.transitions.Add(("Collect", "Collected", true, "Hidden"));
		anim.behaviours["Hidden"] = new CollectibleAnimatorBehavior();
	}

	/// <summary>A harmful body: a trigger the player dies on touching, tagged Enemy so that a shot kills it.</summary>
	static GameObject Enemy(string name, Transform parent, float x, float y, float w, float h)
	{
		GameObject go = Obj(name, parent, x, y);
		go.tag = "Enemy";
		Drawn(go);
		Box(go, w, h, true);
		return go;
	}

	/// <summary>A trap in a wall (no collider of its own) whose arrow flies east at its height.</summary>
	static WallArrow ArrowTrap(LevelScreen room, Transform parent, string name, float x, float y, bool independent)
	{
		GameObject go = Obj(name, parent, x, y);
		Drawn(go);
		GameObject arrow = Obj(name + "Arrow", go.transform, -4, 0);
		Drawn(arrow);
		Box(arrow, 8, 2, true);
		WallArrow w = Add<WallArrow>(go);
		(w.myLevel, w.fireDelay, w.fireInterval) = (room, independent ? 0.5f : 1.5f, 4);
		w.arrow = Add<Arrow>(arrow);
		(w.arrow.independent, w.arrow.detachTime) = (independent, 0.1f);
		return w;
	}
}
