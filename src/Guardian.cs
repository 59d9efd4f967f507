/*
 * A guardian whose arrows block progress until enough coins, gems or orb sockets are collected.
 * Touching it records it, updates icons, vibrates and, if it has pressure plates, activates them
 * on a timed schedule while a move sound plays and fades. Save writes the id and flag. Load
 * restores the flag and applies the collected state at once, activating every plate instantly.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class Guardian : Collectible {

	public GameObject arrowsContainer;
	public int guardianId = -1;
	public int itemsCount;
	public bool needsCoins = true;
	public GameProgress.GameMode guardianType;
	public PressurePlate[] pressurePlates;
	public float[] platesStartTime;
	public AudioSource moveSound;

	// Use this for initialization
	protected override void Start ()
	{
		base.Start();
		GameProgress.Instance.RegisterGuardian(this);
	}

	public override void DoCollect(Player player, bool save = true) 
	{
		base.DoCollect(player);
		player.CollectGuardian(this, save);
		UpdateIcons();
		StartCoroutine(DoVibrate());
		if (pressurePlates != null && pressurePlates.Length > 0)
		{
			StartCoroutine(ActivatePressurePlates());
		}
	}

	protected IEnumerator ActivatePressurePlates()
	{
		float currentTime = 0f;
		int activatedPlates = 0;
		float soundWaitTime = 0f;
		// Each frame adds the frame time and activates every plate whose start time has passed.
		// The move sound starts with the first plate, and the wait before fading is the transition
		// time of the last plate to activate.
		while (activatedPlates < pressurePlates.Length)
		{
			currentTime += Time.deltaTime;
			for (int i = 0; i < pressurePlates.Length; i++)
			{
				if (currentTime >= platesStartTime[i] && !pressurePlates[i].activated)
				{
					pressurePlates[i].ActivatePlate(false);
					activatedPlates++;
					if (activatedPlates == 1)
					{
						moveSound.Play();
					}
					if (activatedPlates == pressurePlates.Length)
					{
						soundWaitTime = pressurePlates[i].transitionTime;
					}
				}
			}
			yield return null;
		}
		yield return new WaitForSeconds(soundWaitTime);
		// Fades in two steps: a volume of 0.9 drops to 0.6, then 0.3, over 0.3 seconds, then the
		// sound stops and 0.9 is restored for the next use.
		float volume = moveSound.volume;
		moveSound.volume = volume/1.5f;
		yield return new WaitForSeconds(0.15f);
		moveSound.volume = volume/3f;
		yield return new WaitForSeconds(0.15f);
		moveSound.Stop();
		moveSound.volume = volume;
	}
	
	protected IEnumerator DoVibrate() {
		yield return null;
		VibrationManager.Vibrate(true, 0.05f);
	}

	public void UpdateStatus() // checks if it should dissapear
	{
		// Coin guardians compare against coins for their mode, Original non-coin guardians against
		// gems, and Neo ones against orb sockets. Other non-coin types never clear their arrows
		// here.
		if ((needsCoins && itemsCount <= GameProgress.Instance.GetCoinsForGameMode(guardianType)) ||
			(!needsCoins && guardianType == GameProgress.GameMode.Original && itemsCount <= GameProgress.Instance.Gems) ||
			(!needsCoins && guardianType == GameProgress.GameMode.Neo && itemsCount <= GameProgress.Instance.orbSocketsCollected))
		{
			arrowsContainer.SetActive(false);
		}
	}

	//	CHANGES TO PROGRESS

	public void Save(BinaryWriter writer) {
		writer.Write(guardianId);
		writer.Write(collected);
	}
	
	public void Load(BinaryReader reader) {
		if ((int)guardianType != GameProgress.noLoadOnReset)
		{
			collected = reader.ReadBoolean();
		}
		else
		{
			reader.ReadBoolean();
		}
		if (collected)
		{
			arrowsContainer.SetActive(false);
			anim.SetBool("Collected", true);
			GetComponent<Collider2D>().enabled = false;
			UpdateIcons();
			GameProgress.Instance.CollectGuardian(this, false);
			if (pressurePlates != null && pressurePlates.Length > 0)
			{
				for (int i = 0; i < pressurePlates.Length; i++)
				{
					pressurePlates[i].ActivatePlate(true);
				}
			}
		}
	}
}
