/*
 * A dialog that shows once per session when enabled, or one more time if showOnExit is set;
 * otherwise it hides itself. While open it almost freezes time and blocks the GUI, and the
 * horizontal axis moves the selection between two options. Cancel or choosing the close option
 * restores the earlier state.
 */
using UnityEngine;

public class DemoMessage : MonoBehaviour
{
	public static bool showOnExit = false;
	public GameObject upgradeArrows;
	public GameObject closeArrows;
	public AudioClip moveSound;
	public AudioClip pressSound;
	public AudioSource audioSource;

	protected bool upgradeSelected = true;

	protected bool firstShow = true;

	void OnEnable()
	{
		// firstShow belongs to this component, so showOnExit forces the dialog only once per
		// instance; the flag is cleared afterwards either way.
		if (CustomPlayerPrefs.GetInt("DemoDialogShown", 0) == 0 || (firstShow && showOnExit))
		{
			if (!showOnExit)
			{
				CustomPlayerPrefs.SetInt("DemoDialogShown", 1);
			}
			firstShow = false;
			ShowDialog();
		}
		else
		{
			gameObject.SetActive(false);
		}
		showOnExit = false;
	}

	public void ShowDialog()
	{
		upgradeArrows.SetActive(upgradeSelected);
		closeArrows.SetActive(!upgradeSelected);
		Time.timeScale = 0.00001f;
		GUIManager.Instance.blockGui = true;
		audioSource.PlayOneShot(pressSound);
	}

	void Update()
	{
		if (CustomInput.GetButtonUp("Cancel"))
		{
			CloseDialog();
		}
		else if (CustomInput.GetAxis("Horizontal") < -0.2f * Time.timeScale)
		{
			if (!upgradeSelected)
			{
				upgradeSelected = true;
				audioSource.PlayOneShot(moveSound);
				upgradeArrows.SetActive(upgradeSelected);
				closeArrows.SetActive(!upgradeSelected);
			}
		}
		else if (CustomInput.GetAxis("Horizontal") > 0.2f *  Time.timeScale)
		{
			if(upgradeSelected)
			{
				upgradeSelected = false;
				audioSource.PlayOneShot(moveSound);
				upgradeArrows.SetActive(upgradeSelected);
				closeArrows.SetActive(!upgradeSelected);
			}
		}
		else if (CustomInput.GetButtonUp("Submit"))
		{
			if (upgradeSelected)
			{
				audioSource.PlayOneShot(pressSound);
				// Opens an external page and leaves the dialog open.
				Application.OpenURL("https://studio.example/the-adventures-of-elena-temple");
			}else
			{
				CloseDialog();
			}
		}
	}

	protected void CloseDialog()
	{
		gameObject.SetActive(false);
		audioSource.PlayOneShot(pressSound);
		GUIManager.Instance.blockGui = false;
		// Restores normal time only if no other GUI is open.
		if (!GUIManager.guiShown)
		{
			Time.timeScale = 1f;
		}
	}
}
