/*
 * Sends the player to teleportTarget when the player enters this trigger, falling back to the
 * linked teleporter when no target is set. DoTeleport plays an entry effect and sound, waits 0.3
 * seconds, then moves the player by respawning at the target. The linked teleporter's
 * incomingPlayer flag is set first, so its trigger ignores the arriving player once and then
 * clears the flag.
 */
using System.Collections;
using JalroVio;
using UnityEngine;

public class Teleporter : MonoBehaviour
{
    public Transform teleportTarget;

    public Teleporter linkedTeleporter;

    public AudioClip teleportInSound;
    public AudioClip teleportOutSound;

    public GameObject shineEffect;
    public Vector3 effectPosition;

    [System.NonSerialized] public bool incomingPlayer;
    protected AudioSource myAudio;
    
    private void Start()
    {
        myAudio = GetComponent<AudioSource>();

        if (teleportTarget == null && linkedTeleporter != null)
            teleportTarget = linkedTeleporter.transform;
    }
    
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag.Equals("Player"))
        {
            if (!incomingPlayer)
                StartCoroutine(DoTeleport());

            incomingPlayer = false;
        }
    }

    protected IEnumerator DoTeleport()
    {
        Player player = GameProgress.Instance.player;
        
        StartCoroutine(DoVibrate());
        myAudio.PlayOneShot(teleportInSound);
        player.ChangeTeleportState(true);

        GameObject effect = Instantiate(shineEffect, player.transform.position, Quaternion.identity, transform);
        // The effect was created at the player's world position. The sign of its local x therefore
        // puts it on the player's side of the teleporter, at the configured distance.
        effect.transform.localPosition = new Vector3(Mathf.Sign(effect.transform.localPosition.x) * effectPosition.x, effectPosition.y, effectPosition.z);
        effect.GetComponent<Animator>().SetFloat("AnimSpeed", 1f);

        yield return new WaitForSeconds(0.3f);

        StartCoroutine(DoVibrate());
        myAudio.PlayOneShot(teleportOutSound);
        if (linkedTeleporter != null)
            linkedTeleporter.incomingPlayer = true;

        // The respawn point is swapped only for this Respawn call and restored afterwards, so
        // later respawns use the earlier point.
        Vector3 originalRespawnPoint = player.respawnPoint;

        player.SetRespawnPoint(teleportTarget.position);
        player.ChangeTeleportState(false);
        player.Respawn();

        player.respawnPoint = originalRespawnPoint;

        // Teleports count for Morpheus; 50 or more unlocks the achievement.
        GameProgress.Instance.currentTeleports[(int)GameProgress.GameMode.Morpheus]++;
        if (GameProgress.Instance.currentTeleports[(int)GameProgress.GameMode.Morpheus] >= 50)
            AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.ItsMagic);

        Destroy(effect);
    }

    protected IEnumerator DoVibrate()
    {
        yield return null;
        VibrationManager.Vibrate(true);
    }
}
