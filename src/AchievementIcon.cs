/*
 * Shows one achievement as a UI badge: the unlocked or locked sprite, and for a locked achievement
 * with some progress, a partly filled copy of the unlocked sprite plus a thin marker strip at the
 * fill level. OnEnable asks AchievementsManager whether the id is unlocked, picks the sprite, and
 * for locked ones turns GameProgress counters into a fraction through GetProgress. The two overlay
 * images are built once by CreateProgressDuplicate and reused on later enables, and they are
 * hidden once the achievement is unlocked. Awake must set myIcon before OnEnable reads it.
 */
using UnityEngine;
using UnityEngine.UI;
using static JalroVio.AchievementsManager;

public class AchievementIcon : MonoBehaviour
{
    public AchievementID achievementId;
    public UnityEngine.Sprite lockedSprite;
    public UnityEngine.Sprite unlockedSprite;
    public string title;
    public string lockedDescription;
    public string unlockedDescription;

    /// <summary>
    /// myIcon is the Image on this object; the two progress images start out null and exist only
    /// after CreateProgressDuplicate has run.
    /// </summary>
    protected UnityEngine.UI.Image myIcon;
    protected UnityEngine.UI.Image progressIcon;
    protected UnityEngine.UI.Image progressBar;
    protected bool unlocked;
    protected float progress;

    private void Awake()
    {
        myIcon = GetComponent<UnityEngine.UI.Image>();
    }

