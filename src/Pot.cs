/*
 * A breakable pot that decides at Start whether it holds a coin. It does this by matching the
 * randomize seed of the coin's game mode against seedsForCoin, and then registers with
 * GameProgress. A bullet breaks it through DoCollect, forces the animator to keep animating for
 * two seconds and triggers a short vibration. Save and Load persist its id and collected flag. A
 * pot loaded as collected jumps straight to its collected animation and re-credits its coin.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Pot : Container
{
    public int potId;
    public bool lockedId;

    public bool holdsCoin;
    public GameObject coinPrefab;
    public AudioClip showCoinSound;
    public int[] seedsForCoin;

	protected override void Start()
    {
        base.Start();

        // Whether the pot holds a coin comes only from the seed check below, and any value set in
        // the inspector is overwritten.
        holdsCoin = false;

        // The Original seed is the default; the coin prefab's mode picks the Neo or Morpheus seed
        // instead. For example, a Neo coin with a Neo seed of 3 and seedsForCoin {1, 3} holds the
        // coin.
        int gameSeed = GameProgress.randomizeSeedOriginal;
        GameProgress.GameMode coinType = coinPrefab.GetComponent<Coin>().coinType;
        if(coinType == GameProgress.GameMode.Neo)
        {
            gameSeed = GameProgress.randomizeSeedNeo;
        }
        else if(coinType == GameProgress.GameMode.Morpheus)
        {
            gameSeed = GameProgress.randomizeSeedMorpheus;
        }
        foreach(int seedCheck in seedsForCoin)
        {
            if(seedCheck == gameSeed)
            {
                holdsCoin = true;
                break;
            }
        }

        if(holdsCoin)
        {
            // Only a coin pot replaces contentPrefab; otherwise the content set up by the base
            // class is kept.
            contentPrefab = coinPrefab;
        }

        GameProgress.Instance.RegisterPot(this);
    }
    protected override void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag.Equals("Bullet"))
        {
            // Switching to AlwaysAnimate lets the break animation play even where the animator
            // would be culled. ResetCullingMode switches back after 2 seconds.
            anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            StartCoroutine(ResetCullingMode());
            StartCoroutine(DoVibrate());

            // The colliding bullet must carry a Bullet component with its player set.
            DoCollect(collision.GetComponent<Bullet>().player);
        }
    }
    protected IEnumerator DoVibrate()
    {
        yield return new WaitForSeconds(0.06f);
        VibrationManager.Vibrate(true, 0.03f);
    }
    protected IEnumerator ResetCullingMode()
    {
        yield return new WaitForSeconds(2);
        anim.cullingMode = AnimatorCullingMode.CullCompletely;
    }
    protected IEnumerator ResetCullingModeLoad()
    {
        // Waits one frame so the animator can apply CollectedOnLoad before culling is switched
        // back.
        yield return null;
        anim.cullingMode = AnimatorCullingMode.CullCompletely;
    }

    protected override void OnShowingContent()
    {
        base.OnShowingContent();
        GetComponent<AudioSource>().PlayOneShot(showCoinSound, 0.8f);
    }

    protected override void OnFinishCollecting(bool hadContent)
    {
        // The pot is recorded as collected before the base class finishes collecting.
        GameProgress.Instance.CollectPot(this, true);

        base.OnFinishCollecting(hadContent);
    }
    protected override void OnPostInstantiate()
    {
        base.OnPostInstantiate();

        if(holdsCoin)
        {
            // A coin spawned from a pot gets an id of -1 instead of keeping the prefab's id.
            content.GetComponent<Coin>().coinId = -1;
        }
    }

    private void OnValidate()
    {
        FindParentLevel();

        GeneratePotId();
    }
    private void Reset()
    {
        FindParentLevel();

        GeneratePotId();
    }
    /// <summary>
    /// Uses the same lowest-free-id search as the other placed objects: it resets to -1, then takes
    /// the first id from 0 upward that no other pot holds.
    /// </summary>
    private void GeneratePotId()
    {
        if(lockedId)
        {
            return;
        }

        potId = -1;
        
        Pot[] pots = GameObject.FindObjectsOfType<Pot>();
        int currentId = 0;
        while(potId == -1)
        {
            bool available = true;

            foreach(Pot currentPot in pots)
            {
                if(currentId == currentPot.potId)
                {
                    available = false;
                    break;
                }
            }

            if(available)
            {
                potId = currentId;
                break;
            }

            currentId += 1;
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(potId);
        writer.Write(collected);
    }
    public void Load(BinaryReader reader)
    {
        // The mode used for the noLoadOnReset check comes from the coin prefab, because the pot
        // has no mode field of its own.
        if((int)coinPrefab.GetComponent<Coin>().coinType != GameProgress.noLoadOnReset)
        {
            collected = reader.ReadBoolean();
        }
        else
        {
            reader.ReadBoolean();
        }

        if(collected)
        {
            anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            StartCoroutine(ResetCullingModeLoad());

            anim.SetBool("CollectedOnLoad", true);
            GetComponent<Collider2D>().enabled = false;

            if(holdsCoin)
            {
                // No coin object is spawned on load, so the coin is credited with a null coin and
                // the prefab's mode, without saving.
                GameProgress.Instance.CollectCoin(null, false, coinPrefab.GetComponent<Coin>().coinType);
            }
        }
    }
}
