/*
 * Shows the parent amulet's collected display and then its effect display, each after its own
 * delay read from the amulet, from a coroutine on this separate object.
 */
using UnityEngine;
using System.Collections;

public class AmuletMessages : MonoBehaviour {
	
	public Amulet parentAmulet;
	
	public void ShowMessages() {
		StartCoroutine(ShowMessagesWithDelays());
	}
	
	protected IEnumerator ShowMessagesWithDelays() {
		yield return new WaitForSeconds(parentAmulet.collectedMessageDelay);
		parentAmulet.collectedDisplay.SetActive(true);
		yield return new WaitForSeconds(parentAmulet.effectMessageDelay);
		parentAmulet.effectDisplay.SetActive(true);
	}
}
