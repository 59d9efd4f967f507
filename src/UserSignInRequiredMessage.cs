/*
 * Singleton dialog: only the first instance runs the base dialog setup, and Show activates it once
 * and registers it as the modal input owner.
 */
using JalroVio;
using UnityEngine;

public class UserSignInRequiredMessage : InfoDialog
{
	public static UserSignInRequiredMessage instance;

	protected override void Awake()
	{
		if (instance != null)
		{
			return;
		}
		instance = this;
		base.Awake();
	}

	public static void Show()
	{
		if (!instance.gameObject.activeSelf)
		{
			instance.gameObject.SetActive(true);
			CustomInput.RegisterModal(instance.gameObject, true);
		}
	}

	protected override void CloseAction()
	{
	}
}
