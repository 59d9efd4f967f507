/*
 * Tests the player by driving the running game through the Game harness: held and pressed inputs,
 * stepped frames, then checks on the player's transform, rigidbody, sprite, animator, audio and
 * GUI counters. P looks the player up again on every use, so the helpers still reach a player that
 * was replaced after a death or reload. WalkTo, the two ToGame overloads, JumpThePit and Die build
 * on one another to reach fixed spots in the level. Most tests rely on the start room's layout:
 * the pit edge near x -459, the bullet pickup near -390 and its respawn point at (-380, 1078).
 */
using JalroVio;
using UnityEngine;
using Xunit;
using ID = JalroVio.AchievementsManager.AchievementID;

public class PlayerTests
{
	/// <summary>
	/// Looked up on each access rather than cached; Die compares it with null while no player is
	/// present.
	/// </summary>
	static Player P { get { return Game.Find<Player>(); } }
	static Vector3 At { get { return P.transform.position; } }
	static float Rising { get { return P.GetComponent<Rigidbody2D>().velocity.y; } }
	/// <summary>
	/// Null when the source has played nothing yet.
	/// </summary>
	static string LastSound { get { return P.GetComponent<AudioSource>().lastPlayed?.name; } }
	static string Bullets { get { return GUIManager.Instance.bulletsCounter.text; } }
	/// <summary>
	/// Gives the first component of type T whose object name matches exactly, or null if there is
	/// none.
	/// </summary>
	static T Named<T>(string name) where T : Component { return System.Array.Find(Object.FindObjectsOfType<T>(), c => c.name == name); }

	/// <summary>Walks one frame at a time until the player passes x (or the frames run out).</summary>
	static void WalkTo(float x, int frames = 1500)
	{
		// The direction is fixed from the starting x. From -380 toward -459 it holds "Horizontal-"
		// until At.x is no longer above -459. The frame cap ends a blocked walk, and the caller's
		// asserts then fail.
		float from = At.x;
		for (int i = 0; i < frames && (from > x ? At.x > x : At.x < x); i++) Game.Hold(from > x ? "Horizontal-" : "Horizontal+", 1);
	}

	/// <summary>Into a mode, the player landed at the start point.</summary>
	static void ToGame(int mode)
	{
		Game.ToGame(mode);
		// Gives the player time to land at the start point before a test acts.
		Game.Frames(50);
	}

	/// <summary>Into a mode with modifiers unlocked (as finished runs or the rhino do) and some toggled on the modifiers screen.</summary>
	static void ToGame(int mode, int[] unlocked, params int[] toggled)
	{
		Game.Start();
		// The unlock flags are written before the modes screen opens, so the modifier screen reads
		// them as unlocked.
		foreach (int i in unlocked) CustomPlayerPrefs.SetInt("GameModifierUnlocked" + i, 1);
		Game.ToModes();
		Game.Menu("Horizontal", mode, 25);
		Game.Press("Submit");
		Game.Frames(30);
		// at only moves forward, so toggled must be in ascending order. For toggled {2}, the loop
		// steps right twice, then Submit toggles modifier 2.
		int at = 0;
		foreach (int t in toggled)
		{
			for (; at < t; at++)
			{
				Game.Hold("Horizontal", 1);
				Game.Frames(20);
			}
			Game.Press("Submit");
			Game.Frames(20);
		}
		// Steps down off the modifier row and submits, then a second Submit after 90 frames
		// carries the run into play.
		Game.Hold("Vertical-", 1);
		Game.Frames(20);
		Game.Press("Submit");
		Game.Frames(90);
		Game.Press("Submit");
		Game.Frames(60);
	}

	/// <summary>Into the armoury, then off the edge of its pit: the jump is pressed so many frames after the ground is gone.</summary>
	static void JumpThePit(int late)
	{
		// Stops at the pit edge. The player then keeps walking left for late frames before a
		// single frame of left plus Jump.
		WalkTo(-459);
		Game.Hold("Horizontal-", late);
		Game.Hold("Horizontal-+Jump", 1);
	}

