/*
 * A trigger that, when the player touches it, unlocks the RhinoArmor game modifier through a
 * preference key, shows a message and saves settings.
 */
using UnityEngine;
using JalroVio;

public class RhinoEasterEgg : MonoBehaviour
{
    public GameObject unlockMessage;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag.Equals("Player"))
        {
            // unlock the secret gamemode
            CustomPlayerPrefs.SetInt("GameModifierUnlocked" + (int)GameModifier.ModifierType.RhinoArmor, 1);

            unlockMessage.SetActive(true);

            // save progress
            PlatformSelection.SaveSettings(false);
            PlatformSelection.SaveSettings(true);
        }
    }
}
