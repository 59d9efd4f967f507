/*
 * A platform switches its collider and sprite on and off on a timer while isMoving is true, and it
 * flickers before turning off. Update starts the Flicker coroutine 4 × flickerTime before timeOn
 * runs out. The coroutine holds off further checks through isFlickering and then turns the
 * platform off. Respawn stops any flicker and restores the start state and the elapsed time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlatformOnOff : Respawnable {
    public bool startOn = true;
    public float flickerTime = 0.1f;
    public float timeOn;
    public float timeOff;
    public float startTime;
    public Sprite onSprite;
    public Sprite offSprite;
    protected bool isOn = true;
    protected float currentTime = 0;
    protected bool isFlickering = false;
    protected SpriteRenderer mySprite;
    protected Collider2D myCollider;

    protected override void Start()
    {
        myCollider = GetComponent<Collider2D>();
        mySprite = GetComponent<SpriteRenderer>();

        base.Start();
    }

    protected override void Update()
    {
        base.Update();
        if (isMoving) {
            currentTime += Time.deltaTime;
            if (!isFlickering) { 
                // With timeOn 2 and flickerTime 0.1, flickering starts at 1.6 seconds; in the off
                // phase the platform switches back on once timeOff has passed.
                if (currentTime >= (isOn ? timeOn - 4f * flickerTime : timeOff)) {
                    if (isOn) {
                        StartCoroutine(Flicker());
                    } else {
                        isOn = !isOn;
                        ChangeState();
                    }
                }
            }
        }
    }

    public override void Respawn(bool forceRespawn = false) {
        base.Respawn(forceRespawn);

        StopAllCoroutines();        
        isFlickering = false;
        isOn = startOn;
        ChangeState();
        // This is set after ChangeState because ChangeState resets currentTime to zero.
        currentTime = startTime;
    }

    protected void ChangeState() {
        currentTime = 0;
        myCollider.enabled = isOn;
        mySprite.sprite = isOn ? onSprite : offSprite;
    }

    protected IEnumerator Flicker(){
        isFlickering = true;

        for (int i = 0; i < 4; i++) {
            mySprite.sprite = (i % 2 == 1) ? onSprite : offSprite;
            // currentTime keeps counting in Update during the flicker, so the last wait covers
            // what is left of timeOn; starting at 1.6 with three waits of 0.1, the last wait is
            // about 0.1.
            yield return new WaitForSeconds(i < 3 ? flickerTime : (timeOn - currentTime));
        }

        isFlickering = false;
        isOn = false;
        ChangeState();
    }
}
