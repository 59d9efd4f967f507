/*
 * Keeps one instance of this dialog alive across scene loads and destroys any later duplicate
 * together with its parent. Show activates it and registers it as the top input modal only if it
 * is not already active.
 */
using UnityEngine;

public class ControllerMessage : InfoDialog
{
	public static ControllerMessage instance;

	protected override void Awake()
	{
		if (instance != null)
		{
			Destroy(transform.parent.gameObject);
			return;
		}
		DontDestroyOnLoad(transform.parent.gameObject);
		instance = this;
		base.Awake();
	}

	public static void Show()
	{
		if (!instance.gameObject.activeSelf)
		{
			instance.gameObject.SetActive(true);
			CustomInput.RegisterModal(instance.gameObject);
		}
	}
}
