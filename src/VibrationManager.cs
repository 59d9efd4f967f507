using GamepadStandIn;

/// <summary>
/// Rumbles the gamepad when one is in use; keyboard play (the default) never rumbles.
/// </summary>
public static class VibrationManager
{
    public static bool usingController = false;

    /// <summary>
    /// A light rumble for pickups and devices, a full one otherwise (the player's death).
    /// </summary>
    public static void Vibrate(bool light, float duration = 0.2f)
    {
        if (!usingController)
            return;

        float strength = light ? 0.3f : 1f;
        Gamepad.SetRumble(strength, strength, duration);
    }

    /// <summary>
    /// A faint low frequency rumble only, sent every frame while the outro platform moves.
    /// </summary>
    public static void VibrateSuperLow(float duration)
    {
        if (!usingController)
            return;

        Gamepad.SetRumble(0.1f, 0f, duration);
    }
}
