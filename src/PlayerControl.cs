using UnityEngine;
using System.Collections;

public class PlayerControl : MonoBehaviour
{
	public delegate void PlayerAction();
	public static PlayerAction OnPlayerJump;

	/// <summary>
	/// Whether this player is facing right.
	/// </summary>
	[HideInInspector]
	public bool facingRight = true;

	/// <summary>
	/// The game stat to update.
	/// </summary>
	[HideInInspector]
	public GameProgress gameStats;

	[HideInInspector]
	public bool jump = false;

	/// <summary>
	/// The audio source that will be used to play the walking sounds.
	/// </summary>
	public AudioSource walkSoundSource;

	[HideInInspector]
	public bool walking = false;

	/// <summary>
	/// The delay between each walking sound.
	/// </summary>
	public float walkSoundDelay = 0.25f;

	/// <summary>
	/// The sound that plays when the player lands on the ground.
	/// </summary>
	public AudioClip landSound;

	/// <summary>
	/// The volume of the land sound.
	/// </summary>
	public float landVolume = 0.5f;

	/// <summary>
	/// The sound that plays when the player jumps.
	/// </summary>
	public AudioClip[] jumpSounds;

	/// <summary>
	/// The bullet gameobject to fire when shooting.
	/// </summary>
	public GameObject bulletShot;

	/// <summary>
	/// The sound that shows when the player shoots.
	/// </summary>
	public AudioClip shootSound;

	/// <summary>
	/// The sound that plays if the player tries to shoot without ammo.
	/// </summary>
	public AudioClip emptyClipSound;



	private bool grounded;

	/// <summary>
	/// The time since the player was last grounded. This value gets reset when the player is grounded.
	/// </summary>
	private float lastGroundedTime = 1f;

	/// <summary>
	/// The time since the player last jumped.
	/// </summary>
	private float lastJumpTime = 1f;

	/// <summary>
	/// The checker at the back of the character to check for the ground.
	/// </summary>
	private Transform groundCheckBack;

	/// <summary>
	/// The grounded check time offset. Lets the player still jump for this long
	/// after leaving the ground.
	/// </summary>
	private float coyoteTime = 0.18f;

	/// <summary>
	/// The checker at the front of the character to check for the ground.
	/// </summary>
	private Transform groundCheckFront;

	/// <summary>
	/// The animator component used for animations.
	/// </summary>
	private Animator anim;

	/// <summary>
	/// The player component that the current movement script is attached to.
	/// </summary>
	private Player player;

	/// <summary>
	/// Whether the jump button is being held.
	/// </summary>
	private bool jumpPressed;

	/// <summary>
	/// The time since the last step sound was played.
	/// </summary>
	private float lastWalkTime = 0f;



	/// <summary>
	/// The weapon delay between shots.
	/// </summary>
	public float shootDelay = 0.3f;

	/// <summary>
	/// The last shoot time.
	/// </summary>
	private float lastShootTime;

	/// <summary>
	/// Checks to see if the player is in an air jump.
	/// </summary>
	private bool doubleJumped;

	/// <summary>
	/// Set to true to allow the game to infinitely let him shoot.
	/// </summary>
	[System.NonSerialized]
	public bool infiniteAmmo = false;

	/// <summary>
	/// The force applied on the player to move it.
	/// </summary>
	public float moveForce = 365f;

	/// <summary>
	/// The force applied on the player when it jumps.
	/// </summary>
	public float jumpForce = 1000f;

	/// <summary>
	/// The force applied on the player when the player is jumping.
	/// </summary>
	public float jumpPressedForce = 60f;

	/// <summary>
	/// Is the player allowed to double jump?
	/// </summary>
	private bool doubleJumpEnabled = false;

	/// <summary>
	/// Whether the player can double jump.
	/// </summary>
	public bool DoubleJumpEnabled
	{
		get { return doubleJumpEnabled; }
		set { doubleJumpEnabled = value; }
	}

	/// <summary>
	/// The maximum speed of the player.
	/// </summary>
	public float maxSpeed = 5f;

	/// <summary>
	/// The speed of the bullet when fired.
	/// </summary>
	public float bulletSpeed = 100f;
	
	/// <summary>
	/// Caches child transforms and components once. The ground checks need children named exactly
	/// "groundCheckBack" and "groundCheckFront"; without them Find returns null and every grounded
	/// check throws.
	/// </summary>
	void Awake()
	{
		// Setting up references
		groundCheckBack = transform.Find("groundCheckBack");
		groundCheckFront = transform.Find("groundCheckFront");
		anim = GetComponent<Animator>();
		player = GetComponent<Player>();
		gameStats = GameProgress.Instance;
	}
	
	
	void Start()
	{
		// Start playing the walk sound
		StartCoroutine(PlayWalkSound());
	}


