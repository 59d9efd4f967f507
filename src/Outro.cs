/*
 * Runs the end-of-game sequence when the player enters this trigger. DoOutro nearly stops game
 * time, disables the player's collider and unlocks achievements and game modifiers depending on
 * outroType. It then starts ShowGameOutros, which saves progress and switches the music to the
 * Outro and then Credits tags. That coroutine steps through outro text, credits, any newly
 * unlocked modifiers and a stats screen, each advanced by a button release, with input read every
 * frame against real time. Exit fades to white after setting the PlatformSelection flags, while
 * restart resets progress; both then reload the Game scene.
 */
using JalroVio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Outro : MonoBehaviour {

	public CameraFollow playerCamera;

	public GameObject outroCanvas;
	public GameObject outroText;
	public GameObject creditsText;
	public GameObject modifiersText;
	public Image modifierIcon;
	public Sprite[] modifierSprites;
	public GameObject statsScreen;
	public CustomButton restartButton;
	public CustomButton exitButton;

	public AudioClip buttonSelectSound;
	public AudioClip buttonPressSound;
	public AudioClip outroSound;
	public AudioClip creditsSound;
	public AudioClip whiteSound;

	public GameObject whiteFade;
	public Material whiteFadeMat;

	public OutroPlatform outroPlatform;
	/// <summary>
	/// Game mode whose ending this trigger plays; it picks the achievement and the modifiers
	/// unlocked.
	/// </summary>
	public GameProgress.GameMode outroType;

	protected bool showingOutro;
	protected CustomButton selectedButton;
	protected float lastButtonChangeTime;

	/// <summary>
	/// Modifier ids unlocked for the first time in this outro, in unlock order; they index
	/// modifierSprites for display.
	/// </summary>
	protected List<int> modifiersUnlocked = new List<int>();

	/// <summary>
	/// Real seconds after a selection change before the stick can move the selection again.
	/// </summary>
	public float buttonChangeDelay = 0.3f;

	void OnTriggerEnter2D(Collider2D collision)
	{
		if(collision.enabled && collision.CompareTag("Player"))
		{
			DoOutro();
		}
	}

	public void DoOutro()
	{
		showingOutro = true;
		// Game time is nearly stopped but kept above zero, since the button loop divides
		// Time.deltaTime by Time.timeScale to get real time.
		Time.timeScale = 0.00001f;

		GUIManager.Instance.blockGui = true;
		GUIManager.guiShown = true;

		// With the player's collider disabled, OnTriggerEnter2D's collision.enabled check blocks
		// further entries.
		GameProgress.Instance.player.GetComponent<Collider2D>().enabled = false;

		if(outroPlatform != null)
		{
			outroPlatform.GetComponent<AudioSource>().Stop();
		}

		if(outroType == GameProgress.GameMode.Original)
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.FreshAir, true);
		}
		else if(outroType == GameProgress.GameMode.Neo)
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.InTheGarden, true);

			// Each modifier is stored under "GameModifierUnlocked" plus its numeric id and listed
			// only when that key was 0, so repeating an outro shows nothing new.
			if(CustomPlayerPrefs.GetInt("GameModifierUnlocked" + (int)GameModifier.ModifierType.InfiniteAmmo, 0) == 0)
			{
				CustomPlayerPrefs.SetInt("GameModifierUnlocked" + (int)GameModifier.ModifierType.InfiniteAmmo, 1);
				modifiersUnlocked.Add((int)GameModifier.ModifierType.InfiniteAmmo);
			}
		}
		else if(outroType == GameProgress.GameMode.Morpheus)
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.Healed, true);

			// Campfires is unlocked together with LimitedLives and relies on the LimitedLives
			// check.
			if(CustomPlayerPrefs.GetInt("GameModifierUnlocked" + (int)GameModifier.ModifierType.LimitedLives, 0) == 0)
			{
				CustomPlayerPrefs.SetInt("GameModifierUnlocked" + (int)GameModifier.ModifierType.LimitedLives, 1);
				CustomPlayerPrefs.SetInt("GameModifierUnlocked" + (int)GameModifier.ModifierType.Campfires, 1);
				modifiersUnlocked.Add((int)GameModifier.ModifierType.LimitedLives);
				modifiersUnlocked.Add((int)GameModifier.ModifierType.Campfires);
			}
		}

		// MasterFinish needs all three mode endings, whichever mode this outro is.
		if(AchievementsManager.Instance.IsAchievementUnlocked(AchievementsManager.AchievementID.FreshAir) &&
			AchievementsManager.Instance.IsAchievementUnlocked(AchievementsManager.AchievementID.InTheGarden) &&
			AchievementsManager.Instance.IsAchievementUnlocked(AchievementsManager.AchievementID.Healed))
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.MasterFinish, true);
		}

		// Every outro type unlocks DoubleJump.
		if(CustomPlayerPrefs.GetInt("GameModifierUnlocked" + (int)GameModifier.ModifierType.DoubleJump, 0) == 0)
		{
			CustomPlayerPrefs.SetInt("GameModifierUnlocked" + (int)GameModifier.ModifierType.DoubleJump, 1);
			modifiersUnlocked.Add((int)GameModifier.ModifierType.DoubleJump);
		}

		StartCoroutine (ShowGameOutros ());
	}

	protected IEnumerator ShowGameOutros()
	{
		// Progress and settings are saved with both false and true arguments, with the
		// limited-lives save in between when either of those modifiers is active.
		GameProgress.Instance.UpdateBestStats ();
		GameProgress.Instance.SaveProgress (false);
		PlatformSelection.SaveSettings(false);

		if (GameProgress.Instance.limitedLivesActive || GameProgress.Instance.campfiresActive) {
			GameProgress.Instance.SaveProgressWithLimitedLives ();
		}

		GameProgress.Instance.SaveProgress (true);
		PlatformSelection.SaveSettings(true);

		GameProgress.Instance.player.isDying = true;
		playerCamera.transitionStarted = true;
		playerCamera.transform.position = new Vector3(0, 1500, 0);
		outroCanvas.SetActive(true);
		outroText.SetActive(true);
		statsScreen.SetActive(false);

        if (GameProgress.Instance.player.GetComponent<PlayerControl>().UpdateGrounded())
        {
            // The outro sound plays only if the player is grounded at this moment.
            GetComponent<AudioSource>().PlayOneShot(outroSound);
        }
			
		// Outro is a forced tag, so ForceFadeOutSong restarts the current song on it.
		MusicManager.Instance.currentTags = new MusicManager.MusicTag[] { MusicManager.MusicTag.Outro};
		MusicManager.Instance.ForceFadeOutSong();

		// The one real-time second keeps the input that led here from skipping the screen; a
		// release of Submit, Cancel or Fire1 then continues.
		yield return new WaitForSecondsRealtime (1);

		while(!CustomInput.GetButtonUp("Submit") && !CustomInput.GetButtonUp("Cancel") && !CustomInput.GetButtonUp("Fire1"))
		{
			yield return null;
		}

		GetComponent<AudioSource>().PlayOneShot(creditsSound);
		MusicManager.Instance.currentTags = new MusicManager.MusicTag[] { MusicManager.MusicTag.Credits};
		MusicManager.Instance.ForceFadeOutSong();

		outroText.SetActive(false);
		creditsText.SetActive(true);

		yield return new WaitForSecondsRealtime (1);

		while(!CustomInput.GetButtonUp("Submit") && !CustomInput.GetButtonUp("Cancel") && !CustomInput.GetButtonUp("Fire1"))
		{
			yield return null;
		}

		if (modifiersUnlocked.Count > 0)
		{
			modifiersText.SetActive (true);
			creditsText.SetActive (false);

			// Icons sit 44 units apart, centred on 0: the first goes at -22 × (count − 1), so
			// three icons land at -44, 0 and 44.
			modifierIcon.sprite = modifierSprites [modifiersUnlocked [0]];

			if (modifiersUnlocked.Count > 1) 
			{
				// The plural comes from text replacement, so the label changes only if it holds
				// that exact phrase.
				modifiersText.GetComponent<Text>().text = modifiersText.GetComponent<Text>().text.Replace("New game modifier", "New game modifiers");

				Vector3 unlockedSpritePos = modifierIcon.rectTransform.localPosition;
				unlockedSpritePos.x = -22 * (modifiersUnlocked.Count - 1);
				modifierIcon.rectTransform.localPosition = unlockedSpritePos;

				for(int i = 1; i < modifiersUnlocked.Count; i++)
				{
					// Copies share the original's parent and are then placed by local position.
					GameObject newModifierIcon = Instantiate(modifierIcon.gameObject, modifierIcon.transform.parent, true);
					unlockedSpritePos.x += 44;
					newModifierIcon.transform.localPosition = unlockedSpritePos;
					newModifierIcon.GetComponent<Image>().sprite = modifierSprites [modifiersUnlocked [i]];
				}
			}

			yield return new WaitForSecondsRealtime (1);

			while(!CustomInput.GetButtonUp("Submit") && !CustomInput.GetButtonUp("Cancel") && !CustomInput.GetButtonUp("Fire1"))
			{
				yield return null;
			}

			modifiersText.SetActive (false);
		}

		statsScreen.SetActive(true);
		// Exit starts selected, without the selection sound.
		ChangeSelectedButton(exitButton, false);
		creditsText.SetActive(false);

		bool exitPressed = false;
		bool restartPressed = false;

		// Skips a frame so the release that closed the previous screen is no longer reported.
		yield return null;

		while(!exitPressed && !restartPressed)
		{
			// Pressing Submit shows the pressed state; the release then takes whichever button is
			// selected.
			if (CustomInput.GetButtonDown("Submit"))
			{
				selectedButton.SetPressedState();
				GetComponent<AudioSource>().PlayOneShot(buttonPressSound);
			}

			if (CustomInput.GetButtonUp("Submit"))
			{
				selectedButton.SetHighlightedState();
				exitPressed = (selectedButton == exitButton);
				restartPressed = (selectedButton == restartButton);
			}

			// Dividing by timeScale turns scaled delta back into real seconds; the clamp stops the
			// timer at buttonChangeDelay + 0.1.
			lastButtonChangeTime = Mathf.Clamp(lastButtonChangeTime + Time.deltaTime / Time.timeScale, 0, buttonChangeDelay + 0.1f);

			// Navigation waits buttonChangeDelay after each change and is blocked while a button
			// is held down.
			if (lastButtonChangeTime >= buttonChangeDelay && selectedButton.buttonState != CustomButton.State.Pressed)
			{
				// The threshold is scaled by timeScale, so at 0.00001 any axis value above
				// 0.000002 counts.
				if (CustomInput.GetAxis ("Horizontal") > 0.2f * Time.timeScale)
				{
					if (selectedButton.navigation.selectOnRight != null)
					{
						// Zeroes the input axes for a frame after each move; the delay then limits
						// further moves.
						Input.ResetInputAxes ();
						ChangeSelectedButton (selectedButton.navigation.selectOnRight.gameObject.GetComponent<CustomButton> (), playSound: true);
					}
				}
				else if (CustomInput.GetAxis ("Horizontal") < -0.2f * Time.timeScale)
				{
					if (selectedButton.navigation.selectOnLeft != null)
					{
						Input.ResetInputAxes ();
						ChangeSelectedButton (selectedButton.navigation.selectOnLeft.gameObject.GetComponent<CustomButton> (), playSound: true);
					}
				}
			}

			yield return null;
		}

		PlatformSelection.SaveSettings(false);
		PlatformSelection.SaveSettings(true);

		if (exitPressed)
		{
			// Exit restores the SFX pitch, fades the music out for good and sets the
			// PlatformSelection flags before the white fade.
			GUIManager.Instance.audioMixer.SetFloat ("SfxPitch", 1.0f);
			GetComponent<AudioSource>().PlayOneShot(whiteSound);
			MusicManager.Instance.FadeOutMusic ();
			PlatformSelection.showSelection = true;
			PlatformSelection.straightToSelection = true;
			whiteFade.SetActive(true);
			yield return StartCoroutine (FadeWhite ());
		}
		else
		{            
            // Restart resets progress and reloads without the fade.
            GameProgress.Instance.ResetProgress();
			yield return null;
		}

		// Time scale and the GUI flag are restored only here, after either choice, just before the
		// scene reload.
		Time.timeScale = 1;
		GUIManager.guiShown = false;
		SceneManager.LoadScene ("Game", LoadSceneMode.Single);
	}

	protected IEnumerator CallSelectedButton()
	{
		yield return null;

		if (selectedButton.action != null)
		{
			selectedButton.action.Invoke();
		}
	}

	/// <summary>
	/// Raises the white overlay's alpha by 1 per real second, so the fade takes about one second at
	/// any time scale.
	/// </summary>
	protected IEnumerator FadeWhite()
	{
		float currentWhiteAlpha = 0;

		while (currentWhiteAlpha < 1.0f)
		{
			currentWhiteAlpha = Mathf.Clamp (currentWhiteAlpha + Time.unscaledDeltaTime * 1.0f, 0, 1.0f);
			whiteFadeMat.SetColor ("_Color", new Color (1, 1, 1, currentWhiteAlpha));

			yield return null;
		}
	}

	/// <summary>
	/// Returns the old button to normal, highlights the new one and restarts the navigation delay
	/// timer.
	/// </summary>
	protected void ChangeSelectedButton(CustomButton newButton, bool playSound = true)
	{
		if (selectedButton != null)
		{
			selectedButton.SetNormalState ();
		}

		selectedButton = newButton;
		selectedButton.SetHighlightedState();
		lastButtonChangeTime = 0;

		if (playSound)
		{
			GetComponent<AudioSource> ().PlayOneShot (buttonSelectSound);
		}
	}
}
