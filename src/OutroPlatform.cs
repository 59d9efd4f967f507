/*
 * Plays dust particles, a sound, controller vibration and screen shake while the player rides this
 * platform after landing on it from above. It stops them once the platform nears the end position
 * of its Moving component, or when the player leaves.
 */
using UnityEngine;

public class OutroPlatform : MonoBehaviour {

	public ParticleSystem[] dustEmitters;
	protected bool isPressed;
	protected Moving movingComponent;

	void Awake()
	{
		movingComponent = GetComponent<Moving>();
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		if(collision.enabled && collision.gameObject.CompareTag("Player"))
		{
			if(collision.contacts[0].normal.y == -1) //Only works if the colliding object comes from the top
			{
				isPressed = true;

				foreach(ParticleSystem emitter in dustEmitters)
				{
					emitter.Play ();
				}

                GetComponent<AudioSource>().Play();
			}
		}
	}

	void OnCollisionStay2D(Collision2D collision)
	{
		if(isPressed && collision.gameObject.CompareTag("Player"))
		{
			// Within 0.5 units of endPos on both axes the ride counts as finished; until then
			// vibration and shake repeat on every contact step.
			if(Mathf.Abs(movingComponent.endPos.x - transform.position.x) < 0.5f && Mathf.Abs(movingComponent.endPos.y - transform.position.y) < 0.5f)
			{
				StopEffect ();
			}
			else
			{
				VibrationManager.VibrateSuperLow (0.03f);
				CameraFollow.Shake (CameraFollow.ScreenShake.Vertical, 0.05f);
			}
		}
	}

	void OnCollisionExit2D(Collision2D collision)
	{
		if(isPressed && collision.gameObject.CompareTag("Player"))
		{
			StopEffect ();
		}
	}

	protected void StopEffect()
	{
		isPressed = false;

		foreach(ParticleSystem emitter in dustEmitters)
		{
			// StopEmitting lets particles already emitted finish instead of clearing them.
			emitter.Stop(true, ParticleSystemStopBehavior.StopEmitting);
		}

        GetComponent<AudioSource>().Stop();
    }
}
