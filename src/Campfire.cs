/*
 * A checkpoint that, on player contact, refills limited lives, sets the respawn point, saves,
 * lights itself and puts out the last lit campfire, which a static field tracks. It deactivates
 * itself at game start if campfires are disabled.
 */
using UnityEngine;

public class Campfire : MonoBehaviour {
	
	public Transform respawnPoint;
	public AudioClip heartsRefillSound;
	public float triggerSoundsStart = 0.9f;

	public static Campfire previousCampfire;
	
	protected Animator myAnim;
	protected AudioSource myAudio;
	
	// Use this for initialization
	void Start () {
		myAnim = GetComponent<Animator>();
		myAudio = GetComponent<AudioSource>();
		GameProgress.OnGameStart += OnGameStart;
	}

	protected void OnGameStart() {
		if (!GameProgress.Instance.campfiresActive)
		{
			gameObject.SetActive(false);
		}
	}

	protected void OnTriggerEnter2D(Collider2D collision) {
		if (collision.gameObject.CompareTag("Player")) {
			// MaxLives is floored for the comparison, so a max of 4.5 refills to 4 lives, and the
			// sound plays only when that changes the count.
			if (GameProgress.Instance.limitedLivesActive && GameProgress.Instance.player.CurrentLives != Mathf.FloorToInt(GameProgress.Instance.player.MaxLives))
			{
				myAudio.PlayOneShot(heartsRefillSound);
				GameProgress.Instance.player.CurrentLives = Mathf.FloorToInt(GameProgress.Instance.player.MaxLives);
			}
			GameProgress.Instance.player.SetRespawnPoint(respawnPoint.position);
			// Full progress is saved only on arrival at a different campfire than the last one.
			// The limited-lives save runs on every touch.
			if (previousCampfire != this)
			{
				GameProgress.Instance.SaveProgress(false);
			}
			GameProgress.Instance.SaveProgressWithLimitedLives();
			myAnim.SetBool("Lit", true);
			myAudio.time = triggerSoundsStart;
			myAudio.Play();
			if (previousCampfire != null && previousCampfire != this) {
				previousCampfire.PutOut();
			}
			previousCampfire = this;
		}
	}
	
	public void PutOut() {
		myAnim.SetBool("Lit", false);
	}

	protected void OnDestroy() {
		if (previousCampfire == this) {
			previousCampfire = null;
		}
		GameProgress.OnGameStart -= OnGameStart;
	}

}
