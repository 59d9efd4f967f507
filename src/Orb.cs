/*
 * A collectible orb that registers with GameProgress and persists its id, its collected flag and
 * its placed flag. On load, a collected orb is hidden and handed back either to GameProgress, if
 * it was placed in a socket, or to the player, if it was still being carried. Editor callbacks
 * give each unlocked orb the smallest id not used by another orb in the scene.
 */
using System.IO;
using UnityEngine;

public class Orb : Collectible
{
    public bool lockedId;
    public int orbId = -1;
    public GameProgress.GameMode orbType = GameProgress.GameMode.Neo;
    public bool placed;

    protected override void Start()
    {
        base.Start();

        GameProgress.Instance.RegisterOrb(this);
    }

    private void OnValidate()
    {
        FindParentLevel();

        GenerateId();
    }
    private void Reset()
    {
        FindParentLevel();

        GenerateId();
    }
    /// <summary>
    /// Resets the id to -1 first so the orb's old id does not block itself, then tries ids from 0
    /// upward. For example, if other orbs hold 0, 1 and 3, the result is 2.
    /// </summary>
    private void GenerateId()
    {
        if(lockedId)
        {
            return;
        }

        orbId = -1;
        
        Orb[] orbs = GameObject.FindObjectsOfType<Orb>();
        int currentId = 0;
        while(orbId == -1)
        {
            bool available = true;

            foreach(Orb currentOrb in orbs)
            {
                if(currentId == currentOrb.orbId)
                {
                    available = false;
                    break;
                }
            }

            if(available)
            {
                orbId = currentId;
                break;
            }

            currentId += 1;
        }
    }

    public override void DoCollect(Player player, bool save = true)
    {
        base.DoCollect(player);

        player.CollectOrb(this, save);

        UpdateIcons();
    }

    public void Respawn()
    {
        anim.SetBool("Collected", false);
        anim.SetBool("CollectedOnLoad", false);
        anim.SetTrigger("Respawn");

        collected = false;

        gameObject.SetActive(true);
        GetComponent<Collider2D>().enabled = true;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(orbId);
        writer.Write(collected);
        writer.Write(placed);
    }
    /// <summary>
    /// Reads only the two booleans; the leading id that Save writes is not read here.
    /// </summary>
    public void Load(BinaryReader reader)
    {
        if((int)orbType != GameProgress.noLoadOnReset)
        {
            collected = reader.ReadBoolean();
            placed = reader.ReadBoolean();
        }
        else
        {
            // When this mode matches noLoadOnReset, the values are read and discarded, so the
            // stream stays aligned for the next record.
            reader.ReadBoolean();
            reader.ReadBoolean();
        }

        if(collected)
        {
            Hide();

            // The collect calls pass false and, like the DoCollect save flag, are not given a true
            // value while restoring.
            if(placed)
            {
                GameProgress.Instance.CollectOrb(this, false);
            }
            else
            {
                GameProgress.Instance.player.CollectOrb(this, false);
            }

            UpdateIcons();
        }
    }
}
