/*
 * A bullets pickup that registers with its level screen and hands itself to the player on
 * collection. It can be respawned by reactivating it and resetting its animator and collider.
 */
using UnityEngine;

public class Bullets : Collectible {

	public Transform respawnPoint;

	// Use this for initialization
	protected override void Start () {
		base.Start();
		if (myLevel != null)
		{
			myLevel.RegisterBulletsCollectible(this);
		}
		else
		{
			Debug.LogWarning("Missing parent level screen for bullets: " + gameObject.name);
		}
	}

	public override void DoCollect(Player player, bool save = true) 
	{
		base.DoCollect(player, true);
		player.CollectBullets(this);
	}
	
	public void Respawn()
	{
		gameObject.SetActive(true);
		anim.SetBool("Collected", false);
		anim.SetTrigger("Respawn");
		GetComponent<Collider2D>().enabled = true;
	}
	
}
