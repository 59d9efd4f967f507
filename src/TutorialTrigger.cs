using UnityEngine;
using System.Collections;

/// <summary>
/// Shows a linked object, such as a hint, when the player enters. It can first blink it in, or
/// re-enable it.
/// </summary>
public class TutorialTrigger : MonoBehaviour
{
	/// <summary>
	/// The object that, when collided, will be displayed.
	/// </summary>
	public GameObject linkedObject;

	/// <summary>
	/// Whether to reset the object state if the player walks into this trigger.
	/// </summary>
	public bool reactivate;

	/// <summary>
	/// Whether to blink the linked object when the player walks into this area.
	/// </summary>
	public bool blink = true;

	/// <summary>
	/// How much time between each blink.
	/// </summary>
	public float blinkTime = 0.1f;

	/// <summary>
	/// How many times the linked object should blink.
	/// </summary>
	public int blinkCount = 4;

	/// <summary>
	/// How long to wait before blinking on screen
	/// </summary>
	public float blinkStartDelay;

	/*
	 * Shows the linked object to the player.
	 * @param collision the collision data. 
	 */
	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.CompareTag("Player") && linkedObject != null)
		{
			// A linked object with a Bullets component is brought back through Respawn, not by
			// simply activating it.
			if (reactivate && !linkedObject.activeSelf)
			{
				if (linkedObject.GetComponent<Bullets>() != null)
					linkedObject.GetComponent<Bullets>().Respawn();
				else
					linkedObject.SetActive(true);
			}


			// Blinking only starts when the object is still inactive. When reactivate has just
			// enabled it, no blink runs.
			if (blink && !linkedObject.activeSelf)
				StartCoroutine(Blink());
		}
	}


	/*
	 * Blinks the object on and off.
	 */
	protected IEnumerator Blink()
	{
		if (blinkStartDelay > 0)
			yield return new WaitForSeconds(blinkStartDelay);

		// Each blink is one on/off cycle of 2 * blinkTime. With the defaults, 4 blinks take 0.8
		// seconds, after which the object stays visible.
		for (int i = 0; i < blinkCount; i++)
		{
			linkedObject.SetActive(true);

			yield return new WaitForSeconds(blinkTime);

			linkedObject.SetActive(false);

			yield return new WaitForSeconds(blinkTime);
		}

		linkedObject.SetActive(true);
	}
}
