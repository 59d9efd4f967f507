/*
 * An enemy Damager that, on death, stops every Moving component on its object, can flip its
 * sprite, and can slide by dieOffsetY over dieOffsetTime seconds; Respawn unflips the sprite. At
 * start it can also set the animator's AnimSpeed parameter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Scorpion : Damager
{
    public float dieOffsetY = 0;
    public float dieOffsetTime = 0;
    
    public bool flipOnDeath = false;

    public bool useCustomAnimSpeed = false;
    public float customAnimSpeed = 0.5f;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();

        if(useCustomAnimSpeed) GetComponent<Animator>().SetFloat("AnimSpeed", customAnimSpeed);
    }

    public override void Die() {
        base.Die();
        
        Moving[] movingComponents = GetComponents<Moving>();
        foreach(Moving moving in movingComponents){
            moving.isMoving = false;
        }

        if(flipOnDeath) GetComponent<SpriteRenderer>().flipY = true;

        // The slide is skipped when dieOffsetY is zero.
        if(dieOffsetY != 0)
            StartCoroutine(OffsetOnDeath());
    }

    public override void Respawn() {
        base.Respawn();
        
        if(flipOnDeath) GetComponent<SpriteRenderer>().flipY = false;
    }

    protected IEnumerator OffsetOnDeath() {
        Vector3 startPos = this.transform.localPosition;
        Vector3 endPos = startPos + new Vector3(0, dieOffsetY, 0);

        float currentTime = 0f;

        // The lerp fraction is clamped to 1, so the last step lands exactly on endPos; with
        // dieOffsetTime 0.5, the loop runs until more than 0.5 seconds have passed.
        while (currentTime <= dieOffsetTime) {
            yield return null;

            currentTime += Time.deltaTime;

            this.transform.localPosition = Vector3.Lerp(startPos, endPos, Mathf.Clamp01(currentTime / dieOffsetTime));
        }
    }
}
