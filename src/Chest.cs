/*
 * A chest whose content depends on the randomize seed for its coin prefab's game mode: if that
 * seed is listed in seedsForGem it spawns a gem, otherwise coins. For coins it re-runs the
 * container collection until coinsCount coins have spawned, then records the chest. Load replays
 * the collected state and credits its gem or coins without spawning them.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class Chest : Container {

	public int chestId;
	public bool holdsGem;
	public GameObject coinPrefab;
	public GameObject gemPrefab;
	public int[] seedsForGem;

	protected int coinsCollected;

	public int coinsCount = 1;

	// Use this for initialization
	protected override void Start() 
	{
		base.Start();
		holdsGem = false;
		// The Original seed is the default, and Neo and Morpheus coin types use their own seeds.
		int seed = GameProgress.randomizeSeedOriginal;
		GameProgress.GameMode coinType = coinPrefab.GetComponent<Coin>().coinType;
		if (coinType == GameProgress.GameMode.Neo) 
		{
			seed = GameProgress.randomizeSeedNeo;
		}
		else if (coinType == GameProgress.GameMode.Morpheus)
		{
			seed = GameProgress.randomizeSeedMorpheus;
		}
		foreach (int seedForGem in seedsForGem)
		{
			if (seedForGem == seed)
			{
				holdsGem = true;
				break;
			}
		}
		// if holds gem, contentPrefab is gem
		if (holdsGem)
		{
			contentPrefab = gemPrefab;
			waitAfterMoveTime = 0.3f;
		}
		else
		{
			contentPrefab = coinPrefab;
			waitAfterMoveTime = 0.2f;
		}
		GameProgress.Instance.RegisterChest(this);
	}

	public override void DoCollect(Player player, bool save = true)
	{
		base.DoCollect(player, save);
		StartCoroutine(DoVibrate());
	}

	protected IEnumerator DoVibrate() {
		yield return null;
		VibrationManager.Vibrate(true, 0.01f);
	}

	protected override void OnFinishCollecting(bool hadContent)
	{
		if (!holdsGem)
		{
			coinsCollected++;
			// With coinsCount 3, the first two finishes re-enter the container collect and return
			// early, and the third reaches CollectChest. A gem chest skips this counting and
			// finishes at once.
			if (coinsCollected < coinsCount)
			{
				base.DoCollect(GameProgress.Instance.player, false);
				return;
			}
		}
		GameProgress.Instance.CollectChest(this, true);
		base.OnFinishCollecting(hadContent);
		if (coinsCount > 1)
		{
			GameProgress.Instance.SaveProgress(false);
		}
	}
	
	protected override void OnPostInstantiate()
	{
		base.OnPostInstantiate();

		// if it holds a coin, overwrite the coinId of the to-be-collected coin so it doesn't conflict with other coins
		if (!holdsGem)
		{
			content.GetComponent<Coin>().coinId = -1;
		}
	}

	protected IEnumerator ResetCullingMode()
	{
		yield return null;
		anim.cullingMode = AnimatorCullingMode.CullCompletely;
	}

	public void Save(BinaryWriter writer) {
		writer.Write(chestId);
		writer.Write(collected);
	}
	
	public void Load(BinaryReader reader) {
		if ((int)coinPrefab.GetComponent<Coin>().coinType != GameProgress.noLoadOnReset)
		{
			collected = reader.ReadBoolean();
		}
		else
		{
			reader.ReadBoolean();
		}
		if (collected)
		{
			// The animator is forced to animate even off-screen so the collected-on-load state
			// gets applied. ResetCullingMode then sets full culling again one frame later.
			anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			StartCoroutine(ResetCullingMode());
			anim.SetBool("CollectedOnLoad", true);
			GetComponent<Collider2D>().enabled = false;
			// if it holds a gem, collect one gem, else collect some coins
			if (holdsGem)
			{
				GameProgress.Instance.CollectGem(null, false);
			}
			else
			{
				// Credits one coin for each of coinsCount, matching what a live opening yields.
				for (int i = 0; i < coinsCount; i++)
				{
					GameProgress.Instance.CollectCoin(null, false, coinPrefab.GetComponent<Coin>().coinType);
				}
			}
		}
	}

}
