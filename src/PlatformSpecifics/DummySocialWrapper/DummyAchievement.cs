namespace PlatformSpecifics.DummySocialWrapper
{
    /// <summary>
    /// Dummy achievement. Inherits Social Achievement.
    /// Used to run and test on Editor or any platforms that don't have the built-in achievements service.
    /// </summary>
    public class DummyAchievement : SocialAchievement
    {
        public DummyAchievement(object id)
            : base(id)
        {
        }

        #region Overridden behaviour
        /// <summary>
        /// Always succeeds and only sets the local flag. Nothing is stored beyond this object.
        /// </summary>
        public override bool Unlock()
        {
            IsUnlocked = true;
            return true;
        }
        #endregion
    }
}
