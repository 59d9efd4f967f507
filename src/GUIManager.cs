/*
 * Runs the pause menu: the Pause button freezes time and opens the menu with a sliced slide-in
 * animation, Cancel backs out of submenus one level at a time, and vertical or horizontal input
 * moves the highlight between buttons or steps the sound and music volumes. Every menu change goes
 * through ChangeSelectedButton, so exactly one button is highlighted and the navigation delay
 * restarts. Volumes are written to the audio mixer and saved in preferences. Restart and exit
 * block all input and reload the "Game" scene, the exit path after a white fade.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using System.Collections;

public class GUIManager : MonoBehaviour
{
	/// <summary>
	/// Static, so other scripts can check whether the menu is open; it stays true until the hide
	/// animation finishes.
	/// </summary>
	public static bool guiShown = false;

	public GameObject guiDisplay = null;
	public Canvas guiCanvas = null;
	public Text bulletsCounter = null;
	public Text gemsCounter = null;
	public Text orbSocketsCounter = null;
	public Text coinsCounter = null;
	public Text orbShardsCounter = null;
	public GameObject[] orbShardsIcons;
	public Image playerIcon;

	public AudioClip buttonSelectSound = null;
	public AudioClip buttonPressSound = null;

	public float transitionTimeStep = 0.1f;
	public int transitionSlices = 5;

	public float buttonChangeDelay = 0.3f;

	public GameObject mainMenu = null;
	public CustomButton continueBtn = null;

	public GameObject optionsMenu = null;
	public CustomButton soundBtn = null;
	public CustomButton musicBtn = null;
	public CustomButton optionsBtn = null;

	public GameObject helpMenu = null;
	public CustomButton helpBackBtn = null;
	public CustomButton helpBtn = null;

	public GameObject controls = null;

	public GameObject stats = null;

	public GameObject restartDialog = null;
	public CustomButton restartNoBtn = null;
	public CustomButton restartBtn = null;

	public GameObject exitDialog = null;
	public CustomButton exitNoBtn = null;
	public CustomButton exitBtn = null;

	public GameObject completedIconsContainer = null;
	public GameObject completedIconsContainerNeo = null;
	public GameObject completedIconsContainerMorpheus = null;
	public GameObject chestsIconsContainer = null;
	public GameObject shortcutsContainer = null;

	public GameObject whiteFade = null;
	public Material whiteFadeMat = null;
	public AudioClip whiteSound = null;

	public GameObject demoMessage = null;

	/// <summary>
	/// The attribute applies only to soundVolume; musicVolume still shows in the inspector.
	/// </summary>
	[HideInInspector]
	public int soundVolume = 5;
	public int musicVolume = 4;
	/// <summary>
	/// Volumes range 0..maxVolume inclusive, so volume stepping wraps modulo maxVolume + 1.
	/// </summary>
	protected int maxVolume = 5;

	[HideInInspector]
	public bool blockGui = false;

	public AudioMixer audioMixer = null;

	public GameObject exitMessage = null;
	public GameObject exitMessageCampfires = null;
	public GameObject exitMessageLoseAll = null;

	protected Camera guiCamera;
	/// <summary>
	/// Time scale in effect before pausing, restored when the hide animation ends.
	/// </summary>
	protected float oldTimeScale;

	protected CustomButton selectedButton;

	protected bool isTransitioning;

	/// <summary>
	/// Real time since the highlight last moved or a volume changed, capped at buttonChangeDelay +
	/// 0.1 so it cannot grow without limit.
	/// </summary>
	protected float lastButtonChangeTime;

	private static GUIManager instance = null;

	public static GUIManager Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Starts with the menu camera and display hidden so the game begins unpaused.
	/// </summary>
	private void Awake()
	{
		instance = this;
		guiCamera = GetComponent<Camera>();
		guiCamera.enabled = false;
		guiDisplay.SetActive(false);
		guiShown = false;
	}

	private void Start()
	{
		guiCanvas.gameObject.SetActive(false);

		// Pass false so loading saved volumes does not play the select sound at startup.
		ChangeSoundVolume(CustomPlayerPrefs.GetInt("SoundVol", 5), false);
		ChangeMusicVolume(CustomPlayerPrefs.GetInt("MusicVol", 4), false);
		
		buttonChangeDelay = 0.2f;
	}

	/// <summary>
	/// Input is ignored while a restart or exit is running or while the menu is animating. Cancel
	/// is checked first, then Pause, then Submit and navigation, so only one of these paths runs
	/// per frame.
	/// </summary>
	private void Update()
	{
		if (blockGui || isTransitioning)
			return;

		if (guiShown)
		{
			// While paused the time scale is 0.00001, so dividing deltaTime by it recovers real
			// elapsed time; otherwise the navigation delay would last for hours.
			lastButtonChangeTime = Mathf.Clamp(lastButtonChangeTime + Time.deltaTime / Time.timeScale, 0f, buttonChangeDelay + 0.1f);
		}

		if (guiShown && CustomInput.GetButtonUp("Cancel", null))
		{
			// A held Submit press on a button takes priority over Cancel, so Cancel cannot close a
			// menu in the middle of a button press.
			if (selectedButton == null || selectedButton.buttonState != CustomButton.State.Pressed)
			{
				GetComponent<AudioSource>().PlayOneShot(buttonPressSound);

				// Backs out of whichever menu is open: the main menu resumes the game, help
				// returns to options, and options and both dialogs return to the main menu.
				if (mainMenu.activeSelf)
					ResumeGame();
				else if (helpMenu.activeSelf)
					HideHelp();
				else if (optionsMenu.activeSelf)
					HideOptions();
				else if (restartDialog.activeSelf)
					HideRestartDialog();
				else if (exitDialog.activeSelf)
					HideExitDialog();
			}
		}
		else if (CustomInput.GetButtonUp("Pause", null))
		{
			if (guiShown)
			{
				if (selectedButton == null || selectedButton.buttonState != CustomButton.State.Pressed)
				{
					GetComponent<AudioSource>().PlayOneShot(buttonPressSound);
					ResumeGame();
				}
			}
			else
			{
				GetComponent<AudioSource>().PlayOneShot(buttonPressSound);
				PauseGame();
			}
		}
		else if (guiShown && selectedButton != null)
		{
			if (CustomInput.GetButtonDown("Submit", null))
			{
				selectedButton.SetPressedState();
				GetComponent<AudioSource>().PlayOneShot(buttonPressSound);
			}

			// The action runs a frame later, after the button has gone back to its highlighted
			// look.
			if (CustomInput.GetButtonUp("Submit", null))
			{
				selectedButton.SetHighlightedState();
				StartCoroutine(CallSelectedButton());
			}

			// Navigation waits buttonChangeDelay seconds after each move, and never while the
			// button is held down.
			if (lastButtonChangeTime >= buttonChangeDelay && selectedButton.buttonState != CustomButton.State.Pressed)
			{
				float inputSensitivity = 0.2f;

				// Controller sticks need a larger deflection than keys. The keyboard threshold is
				// multiplied by the time scale, so at 0.00001 nearly any non-zero axis value
				// counts.
				if (VibrationManager.usingController)
					inputSensitivity = 0.6f;
				else
					inputSensitivity = 0.1f * Time.timeScale;

				if (CustomInput.GetAxis("Vertical", null) > inputSensitivity)
				{
					if (selectedButton.navigation.selectOnUp != null)
					{
						// Clears the axis so one stick push moves the highlight a single step.
						Input.ResetInputAxes();
						ChangeSelectedButton(selectedButton.navigation.selectOnUp.gameObject.GetComponent<CustomButton>());
					}
				}
				else if (CustomInput.GetAxis("Vertical", null) < -inputSensitivity)
				{
					if (selectedButton.navigation.selectOnDown != null)
					{
						Input.ResetInputAxes();
						ChangeSelectedButton(selectedButton.navigation.selectOnDown.gameObject.GetComponent<CustomButton>());
					}
				}
				else
				{
					// Horizontal input is used only on the two volume buttons, where it changes
					// the volume, and in the help menu, where it moves the highlight left or
					// right.
					if ((selectedButton == soundBtn || selectedButton == musicBtn || helpMenu.activeSelf) && CustomInput.GetAxis("Horizontal", null) > inputSensitivity)
					{
						if (selectedButton == soundBtn)
						{
							// Wraps upward: 5 becomes (5 + 1) % 6 = 0.
							ChangeSoundVolume((soundVolume + 1) % (maxVolume + 1));
						}
						else if (selectedButton == musicBtn)
						{
							ChangeMusicVolume((musicVolume + 1) % (maxVolume + 1));
						}
						else if (helpMenu.activeSelf && selectedButton.navigation.selectOnRight != null)
						{
							Input.ResetInputAxes();
							ChangeSelectedButton(selectedButton.navigation.selectOnRight.gameObject.GetComponent<CustomButton>());
						}
					}
					else if ((selectedButton == soundBtn || selectedButton == musicBtn || helpMenu.activeSelf) && CustomInput.GetAxis("Horizontal", null) < -inputSensitivity)
					{
						if (selectedButton == soundBtn)
						{
							// Adding maxVolume modulo maxVolume + 1 steps down with wraparound: 0
							// becomes 5 % 6 = 5, and 3 becomes 8 % 6 = 2.
							ChangeSoundVolume((soundVolume + maxVolume) % (maxVolume + 1));
						}
						else if (selectedButton == musicBtn)
						{
							ChangeMusicVolume((musicVolume + maxVolume) % (maxVolume + 1));
						}
						else if (helpMenu.activeSelf && selectedButton.navigation.selectOnLeft != null)
						{
							Input.ResetInputAxes();
							ChangeSelectedButton(selectedButton.navigation.selectOnLeft.gameObject.GetComponent<CustomButton>());
						}
					}

				}
			}
		}
	}

	/// <summary>
	/// newButton must not be null, because it is highlighted right away. Restarting
	/// lastButtonChangeTime makes the next move wait the full delay.
	/// </summary>
	protected void ChangeSelectedButton(CustomButton newButton, bool playSound = true)
	{
		if (selectedButton != null)
		{
			selectedButton.SetNormalState();
		}

		selectedButton = newButton;
		selectedButton.SetHighlightedState();

		lastButtonChangeTime = 0f;

		if(playSound)
			GetComponent<AudioSource>().PlayOneShot(buttonSelectSound);
	}

	/// <summary>
	/// Waits one frame, then runs the selected button's action if it has one.
	/// </summary>
	protected IEnumerator CallSelectedButton()
	{
		yield return null;

		if (selectedButton.action != null)
		{
			selectedButton.action.Invoke();
		}
	}

	public void ChangeSoundVolume(int newVolume, bool playSound = true)
	{
		soundVolume = Mathf.Clamp(newVolume, 0, maxVolume);
		// Each step below the maximum lowers the mixer by 5 dB: volume 5 gives 0 dB, 3 gives -10
		// dB, 1 gives -20 dB. Volume 0 is set to -80 dB, which mutes it.
		audioMixer.SetFloat("SoundVol", soundVolume == 0? -80 : -5f * (5f - soundVolume));
		CustomPlayerPrefs.SetInt("SoundVol", soundVolume);
		PlatformSelection.SaveSettings();

		soundBtn.text.GetComponent<Text>().text = "Sound: " + soundVolume + "/" + maxVolume;
		
		// Resets the navigation delay and the axes so that holding a direction does not change the
		// volume again on the next frame.
		lastButtonChangeTime = 0f;
		Input.ResetInputAxes();

		if (playSound)
			GetComponent<AudioSource>().PlayOneShot(buttonSelectSound);
	}

	public void ChangeMusicVolume(int newVolume, bool playSound = true)
	{
		musicVolume = Mathf.Clamp(newVolume, 0, maxVolume);
		audioMixer.SetFloat("MusicVol", musicVolume == 0? -80 : -5f * (5f - musicVolume));
		CustomPlayerPrefs.SetInt("MusicVol", musicVolume);
		PlatformSelection.SaveSettings();

		musicBtn.text.GetComponent<Text>().text = "Music: " + musicVolume + "/" + maxVolume;
		
		lastButtonChangeTime = 0f;
		Input.ResetInputAxes();

		if (playSound)
			GetComponent<AudioSource>().PlayOneShot(buttonSelectSound);
	}

	/// <summary>
	/// Steps the volume up with wraparound and no sound, for a button press rather than axis input.
	/// </summary>
	public void SoundVolumeUp()
	{
		ChangeSoundVolume((soundVolume + 1) % (maxVolume + 1), false);
	}

	public void MusicVolumeUp()
	{
		ChangeMusicVolume((musicVolume + 1) % (maxVolume + 1), false);
	}

	public void PauseGame()
	{
		guiShown = true;
		guiCamera.enabled = guiShown;
		guiCanvas.gameObject.SetActive(true);
		guiDisplay.SetActive(true);

		oldTimeScale = Time.timeScale;
		// A tiny non-zero scale rather than 0, so the real-time division in Update and the scaled
		// WaitForSeconds in TransitionGUI still work.
		Time.timeScale = 0.00001f;

		// Order matters: HideHelp turns options on, then HideOptions turns options off and the
		// main menu on. The result is only the main menu visible. Each call changes the selection,
		// and the continue button is chosen last.
		HideHelp();
		HideOptions();
		HideRestartDialog();
		HideExitDialog();

		ChangeSelectedButton(continueBtn, false);
		// Sets the delay as already elapsed, so navigation works on the first paused frame.
		lastButtonChangeTime = buttonChangeDelay;
		
		StartCoroutine(TransitionGUI(true));
	}

	public void ResumeGame()
	{
		// Ignored during an animation. guiShown and the time scale are reset only when the hide
		// animation ends.
		if (isTransitioning)
			return;

		guiCamera.enabled = false;
		guiCanvas.gameObject.SetActive(false);

		StartCoroutine(TransitionGUI(false));
	}

	public void RestartGame()
	{
		GameProgress.Instance.ResetProgress();

		blockGui = true;
		StartCoroutine(DoRestart());
	}

	/// <summary>
	/// Waits two frames before loading the scene; blockGui stays set meanwhile.
	/// </summary>
	protected IEnumerator DoRestart()
	{
		yield return null;
		yield return null;

		SceneManager.LoadScene("Game", LoadSceneMode.Single);

		Time.timeScale = 1f;
		guiShown = false;
	}

	public void ExitGame()
	{
		blockGui = true;
		StartCoroutine(FadeAndExit());
	}

	/// <summary>
	/// In the demo, the exit waits until the demo message object has been deactivated elsewhere. It
	/// then does the white fade and loads the "Game" scene with flags that send it to the platform
	/// selection screen.
	/// </summary>
	protected IEnumerator FadeAndExit()
	{
		if (GameProgress.isDemo)
		{
			bool alreadyShown = CustomPlayerPrefs.GetInt("DemoDialogShown", 0) != 0;

			DemoMessage.showOnExit = true;
			demoMessage.SetActive(true);

			while(demoMessage.activeSelf)
				yield return null;

			blockGui = true;

			if(!alreadyShown)
				CustomPlayerPrefs.SetInt("DemoDialogShown", 0);
		}

		// Restores normal sound-effect pitch so the exit sound is not played pitched.
		audioMixer.SetFloat("SfxPitch", 1f);
		GetComponent<AudioSource>().PlayOneShot(whiteSound);

		MusicManager.Instance.FadeOutMusic();
		whiteFade.SetActive(true);
		yield return StartCoroutine(FadeWhite());

		Time.timeScale = 1f;
		guiShown = false;

		PlatformSelection.showSelection = true;
		PlatformSelection.straightToSelection = true;

		SceneManager.LoadScene("Game", LoadSceneMode.Single);
	}

	/// <summary>
	/// Alpha rises by unscaledDeltaTime, so the fade takes about one real second whatever the time
	/// scale.
	/// </summary>
	protected IEnumerator FadeWhite()
	{
		float currentWhiteAlpha = 0f;

		while (currentWhiteAlpha < 1f)
		{
			currentWhiteAlpha = Mathf.Clamp(currentWhiteAlpha + Time.unscaledDeltaTime * 1f, 0f, 1f);
			whiteFadeMat.SetColor("_Color", new Color(1f, 1f, 1f, currentWhiteAlpha));
			yield return null;
		}
	}

	public void ShowOptions()
	{
		mainMenu.SetActive(false);
		optionsMenu.SetActive(true);

		ChangeSelectedButton(soundBtn, false);
	}

	public void HideOptions()
	{
		mainMenu.SetActive(true);
		optionsMenu.SetActive(false);

		ChangeSelectedButton(optionsBtn, false);
	}

	public void ShowHelp()
	{
		optionsMenu.SetActive(false);
		helpMenu.SetActive(true);

		ChangeSelectedButton(helpBackBtn, false);
	}

	public void HideHelp()
	{
		helpMenu.SetActive(false);
		optionsMenu.SetActive(true);

		ChangeSelectedButton(helpBtn, false);
	}

	public void ShowControls()
	{
		stats.SetActive(false);
		controls.SetActive(true);
	}

	public void ShowStats()
	{
		stats.SetActive(true);
		controls.SetActive(false);
	}

	public void ShowRestartDialog()
	{
		mainMenu.SetActive(false);
		restartDialog.SetActive(true);

		ChangeSelectedButton(restartNoBtn, false);
	}

	public void HideRestartDialog()
	{
		restartDialog.SetActive(false);
		mainMenu.SetActive(true);

		ChangeSelectedButton(restartBtn, false);
	}

	public void ShowExitDialog()
	{
		// Saves progress and settings as soon as the exit dialog opens, before the player
		// confirms.
		GameProgress.Instance.SaveProgress(true);
		PlatformSelection.SaveSettings(true);

		// At most one warning is shown: campfires first, then limited lives without campfires, and
		// otherwise the plain exit message.
		exitMessageCampfires.SetActive(GameProgress.Instance.campfiresActive);
		exitMessageLoseAll.SetActive(GameProgress.Instance.limitedLivesActive && !GameProgress.Instance.campfiresActive);
		exitMessage.SetActive(!exitMessageCampfires.activeSelf && !exitMessageLoseAll.activeSelf);

		mainMenu.SetActive(false);
		exitDialog.SetActive(true);

		ChangeSelectedButton(exitNoBtn, false);
	}

	public void HideExitDialog()
	{
		exitDialog.SetActive(false);
		mainMenu.SetActive(true);

		ChangeSelectedButton(exitBtn, false);
	}

	/// <summary>
	/// Grows or shrinks the display in transitionSlices steps. With 5 slices, showing step 2 gives
	/// 2/5 of the height, shifted up by (1 - 0.4) / 2 = 0.3 of the original height. The texture
	/// scale is set to 0.4 and its offset to 0.6, so the top part of the image is drawn at full
	/// size instead of being squashed. Hiding runs the index from slices - 1 down to 0 and shifts
	/// downward.
	/// </summary>
	protected IEnumerator TransitionGUI(bool show)
	{
		Vector3 originalScale = guiDisplay.transform.localScale;
		Vector3 originalPos = guiDisplay.transform.localPosition;

		Material guiMaterial = guiDisplay.GetComponent<Renderer>().material;

		isTransitioning = true;

		for (int i = 1; i <= transitionSlices; i++)
		{
			int index = show ? i : transitionSlices - i;

			guiDisplay.transform.localScale = new Vector3(originalScale.x, originalScale.y / transitionSlices * index, originalScale.z);
			guiDisplay.transform.localPosition = new Vector3(originalPos.x, originalPos.y + (show? 1f : -1f) * (originalScale.y - guiDisplay.transform.localScale.y) / 2f, originalPos.z);

			guiMaterial.mainTextureScale = new Vector2(guiMaterial.mainTextureScale.x, 1f / transitionSlices * index);
			guiMaterial.mainTextureOffset = new Vector2(guiMaterial.mainTextureOffset.x, show ? 1f - guiMaterial.mainTextureScale.y : 0f);

			// Waits in scaled time, and the time scale is paused during both animations, so each
			// step lasts about transitionTimeStep real seconds.
			yield return new WaitForSeconds(transitionTimeStep * Time.timeScale);
		}

		isTransitioning = false;

		// The original scale and position are restored only after the display is deactivated, so
		// the next show animation starts from full size.
		if (!show)
		{
			guiShown = false;
			guiDisplay.SetActive(false);

			Time.timeScale = oldTimeScale;

			guiDisplay.transform.localScale = originalScale;
			guiDisplay.transform.localPosition = originalPos;

			if (selectedButton != null)
			{
				selectedButton.SetNormalState();
			}
		}
	}
}
