using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using JalroVio;

/// <summary>
/// Class to store behaviour of player controlled character.
/// </summary>
public class Player : MonoBehaviour
{
	/// <summary>
	/// The player's current number of lives.
	/// </summary>
	protected int currentLives = 5;
	/// <summary>
	/// Gets or sets the player's current number of lives.
	/// </summary>
	/// <value>The current number of lives.</value>
	public int CurrentLives
	{
		get
		{
			return currentLives;
		}
		set
		{
			// Only decreases are applied at once; an increase is held in targetCurrentLives so
			// UpdateLivesGUI can flash the new hearts before currentLives catches up.
			if (value - currentLives <= 0)
			{
				currentLives = value;
			}
			// The target is capped at the whole part of maxLives, so with maxLives 4.5 and value 7
			// it becomes 4.
			targetCurrentLives = Mathf.Min(value, Mathf.FloorToInt(maxLives));
			UpdateLivesGUI();
			ShowLivesGUI();
		}
	}

	/// <summary>
	/// The player's maximum number of lives.
	/// </summary>
	protected float maxLives = 5;
	/// <summary>
	/// Gets or sets the player's maximum number of lives.
	/// </summary>
	/// <value>The maximum number of lives.</value>
	public float MaxLives
	{
		get
		{
			return maxLives;
		}
		set
		{
			// maxLives itself is not changed here; PostMaxHeartsIncrease copies the target across
			// after its animation.
			targetMaxLives = value;
			UpdateLivesGUI();
			ShowLivesGUI();
		}
	}

	/// <summary>
	/// Whether the player is set as dying or not.
	/// </summary>
	public bool isDying;
	/// <summary>
	/// The sound that plays when the player dies.
	/// </summary>
	public AudioClip deathSound;

	/// <summary>
	/// The direction from which the player died. This affects which way it's knocked back by the explosion.
	/// </summary>
	public enum DeathDirection
	{
		Up,
		Down,
		Left,
		Right
	}

	/// <summary>
	/// The amount to knock the player back on death.
	/// </summary>
	public Vector2 dieForce = new Vector2(50, 100);

	/// <summary>
	/// The bullet icons that show on the HUD.
	/// </summary>
	public GameObject bulletEmpty1;

	/// <summary>
	/// The second bullet icon that shows on the HUD.
	/// </summary>
	public GameObject bulletEmpty2;

	/// <summary>
	/// When the player picks up bullets, these are the flashing icons that show on the HUD.
	/// </summary>
	public GameObject bulletIcon1;
	/// <summary>
	/// The second flashing bullet icons that shows on the HUD when bullets are picked up.
	/// </summary>
	public GameObject bulletIcon2;
	/// <summary>
	/// The icon of the orb that shows on the HUD when the player is carrying one.
	/// </summary>
	public GameObject orbIconContainer;
	/// <summary>
	/// The empty box on the HUD that shows the number of orbs carried if there is more than one.
	/// </summary>
	public GameObject orbCountContainer;
	/// <summary>
	/// The text showing how many orbs the player is carrying.
	/// </summary>
	public Text orbCountLabel;
	/// <summary>
	/// A reference to the singleton GameProgress object.
	/// </summary>
	[HideInInspector]
	public GameProgress gameStats;
	/// <summary>
	/// The current point to respawn from if dying.
	/// </summary>
	[HideInInspector]
	public Vector3 respawnPoint;

	/// <summary>
	/// The orbs that the player is currently carrying.
	/// </summary>
	[HideInInspector]
	public List<Orb> carryingOrbs = new List<Orb>();

	/// <summary>
	/// Whether the player is teleporting or not.
	/// </summary>
	[NonSerialized]
	public bool teleporting;

	/// <summary>
	/// The background behind the heart icons on the in-game UI.
	/// </summary>
	public Image livesUIBackgroundGame;
	/// <summary>
	/// The background behind the heart icons on the GUI UI.
	/// </summary>
	public Image livesUIBackgroundGUI;
	/// <summary>
	/// The icon shown when a heart container is full.
	/// </summary>
	public Sprite lifeFullSprite;
	/// <summary>
	/// The icon shown when a heart container is half full.
	/// </summary>
	public Sprite lifeHalfSprite;
	/// <summary>
	/// The icon shown when a heart container is empty.
	/// </summary>
	public Sprite lifeEmptySprite;

