using UnityEngine;
using System.Collections;

/// <summary>
/// Collectible that spawns contentPrefab, raises it, then collects it for the player and saves
/// progress.
/// </summary>
public abstract class Container : Collectible {

	public Vector3 contentOffset;
	public float waitBeforeSpawn;
	public Vector3 respawnOffset;
	public LevelScreen linkedLevel;
	public float waitAfterMoveTime = 0.2f;
	public bool setRespawn = true;
	protected GameObject contentPrefab;
	protected GameObject content;

	protected Player playerRef;

	protected static float moveTime = 0.4f;
	protected static float unitTime = 0.06f;
	protected static float unitPixels = 3f;

	protected virtual void OnFinishCollecting(bool hadContent)
	{
		UpdateIcons();
		if (linkedLevel != null)
		{
			linkedLevel.UpdateGUIIcons(false);
		}
	}
	
	protected virtual void OnShowingContent()
	{
		// do nothing here, but inheriting items can play a sound or something using the behavior
	}
	
	protected virtual void OnPostInstantiate()
	{
		// do nothing here, used for unlocking coin ids
	}

	public override void DoCollect(Player player, bool save = true) 
	{
		base.DoCollect(player);
		playerRef = player;
		if (contentPrefab != null) 
		{
			// instantiate content
			content = Object.Instantiate(contentPrefab);
			// Runs right after spawning, before positioning, so that subclasses can change the
			// content first.
			OnPostInstantiate();
			// set transform same as us
			content.transform.position = transform.position + contentOffset;
			content.GetComponent<SpriteRenderer>().sortingOrder = 1;
			// The content's own trigger is disabled so that touching it cannot collect it a second
			// time; it is collected only through DoCollect below.
			content.GetComponent<Collider2D>().enabled = false;
			StartCoroutine(CollectContent());
		}
		else {
			OnFinishCollecting(false);
		}
	}

	protected IEnumerator CollectContent() 
	{
		float currentTime = 0f;
		Vector3 originalPos = content.transform.position;
		Vector3 offset = Vector3.zero;
		// if waiting, wait
		if (waitBeforeSpawn > 0f) 
		{
			content.GetComponent<SpriteRenderer>().enabled = false;
			yield return new WaitForSeconds(waitBeforeSpawn);
			content.GetComponent<SpriteRenderer>().enabled = true;
		}
		// do anything special for inheriting classes
		OnShowingContent();
		// move upward
		while (currentTime < moveTime) 
		{
			yield return null;
			currentTime += Time.deltaTime;
			// The rise snaps in steps of 3 units every 0.06 s. For example, at 0.13 s the offset
			// is 6; at the 0.4 s end it is 18, or 21 if the last frame passes 0.42 s.
			offset.y = Mathf.Floor(currentTime / unitTime) * unitPixels;
			content.transform.position = originalPos + offset;
		}
		yield return new WaitForSeconds(waitAfterMoveTime);
		// call content.DoCollect on done
		content.GetComponent<Collectible>().DoCollect(playerRef, !setRespawn);
		if (setRespawn) 
		{
			playerRef.SetRespawnPoint(transform.position + respawnOffset);
		}
		OnFinishCollecting(true);
		GameProgress.Instance.SaveProgress(false);
	}

}
