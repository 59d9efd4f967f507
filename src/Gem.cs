/*
 * A gem pickup that records itself through the player and passes the save flag on.
 */
using UnityEngine;

public class Gem : Collectible {

	public int gemId;

	public override void DoCollect (Player player, bool save = true)
	{
		base.DoCollect(player);
		player.CollectGem(this, save);
	}
}
