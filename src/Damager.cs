using UnityEngine;

/// <summary>
/// Base for enemies and hazards: kills the player on touch until it is shot dead, and comes back
/// when the player leaves its LevelScreen.
/// </summary>
public class Damager : MonoBehaviour
{
    public LevelScreen myLevel;

    public bool isDead = false;

    protected Animator anim;

    protected virtual void Start()
    {
        anim = GetComponent<Animator>();

        if (myLevel != null)
        {
            myLevel.RegisterEnemy(this);
        }
        else
        {
            Debug.LogWarning("Missing parent level screen for damager: " + gameObject.name);
        }
    }

    protected virtual void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
            HurtPlayer(collision.GetComponent<Player>(), transform.position - collision.transform.position);
    }

    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        // The contact normal points from the player toward this object.
        if (collision.gameObject.CompareTag("Player"))
            HurtPlayer(collision.gameObject.GetComponent<Player>(), collision.contacts.Length > 0 ? (Vector3)collision.contacts[0].normal : transform.position - collision.transform.position);
    }

    protected void HurtPlayer(Player player, Vector3 towardsDamager)
    {
        if (isDead || player.isDying)
            return;

        player.Die(DirectionFrom(towardsDamager));
    }

    /// <summary>
    /// The side the hit came from, on the larger axis of the offset from the player to the hitter:
    /// a hitter to the player's left gives Left, one below gives Down.
    /// </summary>
    public static Player.DeathDirection DirectionFrom(Vector3 towardsHitter)
    {
        if (Mathf.Abs(towardsHitter.x) > Mathf.Abs(towardsHitter.y))
            return towardsHitter.x < 0 ? Player.DeathDirection.Left : Player.DeathDirection.Right;

        return towardsHitter.y < 0 ? Player.DeathDirection.Down : Player.DeathDirection.Up;
    }

    /// <summary>
    /// Shot by a bullet: counted as a kill and harmless until it respawns.
    /// </summary>
    public virtual void Die()
    {
        if (isDead)
            return;

        isDead = true;
        GetComponent<Collider2D>().enabled = false;

        if (anim != null)
            anim.SetBool("Dead", true);

        GameProgress.Instance.KillEnemy();
    }

    public virtual void Respawn()
    {
        isDead = false;
        GetComponent<Collider2D>().enabled = true;

        if (anim != null)
            anim.SetBool("Dead", false);
    }
}
