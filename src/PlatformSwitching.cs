/*
 * A platform toggles its collider and sprite on every player jump while isMoving is true, and
 * Respawn returns it to startOn. It subscribes to the static PlayerControl.OnPlayerJump event in
 * Start and unsubscribes in OnDestroy so that a destroyed platform is no longer called.
 */
using UnityEngine;

public class PlatformSwitching : Respawnable {
    public bool startOn = true;
    protected bool isOn = true;
    public Sprite onSprite;
    public Sprite offSprite;
    protected SpriteRenderer mySprite;
    protected Collider2D myCollider;

    protected override void Start()
    {
        myCollider = GetComponent<Collider2D>();
        mySprite = GetComponent<SpriteRenderer>();

        base.Start();

        PlayerControl.OnPlayerJump += OnPlayerJump;
    }

    protected void OnPlayerJump() {
        if (isMoving) {
            isOn = !isOn;
            ChangeState();
        }
    }

    public override void Respawn(bool forceRespawn = false) {
        base.Respawn(forceRespawn);

        isOn = startOn;
        ChangeState();
    }

    protected void ChangeState() {
        myCollider.enabled = isOn;
        mySprite.sprite = isOn ? onSprite : offSprite;
    }

    void OnDestroy() {
        PlayerControl.OnPlayerJump -= OnPlayerJump;
    }
}
