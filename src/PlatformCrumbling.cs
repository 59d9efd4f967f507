/*
 * A platform crumbles when the player lands on it, plays a fading crumble sound with a short
 * vibration, and, if respawnTime is positive, rebuilds itself after that many seconds. Any
 * Respawn, whether from the timer or from outside, cancels a pending auto-respawn and resets the
 * animator triggers so the platform can crumble again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlatformCrumbling : Respawnable {
    protected Animator anim;
    protected bool isCrumbling;

    public float respawnTime = -1f;

    protected Coroutine lastAutoRespawn;

    protected override void Start() {
        anim = gameObject.GetComponent<Animator>();
        isCrumbling = false;

        base.Start();
    }

    void OnCollisionEnter2D(Collision2D collision) {
        if (!isCrumbling && collision.enabled && collision.gameObject.CompareTag("Player")) {
            // Only a contact whose normal has a y of exactly -1 starts crumbling, so sloped or
            // side contacts are ignored.
            if (collision.contacts[0].normal.y == -1f) {
                isCrumbling = true;
                anim.SetTrigger("Crumble");
                StartCoroutine(PlaySound());

                // A respawnTime of zero or less, such as the default -1, leaves the platform
                // crumbled until Respawn is called from outside.
                if (respawnTime > 0f) {
                    lastAutoRespawn = StartCoroutine(AutoRespawn());
                }
            }
        }
    }

    protected IEnumerator DoVibrate() {
        yield return new WaitForSeconds(0.05f);
        VibrationManager.Vibrate(true, 0.02f);
    }

    protected IEnumerator PlaySound(){
        yield return new WaitForSeconds(0.15f);

        AudioSource audio = GetComponent<AudioSource>();
        audio.volume = 0.4f;
        audio.Play();

        StartCoroutine(DoVibrate());

        // The volume fades from 0.4 at 0.5 per second, so the sound dies out after about 0.8
        // seconds.
        while(audio.volume > 0f){
            yield return null;
            audio.volume -= Time.deltaTime * 0.5f;
        }
    }

    protected IEnumerator AutoRespawn(){
        yield return new WaitForSeconds(respawnTime);
        Respawn();
    }

    public override void Respawn(bool forceRespawn = false) {
        base.Respawn(forceRespawn);

        // Stopping the pending timer keeps an earlier crumble from respawning the platform a
        // second time after an outside respawn.
        if (lastAutoRespawn != null) {
            StopCoroutine(lastAutoRespawn);
            lastAutoRespawn = null;
        }

        isCrumbling = false;
        // Both triggers are cleared before Respawn is set, so a queued Crumble cannot fire after
        // the reset.
        anim.ResetTrigger("Crumble");
        anim.ResetTrigger("Respawn");
        anim.SetTrigger("Respawn");
    }
}
