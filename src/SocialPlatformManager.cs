using System;
using UnityEngine;
using PlatformSpecifics;

/// <summary>
/// Social platform manager.
/// This determines which platform the game is being built on, 
/// and instanciate <see cref="ActivePlatform"/> based on the said platform.
/// <see cref="PlatformSpecifics.AbstractSocialPlatform"/>
/// </summary>
public static class SocialPlatformManager
{
    #region Public properties
    /// <summary>
    /// Gets the active platform.
    /// </summary>
    /// <value>The active platform.</value>
    public static AbstractSocialPlatform ActivePlatform { get; private set; }

    /// <summary>
    /// Gets the type of the platform that's been initialized.
    /// </summary>
    /// <value>The type of the platform.</value>
    public static ESocialPlatformType PlatformType { get; private set; }
    #endregion

    #region Public Platform Type Enum
    public enum ESocialPlatformType
    {
        Dummy,
        Steam,
        Xbox,
        UWP,
        Count
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Initializes the <see cref="SocialPlatformManager"/> class.
    /// This constructor is statically called once before the first instantiation of instance or any other statics.
    /// </summary>
    static SocialPlatformManager()
    {
        // Outside play mode nothing is set up, and ActivePlatform stays null.
        if (!Application.isPlaying)
            return;

        // Any exception during setup is swallowed, which can leave ActivePlatform null.
        try
        {
            // Enable for local debugging only. 
            // Make sure to disable for other platform deployment
            AbstractSocialPlatform.IsDevModeEnabled = true;

            // The Steam platform is always checked first, both in the Unity Editor and on Windows stand-alone.
            TrySetupSteamSocialPlatform();

            // Falls back to the dummy platform when no real platform has claimed ActivePlatform.
            if (ActivePlatform == null)
                TrySetupDummySocialPlatform();
        }
        catch (Exception)
        {
        }
    }
    #endregion

    #region Platform Setup
    private static void TrySetupDummySocialPlatform()
    {
        // Never replaces a platform that is already active.
        if (!ValidateActivePlatform())
            return;

        PlatformType = ESocialPlatformType.Dummy;
        ActivePlatform = new PlatformSpecifics.DummySocialWrapper.DummySocialPlatform(
            new PlatformSpecifics.DummySocialWrapper.DummyAchievementIDProvider());
    }
    #endregion

    #region Stub Platform Setup
    private static void TrySetupSteamSocialPlatform()
    {
        return;
    }

    private static void TrySetupXboxSocialPlatform()
    {
        return;
    }

    private static void TrySetupUWPSocialPlatform()
    {
        return;
    }
    #endregion
    #region Helper method
    /// <summary>
    /// Ensures no platform has initialized as an instance of AbstractSocialPlatform
    /// </summary>
    /// <returns><c>true</c>, if active platform was validated, <c>false</c> otherwise.</returns>
    private static bool ValidateActivePlatform()
    {
        if (ActivePlatform != null)
        {
            return false;
        }

        return true;
    }
    #endregion
}
