using UnityEngine;

/// <summary>
/// Keeps the player's current presence; setting the same id again does nothing.
/// </summary>
public static class PresenceManager
{
    public static string currentPresenceId = string.Empty;

    public static void UpdatePresence(string presenceId)
    {
        if (presenceId == currentPresenceId)
            return;

        currentPresenceId = presenceId;
        Debug.Log("Presence: " + presenceId);
    }
}
