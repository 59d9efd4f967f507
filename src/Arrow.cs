using UnityEngine;

/// <summary>
/// A WallArrow's arrow. While isMoving it flies along its local x axis and kills the player it
/// strikes; an independent arrow leaves the wall for shootTransform detachTime seconds after the
/// shot.
/// </summary>
public class Arrow : MonoBehaviour {
	public float speed = 120f;

	public bool isMoving;
	public bool hit;

	public bool independent;
	public float detachTime;
	public float currentDetachTime;
	public Transform shootTransform;

	void Update() {
		if (!isMoving)
			return;

		if (independent && transform.parent != shootTransform) {
			currentDetachTime -= Time.deltaTime;
			if (currentDetachTime <= 0)
				transform.SetParent(shootTransform, true);
		}

		transform.localPosition += new Vector3(speed * Time.deltaTime, 0f, 0f);
	}

	void OnTriggerEnter2D(Collider2D collision) {
		if (!isMoving || hit)
			return;

		if (collision.CompareTag("Player")) {
			Player player = collision.GetComponent<Player>();
			if (!player.isDying)
				player.Die(Damager.DirectionFrom(transform.position - collision.transform.position));
		}
		// Other triggers are flown through; anything solid stops the arrow.
		else if (collision.isTrigger)
			return;

		// Hidden until WallArrow resets it for the next shot.
		hit = true;
		isMoving = false;
		GetComponent<Collider2D>().enabled = false;
		GetComponent<SpriteRenderer>().enabled = false;
	}
}
