/*
 * A trigger zone that sends its own position to its Spider when a player who is not dying enters
 * it.
 */
using UnityEngine;

public class SpiderTarget : MonoBehaviour
{
    public Spider spider;

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.tag.Equals("Player") && !collision.GetComponent<Player>().isDying)
            spider.SetTarget(transform.position);
    }
}
