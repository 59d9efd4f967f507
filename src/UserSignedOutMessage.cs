/*
 * Modal shown on sign-out. It shows a saved or a progress message and waits for Submit on its exit
 * button. It then fades the music, restores pitch, time scale and menu flags, and reloads the Game
 * scene straight into platform selection. Show is static and needs instance set by the first
 * Awake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UserSignedOutMessage : MonoBehaviour
{
	public static UserSignedOutMessage instance = null;

	public static bool progressChanged;

	public GameObject titleText;

	public GameObject savingText;

	public GameObject savedText;

	public GameObject exitingText;

	public GameObject progressText;

	public GameObject exitButton;

	public AudioMixer audioMixer;

	public AudioClip buttonPressSound;

	public Text uwpText;

	public Text uwpTitleText;

	protected bool exiting;

	protected float saveWaitTime = 0.5f;

	private void Awake()
	{
		if (instance != null)
		{
			return;
		}
		instance = this;
		// The first instance hides itself until Show is called.
		gameObject.SetActive(false);
	}

	public static void Show()
	{
		if (!instance.gameObject.activeSelf)
		{
			instance.gameObject.SetActive(true);
			CustomInput.RegisterModal(instance.gameObject, true);
			instance.exiting = false;
			instance.ShowSaved(true);
			// progressChanged swaps the saved message for the progress message; it is cleared once
			// the exit finishes.
			if (progressChanged)
			{
				instance.progressText.SetActive(true);
				instance.savedText.SetActive(false);
			}
		}
	}

	protected void ShowSaved(bool show)
	{
		savedText.SetActive(show);
		savingText.SetActive(!show);
		exitButton.SetActive(show);
		exitingText.SetActive(false);
		progressText.SetActive(false);
	}

	private void Update()
	{
		// While the saving text is up, this waits at least 0.5 s of unscaled time and until the
		// save icon is hidden, then shows the saved state; input is ignored meanwhile.
		if (savingText.activeSelf)
		{
			saveWaitTime -= Time.unscaledDeltaTime;
			if (saveWaitTime < 0f && !SaveIcon.instance.saveContainer.activeSelf)
			{
				ShowSaved(true);
			}
			return;
		}
		if (exiting)
		{
			return;
		}
		// Pressing only shows the pressed state and plays a sound; the exit starts on release.
		if (CustomInput.GetButtonDown("Submit", gameObject))
		{
			exitButton.GetComponent<CustomButton>().SetPressedState();
			GetComponent<AudioSource>().PlayOneShot(buttonPressSound);
			return;
		}
		if (CustomInput.GetButtonUp("Submit", gameObject))
		{
			exitButton.GetComponent<CustomButton>().SetHighlightedState();
			exiting = true;
			MusicManager.Instance.FadeOutMusic();
			// ShowSaved(false) hides the saved text and the button, and the saving text it turns
			// on is switched off next, so Update does not re-enter the saving branch.
			ShowSaved(false);
			savingText.SetActive(false);
			exitingText.SetActive(true);
			StartCoroutine(ExitGame());
		}
	}

	private IEnumerator ExitGame()
	{
		yield return null;
		CustomInput.RegisterModal(gameObject, false);
		audioMixer.SetFloat("SfxPitch", 1f);
		Time.timeScale = 1f;
		GUIManager.guiShown = false;
		PlatformSelection.showSelection = true;
		PlatformSelection.straightToSelection = true;
		SceneManager.LoadScene("Game");
		// LoadScene completes on the next frame, so the object is deactivated after the new scene
		// has loaded.
		yield return null;
		gameObject.SetActive(false);
		exiting = false;
		if (progressChanged)
		{
			progressChanged = false;
		}
	}
}
