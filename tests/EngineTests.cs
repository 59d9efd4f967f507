/*
 * Checks the engine stub through the game's classes: landing and walking on the floor, a trigger
 * coin built in code and collected by walking, the pause transition under a near-zero time scale,
 * and a scene reload that keeps the achievements manager while rebuilding the rest.
 */
using JalroVio;
using UnityEngine;
using Xunit;

/// <summary>The engine's part between the scripts, checked through the game's own classes.</summary>
public class EngineTests
{
	[Fact]
	public void PlayerDroppedAboveTheFloorLandsAndWalks()
	{
		Game.ToGame();
		Game.Frames(60);
		PlayerControl control = Game.Find<PlayerControl>();
		Assert.True(control.UpdateGrounded());
		float x = control.transform.position.x;
		Game.Hold("Horizontal", 30);
		Assert.True(control.transform.position.x > x + 20);
		Assert.True(control.UpdateGrounded());
	}

	[Fact]
	public void WalkingIntoACoinCollectsItAndCountsIt()
	{
		Game.ToGame();
		Game.Frames(60);
		Player player = Game.Find<Player>();
		var go = new GameObject("Test coin");
		go.transform.position = player.transform.position + new Vector3(30, 0, 0);
		go.AddComponent<BoxCollider2D>().isTrigger = true;
		go.AddComponent<AudioSource>();
		go.AddComponent<Animator>();
		Coin coin = go.AddComponent<Coin>();
		coin.coinId = 9999;
		// Falls back to the first LevelScreen found when the player has none above it.
		coin.myLevel = player.GetComponentInParent<LevelScreen>() ?? Object.FindObjectsOfType<LevelScreen>()[0];
		// Two frames let the new coin start before the player moves.
		Game.Frames(2);
		int total = GameProgress.Instance.totalCoins;
		Game.Hold("Horizontal", 40);
		Assert.True(coin.collected);
		Assert.Equal("1/" + total, GUIManager.Instance.coinsCounter.text);
	}

	[Fact]
	public void PauseTransitionFinishesUnderTheTinyTimeScale()
	{
		Game.ToGame();
		Game.Press("Pause");
		Assert.Equal(0.00001f, Time.timeScale);
		Game.Frames(60);
		// The GUI reaches full scale within 60 frames even though the time scale is 0.00001, so
		// the transition cannot depend on scaled time.
		Assert.Equal(new Vector3(240, 160, 1), GUIManager.Instance.guiDisplay.transform.localScale);
		Game.Press("Pause");
		Game.Frames(60);
		Assert.False(GUIManager.guiShown);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void SceneReloadKeepsTheAchievementsManagerAndRebuildsTheRest()
	{
		Game.ToGame();
		AchievementsManager kept = AchievementsManager.Instance;
		GameProgress old = GameProgress.Instance;
		UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
		Game.Frames(3);
		Assert.Same(kept, AchievementsManager.Instance);
		Assert.Single(Object.FindObjectsOfType<AchievementsManager>());
		// Uses == rather than Assert.Null, which checks the reference itself and would fail while
		// the old instance is still referenced here.
		Assert.True(old == null);
		Assert.NotNull(Game.Find<PlatformSelection>());
	}
}
