/*
 * When an enabled collider tagged Player enters this trigger, fades out the forced song if one is
 * playing.
 */
using UnityEngine;

public class ForcedSongDeactivate : MonoBehaviour
{
	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.CompareTag("Player"))
		{
			if (collision.enabled && MusicManager.Instance.IsPlayingForcedSong())
			{
				MusicManager.Instance.ForceFadeOutSong();
			}
		}
	}
}
