/*
 * A coin pickup that registers with GameProgress, records itself through the player on collection,
 * and saves or restores its collected flag keyed by coinId. In the editor it picks a free id
 * unless lockedId is set.
 */
using UnityEngine;
using System.IO;

public class Coin : Collectible {

	public bool lockedId;
	public int coinId = -1;
	public GameProgress.GameMode coinType;
	public Transform respawnPoint;
	public Transform movingParent;

	// Use this for initialization
	protected override void Start() {
		base.Start();
		GameProgress.Instance.RegisterCoin(this);
	}

	// this method is called in order to update data on the coin in the editor during development
	private void OnValidate() {
		FindParentLevel();
		GenerateCoinId();
	}
	private void Reset() {
		FindParentLevel();
		GenerateCoinId();
	}
	private void GenerateCoinId() {
		if (lockedId)
		{
			return;
		}
		// Resetting to -1 first stops this coin's own old id from blocking reuse. The loop then
		// takes the smallest non-negative id no coin in the scene uses: ids 0, 1 and 3 give 2.
		coinId = -1;
		Coin[] coins = FindObjectsOfType<Coin>();
		int tryId = 0;
		while (coinId == -1)
		{
			bool accepted = true;
			foreach (Coin coin in coins)
			{
				if (tryId == coin.coinId)
				{
					accepted = false;
					break;
				}
			}
			if (accepted)
			{
				coinId = tryId;
				break;
			}
			tryId++;
		}
	}

	public override void DoCollect (Player player, bool save = true) 
	{
		base.DoCollect(player);
		player.CollectCoin(this, save);
		UpdateIcons();
		if (movingParent != null)	// frees parent so it can continue its navigation without us
		{
			transform.parent = movingParent.parent;
		}
	}

	public void Save(BinaryWriter writer) {
		writer.Write(coinId);
		writer.Write(collected);
	}

	/// <summary>
	/// Only the flag is read here, and it is read even when discarded, so the stream stays aligned.
	/// </summary>
	public void Load(BinaryReader reader) {
		if ((int)coinType != GameProgress.noLoadOnReset)
		{
			collected = reader.ReadBoolean();
		}
		else
		{
			reader.ReadBoolean();
		}
		if (collected)
		{
			Hide();
			GameProgress.Instance.CollectCoin(this, false, GameProgress.GameMode.Original);
			if (movingParent != null)
			{
				transform.parent = movingParent.parent;
			}
		}
	}
}
