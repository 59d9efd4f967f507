/*
 * When the player enters, a linked collectible that is not yet collected is collected. With
 * noSound set, the collectible's audio is muted. A Pot or Chest is then opened directly through
 * its animator and collider, and its contents are credited to GameProgress. Every other type, and
 * every type when noSound is off, goes through DoCollect.
 */
using UnityEngine;

public class CollectTrigger : MonoBehaviour
{
    public Collectible collectible;
    public bool noSound = true;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player") && collectible != null && !collectible.collected)
        {
            if (noSound)
            {
                collectible.GetComponent<AudioSource>().volume = 0;

                // GetType matches the exact class only, so a type derived from Pot or Chest takes
                // the DoCollect path.
                if (collectible.GetType() == typeof(Pot))
                {
                    Pot pot = (Pot) collectible;
                    pot.collected = true;
                    pot.gameObject.GetComponent<Animator>().SetBool("CollectedOnLoad", true);
                    pot.gameObject.GetComponent<Collider2D>().enabled = false;

                    if (pot.holdsCoin)
                        GameProgress.Instance.CollectCoin(null, true, pot.coinPrefab.GetComponent<Coin>().coinType);
                }
                else if (collectible.GetType() == typeof(Chest))
                {
                    Chest chest = (Chest) collectible;
                    chest.collected = true;
                    chest.gameObject.GetComponent<Animator>().SetBool("CollectedOnLoad", true);
                    chest.gameObject.GetComponent<Collider2D>().enabled = false;

                    // A chest credits one gem, or otherwise coinsCount coins of its coin prefab's
                    // type. A count of zero credits nothing.
                    if (chest.holdsGem)
                        GameProgress.Instance.CollectGem(null, true);
                    else
                        for (int i = 0; i < chest.coinsCount; i++)
                            GameProgress.Instance.CollectCoin(null, true, chest.coinPrefab.GetComponent<Coin>().coinType);
                }
                else
                {
                    collectible.DoCollect(collision.GetComponent<Player>(), true);
                }
            }
            else
            {
                collectible.DoCollect(collision.GetComponent<Player>(), true);
            }
        }
    }
}