	[Fact]
	public void TheHeroineWalksJumpsLandsAndShootsHerTwoBulletsThenThePickupRefillsThem()
	{
		ToGame(0);
		Game.Hold("Horizontal-", 10);
		// Facing left flips the sprite, and facing right clears the flip.
		Assert.True(P.GetComponent<SpriteRenderer>().flipX);
		Game.Hold("Horizontal+", 10);
		Assert.False(P.GetComponent<SpriteRenderer>().flipX);
		Game.Press("Jump");
		Game.Frames(3);
		Assert.True(Rising > 0);
		Assert.Equal("Jump", P.GetComponent<Animator>().state);
		Game.Frames(60);
		// After 60 frames the jump has landed back on the floor at y 1068, with the "land" sound.
		Assert.InRange(At.y, 1067.9f, 1068.1f);
		Assert.Equal("land", LastSound);

		Assert.Equal("2/2", Bullets);
		// The clip holds two. The third shot fires nothing, leaves "0/2" and plays "empty clip".
		foreach (string left in new[] { "1/2", "0/2", "0/2" })
		{
			Game.Press("Fire1");
			Game.Frames(20);
			Assert.Equal(left, Bullets);
		}
		Assert.Equal("empty clip", LastSound);
		WalkTo(-390);
		// Walking over the pickup refills the clip and moves the respawn point to it.
		Assert.Equal("2/2", Bullets);
		Assert.Equal(new Vector3(-380, 1078, 0), P.respawnPoint);
	}

