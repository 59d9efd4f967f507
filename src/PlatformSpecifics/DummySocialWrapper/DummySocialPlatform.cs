/*
 * Stands in for a real platform with no backend. Base construction creates a DummyAchievement for
 * each provider ID. Stats requests finish synchronously with success: the one-shot callback runs
 * before the request method returns, and then the public event fires.
 */
using System;
using UnityEngine;


namespace PlatformSpecifics.DummySocialWrapper
{
    /// <summary>
    /// Dummy social platform. Inherits social platform interface.
    /// Used to run and test on Editor or any platforms that don't have the built-in achievements service.
    /// </summary>
    public class DummySocialPlatform : AbstractSocialPlatform
    {
        /// <summary>
        /// Returned as the user name.
        /// </summary>
        protected string currentUserSocialName = "DummyUser";

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformSpecifics.DummySocialWrapper.DummySocialPlatform"/> class.
        /// </summary>
        public DummySocialPlatform(IAchievementIDProvider _achievementIDProvider)
            : base(_achievementIDProvider)
        {
        }

        #region Overrides AbstractSocialPlatform interface
        #region Public properties
        public override string CurrentUserSocialName
        {
            get
            {
                return currentUserSocialName;
            }
        }

        public override string CurrentUserSocialId
        {
            get
            {
                // No user ID exists here, so the empty string is returned.
                return string.Empty;
            }
        }

        public override bool IsInitialized
        {
            // Reports ready at once, so Initialize needs no work.
            get { return true; }
        }
        #endregion
        #region Overridden event handers
        protected override SocialAchievement CreateAchievement(object achievementID)
        {
            return new DummyAchievement(achievementID);
        }

        public override bool RequestCurrentUserStats(Action<bool> _onUserStatsReceived = null)
        {
            // This callback is stored here and then cleared inside RaiseOnCurrentUserStatsReceived
            // before it runs, so it fires exactly once. A null callback only raises the event.
            actionOnCurrentUserStatsReceived = _onUserStatsReceived;

            RaiseOnCurrentUserStatsReceived(true);
            // Always reports that the request started.
            return true;
        }

        public override bool RequestSaveCurrentUserStats(Action<bool> _onUserStatsSaved = null)
        {
            // One-shot, the same as the received-stats callback.
            actionOnCurrentUserStatsSaved = _onUserStatsSaved;

            RaiseOnCurrentUserStatsSaved(true);
            return true;
        }

        /// <summary>
        /// ResetAllStatsAndAchievements has already reset each achievement locally, and no
        /// platform-side data exists here.
        /// </summary>
        protected override void PlatformResetStatsAndAchievements()
        {
        }
        #endregion
        #endregion
    }
}
