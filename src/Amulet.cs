/*
 * Handles an amulet pickup. At start it registers with GameProgress, puts its linked container in
 * the opposite state from activateContainer and runs a shine loop. On collection it flips the
 * container, records the amulet, refreshes level icons and, for boss amulets, shows two delayed
 * messages. Save writes the id and then the collected flag. Load restores the flag and reapplies
 * the collected visuals.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class Amulet : Collectible
{

    public int amuletId = -1;
    public GameObject linkedContainer;
    public bool activateContainer = true;
    public Animator[] shines;
    public float shineMinTime = 0.5f;
    public float shineMaxTime = 3f;
    public LevelScreen linkedLevel;
    public LevelScreen extraLinkedLevel;
    public GameObject collectedDisplay;
    public GameObject effectDisplay;
    public float collectedMessageDelay = 3f;
    public float effectMessageDelay = 2f;
    public Renderer myRenderer;
    public GameProgress.GameMode amuletType;
    public bool setRespawn = true;
    protected GameObject messagesContainer;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        if (linkedContainer != null)
        {
            // The container starts in the opposite state from the one collecting gives it, so with
            // activateContainer true it stays hidden until the amulet is taken.
            linkedContainer.SetActive(!activateContainer);
        }
        GameProgress.Instance.RegisterAmulet(this);
        StartCoroutine(UpdateShines());
        // is amulet at a boss?
        if (collectedDisplay != null)
        {
            // Hide deactivates the amulet's own GameObject, so the displays and the AmuletMessages
            // coroutine go on a separate sibling object that stays active after the amulet
            // disappears.
            messagesContainer = new GameObject("MessagesContainer", typeof(AmuletMessages));
            messagesContainer.transform.parent = transform.parent;
            collectedDisplay.transform.parent = messagesContainer.transform;
            effectDisplay.transform.parent = messagesContainer.transform;
            collectedDisplay.SetActive(false);
            effectDisplay.SetActive(false);
            messagesContainer.GetComponent<AmuletMessages>().parentAmulet = this;
        }
    }

    public override void DoCollect(Player player, bool save = true)
    {
        base.DoCollect(player, true);
        if (linkedContainer != null)
        {
            linkedContainer.SetActive(activateContainer);
        }
        // With setRespawn the pickup goes through the player's CollectAmulet; otherwise progress
        // is recorded directly.
        if (setRespawn) {
            player.CollectAmulet(this);
        } else {
			GameProgress.Instance.CollectAmulet(this, true);
		}
        UpdateIcons();
        if (linkedLevel != null)
        {
            linkedLevel.UpdateGUIIcons(false);
        }
        if (extraLinkedLevel != null)
        {
            extraLinkedLevel.UpdateGUIIcons(false);
        }
        if (collectedDisplay != null)
        {
            messagesContainer.GetComponent<AmuletMessages>().ShowMessages();
        }
        StartCoroutine(DoVibrate());
    }

    protected IEnumerator DoVibrate() {
        // The vibration is deferred by one frame after collection.
        yield return null;
		VibrationManager.Vibrate(true, 0.05f);
	}

    public void Save(BinaryWriter writer)
    {
        writer.Write(amuletId);
        writer.Write(collected);
    }

    public void Load(BinaryReader reader)
    {
        // The flag is read even when the no-load-on-reset mode discards it, so the reader stays
        // positioned for the next record. Load reads only the flag, not the id that Save writes
        // first.
        if ((int)amuletType != GameProgress.noLoadOnReset)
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
            if (linkedContainer != null)
            {
                linkedContainer.SetActive(activateContainer);
            }
            foreach (Animator shine in shines)
            {
                shine.gameObject.SetActive(false);
            }
            GameProgress.Instance.CollectAmulet(this, false);
        }
        else if (linkedContainer != null)
        {
            linkedContainer.SetActive(!activateContainer);
        }
        if (collectedDisplay != null)
        {
            collectedDisplay.SetActive(collected);
            effectDisplay.SetActive(collected);
        }
    }

    protected IEnumerator UpdateShines()
    {
        int index = 0;
        while (!collected)
        {
            // choose random animator
            index = (index + Random.Range(1, shines.Length)) % shines.Length;
            // do shine
            if (myRenderer.isVisible)
            {
                shines[index].SetTrigger("Shine");
            }
            // wait between minTime and maxTime
            yield return new WaitForSeconds(Random.Range(shineMinTime, shineMaxTime));
        }
        // if collected, deactivate objects
        foreach (Animator shine in shines)
        {
            shine.gameObject.SetActive(false);
        }
    }
}
