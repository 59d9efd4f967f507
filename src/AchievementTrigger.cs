using UnityEngine;

using JalroVio;

public class AchievementTrigger : MonoBehaviour
{
	public AchievementsManager.AchievementID id;

	public bool bulletCollision;

	/// <summary>
	/// A Player collider counts only while enabled. Bullets count only when bulletCollision is set.
	/// </summary>
	void OnTriggerEnter2D(Collider2D collision)
	{
		Debug.Log("Trigger entered: " + collision.tag);
		if ((collision.enabled && collision.CompareTag("Player")) || (bulletCollision && collision.gameObject.CompareTag("Bullet")))
		{
			AchievementsManager.Instance.UnlockAchievement(id);
		}
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		Debug.Log("Collision entered: " + collision.otherCollider.tag);
		// Tests otherCollider, which in a Collision2D is this object's own collider, not the one
		// that hit it.
		if ((collision.enabled && collision.otherCollider.CompareTag("Player")) || (bulletCollision && collision.otherCollider.CompareTag("Bullet")))
		{
			AchievementsManager.Instance.UnlockAchievement(id);
		}
	}
}
