/*
 * Unlocks achievement id when an enabled Player collider touches this object, by trigger or by
 * collision. With bulletCollision set, a Bullet does the same.
 */
using UnityEngine;

using JalroVio;

public class AchievementTrigger : MonoBehaviour
{
	public AchievementsManager.AchievementID id;

	public bool bulletCollision;

	void OnTriggerEnter2D(Collider2D collision)
	{
		// Every entry is logged, whether it matches or not.
		Debug.Log("Trigger entered: " + collision.tag);
		if ((collision.enabled && collision.CompareTag("Player")) || (bulletCollision && collision.gameObject.CompareTag("Bullet")))
		{
			AchievementsManager.Instance.UnlockAchievement(id);
		}
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		Debug.Log("Collision entered: " + collision.collider.tag);
		if ((collision.enabled && collision.collider.CompareTag("Player")) || (bulletCollision && collision.collider.CompareTag("Bullet")))
		{
			AchievementsManager.Instance.UnlockAchievement(id);
		}
	}
}
