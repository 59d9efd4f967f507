/*
 * Tests rooms, the camera and level objects by teleporting the player or holding inputs in a
 * running game, then checking positions, colliders, minimap icons, counters and achievements. Room
 * finds a LevelScreen by object name, In takes a component from inside that room, and DropAt
 * places the player at rest and waits 100 frames for the camera. Several tests add GameObjects or
 * edit scene fields before acting, so they depend on the scene as loaded.
 */
using System.Linq;
using JalroVio;
using UnityEngine;
using Xunit;
using ID = JalroVio.AchievementsManager.AchievementID;

public class RoomTests
{
	/// <summary>
	/// First throws if no room has that name.
	/// </summary>
	static LevelScreen Room(string name) { return Object.FindObjectsOfType<LevelScreen>().First(l => l.name == name); }
	static T In<T>(string room) where T : Component { return Room(room).GetComponentInChildren<T>(); }
	static bool Unlocked(ID id) { return AchievementsManager.Instance.IsAchievementUnlocked(id); }

	/// <summary>Puts the player at a point at rest and lets the camera follow it there.</summary>
	static Player DropAt(float x, float y)
	{
		Player p = Game.Find<Player>();
		p.transform.position = new Vector3(x, y, 0);
		// Clears the velocity so the teleported player does not carry speed into the new spot.
		p.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		Game.Frames(100);
		return p;
	}

	[Fact]
	public void WalkingOffTheStartScreenMovesTheCameraWhileTheGameWaitsAndEntersTheRoom()
	{
		Game.ToGame(0);
		LevelScreen west = Room("Original west");
		Assert.True(west.minimapCellFog.activeSelf);
		Game.Hold("Horizontal-", 40);
		// During the screen change the time scale is near zero, so the game waits while the camera
		// moves.
		Assert.True(Time.timeScale < 0.001f);
		Game.Frames(90);
		Camera camera = Game.Find<CameraFollow>().GetComponent<Camera>();
		Assert.Equal(new Vector3(-240, 1120, -10), camera.transform.position);
		Assert.Equal(1f, Time.timeScale);
		// Entering the room clears its fog, shows its completed icon, counts one room and switches
		// the music to that room's tags object.
		Assert.False(west.minimapCellFog.activeSelf);
		Assert.True(west.completedIcon.activeSelf);
		Assert.Equal(1, GameProgress.Instance.currentRooms[0]);
		Assert.Same(west.musicTags, MusicManager.Instance.currentTags);
	}

	[Fact]
	public void APlatformCarriesThePlayerUpAndThePlateOnTheLedgeCallsItBack()
	{
		Game.ToGame(0);
		Transform platform = In<PlatformPressure>("Original lift").transform;
		Player p = DropAt(942, 1068);
		Game.Hold("Horizontal", 20); // walks onto it and lets go
		Game.Frames(130);
		// Precision 0 compares rounded values: the player rides up to 1148 on a platform stopped
		// at 1137.
		Assert.Equal(1148, p.transform.position.y, 0);
		Assert.Equal(1137, platform.position.y, 0);
		Game.Hold("Horizontal", 45);
		Game.Frames(60);
		Assert.Equal(1137, platform.position.y, 0);
		// Walking further onto the ledge gives no achievement yet; only another 50 frames of
		// walking unlock it.
		Assert.False(Unlocked(ID.ProfessionalsOnly));
		Game.Hold("Horizontal", 50);
		Assert.True(Unlocked(ID.ProfessionalsOnly));
	}

	[Fact]
	public void ASolidAchievementColliderUnlocksWhenThePlayerRunsIntoIt()
	{
		Game.ToGame(0);
		// A non-trigger collider still unlocks the achievement when the player runs into it.
		In<AchievementTrigger>("Original lift").GetComponent<Collider2D>().isTrigger = false;
		DropAt(1040, 1148);
		Game.Hold("Horizontal", 40);
		Assert.True(Unlocked(ID.ProfessionalsOnly));
	}

	[Theory]
	[InlineData(-130, -1)]
	[InlineData(-110, 0)]
	[InlineData(-370, -2)]
	[InlineData(130, 1)]
	public void TheCameraSnapsToTheScreenThePlayerIsOn(float x, int screen)
	{
		Game.ToGame(0);
		Game.Find<Player>().transform.position = new Vector3(x, 1068, 0);
		CameraFollow camera = Game.Find<CameraFollow>();
		camera.TrackPlayer(true);
		// The camera x is the screen index times 240. x -130 gives screen -1 and -240; x -110
		// stays on screen 0.
		Assert.Equal(screen * 240, camera.transform.position.x);
	}

	[Theory]
	[InlineData(CameraFollow.ScreenShake.Horizontal, CameraFollow.ScreenShake.Vertical, 0, 1)]
	[InlineData(CameraFollow.ScreenShake.All, CameraFollow.ScreenShake.Left, -2, 0)]
	[InlineData(CameraFollow.ScreenShake.Up, CameraFollow.ScreenShake.Right, 2, 0)]
	public void ALaterShakeCancelsOrYieldsToAnEarlierOneAndTheCameraSettlesBack(CameraFollow.ScreenShake first, CameraFollow.ScreenShake second, int dx, int dy)
	{
		Game.ToGame(0);
		Transform camera = Game.Find<CameraFollow>().transform;
		Vector3 rest = camera.position;
		CameraFollow.Shake(first, 0.5f);
		CameraFollow.Shake(second, 0.5f);
		// Sorted sets keep each distinct offset seen over 20 frames. Row 1 expects x fixed at 0
		// and y moving between -1 and 0; rows 2 and 3 expect a steady x offset of -2 or 2.
		var xs = new System.Collections.Generic.SortedSet<float>();
		var ys = new System.Collections.Generic.SortedSet<float>();
		for (int i = 0; i < 20; i++)
		{
			Game.Frames(1);
			xs.Add(camera.position.x - rest.x);
			ys.Add(camera.position.y - rest.y);
		}
		Assert.Equal(new float[] { dx }, xs);
		Assert.Equal(dy == 0 ? new[] { 0f } : new float[] { -1, 0 }, ys);
		Game.Frames(60);
		// Once the shakes end, the camera returns exactly to its resting position.
		Assert.Equal(rest, camera.position);
	}

