/*
 * Shows either the keyboard or the controller prompt object and follows the current input every
 * frame through VibrationManager.usingController. Start hides every platform object, then shows
 * the keyboard one. Update switches the pair only when the wanted object is not already active, so
 * SetActive is not called every frame.
 */
using UnityEngine;

public class TargetedObject : MonoBehaviour
{
	public GameObject nintendoSwitchObject;

	public GameObject xboxOneObject;

	public GameObject windowsKeyboardObject;

	public GameObject windowsControllerObject;

	public GameObject ps4Object;

	public GameObject psVitaObject;

	public GameObject nintendo3dsObject;

	private void Start()
	{
		DeactivateAll();
		windowsControllerObject.SetActive(false);
		windowsKeyboardObject.SetActive(true);
	}

	private void Update()
	{
		if (IsUsingController())
		{
			if (!windowsControllerObject.activeSelf)
			{
				windowsKeyboardObject.SetActive(false);
				windowsControllerObject.SetActive(true);
			}
		}
		else if (!windowsKeyboardObject.activeSelf)
		{
			windowsControllerObject.SetActive(false);
			windowsKeyboardObject.SetActive(true);
		}
	}

	protected bool IsUsingController()
	{
		return VibrationManager.usingController;
	}

	protected void DeactivateAll()
	{
		nintendoSwitchObject.SetActive(false);
		xboxOneObject.SetActive(false);
		windowsKeyboardObject.SetActive(false);
		windowsControllerObject.SetActive(false);
		ps4Object.SetActive(false);
		psVitaObject.SetActive(false);
		nintendo3dsObject.SetActive(false);
	}
}
