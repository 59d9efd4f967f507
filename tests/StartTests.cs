using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void SubmitThroughTheIntroPutsThePlayerInTheChosenModesStartRoom()
	{
		Game.ToGame(2);
		Assert.Equal(GameProgress.GameMode.Morpheus, GameProgress.Instance.gameMode);
		Assert.Equal(1f, Time.timeScale);
		Game.Frames(60);
		Vector3 p = Game.Find<Player>().transform.position;
		Assert.InRange(p.x, 1560, 1800);
		Assert.InRange(p.y, 240, 400);
	}
}
