namespace PlatformSpecifics
{
    /// <summary>
    /// Social achievement, base class.
    /// </summary>
    public abstract class SocialAchievement
    {
        public SocialAchievement(object id)
        {
            ID = id;
        }

        #region Platform Specifics
        /// <summary>
        /// Gets the I.
        /// </summary>
        /// <value>The I.</value>
        public virtual object ID { get; protected set; }
        #endregion

        #region Achievement Info
        /// <summary>
        /// Gets the name of the display.
        /// </summary>
        /// <value>The name of the display.</value>
        public virtual string DisplayName { get; protected set; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public virtual string Description { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="SocialAchievement"/> is unlocked.
        /// </summary>
        /// <value><c>true</c> if is unlocked; otherwise, <c>false</c>.</value>
        public virtual bool IsUnlocked { get; protected set; }

        /// <summary>
        /// Gets the hidden state which indicates whether this achievement is hidden.
        /// </summary>
        /// <value>The hidden.</value>
        public virtual bool IsHidden { get; protected set; }

        /// <summary>
        /// Updates the achievement info on the platform.
        /// </summary>
        /// <returns><c>true</c>, if achievement info was updated, <c>false</c> otherwise.</returns>
        public virtual bool UpdateAchievementInfo()
        {
            return true;
        }
        #endregion

        #region Abstract behaviour
        public abstract bool Unlock();
        #endregion

        /// <summary>
        /// Resets unlocked and hidden back to false. ID and text fields are kept.
        /// </summary>
        public virtual void ResetStats()
        {
            IsUnlocked = false;
            IsHidden = false;
        }
    }
}