	/// <summary>
	/// The heart icons on the in-game UI.
	/// </summary>
	public Image[] livesUIIconsGame;
	/// <summary>
	/// The heart icons on the GUI UI.
	/// </summary>
	public Image[] livesUIIconsGUI;
	/// <summary>
	/// The 'you died' message.
	/// </summary>
	public GameObject deathMessage;
	/// <summary>
	/// Width in UI units of the heart background, worked out by UpdateLivesGUI.
	/// </summary>
	protected float livesBgSize;
	/// <summary>
	/// Animator for the lives blackground element.
	/// </summary>
	protected Animator livesGuiAnim;
	/// <summary>
	/// Seconds left before HideLivesGUI hides the lives panel; ShowLivesGUI resets it to 3.
	/// </summary>
	protected float showLivesTimer;

	/// <summary>
	/// Whether the player is currently invincible or not.
	/// </summary>
	[NonSerialized]
	public bool invincible;

	/// <summary>
	/// The PlayerControl component.
	/// </summary>
	[NonSerialized]
	public PlayerControl playerControl;

	/// <summary>
	/// Restored by Respawn after Die raises the sprite to order 7.
	/// </summary>
	protected int originalSortingOrder;

	/// <summary>
	/// True while ShowBulletsCoroutine is flashing, so ShowBullets does not restart it unless
	/// forced.
	/// </summary>
	protected bool showingBullets;

	protected Coroutine bulletsCoroutine;

	/// <summary>
	/// The point to animate up to when animating the current number of lives.
	/// </summary>
	public int targetCurrentLives;
	/// <summary>
	/// The point to animate up to when animating the maximum number of lives.
	/// </summary>
	public float targetMaxLives;

	/// <summary>
	/// Sets the starting position as the respawn point.
	/// </summary>
	void Start()
	{
		// Set respawn position to starting point
		respawnPoint = transform.position;

		// Cached before the GameProgress calls below, since CollectBullets reads playerControl.
		playerControl = GetComponent<PlayerControl>();

		// Get a reference to GameStats
		gameStats = GameProgress.Instance;

		// Setup bullets to start in-game
		gameStats.Bullets = gameStats.bulletClip;

		// Get the original sorting order of the sprite
		originalSortingOrder = GetComponent<SpriteRenderer>().sortingOrder;

		// Starting with targets equal to the live values keeps the first UpdateLivesGUI from
		// animating refills or a max increase.
		targetCurrentLives = currentLives;
		targetMaxLives = maxLives;

		// Must run before any ShowLivesGUI call, which uses this animator.
		livesGuiAnim = livesUIBackgroundGame.GetComponent<Animator>();

		// Set health based on GameProgress value
		if (GameProgress.Instance.limitedLivesActive)
		{
			UpdateLivesGUI();
			ShowLivesGUI();
		}

		// Runs for the object's lifetime and counts showLivesTimer down every frame.
		StartCoroutine(HideLivesGUI());
	}

	/// <summary>
	/// Vibrates the controller if it's supported.
	/// </summary>
	/// <returns>The vibrate coroutine.</returns>
	protected IEnumerator DoVibrate()
	{
		// Waits one frame before vibrating.
		yield return null;
		VibrationManager.Vibrate(false);
	}

	/// <summary>
	/// Sets the current lives and max lives on load.
	/// This is a different function to the setters as no animations need to play when loading/reloading a level.
	/// </summary>
	/// <param name="currentLivesLoad">The current number of lives on load.</param>
	/// <param name="maxLivesLoad">The maximum number of lives on load.</param>
	public void SetLivesOnLoad(int currentLivesLoad, float maxLivesLoad)
	{
		// Sets values and targets together so no refill or max increase animation starts on load.
		currentLives = currentLivesLoad;
		maxLives = maxLivesLoad;
		targetCurrentLives = currentLives;
		targetMaxLives = maxLives;
		if (GameProgress.Instance.limitedLivesActive)
		{
			UpdateLivesGUI();
			ShowLivesGUI();
		}
	}