	void Update()
	{
		// While dying, in a GUI, or teleporting, input is ignored. On death the shot cooldown is
		// cleared so the first shot after respawn is not delayed.
		if (player.isDying || GUIManager.guiShown || player.teleporting)
		{
			if (player.isDying)
				lastShootTime = 0;

			return;
		}


		//Update the grounded state
		UpdateGrounded();


		// Ground check
		if (grounded)
		{
			lastGroundedTime = 0.0f;
			doubleJumped = false;
		}
		else
			lastGroundedTime = Mathf.Clamp01(lastGroundedTime + Time.deltaTime);

		anim.SetBool("Jump", !grounded);

		//Check if the player is pressing the jump key
		jumpPressed = CustomInput.GetButton("Jump");

		//Update the last weapon use time
		if (lastShootTime > 0)
			lastShootTime -= Time.deltaTime;

		
		// Clamped to 1 so the timer stays bounded; every comparison against it is well below 1.
		lastJumpTime = Mathf.Clamp01(lastJumpTime + Time.deltaTime);


		//Jump
		if (CustomInput.GetButtonDown("Jump"))
		{
			//Perfom the player jump
			if (((grounded || lastGroundedTime < coyoteTime) && lastJumpTime > coyoteTime + 0.01f) || (doubleJumpEnabled && !doubleJumped))
			{
				jump = true;
				// Marks an air jump only when the ground or coyote condition failed. A jump on the
				// ground leaves the air jump free, so a grounded jump followed by a double jump is
				// possible.
				doubleJumped = !((grounded || lastGroundedTime < coyoteTime) && lastJumpTime > coyoteTime + 0.01f);
				lastJumpTime = 0;

				if (doubleJumped)
					JalroVio.AchievementsManager.Instance.UnlockAchievement(JalroVio.AchievementsManager.AchievementID.ThatsHigh);

				if (OnPlayerJump != null)
					OnPlayerJump();


				// Jump counts are tracked per game mode, indexed by the mode's integer value.
				GameProgress.Instance.currentJumps[(int) GameProgress.Instance.gameMode] += 1;
			}
		}


		//Shooting
		if (CustomInput.GetButtonDown("Fire1"))
		{
			// If the shoot button is pressed and the player's gun is ready
			Shoot();
		}
	}

	/// <summary>
	/// The player counts as grounded when either the back or front line cast from the body centre
	/// hits the "Ground" layer. The result is also returned so callers can check it right away.
	/// </summary>
	public bool UpdateGrounded()
	{
		// Add in our check for ground
		grounded = Physics2D.Linecast(transform.position, groundCheckBack.position, 1 << LayerMask.NameToLayer("Ground"));
		grounded |= Physics2D.Linecast(transform.position, groundCheckFront.position, 1 << LayerMask.NameToLayer("Ground"));

		return grounded;
	}

	/// <summary>
	/// Unlike UpdateGrounded, this reports whether one specific collider is under either check. The
	/// back check is tried first.
	/// </summary>
	public bool CheckGroundedOn(Collider2D ground)
	{
		// Add in our check for ground
		RaycastHit2D rh = Physics2D.Linecast(transform.position, groundCheckBack.position, 1 << LayerMask.NameToLayer("Ground"));

		if (rh.collider != null)
		{
			if (rh.collider.Equals(ground))
				return true;
		}

		RaycastHit2D rh2 = Physics2D.Linecast(transform.position, groundCheckFront.position, 1 << LayerMask.NameToLayer("Ground"));

		if (rh2.collider != null)
		{
			if (rh2.collider.Equals(ground))
				return true;
		}

		return false;
	}


