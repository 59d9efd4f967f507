/*
 * A wall launcher fires its arrow every fireInterval seconds after an initial fireDelay while
 * isMoving is true. Half a second before each shot, AnimateRepositionArrow resets the arrow and
 * slides it from x -1 back to -4 with its collider off. The shot sets arrow.isMoving, and for an
 * independent arrow it also starts the detach timer. Respawn stops the coroutine, resets the
 * timers and puts the arrow back in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WallArrow : Respawnable {
	public Arrow arrow;

	public float fireDelay;
	public float fireInterval = 4f;
	
	protected float currentTime;
	protected bool waitingDelay = true;
	protected bool repositionArrow = true;
	protected float repositionTime = 0.5f;

	protected override void Start() {
		base.Start();

		// An independent arrow gets a separate shoot transform, parented to the level and given
		// the launcher's rotation.
		if (arrow.independent) {
			arrow.shootTransform = new GameObject().transform;
			arrow.shootTransform.parent = myLevel.transform;
			arrow.shootTransform.rotation = transform.rotation;
		}
	}

	protected override void Update() {
		base.Update();
		if (isMoving) {
			currentTime += Time.deltaTime;
			if (waitingDelay) {
				waitingDelay = currentTime < fireDelay;
				// When the delay ends, currentTime jumps to fireInterval so the first shot fires
				// in the same frame; the reposition coroutine started just before it then skips
				// its slide and places the arrow directly at -4.
				currentTime = waitingDelay ? currentTime : fireInterval;
			}

			if (!waitingDelay) {
				if (repositionArrow && currentTime >= fireInterval - repositionTime) {
					StartCoroutine(AnimateRepositionArrow());					
					repositionArrow = false;
				}

				if (currentTime >= fireInterval) {
					arrow.isMoving = true;

					if (arrow.independent) {
						arrow.currentDetachTime = arrow.detachTime;
					}

					currentTime = 0;
					repositionArrow = true;
				}
			}
		}
	}

	protected IEnumerator AnimateRepositionArrow() {
		ResetArrow();
		arrow.gameObject.GetComponent<Collider2D>().enabled = false;
		arrow.isMoving = false;
		Vector3 newPos = new Vector3(-1, 0, 5);
		arrow.transform.localPosition = newPos;
		
		// With fireInterval 4, the slide runs from 3.5 to 3.65 seconds, and the arrow then waits
		// at x -4 until the shot.
		float endTime = fireInterval - repositionTime * 0.7f;
		float startTime = fireInterval - repositionTime;

		while (currentTime < endTime) {
			newPos.x = Mathf.Lerp(-1, -4, (currentTime - startTime) / (endTime - startTime));
			arrow.transform.localPosition = newPos;
			yield return null;
		}

		arrow.transform.localPosition = new Vector3(-4, 0, 5);
		arrow.gameObject.GetComponent<Collider2D>().enabled = true;
	}

	public override void Respawn(bool forceRespawn = false) {
		base.Respawn(forceRespawn);

		arrow.isMoving = false;
		waitingDelay = fireDelay > 0;
		repositionArrow = false;
		// With no delay, currentTime starts at fireInterval so the next Update fires, and
		// repositionArrow being false skips the pullback before that first shot.
		currentTime = waitingDelay ? 0 : fireInterval;
		StopAllCoroutines();
		ResetArrow();
	}

	protected void ResetArrow() {
		arrow.transform.localPosition = new Vector3(-4, 0, 5);
		arrow.gameObject.GetComponent<Collider2D>().enabled = true;
		arrow.gameObject.GetComponent<SpriteRenderer>().enabled = true;
		arrow.hit = false;

		if (arrow.independent) {
			// An independent arrow is reparented to the launcher and its detach timer is cleared.
			arrow.transform.parent = transform;
			arrow.currentDetachTime = 0;
		}
	}
}
