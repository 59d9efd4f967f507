/*
 * When the player enters, shows how many of the four orb shards are collected. With fewer than
 * four it blinks for blinkTime and then hides and re-arms. With all four it plays completeSound,
 * waits completeTime, disables its collider and starts the outro. The animating flag blocks
 * re-triggering while a sequence runs, and it is never cleared on the complete path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrbOfLife : MonoBehaviour
{
    public Animator myAnim;
    public Outro myOutro;
    public SpriteRenderer[] shards;
    public Sprite shardEmpty;
    public Sprite shardFull;
    public AudioClip completeSound;

    protected bool animating;
    public float blinkTime = 2;
    public float completeTime = 3;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(!animating && collision.tag.Equals("Player"))
        {
            animating = true;
            myAnim.gameObject.SetActive(true);

            // Needs at least four entries in shards. With 2 collected, shards 0 and 1 show full
            // and 2 and 3 show empty.
            for(int i = 0; i < 4; ++i)
            {
                shards[i].sprite = (i < GameProgress.Instance.orbShardsCollected) ? shardFull : shardEmpty;
            }

            if(GameProgress.Instance.orbShardsCollected < 4)
            {
                myAnim.SetBool("Complete", false);
                StartCoroutine(BlinkIncomplete());
            }
            else
            {
                myAnim.SetBool("Complete", true);
                StartCoroutine(ShowCompleteAndOutro());
            }
        }
    }

    protected IEnumerator BlinkIncomplete()
    {
        yield return new WaitForSeconds(blinkTime);
        animating = false;
        myAnim.gameObject.SetActive(false);
    }
    protected IEnumerator ShowCompleteAndOutro()
    {
        GetComponent<AudioSource>().PlayOneShot(completeSound);
        yield return new WaitForSeconds(completeTime);
        // Disabling the collider stops any further trigger after the outro has begun.
        GetComponent<BoxCollider2D>().enabled = false;
        myOutro.gameObject.SetActive(true);
        myOutro.DoOutro();
    }
}
