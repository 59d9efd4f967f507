/*
 * Wraps Unity input behind a stack of modal objects. While any modal is registered, only a caller
 * passing the most recently registered one as sender gets real button or axis values, and every
 * other caller gets false or 0. A caller that passes no sender is blocked whenever any modal
 * exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomInput
{
	protected static List<GameObject> modals = new List<GameObject>();

	protected static string GetButtonNamePerPlatform(string buttonName)
	{
		return buttonName;
	}

	public static bool GetButton(string buttonName, GameObject sender = null)
	{
		if (modals.Count > 0 && sender != modals[modals.Count - 1])
		{
			return false;
		}
		return Input.GetButton(GetButtonNamePerPlatform(buttonName));
	}

	public static bool GetButtonDown(string buttonName, GameObject sender = null)
	{
		if (modals.Count > 0 && sender != modals[modals.Count - 1])
		{
			return false;
		}
		return Input.GetButtonDown(GetButtonNamePerPlatform(buttonName));
	}

	public static bool GetButtonUp(string buttonName, GameObject sender = null)
	{
		if (modals.Count > 0 && sender != modals[modals.Count - 1])
		{
			return false;
		}
		return Input.GetButtonUp(GetButtonNamePerPlatform(buttonName));
	}

	public static float GetAxis(string axisName, GameObject sender = null)
	{
		if (modals.Count > 0 && sender != modals[modals.Count - 1])
		{
			return 0;
		}
		return Input.GetAxis(axisName);
	}

	public static void RegisterModal(GameObject modal, bool register = true)
	{
		if (register)
		{
			// Registering the same object twice adds two entries and Remove drops only the first,
			// so each registration must be paired with one removal.
			modals.Add(modal);
		}
		else
		{
			modals.Remove(modal);
		}
	}
}
