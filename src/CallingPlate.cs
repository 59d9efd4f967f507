/*
 * A pressure plate that, when the player steps on it, calls a PlatformPressure platform toward one
 * end of its path and can carry the player by parenting them to the plate. Activation saves the
 * opposite pressure flag and forces it on, and deactivation restores it when the player leaves or
 * dies. The player is attached once grounded on the plate's collider and detached on exit or
 * death. Start must run before any collision because it caches the Animator and AudioSource that
 * activation uses.
 */
using UnityEngine;

public class CallingPlate : MonoBehaviour
{
    public PlatformPressure target;
    
    public bool callForward = true;
    public float callSpeed = 1f;
    public bool movePlayer = false;
    public bool activatePlatform = false;

    protected bool activated = false;
    protected Animator myAnim;
    protected AudioSource myAudio;
    protected bool previousOtherPressure;
    protected bool playerAttached = false;
    protected float originalTime;

    void Start()
    {
        myAnim = GetComponent<Animator>();
        myAudio = GetComponent<AudioSource>();

        originalTime = target.gameObject.GetComponent<Moving>().pathTime;
    }

    void OnCollisionEnter2D(Collision2D collision) {
        if (!activated && collision.enabled && collision.gameObject.CompareTag("Player"))
            ActivatePlate();
        
        // Entry falls through to the stay handler, so a player who is already grounded on landing
        // is attached on the same contact rather than a frame later.
        OnCollisionStay2D(collision);
    }

    void OnCollisionStay2D(Collision2D collision) {
        if (movePlayer && !playerAttached && collision.gameObject.CompareTag("Player")) {
            if (collision.gameObject.GetComponent<PlayerControl>().CheckGroundedOn(GetComponent<Collider2D>())) {
                // worldPositionStays is true, so the player keeps its world position and from then
                // on follows the plate's movement.
                collision.transform.SetParent(transform, true);
                playerAttached = true;
            }
        }
    }

    void OnCollisionExit2D(Collision2D collision) {
        if (activated && collision.gameObject.CompareTag("Player"))
            DeactivatePlate();

        if (movePlayer && playerAttached && collision.gameObject.CompareTag("Player")) {
            collision.transform.SetParent(null, true);
            playerAttached = false;
        }
    }

    protected void ActivatePlate() {
        activated = true;
        myAnim.SetBool("Pressed", true);
        myAudio.Play();

        if (callForward) {
            // With pressureForward false and pressureBackward true, the flags differ, so
            // PlatformPressure keeps the platform moving and, while its own top is not pressed,
            // steers it toward the path's end.
            target.pressureForward = false;
            target.gameObject.GetComponent<Moving>().moveTowardsEnd = true;
            // The opposite flag is saved before it is overwritten so that DeactivatePlate can
            // restore it; for example, a pressureBackward of false becomes true while pressed and
            // false again on release.
            previousOtherPressure = target.pressureBackward;
            target.pressureBackward = true;
        } else {
            target.pressureBackward = false;
            target.gameObject.GetComponent<Moving>().moveTowardsEnd = false;
            previousOtherPressure = target.pressureForward;
            target.pressureForward = true;
        }

        if (activatePlatform) target.gameObject.GetComponent<Moving>().enabled = true;

        // A callSpeed of exactly 1 means no override; any other value replaces the speed, and
        // DeactivatePlate sets it back to 1 rather than to the earlier speed.
        if (callSpeed != 1f) target.gameObject.GetComponent<Moving>().speed = callSpeed;
    }

    protected void DeactivatePlate() {
        activated = false;
        myAnim.SetBool("Pressed", false);

        if (callForward) {
            // On release the called direction's flag is set to true whatever it was before, and
            // the other flag gets its saved value back.
            target.pressureForward = true;
            target.pressureBackward = previousOtherPressure;
        } else {
            target.pressureBackward = true;
            target.pressureForward = previousOtherPressure;
        }

        if (activatePlatform) target.gameObject.GetComponent<Moving>().enabled = false;

        if (callSpeed != 1f) target.gameObject.GetComponent<Moving>().speed = 1f;
    }

    void Update()
    {
        // Player death detaches the player and releases the plate without waiting for a collision
        // exit.
        if (playerAttached && GameProgress.Instance.player.isDying) {
            GameProgress.Instance.player.transform.SetParent(null, true);
            playerAttached = false;

            if (activated) DeactivatePlate();
        }
    }
}