	[Fact]
	public void CrumblingPlatformsDropThePlayerIntoTheCellarAndComeBack()
	{
		Game.ToGame(0);
		Transform bridge = Room("Original bridge").transform;
		Collider2D timed = bridge.Find("CrumblingTimed").GetComponent<Collider2D>(), once = bridge.Find("Crumbling").GetComponent<Collider2D>();
		Player p = DropAt(785, 1070);
		Game.Hold("Horizontal", 20);
		Game.Frames(20);
		// The timed platform drops out 20 frames after the player steps on it, comes back 80
		// frames later, and the player is still at floor level 1068.
		Assert.False(timed.enabled);
		Assert.Equal(1068, p.transform.position.y, 0);
		Game.Frames(80);
		Assert.True(timed.enabled);
		p.transform.position = new Vector3(695, 1070, 0);
		Game.Frames(50);
		// The one-time platform drops the player into the cellar at y 908, with the camera at 960,
		// and it is enabled again afterward.
		Assert.False(once.enabled);
		Game.Frames(150);
		Assert.Equal(908, p.transform.position.y, 0);
		Assert.Equal(960, Game.Find<CameraFollow>().transform.position.y);
		Assert.True(once.enabled);
	}

	[Fact]
	public void ATeleporterMovesThePlayerToItsTwinKeepingTheCheckpoint()
	{
		Game.ToGame(2);
		Player p = Game.Find<Player>();
		// Taken before the jump, to show that teleporting leaves the checkpoint unchanged.
		Vector3 checkpoint = p.respawnPoint;
		Game.Frames(30);
		Game.Hold("Horizontal", 20);
		Game.Press("Jump");
		Game.Frames(120);
		Assert.InRange(p.transform.position.x, 1660, 1720);
		Assert.Equal(428, p.transform.position.y, 0);
		Assert.Equal(checkpoint, p.respawnPoint);
		Assert.Equal(1, GameProgress.Instance.currentTeleports[2]);
		Assert.Equal(480, Game.Find<CameraFollow>().transform.position.y);
		Game.Hold("Horizontal", 90);
		// Walking on past the teleporter's exit sets the next checkpoint.
		Assert.Equal(new Vector3(1740, 430, 0), p.respawnPoint);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ARoomIsCompleteOnceVisitedWithAllItsPickupsButBullets(bool completed)
	{
		Game.ToGame(0);
		LevelScreen room = Room("Original exit");
		GameObject pickup = new GameObject("Pickup");
		// An uncollected coin keeps the room incomplete; an added Bullets pickup does not.
		room.collectibles.Add(completed ? pickup.AddComponent<Bullets>() : pickup.AddComponent<Coin>());
		// Hiding the fog makes the room count as visited when UpdateGUIIcons checks it.
		room.minimapCellFog.SetActive(false);
		room.UpdateGUIIcons();
		Assert.Equal(completed, room.completed);
		Assert.Equal(completed, room.completedIcon.activeSelf);
	}

	[Fact]
	public void ARoomWithoutACompletedIconIsStillCountedWhenEntered()
	{
		Game.Start();
		// Clears the icon on the inactive scene copy before the run starts.
		PlatformSelection.instance.gameContainer.GetComponentsInChildren<LevelScreen>(true).First(l => l.name == "Original west").completedIcon = null;
		Game.ToGame(0, false);
		Game.Hold("Horizontal-", 40);
		Game.Frames(90);
		Assert.Equal(1, GameProgress.Instance.currentRooms[0]);
	}

	[Fact]
	public void OnOffCountsItsStartTimeAndMovingSpikesCarryTheirOvershoot()
	{
		Game.ToGame(0);
		LevelScreen room = Room("Original exit");
		var go = new GameObject("Timed");
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<BoxCollider2D>();
		go.AddComponent<Animator>();
		go.AddComponent<AudioSource>();
		PlatformOnOff onOff = go.AddComponent<PlatformOnOff>();
		(onOff.myLevel, onOff.timeOn, onOff.timeOff, onOff.startTime) = (room, 1, 1, 0.5f);
		MovingSpikes spikes = go.AddComponent<MovingSpikes>();
		(spikes.myLevel, spikes.timeOn, spikes.timeOff) = (room, 0.25f, 0.25f);
		Game.Frames(1);
		// Both are started by hand, as if the player entered their room.
		onOff.OnLevelScreenEnter();
		spikes.OnLevelScreenEnter();
		int toggles = 0;
		bool was = go.GetComponent<Animator>().GetBool("Active");
		for (int i = 0; i < 600; i++)
		{
			Game.Frames(1);
			bool on = go.GetComponent<Animator>().GetBool("Active");
			if (on != was) toggles++;
			was = on;
			// The collider is still on at frame 28 and off by frame 32.
			if (i == 28) Assert.True(go.GetComponent<Collider2D>().enabled);
			if (i == 32) Assert.False(go.GetComponent<Collider2D>().enabled);
		}
		// Counts every change of the shared Active flag over 600 frames.
		Assert.Equal(40, toggles);
	}
}
