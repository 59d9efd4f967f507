/*
 * In demo mode, activates, deactivates or moves a target once every listed collectible is
 * collected, optionally after a delay. With no collectibles listed it acts on enable. Outside demo
 * mode, Update disables the component.
 */
using UnityEngine;
using System.Collections;

public class DemoActivator : MonoBehaviour
{
	public bool activate = true;
	public Collectible[] neededCollectibles;
	public GameObject objectToActivate;

	public bool reposition;
	public Vector3 newPos;

	public float activationDelay;

	protected bool activated;

	void OnEnable()
	{
		if (objectToActivate == null)
		{
			objectToActivate = gameObject;
		}

		if (GameProgress.isDemo && neededCollectibles.Length <= 0) // if no collectibles are needed then this object activates when loaded only on demo mode
		{
			ActivateTarget();
		}
		else if (!reposition)
		{
			// Puts the target in the opposite of its final state until the condition is met.
			objectToActivate.SetActive(!activate);
		}

		if (neededCollectibles.Length <= 0)
		{
			activated = true;
		}
		else
		{
			activated = false;
			if (!reposition)
			{
				objectToActivate.SetActive(!activate);
			}
		}
	}

	void Update()
	{
		if (!GameProgress.isDemo)
		{
			enabled = false;
		}
		// Checks each frame until all collectibles are collected; activated then stays true, so
		// the action runs once.
		if (!activated && neededCollectibles.Length > 0)
		{
			activated = true;
			foreach (Collectible collectible in neededCollectibles)
			{
				activated &= collectible.collected;
				if (!activated)
				{
					break;
				}
			}
			if (activated)
			{
				ActivateTarget();
			}
		}
	}

	protected IEnumerator DelayedActivation()
	{
		// WaitForSeconds uses scaled time, so the delay stops while the game is paused.
		yield return new WaitForSeconds(activationDelay);
		DoActivation();
	}

	protected void ActivateTarget()
	{
		if (activationDelay > 0)
		{
			StartCoroutine(DelayedActivation());
		}
		else
		{
			DoActivation();
		}
	}

	protected void DoActivation()
	{
		if (!reposition)
		{
			objectToActivate.SetActive(activate);
		}
		else
		{
			// Reposition mode leaves the active state alone and only moves the target.
			objectToActivate.transform.localPosition = newPos;
		}
	}
}