	/// <summary>
	/// A jump 5 frames after leaving the edge still takes off; 15 frames after, it does not.
	/// </summary>
	[Theory]
	[InlineData(5, true)]
	[InlineData(15, false)]
	public void AJumpJustAfterWalkingOffAnEdgeStillWorks(int late, bool jumps)
	{
		ToGame(0);
		JumpThePit(late);
		Game.Frames(2);
		Assert.Equal(jumps, LastSound.StartsWith("jump"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ASecondJumpInTheAirNeedsTheDoubleJumpModifier(bool modifier)
	{
		// Modifier 2 is unlocked and toggled on; in the start tests this is the one that enables
		// double jump.
		if (modifier) ToGame(0, new[] { 2 }, 2);
		else ToGame(0);
		Game.Press("Jump");
		Game.Frames(30);
		// After 30 frames the first jump is already falling, so any upward speed two frames later
		// must come from the second jump.
		Assert.True(Rising < 0);
		Game.Press("Jump");
		Game.Frames(2);
		Assert.Equal(modifier, Rising > 0);
		Assert.Equal(modifier, AchievementsManager.Instance.IsAchievementUnlocked(ID.ThatsHigh));
	}

	[Fact]
	public void WithInfiniteAmmoTheClipStaysFullAndThePickupIsUselessJunk()
	{
		ToGame(0, new[] { 3 }, 3);
		for (int i = 0; i < 3; i++)
		{
			Game.Press("Fire1");
			Game.Frames(20);
		}
		// Three shots still leave the clip full, and the last sound is a real shot, not "empty
		// clip".
		Assert.Equal(("2/2", "shoot"), (Bullets, LastSound));
		WalkTo(-390);
		Assert.True(AchievementsManager.Instance.IsAchievementUnlocked(ID.UselessJunk));
	}

	[Fact]
	public void ShotsKillTheScorpionBreakTheWallAndThePotPaysItsCoin()
	{
		ToGame(0);
		// Stops just right of -395, turns right for one frame and shoots the pot, then turns left
		// and shoots the scorpion.
		WalkTo(-395);
		Game.Hold("Horizontal+", 1);
		Game.Frames(20);
		Game.Press("Fire1");
		Game.Frames(90);
		Assert.True(Named<Pot>("ArmouryPot").collected);
		Assert.Equal(1, GameProgress.Instance.CoinsCollected);
		Game.Hold("Horizontal-", 1);
		Game.Frames(20);
		Game.Press("Fire1");
		Game.Frames(60);
		Assert.True(Game.Find<Scorpion>().isDead);
		// Index 0 of the per-mode counters is the mode entered here.
		Assert.Equal(1, GameProgress.Instance.enemiesKilled[0]);
	}

	/// <summary>The scorpion walks into the player on the west floor; up spikes fill the pit; the arrow flies at the hall's entrance.</summary>
	[Theory]
	[InlineData("scorpion", 1)]
	[InlineData("spikes", -1)]
	[InlineData("arrow", 1)]
	public void TouchingAHazardKillsKnocksBackAndRespawnsAtThePickup(string hazard, int away)
	{
		ToGame(0);
		// A jump pressed 15 frames late misses and drops the player onto the pit's spikes. Pressed
		// 3 frames late, it clears the pit.
		JumpThePit(hazard == "spikes" ? 15 : 3);
		if (hazard == "arrow")
		{
			// Two shots break the wall, then the walk goes on to the arrow trap.
			Game.Press("Fire1");
			Game.Frames(30);
			Game.Press("Fire1");
			Game.Frames(30);
			Assert.False(P.isDying);
			Assert.True(Named<Destructible>("BreakableWall").isBroken);
			WalkTo(-620);
		}
		// Waits up to 600 frames for the hazard to kill the player.
		for (int i = 0; i < 600 && !P.isDying; i++) Game.Frames(1);
		Assert.True(P.isDying);
		Vector2 knock = P.GetComponent<Rigidbody2D>().velocity;
		// away is the expected sign of the knockback x: away from the hazard, always upward.
		Assert.Equal(away, System.Math.Sign(knock.x));
		Assert.True(knock.y > 0);
		Assert.Equal(1, GameProgress.Instance.currentDeaths[0]);
		Game.Frames(120);
		Assert.False(P.isDying);
		// After the death animation the player stands again at the pickup's respawn point, within
		// 3 units of x -380.
		Assert.InRange(At.x, -383, -377);
	}

	[Fact]
	public void TheSpiderWalksToTheTouchedTargetAndLeavingTheHallPutsTheArrowsBack()
	{
		ToGame(0);
		JumpThePit(3);
		Game.Press("Fire1");
		Game.Frames(30);
		Game.Press("Fire1");
		Game.Frames(30);
		WalkTo(-690);
		// The spider's parent is the thread that moves.
		Transform thread = Game.Find<Spider>().transform.parent;
		Game.Frames(60);
		// A minute of frames after the player reaches -690, the thread has come down into the
		// range 1068 to 1140.
		Assert.InRange(thread.position.y, 1068, 1140);
		for (int i = 0; i < 600 && !P.isDying; i++) Game.Frames(1);
		Game.Frames(240);
		Assert.InRange(At.x, -383, -377);
		Arrow arrow = Named<Arrow>("ArrowTrapArrow"), free = Named<Arrow>("ArrowTrapHighArrow");
		// After the respawn both arrows are idle again, the fired one is back at its local start
		// with its collider on, and the high arrow is reparented to its trap.
		Assert.False(arrow.hit || arrow.isMoving || free.isMoving);
		Assert.Equal((new Vector3(-4, 0, 5), true), (arrow.transform.localPosition, arrow.GetComponent<Collider2D>().enabled));
		Assert.Equal(Named<WallArrow>("ArrowTrapHigh").transform, free.transform.parent);
		Assert.False(Game.Find<Scorpion>().isDead);
	}

	[Fact]
	public void ASpiderHungUnderAMovedParentStopsOnItsTarget()
	{
		ToGame(0);
		// Places the player in the hall directly, skipping the pit and the wall.
		P.transform.position = new Vector3(-610, 1068, 0);
		Game.Frames(100);
		Transform thread = Game.Find<Spider>().transform.parent;
		GameObject holder = new GameObject("Holder");
		holder.transform.position = new Vector3(100, 50, 0);
		// worldPositionStays true keeps the thread's world position while its local position
		// shifts by (-100, -50). The asserts below then check the stop point in world coordinates
		// at (-680, 1068).
		thread.SetParent(holder.transform, true);
		Moving walk = thread.GetComponent<Moving>();
		WalkTo(-690);
		// Moving switches itself off on arrival; the 600-frame cap ends the wait if it never does.
		for (int i = 0; i < 600 && walk.enabled; i++) Game.Frames(1);
		Assert.Equal(-680, thread.position.x, 1);
		Assert.Equal(1068, thread.position.y, 1);
	}

	/// <summary>Left (in Morpheus past the campfire into the thorns of the next room) until dead, then until back or reloaded.</summary>
	static void Die(int late = 15)
	{
		// Only mode 0 starts beside the pit; in the other modes holding left alone leads into a
		// hazard.
		if (GameProgress.Instance.gameMode == 0) JumpThePit(late);
		for (int i = 0; i < 600 && !P.isDying; i++) Game.Hold("Horizontal-", 1);
		// Waits while the player is missing or still dying, up to 300 frames.
		for (int i = 0; i < 300 && (P == null || P.isDying); i++) Game.Frames(1);
	}

	[Fact]
	public void WithLimitedLivesEachDeathTakesAHeartAndTheLastReloadsTheCheckpointWithARevive()
	{
		// Unlocks and toggles modifier 0, which gives limited lives.
		ToGame(0, new[] { 0 }, 0);
		for (int lives = 4; lives > 0; lives--)
		{
			Die();
			// With 5 lives, the first death leaves 4 and empties icon 4, the next leaves 3 and
			// empties icon 3, and so on.
			Assert.Equal((lives, "heart empty"), (P.CurrentLives, P.livesUIIconsGame[lives].sprite.name));
		}
		// The fifth death counts one revive and restores all 5 hearts from the checkpoint.
		Die();
		Game.Frames(120);
		Assert.Equal((1, 5), (GameProgress.Instance.currentRevives[0], P.CurrentLives));
	}

	/// <summary>Morpheus has limited lives and campfires on: a death at the campfire refills the heart it took.</summary>
	[Theory]
	[InlineData(new int[0], -1, 5, 0)]
	[InlineData(new[] { 0, 1 }, 0, 5, 1)]
	[InlineData(new[] { 4 }, 4, 5, 0)]
	public void ADeathGoesBackToTheCampfireAndRhinoArmorTakesNone(int[] unlocked, int toggled, int lives, int revives)
	{
		// Row 1 has no modifiers; row 2 toggles modifier 0; row 3 toggles 4, the rhino armor. Only
		// the armor row avoids a counted death and ends west of x 1512 instead of at the campfire.
		if (toggled < 0) ToGame(2);
		else ToGame(2, unlocked, toggled);
		Die();
		Game.Frames(120);
		Assert.Equal((lives, revives, toggled == 4 ? 0 : 1), (P.CurrentLives, GameProgress.Instance.currentRevives[2], GameProgress.Instance.currentDeaths[2]));
		if (toggled == 4) Assert.True(At.x < 1512);
		else Assert.InRange(At.x, 1566, 1578);
	}

	[Theory]
	[InlineData(-5, 1, Player.DeathDirection.Left)]
	[InlineData(5, -1, Player.DeathDirection.Right)]
	[InlineData(1, -5, Player.DeathDirection.Down)]
	[InlineData(-1, 5, Player.DeathDirection.Up)]
	public void TheDeathDirectionIsTheSideTheHitCameFrom(float x, float y, Player.DeathDirection side)
	{
		// The larger axis decides: (-5, 1) is Left, (1, -5) is Down, and the sign of that axis
		// picks the side.
		Assert.Equal(side, Damager.DirectionFrom(new Vector3(x, y, 0)));
	}

	[Fact]
	public void MovingTurnsAtItsPathEndAndResetStartPutsItBack()
	{
		ToGame(0);
		Moving m = Game.Find<Scorpion>().GetComponent<Moving>();
		// Starts the scorpion's movement by hand; after 160 frames it has reached the path end and
		// turned back.
		m.isMoving = true;
		Game.Frames(160);
		Assert.False(m.moveTowardsEnd);
		Assert.InRange(m.transform.localPosition.x, -110, -104);
		// ResetStart(true) returns it to beginPos, heading toward the end again.
		m.ResetStart(true);
		Assert.Equal((m.beginPos, true), (m.transform.localPosition, m.moveTowardsEnd));
	}

	[Fact]
	public void LivesDropAtOnceRiseToTheWholeMaximumAndLoadSetsBoth()
	{
		ToGame(2);
		// Lowering lives takes effect at once: icon 3 empties while icon 2 stays full.
		P.CurrentLives = 3;
		Assert.Equal(("heart empty", "heart full"), (P.livesUIIconsGame[3].sprite.name, P.livesUIIconsGame[2].sprite.name));
		// Raising current lives clamps to the maximum of 5.
		P.CurrentLives = 9;
		Assert.Equal(5, P.CurrentLives);
		// A new maximum reads back as the old value until frames pass. After 100 frames it is 6.5,
		// and current lives have risen to its whole part, 6, with icon 6 shown as half.
		P.MaxLives = 6.5f;
		Assert.Equal(5f, P.MaxLives);
		Game.Frames(100);
		Assert.Equal((6.5f, 6), (P.MaxLives, P.CurrentLives));
		Assert.Equal("heart half", P.livesUIIconsGame[6].sprite.name);
		// SetLivesOnLoad sets the current and target values at once. With a maximum of 4.5, icon 5
		// is hidden.
		P.SetLivesOnLoad(2, 4.5f);
		Assert.Equal((2, 4.5f, 2, 4.5f), (P.CurrentLives, P.MaxLives, P.targetCurrentLives, P.targetMaxLives));
		Assert.False(P.livesUIIconsGame[5].gameObject.activeSelf);
	}
}
