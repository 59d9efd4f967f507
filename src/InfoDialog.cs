/*
 * Base for modal dialogs closed with Submit: pressing shows the continue button as pressed and
 * releasing runs CloseAction. The dialog is then hidden and released as a modal at the end of the
 * frame.
 */
using UnityEngine;
using System.Collections;

public abstract class InfoDialog : MonoBehaviour
{
	public AudioClip buttonPressSound = null;
	public GameObject continueButton;

	/// <summary>
	/// Dialogs start hidden until something activates them.
	/// </summary>
	protected virtual void Awake()
	{
		gameObject.SetActive(false);
	}

	private void Update()
	{
		if (CustomInput.GetButtonDown("Submit", gameObject))
		{
			continueButton.GetComponent<CustomButton>().SetPressedState();
			GetComponent<AudioSource>().PlayOneShot(buttonPressSound);
		}
		else if (CustomInput.GetButtonUp("Submit", gameObject))
		{
			continueButton.GetComponent<CustomButton>().SetHighlightedState();

			StartCoroutine(DeregisterModal());
			// CloseAction runs right away, while the dialog is still active; the deactivation
			// waits until the end of the frame.
			CloseAction();
		}
	}

	protected IEnumerator DeregisterModal()
	{
		yield return new WaitForEndOfFrame();
		gameObject.SetActive(false);
		CustomInput.RegisterModal(gameObject, false);
	}

	protected virtual void CloseAction()
	{
	}
}