	/// <summary>
	/// Updates the lives GUI.
	/// </summary>
	protected void UpdateLivesGUI()
	{
		// Each heart adds 9 units plus a 4 unit border, and a half heart is 8 units shorter.
		// Example: targetMaxLives 4.5 gives 4 + 5*9 - 0.5*8 = 45.
		livesBgSize = 4 + (Mathf.Ceil(targetMaxLives) * 9) - ((Mathf.Ceil(targetMaxLives) - targetMaxLives) * 8);
		livesUIBackgroundGame.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, livesBgSize);
		livesUIBackgroundGUI.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, livesBgSize);

		// An odd width is shifted by half a unit, presumably to keep it pixel aligned.
		if (((int) livesBgSize) % 2 == 0)
		{
			livesUIBackgroundGame.rectTransform.localPosition = new Vector3(0, livesUIBackgroundGame.rectTransform.localPosition.y, livesUIBackgroundGame.rectTransform.localPosition.z);
			livesUIBackgroundGUI.rectTransform.localPosition = new Vector3(0, livesUIBackgroundGUI.rectTransform.localPosition.y, livesUIBackgroundGUI.rectTransform.localPosition.z);
		}
		else
		{
			livesUIBackgroundGame.rectTransform.localPosition = new Vector3(0.5f, livesUIBackgroundGame.rectTransform.localPosition.y, livesUIBackgroundGame.rectTransform.localPosition.z);
			livesUIBackgroundGUI.rectTransform.localPosition = new Vector3(0.5f, livesUIBackgroundGUI.rectTransform.localPosition.y, livesUIBackgroundGUI.rectTransform.localPosition.z);
		}

		// livesUIIconsGUI is indexed with the same x, so it must be at least as long as
		// livesUIIconsGame.
		for (int x = 0; x < livesUIIconsGame.Length; x++)
		{
			if (x < targetCurrentLives)
			{
				livesUIIconsGame[x].gameObject.SetActive(true);
				livesUIIconsGame[x].sprite = lifeFullSprite;
				livesUIIconsGUI[x].gameObject.SetActive(true);
				livesUIIconsGUI[x].sprite = lifeFullSprite;

				// Hearts between the old and new current count flash as a refill, but not while a
				// max increase is pending, since PostMaxHeartsIncrease refills those itself.
				if (x >= currentLives && maxLives == targetMaxLives)
				{
					StartCoroutine(AnimateHeartRefill(x));
				}
			}
			else if (x < Mathf.Floor(maxLives))
			{
				livesUIIconsGame[x].gameObject.SetActive(true);
				livesUIIconsGame[x].sprite = lifeEmptySprite;
				livesUIIconsGUI[x].gameObject.SetActive(true);
				livesUIIconsGUI[x].sprite = lifeEmptySprite;
			}
			else if (x < maxLives)
			{
				livesUIIconsGame[x].gameObject.SetActive(true);
				livesUIIconsGame[x].sprite = lifeHalfSprite;
				livesUIIconsGUI[x].gameObject.SetActive(true);
				livesUIIconsGUI[x].sprite = lifeHalfSprite;
			}
			else
			{
				livesUIIconsGame[x].gameObject.SetActive(false);
				livesUIIconsGUI[x].gameObject.SetActive(false);
			}
		}

		// Only after the loop, because the refill check above compares against the old
		// currentLives.
		currentLives = targetCurrentLives;

		// A pending max increase is animated later; maxLives keeps its old value until then.
		if (maxLives != targetMaxLives)
		{
			StartCoroutine(PostMaxHeartsIncrease());
		}
	}

	/// <summary>
	/// Animates a heart refililng (but not increasing in number).
	/// </summary>
	/// <returns>The heart refill coroutine.</returns>
	/// <param name="heartIndex">The index of the heart to refill.</param>
	protected IEnumerator AnimateHeartRefill(int heartIndex)
	{
		Image heart = livesUIIconsGame[heartIndex];
		yield return new WaitForSeconds(0.25f);
		for (int i = 0; i < 3; i++)
		{
			heart.sprite = lifeEmptySprite;
			yield return new WaitForSeconds(0.15f);
			// Stops flashing if the lives were lowered again during the animation, leaving the
			// heart empty.
			if (heartIndex >= currentLives)
			{
				yield break;
			}
			heart.sprite = lifeFullSprite;
			yield return new WaitForSeconds(0.15f);
		}
	}

	/// <summary>
	/// Animates a heart being added to the heart container for a new maximum heart point.
	/// </summary>
	/// <returns>The heart increment coroutine.</returns>
	/// <param name="heartIndex">The index of the heart container to add a heart too.</param>
	protected IEnumerator AnimateMaxHeartIncrease(int heartIndex)
	{
		Image heart = livesUIIconsGame[heartIndex];
		yield return new WaitForSeconds(0.25f);
		for (int i = 0; i < 3; i++)
		{
			heart.enabled = false;
			yield return new WaitForSeconds(0.15f);
			heart.enabled = true;
			yield return new WaitForSeconds(0.15f);
		}
	}

	/// <summary>
	/// Animates a new heart icon coming in when the max lives increases.
	/// </summary>
	/// <returns>The max hearts increase coroutine.</returns>
	protected IEnumerator PostMaxHeartsIncrease()
	{
		yield return new WaitForSeconds(0.35f);
		// Starts at the first slot not already filled under the old maxLives.
		for (int heartIndex = Mathf.FloorToInt(maxLives); heartIndex < livesUIIconsGame.Length; heartIndex++)
		{
			if (heartIndex < Mathf.Floor(targetMaxLives))
			{
				livesUIIconsGame[heartIndex].gameObject.SetActive(true);
				livesUIIconsGame[heartIndex].sprite = lifeEmptySprite;
				livesUIIconsGUI[heartIndex].gameObject.SetActive(true);
				livesUIIconsGUI[heartIndex].sprite = lifeEmptySprite;
				StartCoroutine(AnimateMaxHeartIncrease(heartIndex));
			}
			else if (heartIndex < targetMaxLives)
			{
				livesUIIconsGame[heartIndex].gameObject.SetActive(true);
				livesUIIconsGame[heartIndex].sprite = lifeHalfSprite;
				livesUIIconsGUI[heartIndex].gameObject.SetActive(true);
				livesUIIconsGUI[heartIndex].sprite = lifeHalfSprite;
				// A half heart only flashes when the increase is exactly one half, as in 4 to 4.5.
				if (targetMaxLives - maxLives == 0.5f)
				{
					StartCoroutine(AnimateMaxHeartIncrease(heartIndex));
				}
			}
			else
			{
				livesUIIconsGame[heartIndex].gameObject.SetActive(false);
				livesUIIconsGUI[heartIndex].gameObject.SetActive(false);
			}
		}

		yield return new WaitForSeconds(1.1f);

		// A whole-heart gain, or a new maximum that is a whole number, refills all hearts to
		// floor(maxLives). A half-heart gain to a .5 total leaves currentLives unchanged.
		if (targetMaxLives - maxLives >= 1f || targetMaxLives - Mathf.Floor(targetMaxLives) < 0.1f)
		{
			maxLives = targetMaxLives;
			currentLives = Mathf.FloorToInt(maxLives);
			targetCurrentLives = currentLives;
			UpdateLivesGUI();
			ShowLivesGUI();
			// Set after ShowLivesGUI so the panel stays up for 2 seconds instead of 3.
			showLivesTimer = 2f;
		}
		else
		{
			maxLives = targetMaxLives;
		}
	}

	/// <summary>
	/// Shows the lives GUI.
	/// </summary>
	public void ShowLivesGUI()
	{
		livesGuiAnim.SetBool("Show", true);
		showLivesTimer = 3f;
	}

	/// <summary>
	/// A coroutine that fires every frame that checks if the lives GUI should be hidden yet.
	/// This saves doing timing checks in the LateUpdate method eating away at performance.
	/// </summary>
	/// <returns>The lives GUI coroutine.</returns>
	protected IEnumerator HideLivesGUI()
	{
		while (true)
		{
			if (showLivesTimer > 0)
			{
				showLivesTimer -= Time.deltaTime;
				if (showLivesTimer <= 0)
				{
					// Hidden once per countdown; later frames skip this while the timer stays at
					// or below zero.
					livesGuiAnim.SetBool("Show", false);
				}
			}

			yield return null;
		}
	}

	/// <summary>
	/// Fires off the animation to kill the player and reset the level.
	/// </summary>
	/// <param name="direction">The direction from which the player died (to define which way it's knocked back).</param>
	public void Die(DeathDirection direction)
	{
		// An invincible player takes no death count, lives loss or knockback.
		if (invincible)
		{
			return;
		}

		// Deaths are counted per game mode, indexed by the enum's integer value.
		GameProgress.Instance.currentDeaths[(int) GameProgress.Instance.gameMode]++;

		// Set dying so the player doesn't control any more
		isDying = true;

		// Turn off the collider
		GetComponent<Collider2D>().enabled = false;

		// Kill the player with an animation
		Animator anim = GetComponent<Animator>();
		// Clears pending triggers so a queued respawn or shot cannot override the death animation.
		anim.ResetTrigger("Respawn");
		anim.ResetTrigger("Shoot");
		anim.SetBool("Moving", false);
		anim.SetBool("Jump", false);
		anim.SetTrigger("Die");

		// Shake the screen
		StartCoroutine(DoVibrate());
		// Default shake direction; the branches below replace it for left, right, up and down
		// deaths.
		CameraFollow.ScreenShake shake = CameraFollow.ScreenShake.Left;

		// Bring the player to the top layer on death
		GetComponent<SpriteRenderer>().sortingOrder = 7;

		// Play death sound
		GetComponent<AudioSource>().PlayOneShot(deathSound);

		// x and y scale dieForce and are set below based on which way the hit came from.
		float x = 1f;
		float y = 1f;
		if (direction == DeathDirection.Left)
		{
			x = 1;
			shake = CameraFollow.ScreenShake.Right;
		}
		else if (direction == DeathDirection.Right)
		{
			x = -1;
			shake = CameraFollow.ScreenShake.Left;
		}
		else
		{
			// Up and Down deaths push in the direction the player is facing.
			x = GetComponent<PlayerControl>().facingRight ? 1f : -1f;
		}

		if (direction == DeathDirection.Down)
		{
			y = 1;
			shake = CameraFollow.ScreenShake.Up;
		}
		else if (direction == DeathDirection.Up)
		{
			// Hit from above, the player is pushed slightly down with 1.5 times the sideways
			// force.
			y = -0.1f;
			x *= 1.5f;
			shake = CameraFollow.ScreenShake.Down;
		}
		else
		{
			// A sideways death while rising pushes slightly down; otherwise it pushes upward.
			y = GetComponent<Rigidbody2D>().velocity.y <= 0.1f ? 1f : -0.1f;
		}

		CameraFollow.Shake(shake, 0.01f);

		// Make the player jump on death
		GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		GetComponent<Rigidbody2D>().AddForce(new Vector2(dieForce.x * x, dieForce.y * y), ForceMode2D.Impulse);

		// Started before the lives check, so respawn and checkpoint reload are both possible.
		// CheckFinishedDying only respawns if lives remain or neither mode is active.
		StartCoroutine(CheckFinishedDying());

		// If the player has any orbs, respawn them
		RespawnOrbs();

		if (GameProgress.Instance.limitedLivesActive)
		{
			// Goes through the CurrentLives setter so the HUD updates, and never goes below zero.
			if (currentLives > 0)
			{
				CurrentLives--;
			}

			if (currentLives <= 0)
			{
				StartCoroutine(ReloadCheckpoint());
			}
		}
		else if (GameProgress.Instance.campfiresActive)
		{
			// With campfires active, every death reloads the checkpoint instead of respawning in
			// place.
			StartCoroutine(ReloadCheckpoint());
		}
	}

	/// <summary>
	/// Reloads the checkpoint the player had reached when dying for the last time.
	/// </summary>
	/// <returns>The checkpoint coroutine.</returns>
	IEnumerator ReloadCheckpoint()
	{
		deathMessage.SetActive(true);
		MusicManager.Instance.FadeOutMusic();
		yield return new WaitForSeconds(1f);
		// Settings are saved before the reload flags are set, with one frame in between.
		PlatformSelection.SaveSettings();
		yield return null;
		PlatformSelection.reloadingCheckpoint = true;
		PlatformSelection.checkpointGameMode = GameProgress.Instance.gameMode;
		ZoomMessage.dontShowOnReloadCheckpoint = true;
		SceneManager.LoadScene("Game");
		// Resets time scale and GUI state, which the new scene would otherwise inherit.
		Time.timeScale = 1f;
		GUIManager.guiShown = false;
	}

	/// <summary>
	/// Wait until the player is off-screen to respawn them.
	/// </summary>
	/// <returns>The finish dying coroutine.</returns>
	IEnumerator CheckFinishedDying()
	{
		Renderer renderer = GetComponent<Renderer>();
		// Waits until the knockback carries the sprite off every camera; if it never leaves view,
		// respawn never happens.
		while (renderer.isVisible == true)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.2f);
		// Respawns in place when neither lives nor campfires are active, or when lives remain.
		// Other cases are handled by ReloadCheckpoint.
		if ((!GameProgress.Instance.limitedLivesActive && !GameProgress.Instance.campfiresActive) || (GameProgress.Instance.limitedLivesActive && currentLives > 0))
		{
			Respawn();
		}
	}

	/// <summary>
	/// Respawns the player at the current respawn point.
	/// </summary>
	public void Respawn()
	{
		isDying = false;
		transform.position = respawnPoint;
		GetComponent<SpriteRenderer>().sortingOrder = originalSortingOrder;
		// Re-enabling the collider reverses what Die turned off.
		GetComponent<Collider2D>().enabled = true;
		GetComponent<Animator>().SetTrigger("Respawn");
	}

	/// <summary>
	/// Updates GameProgress state when a coin is collected
	/// Also update the respawn position to the coin's position
	/// </summary>
	/// <param name="coin">The Coin object that was collected.</param>
	public void CollectCoin(Coin coin, bool save = true)
	{
		// On collect, update respawn position to this
		if (coin.respawnPoint != null)
		{
			SetRespawnPoint(coin.respawnPoint.position);
		}
		else
		{
			// Without a set respawn point, the player respawns 10 units above the pickup.
			SetRespawnPoint(coin.transform.position + new Vector3(0, 10, 0));
		}

		// Update stats
		gameStats.CollectCoin(coin, save);
	}

	/// <summary>
	/// Updates GameProgress state when an orb is collected
	/// </summary>
	/// <param name="orb">The Orb object that was collected.</param>
	public void CollectOrb(Orb orb, bool save = true)
	{
		// On collect, update respawn position to this
		if (save)
		{
			// A reload collect (save false) does not move the respawn point.
			SetRespawnPoint(orb.transform.position + new Vector3(0, 10, 0));
		}

		// Add this orb to our held orbs
		carryingOrbs.Add(orb);

		// Update stats
		gameStats.CollectOrb(orb, save);

		// Show the held orb on the HUD (set the sprite, and activate it)
		orbIconContainer.SetActive(true);

		// If they're carrying more than 1 orb, show the icon to show how many
		if (carryingOrbs.Count > 1)
		{
			// The count badge only appears once two or more orbs are carried.
			orbCountContainer.SetActive(true);
			// Update the string with the orb count text
			orbCountLabel.text = carryingOrbs.Count.ToString();
		}
	}

	/// <summary>
	/// Updates GameProgress state when a gem shard is collected.
	/// </summary>
	/// <param name="shard">The shard that was collected.</param>
	/// <param name="save">If set to <c>true</c> save.</param>
	public void CollectOrbShard(OrbShard shard, bool save = true)
	{
		// On collect, update respawn position to this
		if (save)
		{
			if (shard.respawnPoint != null)
			{
				SetRespawnPoint(shard.respawnPoint.position);
			}
			else
			{
				SetRespawnPoint(shard.transform.position + new Vector3(0, 10, 0));
			}
		}

		// Update stats
		gameStats.CollectOrbShard(shard, save);
	}

	/// <summary>
	/// Places the orb in a socket.
	/// </summary>
	/// <param name="socket">The socket that the orb is placed in.</param>
	public void PlaceOrb(Socket socket)
	{
		// If they're carrying an orb
		if (carryingOrbs.Count > 0)
		{
			// Say the orb's placed so we cannot collect another
			carryingOrbs[0].placed = true;

			// Get rid of the first orb in the list as it's not being held anymore, it's been placed
			carryingOrbs.RemoveAt(0);

			// Are they still carrying any orbs?
			if (carryingOrbs.Count == 0)
			{
				// Hides the count badge too only when going from two orbs to none, which cannot
				// happen since one orb is removed at a time.
				orbIconContainer.SetActive(false);
			}
			else if (carryingOrbs.Count == 1)
			{
				// Only carrying one orb so de-activate the orb count
				orbCountContainer.SetActive(false);
			}
			else
			{
				// Otherwise just update the number
				orbCountLabel.text = carryingOrbs.Count.ToString();
			}

			// Make the socket the new respawn point
			SetRespawnPoint(socket.transform.position + new Vector3(0, 10, 0));
		}
		else
		{
			// This shouldn't happen if the player doesn't have an orb and can't select 'activate socket' - so flag it up and fix it
			Debug.LogError("Trying to place orb but the player isn't carrying any.");
		}
	}

	/// <summary>
	/// Respawns the orbs that the player is carrying.
	/// </summary>
	protected void RespawnOrbs()
	{
		// Respawn any 'carrying' orbs that the player has
		if (carryingOrbs.Count > 0)
		{
			// Each orb resets itself; clearing the list afterwards keeps a second death from
			// respawning them again.
			foreach (Orb orb in carryingOrbs)
			{
				orb.Respawn();   // The orb will set itself as unplaced on respawn
			}

			// Stop the player trying to respawn 'carried' orbs a 2nd time
			carryingOrbs.Clear();
		}

		// Hide the HUD orb icons
		orbCountContainer.SetActive(false);
		// Hidden even if no orbs were carried.
		orbIconContainer.SetActive(false);
	}

	/// <summary>
	/// Updates GameProgress state when bullet packs are collected
	/// </summary>
	public void CollectBullets(Bullets bullets)
	{
		// Set bullets in GameStats
		gameStats.Bullets = gameStats.bulletClip;
		// With infinite ammo the pickup does nothing useful, so an achievement is unlocked instead
		// of flashing the HUD.
		if (!playerControl.infiniteAmmo)
		{
			ShowBullets(true);
		}
		else
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.UselessJunk);
		}

		if (bullets.respawnPoint != null)
		{
			SetRespawnPoint(bullets.respawnPoint.position);
		}
		else
		{
			SetRespawnPoint(bullets.transform.position + new Vector3(0, 10, 0));
		}

		// Progress is always saved after a bullet pickup.
		gameStats.SaveProgress(false);
	}

	/// <summary>
	/// Updates GameProgress state when a gem is collected.
	/// </summary>
	/// <param name="gem">The Gem object that was collected.</param>
	public void CollectGem(Gem gem, bool save = true)
	{
		// Update stats
		gameStats.CollectGem(gem, save);
	}

	/// <summary>
	/// Updates GameProgress state when an amulet is collected.
	/// </summary>
	/// <param name="amulet">The amulet game object in the scene that the player has collected.</param>
	public void CollectAmulet(Amulet amulet)
	{
		SetRespawnPoint(amulet.transform.position + new Vector3(0, 10, 0));
		gameStats.CollectAmulet(amulet);
	}

	/// <summary>
	/// Collects the guardian.
	/// </summary>
	/// <param name="guardian">Guardian.</param>
	/// <param name="save">If set to <c>true</c> save.</param>
	public void CollectGuardian(Guardian guardian, bool save = true)
	{
		// Unlike other pickups, the respawn point is the guardian's exact position with no height
		// offset.
		SetRespawnPoint(guardian.transform.position + new Vector3(0, 0, 0));
		gameStats.CollectGuardian(guardian, save);
	}

	/// <summary>
	/// Collects a life collectible.
	/// </summary>
	/// <param name="lifeCollectible">The collectible game object in the scene that the player has collected.</param>
	/// <param name="save">If set to <c>true</c> save.</param>
	public void CollectLifeCollectible(LifeCollectible lifeCollectible, bool save = true)
	{
		// A reload collect (save false) keeps the current respawn point.
		if (save)
		{
			if (lifeCollectible.respawnPoint != null)
			{
				SetRespawnPoint(lifeCollectible.respawnPoint.position);
			}
			else
			{
				SetRespawnPoint(lifeCollectible.transform.position + new Vector3(0, 10, 0));
			}
		}

		// Increase max lives and current lives by specified amounts
		if (lifeCollectible.currentLivesIncrease > 0)
		{
			// Both go through the setters so the HUD animates. A current-lives gain is capped at
			// the whole part of the max before it rises.
			CurrentLives += lifeCollectible.currentLivesIncrease;
		}

		if (lifeCollectible.maxLivesIncrease > 0)
		{
			MaxLives += lifeCollectible.maxLivesIncrease;
		}

		gameStats.CollectLifeCollectible(lifeCollectible, save);
	}

	/// <summary>
	/// Changes the respawn point in the level.
	/// </summary>
	/// <param name="newPosition">The new checkpoint position.</param>
	public void SetRespawnPoint(Vector3 newPosition)
	{
		respawnPoint = newPosition;
		// Progress is only recorded once a game mode is chosen; before Start, gameStats may still
		// be null.
		if (gameStats != null && gameStats.gameModeSelected)
		{
			gameStats.SetRespawnPoint(gameStats.gameMode, newPosition);
		}
	}

	/// <summary>
	/// Changes whether or not the player is inside a teleporter.
	/// </summary>
	/// <param name="enter">True if the player is inside a teleporter, false otherwise.</param>
	public void ChangeTeleportState(bool enter)
	{
		teleporting = enter;
		// The sprite is hidden while inside a teleporter.
		GetComponent<SpriteRenderer>().enabled = !enter;
		// Entering a teleporter stops the bullet flash and hides its icons so they are not left
		// half shown.
		if (enter && bulletsCoroutine != null)
		{
			StopCoroutine(bulletsCoroutine);
			bulletIcon1.SetActive(false);
			bulletIcon2.SetActive(false);
			showingBullets = false;
		}
	}

	/// <summary>
	/// Shows the bullets HUD on change.
	/// </summary>
	/// <param name="force">Whether the HUD should update regardless of whether it's already shown or not.</param>
	public void ShowBullets(bool force = false)
	{
		// Empty slots show for the missing bullets; for example, 1 bullet shows only the second
		// empty slot.
		bulletEmpty1.SetActive(GameProgress.Instance.Bullets < 1);
		bulletEmpty2.SetActive(GameProgress.Instance.Bullets < 2);
		if (!showingBullets || force)
		{
			if (bulletsCoroutine != null)
			{
				StopCoroutine(bulletsCoroutine);
			}
			bulletsCoroutine = StartCoroutine(ShowBulletsCoroutine());
		}
	}

	/// <summary>
	/// Animates the bullet HUD when bullet counts change.
	/// </summary>
	/// <returns>The bullets coroutine.</returns>
	private IEnumerator ShowBulletsCoroutine()
	{
		showingBullets = true;
		bulletIcon1.SetActive(true);
		bulletIcon2.SetActive(true);
		yield return new WaitForSeconds(0.3f);
		// Flashes off, on, off over three steps, so the icons end hidden. Realtime waits keep it
		// running when time is paused.
		for (int i = 1; i < 4; i++)
		{
			bulletIcon1.SetActive(i % 2 == 0);
			bulletIcon2.SetActive(i % 2 == 0);
			yield return new WaitForSecondsRealtime(0.2f);
		}
		showingBullets = false;
	}
}
