/*
 * A projectile that destroys itself timeToLive seconds after Start unless a trigger hit comes
 * first. An enemy hit kills the enemy and a destructible hit breaks the object, and both end the
 * flight. Respawn points and shakers are passed through, and any other collider also ends the
 * flight.
 */
using System.Collections;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public GameObject impactPrefab;

    public Player player;

    public float timeToLive = 10.0f;

    protected AudioSource audioSrc;
    public float impactLife = 0.25f;

    private void Start()
    {
        StartCoroutine (AutoDestroy ());
        audioSrc = GetComponent<AudioSource>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag.Equals("Enemy"))
            collision.GetComponent<Damager>().Die();
        else if (collision.tag.Equals("Destructible"))
            collision.GetComponent<Destructible>().Break();
        else if (collision.GetComponent<RespawnPoint>() != null || collision.GetComponent<Shaker>() != null)
            return;

        // Cancels AutoDestroy so the object lives until the impact sound has finished.
        StopAllCoroutines();

        GetComponent<Renderer>().enabled = false;
        GetComponent<Collider2D>().enabled = false;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;

        Destroy(gameObject, audioSrc.clip.length + 0.1f);
        audioSrc.Play();

        // The effect is parented to the bullet, so it goes no later than the bullet itself.
        GameObject impact = Instantiate(impactPrefab, transform);
        Destroy(impact, impactLife);
    }

    protected IEnumerator AutoDestroy ()
    {
        yield return new WaitForSeconds (timeToLive);
        Destroy (gameObject);
    }
}
