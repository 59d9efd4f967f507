/*
 * Tracks how long the player stays inside this trigger and unlocks achievement id once that
 * reaches timeToSurvive with none of the doNotKill damagers dead. Base Respawnable handles
 * respawning, and Respawn also restarts the timer.
 */
using UnityEngine;

using JalroVio;

public class AchievementTimer : Respawnable
{
	public AchievementsManager.AchievementID id;

	public float timeToSurvive = 20;

	protected float currentTime;

	public Damager[] doNotKill;

	protected bool noKills = true;

	protected bool insideTrigger;

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.enabled && collision.CompareTag("Player"))
		{
			currentTime = 0;

			insideTrigger = true;
		}
	}

	void OnTriggerExit2D(Collider2D collision)
	{
		if (collision.CompareTag("Player"))
		{
			currentTime = 0;

			insideTrigger = false;
		}
	}

	protected override void Update()
	{
		//Update respawning
		base.Update();

		// Does nothing unless isMoving is set. Once the achievement is already unlocked,
		// insideTrigger is cleared so timing stays idle until the player enters again.
		if (!isMoving || (insideTrigger && AchievementsManager.Instance.IsAchievementUnlocked(id)))
		{
			if (isMoving)
				insideTrigger = false;

			return;
		}

		if (insideTrigger)
		{
			//Do not increment timer if player is dying
			if (GameProgress.Instance.player.isDying)
			{
				// Dying wipes all progress, so the stay must be unbroken.
				currentTime = 0;
				return;
			}

			// Caps at timeToSurvive: with 20 and 19.99 + 0.02, the result is 20.
			currentTime = Mathf.Clamp(currentTime + Time.deltaTime, 0, timeToSurvive);

			if (currentTime >= timeToSurvive)
			{
				noKills = true;

				// An empty array leaves noKills true.
				foreach (Damager d in doNotKill)
				{
					if (d.isDead)
					{
						noKills = false;
						break;
					}
				}

				if (noKills)
					AchievementsManager.Instance.UnlockAchievement(id);
				else
					currentTime = 0;
			}
		}
	}

	public override void Respawn(bool forceRespawn = false)
	{
		base.Respawn(forceRespawn);

		currentTime = 0;
	}
}
