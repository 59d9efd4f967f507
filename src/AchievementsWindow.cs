/*
 * Runs a single achievements panel and its unlock pop-up. Awake stores the instance and hides the
 * window. Show(true) pauses the game when no GUI is up, pushes this object onto the CustomInput
 * modal stack and plays the open animation, and OnFinishAnimation accepts input once the animation
 * delay has passed. Update then moves a grid cursor with axis input, limited by
 * lastButtonChangeTime. Show(false) only starts a countdown in timeUntilHide, and the DelayedHide
 * loop started in Start ends it by popping the modal and deactivating the window. ShowNotification
 * is ignored until one second after Start, and each call restarts the HideNotification sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using JalroVio;

public class AchievementsWindow : MonoBehaviour
{
	protected static AchievementsWindow instance;

	public static AchievementsWindow Instance
	{
		get { return instance; }
	}

	public GameObject window;
	public AchievementIcon[] achievements;
	public RectTransform selection;
	public Text achievementTitle;
	public Text achievementDescription;
	public AudioClip openSound;
	public AudioClip unlockedSound;
	public Animator notificationAnim;
	public Image notificationLocked;
	public Image notificationUnlocked;
	/// <summary>
	/// Screen height the current scale was computed for; Update rescales whenever the height
	/// differs from it.
	/// </summary>
	protected int lastHeight;

	/// <summary>
	/// Countdown in unscaled seconds, set by Show(false); DelayedHide deactivates the window when
	/// it reaches zero or below.
	/// </summary>
	protected float timeUntilHide;
	protected const float waitBeforeHide = 0.7f;

	protected Animator myAnim;
	protected AudioSource myAudio;
	protected int selectedAchievement;
	/// <summary>
	/// True while the open or close animation plays; Update ignores all input while it is set.
	/// </summary>
	protected bool animating;
	protected bool windowVisible;

	/// <summary>
	/// Unscaled seconds since the last cursor move, clamped to buttonChangeDelay + 0.1 so it stays
	/// bounded while idle.
	/// </summary>
	protected float lastButtonChangeTime;
	protected float buttonChangeDelay = 0.2f;
	protected float axisValue = 0.3f;
	protected Coroutine hideNotificationCoroutine;
	protected bool canShowNotification;

	void Awake()
	{
		instance = this;
		myAnim = window.GetComponent<Animator>();
		myAudio = GetComponent<AudioSource>();
		Hide();
	}

	void Start()
	{
		UpdateScaleOnResolutionChange();
		StartCoroutine(DelayedHide());
		StartCoroutine(EnableNotification());
	}

	protected void UpdateSelectedAchievement()
	{
		// Lays icons out in rows of ten: the column is index % 10, 33 px apart from x = -149, and
		// the row is index / 10, 32 px apart going down from y = 87. Example: index 23 gives (-149
		// + 99, 87 - 64) = (-50, 23).
		selection.anchoredPosition = new Vector2(-149 + 33 * (selectedAchievement % 10), 87 - 32 * (selectedAchievement / 10));
		achievementTitle.text = achievements[selectedAchievement].title;
		// The description depends on the manager's unlocked state, so this runs again whenever the
		// window opens or the cursor moves.
		bool unlocked = AchievementsManager.Instance.IsAchievementUnlocked(achievements[selectedAchievement].achievementId);
		achievementDescription.text = unlocked ? achievements[selectedAchievement].unlockedDescription : achievements[selectedAchievement].lockedDescription;
	}

	public static void ShowNotification(AchievementsManager.AchievementID id)
	{
		if (instance == null)
		{
			return;
		}
		if (!instance.canShowNotification)
		{
			return;
		}
		// Uses the AchievementID value directly as an index into achievements, and also moves the
		// panel cursor to that achievement.
		instance.selectedAchievement = (int)id;
		AchievementIcon achievement = instance.achievements[(int)id];
		instance.notificationAnim.gameObject.SetActive(true);
		instance.notificationLocked.sprite = achievement.lockedSprite;
		instance.notificationUnlocked.sprite = achievement.unlockedSprite;
		instance.notificationAnim.SetBool("Show", true);
		// Stopping the running hide sequence keeps an earlier pop-up's timer from hiding this new
		// one early.
		if (instance.hideNotificationCoroutine != null)
		{
			instance.StopCoroutine(instance.hideNotificationCoroutine);
		}
		instance.hideNotificationCoroutine = instance.StartCoroutine(instance.HideNotification());
	}

	protected void UpdateScaleOnResolutionChange()
	{
		lastHeight = Screen.height;
		// Integer scale that steps up every 400 px of height, offset by 80. Example: 720 gives 800
		// / 400 + 1 = 3, 1080 gives 1160 / 400 + 1 = 3, and 1440 gives 1520 / 400 + 1 = 4.
		int newScale = (Screen.height + 80) / 400 + 1;
		Vector3 scale = new Vector3(newScale, newScale, 1);
		window.GetComponent<RectTransform>().localScale = scale;
		notificationAnim.gameObject.GetComponent<RectTransform>().localScale = scale;
	}

	void Update()
	{
		if (Screen.height != lastHeight)
		{
			UpdateScaleOnResolutionChange();
		}

		if (animating)
		{
			return;
		}

		// Input is read with this object as sender, so it arrives only when this window is the top
		// modal or no modal is registered.
		if (CustomInput.GetButtonUp("Achievements", this.gameObject))
		{
			Show(!windowVisible);
			myAudio.PlayOneShot(openSound);
		}
		else if (windowVisible && CustomInput.GetButtonUp("Cancel", this.gameObject))
		{
			Show(false);
			myAudio.PlayOneShot(openSound);
		}
		else if (!animating && windowVisible)
		{
			lastButtonChangeTime = Mathf.Clamp(lastButtonChangeTime + Time.unscaledDeltaTime, 0f, buttonChangeDelay + 0.1f);
			float checkValue = axisValue;
			// Controller sticks need a larger deflection; the keyboard threshold scales with
			// Time.timeScale.
			if (VibrationManager.usingController)
			{
				checkValue = 0.6f;
			}
			else
			{
				checkValue = 0.1f * Time.timeScale;
			}
			if (lastButtonChangeTime >= buttonChangeDelay)
			{
				if (CustomInput.GetAxis("Horizontal", this.gameObject) > checkValue)
				{
					// Clearing the axes makes the next read return zero, so one press moves the
					// cursor only once.
					Input.ResetInputAxes();
					selectedAchievement = (selectedAchievement + 1) % achievements.Length;
					ChangeSelectedAchievement();
				}
				else if (CustomInput.GetAxis("Horizontal", this.gameObject) < -checkValue)
				{
					Input.ResetInputAxes();
					// Adding the length before the modulo keeps the index non-negative: from 0
					// with 30 icons it wraps to 29.
					selectedAchievement = (selectedAchievement - 1 + achievements.Length) % achievements.Length;
					ChangeSelectedAchievement();
				}
				else if (CustomInput.GetAxis("Vertical", this.gameObject) > checkValue)
				{
					Input.ResetInputAxes();
					// Up moves back one row of ten with wrap-around: from 3 with 30 icons, (3 - 10
					// + 30) % 30 = 23.
					selectedAchievement = (selectedAchievement - 10 + achievements.Length) % achievements.Length;
					ChangeSelectedAchievement();
				}
				else if (CustomInput.GetAxis("Vertical", this.gameObject) < -checkValue)
				{
					Input.ResetInputAxes();
					selectedAchievement = (selectedAchievement + 10) % achievements.Length;
					ChangeSelectedAchievement();
				}
			}
		}
	}

	protected void ChangeSelectedAchievement()
	{
		// Resetting the timer enforces the buttonChangeDelay gap before the next move.
		lastButtonChangeTime = 0;
		UpdateSelectedAchievement();
		myAudio.PlayOneShot(myAudio.clip);
	}

	public static void Show(bool show)
	{
		if (instance != null)
		{
			if (show)
			{
				// Pauses only if no other GUI has already done so.
				if (!GUIManager.guiShown)
				{
					GUIManager.Instance.PauseGame();
				}
				CustomInput.RegisterModal(instance.gameObject);
				instance.window.SetActive(show);
				instance.myAnim.SetBool("Show", true);
				instance.UpdateSelectedAchievement();
				instance.animating = true;
				instance.StartCoroutine(instance.OnFinishAnimation());
			}
			else
			{
				// Closing is deferred: the window stays active and its modal stays registered
				// until DelayedHide counts this down, so the close animation can play.
				instance.timeUntilHide = waitBeforeHide;
				instance.animating = true;
				instance.myAnim.SetBool("Show", false);
			}
		}
	}

	protected IEnumerator OnFinishAnimation()
	{
		yield return new WaitForSecondsRealtime(waitBeforeHide);
		animating = false;
		windowVisible = true;
		// Setting the timer past the delay lets the first cursor move happen at once.
		lastButtonChangeTime = buttonChangeDelay + 0.1f;
	}

	protected IEnumerator EnableNotification()
	{
		yield return new WaitForSecondsRealtime(1f);
		canShowNotification = true;
	}

	protected IEnumerator HideNotification()
	{
		yield return new WaitForSecondsRealtime(1f);
		myAudio.PlayOneShot(unlockedSound);
		yield return new WaitForSecondsRealtime(1.5f);
		notificationAnim.SetBool("Show", false);
		yield return new WaitForSecondsRealtime(0.5f);
		instance.notificationAnim.gameObject.SetActive(false);
	}

	protected IEnumerator DelayedHide()
	{
		// Runs for the object's lifetime and counts down in unscaled time, so hiding still works
		// while the game is paused.
		while (true)
		{
			if (timeUntilHide > 0)
			{
				timeUntilHide -= Time.unscaledDeltaTime;
				if (timeUntilHide <= 0)
				{
					CustomInput.RegisterModal(this.gameObject, false);
					Hide();
				}
			}
			yield return null;
		}
	}

	protected void Hide()
	{
		animating = false;
		windowVisible = false;
		window.SetActive(false);
	}

	void OnDestroy()
	{
		// Pops the modal if it may still be registered, so other objects' input is not blocked
		// after this one is destroyed.
		if (animating || windowVisible)
		{
			CustomInput.RegisterModal(this.gameObject, false);
		}
	}
}
