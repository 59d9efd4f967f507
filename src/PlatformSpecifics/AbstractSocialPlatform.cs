using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlatformSpecifics
{
    /// <summary>
    /// Abstract social platform.
    /// </summary>
    public abstract class AbstractSocialPlatform
    {
        #region Public Events
        /// <summary>
        /// Raised on every stats request, after any one-shot callback for that request.
        /// </summary>
        public event Action<bool> OnCurrentUserStatsReceived;
        public event Action<bool> OnCurrentUserStatsSaved;
        #endregion

        #region Protected members
        // Local player's unlocked achievements dictionary
        protected Dictionary<object, SocialAchievement> userAchievements = new Dictionary<object, SocialAchievement>();

        // Callbacks that will be called once with their own event callbacks respectively.
        protected Action<bool> actionOnCurrentUserStatsReceived;
        /// <summary>
        /// One-shot callbacks: each is cleared, then invoked once, so a later request cannot fire
        /// an earlier caller's callback.
        /// </summary>
        protected Action<bool> actionOnCurrentUserStatsSaved;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformSpecifics.AbstractSocialPlatform"/> class.
        /// </summary>
        public AbstractSocialPlatform(IAchievementIDProvider _achievementIDProvider)
        {
            // Every ID from the provider is registered right away. The constructor calls the
            // abstract CreateAchievement, so a subclass runs it before its own constructor body.
            AchievementIDProvider = _achievementIDProvider;

            for (int i = 0; i < AchievementIDProvider.Count; i++)
                RegisterAchievement(AchievementIDProvider[i]);
        }

        #region Public properties
        /// <summary>
        /// Gets or sets a value indicating whether this 
        /// <see cref="PlatformSpecifics.AbstractSocialPlatform"/> is in dev mode.
        /// </summary>
        /// <value><c>true</c> if is in dev mode; otherwise, <c>false</c>.</value>
        public static bool IsDevModeEnabled { get; set; }

        /// <summary>
        /// Gets the provider of the platform's achievement IDs.
        /// </summary>
        public IAchievementIDProvider AchievementIDProvider { get; protected set; }
        #endregion

        #region Abstract methods
        /// <summary>
        /// Gets the Login/Player's name that the platform has logged into.
        /// </summary>
        /// <value>The name of the current user social.</value>
        public abstract string CurrentUserSocialName { get; }

        /// <summary>
        /// Gets the Login/Player id that the platform has logged into.
        /// </summary>
        /// <value>The current user social identifier.</value>
        public abstract string CurrentUserSocialId { get; }

        /// <summary>
        /// Gets a value indicating whether this 
        /// <see cref="PlatformSpecifics.AbstractSocialPlatform"/> is initialized.
        /// </summary>
        /// <value><c>true</c> if is initialized; otherwise, <c>false</c>.</value>
        public abstract bool IsInitialized { get; }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public virtual void Initialize()
        {
        }

        // <summary>
        // Gets requested platform achievement.
        // </summary>
        // <returns>The achievement.</returns>
        // <param name="achievementIdx">The achievement's index.</param>
        public SocialAchievement GetAchievement(int achievementIdx)
        {
            // Maps an index to the provider's ID. An index out of range throws in the provider,
            // while an unregistered ID returns null.
            object id = AchievementIDProvider[achievementIdx];
            SocialAchievement achievement;

            if (userAchievements.TryGetValue(id, out achievement))
            {
                return achievement;
            }

            return null;
        }

        /// <summary>
        /// Creates the achievement platform-based instace.
        /// </summary>
        /// <returns>The achievement.</returns>
        /// <param name="achievementID">Achievement I.</param>
        protected abstract SocialAchievement CreateAchievement(object achievementID);

        /// <summary>
        /// Requests the current user stats.
        /// This also includes <see cref="UserAchievements"/> info on the platform.
        /// </summary>
        /// <param name="_onUserStatsReceived">On user stats receieved.</param>
        public abstract bool RequestCurrentUserStats(Action<bool> _onUserStatsReceived = null);

        /// <summary>
        /// Requests the save current user stats.
        /// </summary>
        /// <param name="_onUserStatsSaved">On user stats saved.</param>
        public abstract bool RequestSaveCurrentUserStats(Action<bool> _onUserStatsSaved = null);
        #endregion

        #region Virtual helpers for concrete class(es) only
        /// <summary>
        /// Registers local achievement to the platform specifics.
        /// </summary>
        /// <param name="achievementID">The achievement's ID.</param>
        /// <returns>The achievement.</returns>
        protected SocialAchievement RegisterAchievement(object achievementID)
        {
            SocialAchievement achievement;

            // Registering twice is harmless: the existing achievement is returned and the
            // dictionary is left as it is.
            if (userAchievements.TryGetValue(achievementID, out achievement))
            {
                return achievement;
            }

            achievement = CreateAchievement(achievementID);
            userAchievements.Add(achievementID, achievement);

            if (IsDevModeEnabled)
                SocialDebug.Log(this, "Achievement '" + achievementID + "' registered.");

            return achievement;
        }

        /// <summary>
        /// Clears local state on every achievement first, then lets the platform clear its own.
        /// </summary>
        public void ResetAllStatsAndAchievements()
        {
            foreach (SocialAchievement a in userAchievements.Values)
            {
                a.ResetStats();

            }

            PlatformResetStatsAndAchievements();
        }

        protected virtual void PlatformResetStatsAndAchievements()
        {

        }

        /// <summary>
        /// Raises the on current user stats receieved event.
        /// This will be called with the parameter by <see cref="ActionOnCurrentUserStatsReceived"/> callback. 
        /// and also invoked with <see cref="OnCurrentUserStatsReceieved"/> event.
        /// </summary>
        /// <param name="resultOk">If set to <c>true</c> result ok.</param>
        protected virtual void RaiseOnCurrentUserStatsReceived(bool resultOk)
        {
            if (IsDevModeEnabled)
                SocialDebug.Log("[" + GetType().Name + "] " +
                    "Current user stats received =>" +
                    "    iOK=" + resultOk);

            // The one-shot callback is cleared before it runs, then the public event follows. A
            // callback that starts a new request inside itself keeps the new callback.
            if (actionOnCurrentUserStatsReceived != null)
            {
                Action<bool> action = actionOnCurrentUserStatsReceived;
                actionOnCurrentUserStatsReceived = null;
                action(resultOk);
            }

            if (OnCurrentUserStatsReceived != null)
                OnCurrentUserStatsReceived(resultOk);
        }

        /// <summary>
        /// Raises the on current user stats saved event.
        /// This will be called with the parameter by <see cref="ActionOnCurrentUserStatsSaved"/> callback. 
        /// and also invoked with <see cref="OnCurrentUserStatsSaved"/> event.
        /// </summary>
        /// <param name="resultOk">If set to <c>true</c> result ok.</param>
        protected virtual void RaiseOnCurrentUserStatsSaved(bool resultOk)
        {
            if (IsDevModeEnabled)
                SocialDebug.Log("[" + GetType().Name + "] " +
                    "Current user stats saved =>" +
                    "    iOK=" + resultOk);

            // Same order as for received stats: clear, one-shot callback, then the event.
            if (actionOnCurrentUserStatsSaved != null)
            {
                Action<bool> action = actionOnCurrentUserStatsSaved;
                actionOnCurrentUserStatsSaved = null;
                action(resultOk);
            }


            if (OnCurrentUserStatsSaved != null)
                OnCurrentUserStatsSaved(resultOk);
        }
        #endregion
    }
}
