/*
 * Keeps a single scene-persistent manager that passes achievement queries and unlocks to the
 * active social platform and batches cloud saves. An unlock sets a dirty flag. A coroutine started
 * in Start checks that flag each frame, saves local progress and asks the platform to save stats.
 * A failed save sets the flag again, so the save is retried on a later frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JalroVio
{
    public class AchievementsManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned only in Start, so Instance is null until the first manager has started.
        /// </summary>
        static AchievementsManager instance;
        protected bool isDirty;

        /// <summary>
        /// Each value is cast to int and used as the platform's achievement index, so reordering or
        /// inserting values changes which platform achievement is meant. Count equals the number of
        /// entries before it, 40.
        /// </summary>
        public enum AchievementID
        {
            // Master
            HighFive, 
            Got99, 
            Hoarder,
            Shiny,
            ChestMaster,
            ProfessionalsOnly,
            WatchYourHead,
            FreshAir,
            ShortcutsScroll,
            TreasuresScroll,
            CompletionScroll,
            Check,
            ColdHeart,
            FlyingShooter,
            BatWoman,
            Shots,
            Pacifist,
            Deaths,
            Sprinter,
            Medals,

            // Neo
            NeoHoarder,
            Socketeer,
            InTheGarden,
            NeoCompletionist,
            NeoMedals,

            // Morpheus
            MorpheusHoarder,
            ItsMagic,
            DontRestInPeace,
            GateCrasher,
            Healed,
            IDontDie,
            MorpheusCheck,
            MorpheusMedals,

            // General
            GameChanger,
            ThatsHigh,
            UselessJunk,
            NewWayToPlay,
            EasyMode,
            MasterFinish,
            MasterMedals,

            Count
        }

        public static AchievementsManager Instance
        {
            get
            {
                return instance;
            }
        }

        void Start()
        {
            // A second manager destroys itself, and the first one stays.
            if(instance != null)
            {
                // only one instance allowed
                Destroy(gameObject);
                return;
            }
            
            instance = this;

            DontDestroyOnLoad(gameObject);

            SocialPlatformManager.ActivePlatform.Initialize();

            StartCoroutine(CachedSaveOnCloud());
        }

        /// <summary>
        /// Does nothing if the achievement is already unlocked, so repeated calls are harmless.
        /// With showNotification false the unlock still marks the manager dirty, but it skips the
        /// notification and the settings save.
        /// </summary>
        public void UnlockAchievement(AchievementID id, bool showNotification = true)
        {
            if(!SocialPlatformManager.ActivePlatform.GetAchievement((int)id).IsUnlocked)
            {
                isDirty = true;
                SocialPlatformManager.ActivePlatform.GetAchievement((int)id).Unlock();

                if(showNotification)
                {
                    AchievementsWindow.ShowNotification(id);
                    PlatformSelection.SaveSettings(false);
                }
            }
        }

        public bool IsAchievementUnlocked(AchievementID id)
        {
            return SocialPlatformManager.ActivePlatform.GetAchievement((int) id).IsUnlocked;
        }

        protected IEnumerator CachedSaveOnCloud()
        {
            while(true)
            {
                if (isDirty)
                {
                    // The flag is cleared before saving so that a failure reported by SaveResult,
                    // even one reported during the request call, sets it again and is not lost.
                    isDirty = false;
                    GameProgress.Instance.SaveProgress(false);
                    SaveOnCloud();
                }

                // Yields one frame, so the flag is checked once per frame.
                yield return null;
            }
        }

        protected void SaveOnCloud()
        {
            SocialPlatformManager.ActivePlatform.RequestSaveCurrentUserStats(SaveResult);
        }

        private void SaveResult(bool success)
        {
            if(!success)
            {
                // try again later
                isDirty = true;
            }
        }
    }
}
