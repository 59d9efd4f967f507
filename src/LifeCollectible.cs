/*
 * A life pickup that only stays in play when limited lives are on. At game start with limited
 * lives off, it removes itself from its level's collectibles and its linked level's extra
 * collectibles and deactivates. Collection records it through the player and refreshes icons on
 * both levels. Respawn restores it, and Save and Load persist its id and flag. In the editor it
 * picks the smallest free id unless lockedId is set.
 */
using UnityEngine;
using System.IO;

public class LifeCollectible : Collectible
{

    public bool lockedId;
    public int lifeCollectibleId = -1;
    public GameProgress.GameMode lifeCollectibleType = GameProgress.GameMode.Morpheus;
    public int currentLivesIncrease;
    public float maxLivesIncrease;
    public Transform respawnPoint;
    public LevelScreen linkedLevel;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        GameProgress.Instance.RegisterLifeCollectible(this);
        GameProgress.OnGameStart += OnGameStart;
    }

    protected void OnGameStart()
    {
        if (!GameProgress.Instance.limitedLivesActive)
        {
            if (myLevel != null)
            {
                // Removing it from both lists stops the level icons from counting a pickup that
                // can't be collected in this mode.
                myLevel.collectibles.Remove(this);
                myLevel.UpdateGUIIcons(false);
            }
            if (linkedLevel != null)
            {
                if (linkedLevel.extraCollectibles.Length == 1)
                {
                    linkedLevel.extraCollectibles = new Collectible[0];
                }
                else
                {
                    // Copies every entry except this one into an array one shorter, shifting later
                    // entries back by one: [A, this, B] becomes [A, B].
                    Collectible[] newCollectibles = new Collectible[linkedLevel.extraCollectibles.Length - 1];
                    int decrement = 0;
                    for (int i = 0; i < linkedLevel.extraCollectibles.Length; i++)
                    {
                        if (linkedLevel.extraCollectibles[i] == this)
                        {
                            decrement = 1;
                        }
                        else
                        {
                            newCollectibles[i - decrement] = linkedLevel.extraCollectibles[i];
                        }
                    }
                    linkedLevel.extraCollectibles = newCollectibles;
                }
                linkedLevel.UpdateGUIIcons(false);
            }
            gameObject.SetActive(false);
        }
    }


    // this method is called in order to update data on the collectible in the editor during development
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
    private void GenerateId()
    {
        if (lockedId)
        {
            return;
        }
        // Cleared first so this object's own id doesn't count as taken. The loop then chooses the
        // lowest id no LifeCollectible in the scene uses.
        lifeCollectibleId = -1;
        LifeCollectible[] lifeCollectibles = FindObjectsOfType<LifeCollectible>();
        int tryId = 0;
        while (lifeCollectibleId == -1)
        {
            bool accepted = true;
            foreach (LifeCollectible lifeCollectible in lifeCollectibles)
            {
                if (tryId == lifeCollectible.lifeCollectibleId)
                {
                    accepted = false;
                    break;
                }
            }
            if (accepted)
            {
                lifeCollectibleId = tryId;
                break;
            }
            tryId++;
        }
    }

    public override void DoCollect(Player player, bool save = true)
    {
        base.DoCollect(player);
        player.CollectLifeCollectible(this, save);
		UpdateIcons();
        if (linkedLevel != null)
        {
            linkedLevel.UpdateGUIIcons(false);
        }
    }

	/// <summary>
	/// Actions when respawning the item
	/// </summary>
	public void Respawn()
	{
		anim.SetBool("Collected", false);
		anim.SetBool("CollectedOnLoad", false);
		anim.SetTrigger("Respawn");
		// The collected flag is cleared along with the animator bools, so a later Save writes it
		// as uncollected.
		collected = false;
		gameObject.SetActive(true);
		GetComponent<Collider2D>().enabled = true;
	}

    public void Save(BinaryWriter writer)
    {
        writer.Write(lifeCollectibleId);
        writer.Write(collected);
    }

    public void Load(BinaryReader reader)
    {
        // The flag is read even when discarded, keeping the reader aligned for the following
        // records.
        if ((int)lifeCollectibleType != GameProgress.noLoadOnReset)
        {
            collected = reader.ReadBoolean();
        }
        else
        {
            reader.ReadBoolean();
        }
        if (collected)
        {
			Hide();
            GameProgress.Instance.CollectLifeCollectible(this, false);
			UpdateIcons();
            if (linkedLevel != null)
            {
                linkedLevel.UpdateGUIIcons(false);
            }
        }
    }

	protected void OnDestroy() {
		// OnGameStart is a static event, so the handler is removed to keep a destroyed pickup from
		// being called.
		GameProgress.OnGameStart -= OnGameStart;
	}

}
