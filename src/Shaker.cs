/*
 * When a collider tagged Enemy enters its trigger, it shakes the camera, can queue a controller
 * vibration, and plays the end of its AudioSource clip.
 */
using System.Collections;
using UnityEngine;

public class Shaker : MonoBehaviour
{
	protected AudioSource myAudio;

	public CameraFollow.ScreenShake shakeDirection = CameraFollow.ScreenShake.Vertical;

	public float shakeTime = 0.2f;

	public bool vibrate = true;

	public float vibrateTime = 0.1f;

	public float audioTime = 0.15f;

	private void Awake()
	{
		myAudio = GetComponent<AudioSource>();
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.CompareTag("Enemy"))
		{
			CameraFollow.Shake(shakeDirection, shakeTime);
			if (vibrate)
			{
				StartCoroutine(DoVibrate());
			}
			// Seeks so only the last audioTime seconds play: a 1 s clip with audioTime 0.15 starts
			// at 0.85 s.
			myAudio.time = myAudio.clip.length - audioTime;
			myAudio.Play();
		}
	}

	protected IEnumerator DoVibrate()
	{
		// WaitForSeconds follows Time.timeScale, so this delay stretches when time is slowed.
		yield return new WaitForSeconds(0.1f);
		VibrationManager.Vibrate(true, vibrateTime);
	}
}
