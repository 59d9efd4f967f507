/*
 * Maps achievement indices to string IDs. AbstractSocialPlatform's constructor walks indices 0 to
 * Count - 1 and registers each ID in that order, so array position is the index that
 * GetAchievement later takes. If the same ID appears twice, both indices resolve to one shared
 * achievement.
 */
namespace PlatformSpecifics.DummySocialWrapper
{
    public class DummyAchievementIDProvider : IAchievementIDProvider
    {
        /// <summary>
        /// The array is public and can be replaced. Count and the indexer read it on every call.
        /// </summary>
        public string[] steamAchievementsIDs = new string[]
            {
                "HIGH_FIVE_ACHIEVEMENT_1_0", "GOT_99_ACHIEVEMENT_1_1", "GET_RICH_ACHIEVEMENT_1_2", "OOOH_SHINY_ACHIEVEMENT_1_3", "CHEST_MASTER_ACHIEVEMENT_1_4", "PROFESSIONALS_ACHIEVEMENT_1_5", "WATCH_HEAD_ACHIEVEMENT_1_6", "FRESH_AIR_ACHIEVEMENT_1_7", "SHORTCUTS_ACHIEVEMENT_1_8", "TREASURES_ACHIEVEMENT_1_9", "COMPLETION_ACHIEVEMENT_1_10", "CHECK_ACHIEVEMENT_1_11", "COLD_HEART_ACHIEVEMENT_1_12", "FLYING_SHOOTER_ACHIEVEMENT_1_13", "BAT_WOMAN_ACHIEVEMENT_1_14", "SHOTS_ACHIEVEMENT_1_15", "PACIFIST_ACHIEVEMENT_1_16", "DEATHS_ACHIEVEMENT_1_17", "TIME_ACHIEVEMENT_1_18", "MEDALS_ACHIEVEMENT_1_19", "NEO_HOARDER_1_20", "SOCKETEER_1_21", "IN_THE_GARDEN_1_22", "NEO_COMPLETIONIST_1_23", "NEO_MEDALS_1_24", "MORPHEUS_HOARDER_1_25", "ITS_MAGIC_1_26",	"DONT_REST_IN_PEACE_1_27", "GATE_CRASHER_1_28", "HEALED_1_29", "I_DONT_DIE_1_30", "MORPHEUS_CHECK_1_31", "MORPHEUS_MEDALS_1_32", "GAME_CHANGER_1_33", "THATS_HIGH_1_34", "USELESS_JUNK_1_35", "NEW_WAY_TO_PLAY_1_36", "EASY_MODE_1_37", "MASTER_FINISH_1_38", "MASTER_MEDALS_1_39"
            };
                
        #region IAchievementID Property implements
        public object this[int idIdx]
        {
            get
            {
                // An index outside 0..Length - 1 throws IndexOutOfRangeException.
                return steamAchievementsIDs[idIdx];
            }
        }
        #endregion

        #region IBaseEnum interface
        public int Count
        {
            get { return steamAchievementsIDs.Length; }
        }
        #endregion
    }
}
