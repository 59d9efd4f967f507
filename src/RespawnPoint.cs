/*
 * A checkpoint that registers with its parent LevelScreen and switches itself off in Start, so it
 * only reacts after something turns it back on. When the player enters, it sets the player's
 * respawn position, deactivates the level's respawns and saves progress.
 */
using UnityEngine;

public class RespawnPoint : MonoBehaviour
{
    public GameObject respawnLocation;
    public LevelScreen myLevel;
	
	protected void Start ()
    {
		if(myLevel != null)
        {
            myLevel.RegisterRespawn(this);
        }

        gameObject.SetActive(false);
	}

    public void OnTriggerEnter2D(Collider2D collision)
    {
        // Collisions from disabled colliders are ignored.
        if(collision.enabled && collision.tag.Equals("Player"))
        {
            collision.GetComponent<Player>().SetRespawnPoint(respawnLocation.transform.position);
            // Assumes myLevel is set, which FindParentLevel does in the editor when a LevelScreen
            // is a parent.
            myLevel.ActivateRespawns(false);

            GameProgress.Instance.SaveProgress(false);
        }
    }

    private void OnValidate()
    {
        FindParentLevel();
    }
    private void Reset()
    {
        FindParentLevel();
    }
    protected void FindParentLevel()
    {
        myLevel = gameObject.GetComponentInParent<LevelScreen>();
    }
}
