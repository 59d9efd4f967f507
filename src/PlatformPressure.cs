/*
 * Each physics step decides whether the Moving component runs, and in which direction, from
 * whether the player stands on top and from the two pressure flags. When the flags differ the
 * platform keeps moving, heading by pressureForward while pressed and by pressureBackward
 * otherwise. When both flags are true it moves only while pressed, and when both are false it
 * keeps moving in its current direction. CallingPlate changes these flags at runtime.
 */
using UnityEngine;

[RequireComponent(typeof(Moving))]
public class PlatformPressure : Respawnable {
	public bool pressureForward = true;	//makes the platform move towards its pathTime's end when pressed
	public bool pressureBackward = true;	//makes the platform move towards its pathTime's beginning when pressed
	public bool exclusiveSelfCollider = false;

	protected Moving movingComponent;
	protected bool isPressed;
    protected Collider2D myCollider;

    protected override void Start()
    {
		base.Start();

        movingComponent = gameObject.GetComponent<Moving>();
        myCollider = GetComponent<Collider2D>();
    }

    void OnCollisionEnter2D(Collision2D collision) {
		if (!isPressed && collision.enabled && collision.gameObject.CompareTag("Player") && collision.contacts.Length > 0) {
			if (collision.contacts[0].normal.y == -1f) {
                // With exclusiveSelfCollider set, only contacts on the collider cached in Start
                // count.
                if (!exclusiveSelfCollider || collision.otherCollider == myCollider)
				    isPressed = true;
			}
		} 
	}

	void OnCollisionExit2D(Collision2D collision) {
		if (isPressed && collision.gameObject.CompareTag("Player")) {
            if (!exclusiveSelfCollider || collision.otherCollider == myCollider)
			    isPressed = false;
		}
	}

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (isMoving) {
			// A dying player releases the press even without a collision exit.
			isPressed &= !GameProgress.Instance.player.isDying;

			if (pressureBackward != pressureForward) {
				movingComponent.isMoving = true;

				if (!isPressed) {
					movingComponent.moveTowardsEnd = pressureBackward;
				} else {
					movingComponent.moveTowardsEnd = pressureForward;
				}
			} else {
				if (pressureForward) {
					movingComponent.isMoving = isPressed;
				} else 
					movingComponent.isMoving = true;
			}
		} else 
			movingComponent.isMoving = false;
    }
}