	void FixedUpdate()
	{
		if (player.isDying || GUIManager.guiShown || player.teleporting)
			return;


		//Movement
		float horizontal = CustomInput.GetAxis("Horizontal");

		// Dead zone: axis values under 0.1 are treated as no input.
		if (Mathf.Abs(horizontal) < 0.1f)
			horizontal = 0;

		//Gamecube controller compatibility
		if (VibrationManager.usingController && Mathf.Abs(horizontal) < 0.35f)
		{
			if ((horizontal < 0 && facingRight) || (horizontal > 0 && !facingRight))
				horizontal = 0;
		}


		//Animate the player is trying to move
		anim.SetBool("Moving", Mathf.Abs(horizontal) >= 0.01f);


		//Adding forces
		if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) > 0.0f || Mathf.Abs(horizontal) >= 0.01f)
		{
			//Move forward
			if (horizontal * GetComponent<Rigidbody2D>().velocity.x < maxSpeed)
				GetComponent<Rigidbody2D>().AddForce(Vector2.right * horizontal * moveForce);
		}


		//On first move, instantly move
		if (Mathf.Abs(horizontal) >= 0.01f)
		{
			// Snaps to 100 units/s in the input direction when slower. With the default maxSpeed
			// of 5, the clamp below then brings this down to 5.
			if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) < 100.0f)
			{
				GetComponent<Rigidbody2D>().velocity = new Vector2(Mathf.Sign(horizontal) * 100.0f, GetComponent<Rigidbody2D>().velocity.y);
			}
		}


		//The maximum velocity the player can go
		if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) > maxSpeed)
		{
			//Clamp the value
			GetComponent<Rigidbody2D>().velocity = new Vector2(Mathf.Sign(GetComponent<Rigidbody2D>().velocity.x) * maxSpeed, GetComponent<Rigidbody2D>().velocity.y);
		}


		//Flipping horizontally
		if (horizontal > 0 && !facingRight)
			Flip();
		else if (horizontal < 0 && facingRight)
			Flip();


		// Jumping
		if (jump)
		{
			// Set the Jump animator trigger parameter.
			anim.SetBool("Jump", true);

			//Play the jump sound
			int soundIdx = Random.Range(0, jumpSounds.Length);
			GetComponent<AudioSource>().PlayOneShot(jumpSounds[soundIdx]);

			// Add a vertical force to the player.
			GetComponent<Rigidbody2D>().AddForce(new Vector2(0f, jumpForce), ForceMode2D.Impulse);


			// Make sure the player can't jump again until the jump conditions from Update are satisfied.
			jump = false;
		}


		//Adding forces when the player is pressing the jump key
		if (!grounded && jumpPressed)
			GetComponent<Rigidbody2D>().AddForce(new Vector2(0, jumpPressedForce));
	}


	/// <summary>
	/// Changes the side of the player.
	/// </summary>
	void Flip()
	{
		// Switch the way the player is labelled as facing.
		facingRight = !facingRight;

		GetComponent<SpriteRenderer>().flipX = !facingRight;


		// Flipping the bullet icons
		if (facingRight)
		{
			player.bulletIcon1.transform.localPosition = new Vector3(-2f, 19, 0);
			player.bulletIcon2.transform.localPosition = new Vector3(1f, 19, 0);
		}
		else
		{
			player.bulletIcon1.transform.localPosition = new Vector3(-1f, 19, 0);
			player.bulletIcon2.transform.localPosition = new Vector3(2f, 19, 0);
		}
	}


	/// <summary>
	/// Lands the player on the ground.
	/// </summary>
	public void Land()
	{
		GetComponent<AudioSource>().PlayOneShot(landSound, landVolume);
	}


	/// <summary>
	/// Shoots the player gun.
	/// </summary>
	protected void Shoot()
	{
		//If the cooldown timer hasn't completed
		if (lastShootTime > 0f)
			return;


		//Animate the weapon shooting
		anim.SetTrigger("Shoot");

		// The cooldown starts even when the clip is empty, so the empty-clip sound is also limited
		// to once per shootDelay.
		lastShootTime = shootDelay;


		//Decrease the bullet count by one
		if (infiniteAmmo)
			gameStats.Bullets = 2;

		if (gameStats.Bullets > 0)
		{
			if (!infiniteAmmo)
				gameStats.Bullets--;


			// Create the Bullet from the Bullet Prefab
			var bullet = Instantiate(bulletShot);


			//Spawn the bullet above the player's gun
			bullet.transform.position = transform.position + (facingRight ? new Vector3(10, -1.5f, 0f) : new Vector3(-10, -1.5f, 0f));

			//Set the velocity of the bullet
			bullet.GetComponent<Rigidbody2D>().AddForce(Vector2.right * bulletSpeed * (facingRight ? 1 : -1), ForceMode2D.Impulse);


			//Set who shot the bullet
			bullet.GetComponent<Bullet>().player = player;


			//Flip the bullet object
			if (!facingRight)
				bullet.transform.localScale = new Vector3(bullet.transform.localScale.x * -1f, 1, 1);


			// Play the shooting gun sound
			GetComponent<AudioSource>().PlayOneShot(shootSound);

			//Animate the bullet flying below the hands
			if (!infiniteAmmo)
				player.ShowBullets();

			GameProgress.Instance.currentShots[(int) GameProgress.Instance.gameMode] += 1;
		}
		else
		{
			//Play the empty clip gun sound
			GetComponent<AudioSource>().PlayOneShot(emptyClipSound);

			//Animate the bullets changing color
			player.ShowBullets(false);
		}
	}


	/// <summary>
	/// Plays the walk sound.
	/// </summary>
	IEnumerator PlayWalkSound()
	{
		// Runs for the lifetime of the component. It builds up frame time itself instead of
		// waiting, so a change to walkSoundDelay takes effect at once.
		while (true)
		{
			lastWalkTime += Time.deltaTime;

			if (walking && lastWalkTime >= walkSoundDelay)
			{
				//Play a step sound
				int randInt = Random.Range(-1, 5);

				if (randInt == -1)
					walkSoundSource.pitch = 0.5f;
				else if (randInt == 0)
					walkSoundSource.pitch = 1.5f;
				else
					walkSoundSource.pitch = 1f;

				walkSoundSource.Play();

				lastWalkTime = 0;
			}

			// Stops a step sound that is still playing as soon as walking ends.
			if (!walking && walkSoundSource.isPlaying)
				walkSoundSource.Stop();


			yield return null;
		}
	}
}