    /// <summary>
    /// Builds the fill overlay as a child sized to match myIcon, filling vertically from the bottom
    /// (fill origin 0). It then clones that child to make the marker strip. The first image must be
    /// fully set up before the clone, because the clone takes its sprite, size and fill settings
    /// from it.
    /// </summary>
    private void CreateProgressDuplicate()
    {
        GameObject imageObject = new GameObject();
        imageObject.transform.SetParent(transform, false);
        imageObject.transform.localPosition = Vector3.zero;
        progressIcon = imageObject.AddComponent<UnityEngine.UI.Image>();
        progressIcon.sprite = unlockedSprite;
        progressIcon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, myIcon.rectTransform.sizeDelta.x);
        progressIcon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, myIcon.rectTransform.sizeDelta.y);
        progressIcon.type = UnityEngine.UI.Image.Type.Filled;
        progressIcon.fillMethod = UnityEngine.UI.Image.FillMethod.Vertical;
        progressIcon.fillOrigin = 0;

        // The clone is also parented to this transform and keeps its world position, so it sits
        // exactly over the first overlay.
        imageObject = GameObject.Instantiate(imageObject, transform, true);
        progressBar = imageObject.GetComponent<UnityEngine.UI.Image>();
        progressBar.type = UnityEngine.UI.Image.Type.Filled;
        progressBar.fillMethod = UnityEngine.UI.Image.FillMethod.Vertical;
        progressBar.fillOrigin = 0;
        // A fill of 0.04 leaves only a thin bottom strip of the sprite visible, which OnEnable
        // then moves up to act as the level marker.
        progressBar.fillAmount = 0.04f;
    }

    private void OnEnable()
    {
        // Relies on AchievementsManager.Instance, which is only assigned in that manager's Start.
        unlocked = JalroVio.AchievementsManager.Instance.IsAchievementUnlocked(achievementId);
        myIcon.sprite = unlocked ? unlockedSprite : lockedSprite;

        if(!unlocked)
        {
            progress = GetProgress();
            // At a progress of zero no overlay is built, and only the locked sprite shows.
            if(progress > 0)
            {
                if(progressIcon == null)
                {
                    CreateProgressDuplicate();
                }
                // Maps progress into the visible part of the sprite. For example, 0.5 gives a fill
                // of 0.08 + 0.41 = 0.49, and the marker's y becomes 2 + 11.5 = 13.5. At 1.0 the
                // fill is 0.90 and y is 25.
                progressIcon.fillAmount = 0.08f + progress * 0.82f;
                progressBar.rectTransform.anchoredPosition = new Vector3(progressBar.rectTransform.anchoredPosition.x, 2 + progress * 23);
            }
        }
        else if(progressIcon != null)
        {
            // Overlays left over from an earlier enable while the achievement was locked are
            // hidden, so an unlocked badge shows only its sprite.
            progressIcon.gameObject.SetActive(false);
            progressBar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the fraction of the way to unlocking, taken from the GameProgress counter that
    /// matches the id. Some cases clamp the counter to the target and others divide it raw. Ids not
    /// listed return 0, so they never get an overlay. For example, Got99 with 45 Original coins
    /// gives 45/99 ≈ 0.45.
    /// </summary>
    public float GetProgress()
    {
        switch(achievementId)
        {
            case AchievementID.HighFive: // 5 coins
                return Mathf.Clamp(GameProgress.Instance.GetCoinsForGameMode(GameProgress.GameMode.Original), 0, 5) / 5f;
            case AchievementID.Got99: // 99 coins
                return Mathf.Clamp(GameProgress.Instance.GetCoinsForGameMode(GameProgress.GameMode.Original), 0, 99) / 99f;
            case AchievementID.Hoarder: // 100% coins
                return GameProgress.Instance.GetCoinsForGameMode(GameProgress.GameMode.Original) / 120f;
            case AchievementID.ChestMaster: // 8 chests
                return GameProgress.Instance.Gems / 8f;
            case AchievementID.Check:
                return GameProgress.Instance.currentRooms[(int)GameProgress.GameMode.Original] / 55f;
            case AchievementID.ColdHeart: // 50 kills
                return Mathf.Clamp(GameProgress.Instance.enemiesKilled[(int)GameProgress.GameMode.Original], 0, 50) / 50f;
            case AchievementID.Medals: // all medals
                return GetOriginalMedals() / 7f;
            case AchievementID.NeoHoarder: // 100% coins
                return GameProgress.Instance.GetCoinsForGameMode(GameProgress.GameMode.Neo) / 105f;
            case AchievementID.Socketeer: // 12 orbs
                return GameProgress.Instance.orbSocketsCollected / 12f;
            case AchievementID.NeoCompletionist:
                return GameProgress.Instance.currentRooms[(int)GameProgress.GameMode.Neo] / 20f;
            case AchievementID.NeoMedals: // all medals
                return GetNeoMedals() / 6f;
            case AchievementID.MorpheusHoarder: // 100% coins
                return GameProgress.Instance.GetCoinsForGameMode(GameProgress.GameMode.Morpheus) / 115f;
            case AchievementID.ItsMagic: // 50 teleports
                return GameProgress.Instance.currentTeleports[(int)GameProgress.GameMode.Morpheus] / 50f;
            case AchievementID.GateCrasher: //100% teleports
                // The float cast makes this a floating-point division of opened doors by total
                // doors.
                return GameProgress.Instance.CountOpenedDoors() / (float)GameProgress.Instance.TotalDoors();
            case AchievementID.DontRestInPeace: // 50 ghosts
                return GameProgress.Instance.ghostsTriggered / 50f;
            case AchievementID.MorpheusCheck:
                return GameProgress.Instance.currentRooms[(int)GameProgress.GameMode.Morpheus] / 27f;
            case AchievementID.MorpheusMedals: // all medals
                return GetMorpheusMedals() / 6f;
            case AchievementID.MasterFinish: // all finish achievements
                // Counts how many of the three finish achievements are unlocked; two of three
                // gives about 0.67.
                int finishCount = 0;
                if(JalroVio.AchievementsManager.Instance.IsAchievementUnlocked(AchievementID.FreshAir))
                {
                    finishCount += 1;
                }
                if(JalroVio.AchievementsManager.Instance.IsAchievementUnlocked(AchievementID.InTheGarden))
                {
                    finishCount += 1;
                }
                if(JalroVio.AchievementsManager.Instance.IsAchievementUnlocked(AchievementID.Healed))
                {
                    finishCount += 1;
                }
                return finishCount / 3f;
            case AchievementID.MasterMedals: // all medals across the game
                // The divisor 19 is the sum of the medal checks in the three helpers below: 7 + 6
                // + 6.
                return (GetOriginalMedals() + GetNeoMedals() + GetMorpheusMedals()) / 19f;
            default:
                return 0f;
        }
    }
    /// <summary>
    /// Counts Original-mode medals from the static best and target arrays. Deaths, shots, enemies
    /// and time count when the best is at or below the target; coins, scrolls and rooms count when
    /// it is at or above. The result ranges from 0 to 7.
    /// </summary>
    protected int GetOriginalMedals()
    {
        int count = 0;
        if(GameProgress.bestDeaths[(int)GameProgress.GameMode.Original] <= StatsUpdater.targetDeaths[(int)GameProgress.GameMode.Original])
        {
            count += 1;
        }
        if(GameProgress.bestShots[(int)GameProgress.GameMode.Original] <= StatsUpdater.targetShots[(int)GameProgress.GameMode.Original])
        {
            count += 1;
        }
        if(GameProgress.bestEnemies[(int)GameProgress.GameMode.Original] <= StatsUpdater.targetEnemies[(int)GameProgress.GameMode.Original])
        {
            count += 1;
        }
        if(GameProgress.bestTime[(int)GameProgress.GameMode.Original] <= StatsUpdater.targetTime[(int)GameProgress.GameMode.Original])
        {
            count += 1;
        }
        if(GameProgress.bestCoins[(int)GameProgress.GameMode.Original] >= StatsUpdater.targetCoins[(int)GameProgress.GameMode.Original])
        {
            count += 1;
        }
        if(GameProgress.bestScrolls[(int)GameProgress.GameMode.Original] >= StatsUpdater.targetScrolls[(int)GameProgress.GameMode.Original])
        {
            count += 1;
        }
        if(GameProgress.bestRooms[(int)GameProgress.GameMode.Original] >= StatsUpdater.targetRooms[(int)GameProgress.GameMode.Original])
        {
            count += 1;
        }
        return count;
    }

    /// <summary>
    /// Six Neo checks. Deaths and time count at or below the target; orbs, coins, scrolls and rooms
    /// count at or above it.
    /// </summary>
    protected int GetNeoMedals()
    {
        int count = 0;
        if(GameProgress.bestDeaths[(int)GameProgress.GameMode.Neo] <= StatsUpdater.targetDeaths[(int)GameProgress.GameMode.Neo])
        {
            count += 1;
        }
        if(GameProgress.bestOrbs[(int)GameProgress.GameMode.Neo] >= StatsUpdater.targetOrbs[(int)GameProgress.GameMode.Neo])
        {
            count += 1;
        }
        if(GameProgress.bestTime[(int)GameProgress.GameMode.Neo] <= StatsUpdater.targetTime[(int)GameProgress.GameMode.Neo])
        {
            count += 1;
        }
        if(GameProgress.bestCoins[(int)GameProgress.GameMode.Neo] >= StatsUpdater.targetCoins[(int)GameProgress.GameMode.Neo])
        {
            count += 1;
        }
        if(GameProgress.bestScrolls[(int)GameProgress.GameMode.Neo] >= StatsUpdater.targetScrolls[(int)GameProgress.GameMode.Neo])
        {
            count += 1;
        }
        if(GameProgress.bestRooms[(int)GameProgress.GameMode.Neo] >= StatsUpdater.targetRooms[(int)GameProgress.GameMode.Neo])
        {
            count += 1;
        }
        return count;
    }

    /// <summary>
    /// Six Morpheus checks. Best revives are compared against targetDeaths, and revives and time
    /// count at or below the target. Max lives, coins, scrolls and rooms count at or above it.
    /// </summary>
    protected int GetMorpheusMedals()
    {
        int count = 0;
        if(GameProgress.bestRevives[(int)GameProgress.GameMode.Morpheus] <= StatsUpdater.targetDeaths[(int)GameProgress.GameMode.Morpheus])
        {
            count += 1;
        }
        if(GameProgress.bestMaxLives[(int)GameProgress.GameMode.Morpheus] >= StatsUpdater.targetMaxLives[(int)GameProgress.GameMode.Morpheus])
        {
            count += 1;
        }
        if(GameProgress.bestTime[(int)GameProgress.GameMode.Morpheus] <= StatsUpdater.targetTime[(int)GameProgress.GameMode.Morpheus])
        {
            count += 1;
        }
        if(GameProgress.bestCoins[(int)GameProgress.GameMode.Morpheus] >= StatsUpdater.targetCoins[(int)GameProgress.GameMode.Morpheus])
        {
            count += 1;
        }
        if(GameProgress.bestScrolls[(int)GameProgress.GameMode.Morpheus] >= StatsUpdater.targetScrolls[(int)GameProgress.GameMode.Morpheus])
        {
            count += 1;
        }
        if(GameProgress.bestRooms[(int)GameProgress.GameMode.Morpheus] >= StatsUpdater.targetRooms[(int)GameProgress.GameMode.Morpheus])
        {
            count += 1;
        }
        return count;
    }
}
