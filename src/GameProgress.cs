/*
 * Keeps the player's progress across three game modes, counting collectibles and run statistics
 * and writing them to a binary progress.dat file. Collectible objects register themselves, which
 * builds the per-mode totals and the lists that fix the save order. Collect methods update
 * counters, unlock achievements and request a save. A save request only marks the data dirty; the
 * DelayedSave coroutine started in Start writes the file after a 20-second unscaled-time wait, or
 * sooner when a forced save zeroes the wait. Loading reads fields in the exact order
 * BinaryWriterPushData writes them and stops at end of file, so a file that ends after a section
 * still loads.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The live instance is reached through Instance. Most state is per mode, held either in
/// three-element arrays indexed by the GameMode value or in separate Original/Neo/Morpheus fields
/// chosen by if-chains on gameMode.
/// </summary>
public class GameProgress : MonoBehaviour
{
    public delegate void GameStart();
    public static GameStart OnGameStart;

    /// <summary>
    /// The numeric values double as indices into every per-mode array here, and the mode loops in
    /// the save format run from 0 to 2. Adding a mode therefore means widening those arrays and the
    /// file layout together.
    /// </summary>
    public enum GameMode
    {
        Original = 0,
        Neo = 1,
        Morpheus = 2
    }

    //Random seed value (0-3) for coin placement
    public static int randomizeSeedOriginal = 0;
    public static int randomizeSeedNeo = 0;
    public static int randomizeSeedMorpheus = 0;

    /// <summary>
    /// In demo builds the saved Original respawn point is written as a fixed pair and replaced on
    /// load by another fixed pair, so demo saves never restore the player's own Original respawn
    /// point.
    /// </summary>
    public static bool isDemo = false;

    //Tracks whether saved data for all game modes should be loaded after the game is reset.
    //Set to -1 to load all data, set to a mode to ignore the saved data for that mode.
    public static int noLoadOnReset = -1;

    /// <summary>
    /// Records across runs, one slot per mode, changed only by UpdateBestStats. Lower-is-better
    /// stats start high (36000 seconds, 999) and higher-is-better ones start at 0, so the first
    /// finished run replaces them; bestMaxLives starts at 5. None of these arrays are written to
    /// progress.dat by this class.
    /// </summary>
    public static float[] bestTime = new float[] {36000, 36000, 36000};
    public static int[] bestDeaths = new int[] {999, 999, 999};
    public static int[] bestCoins = new int[] {0, 0, 0};
    public static int[] bestScrolls = new int[] {0, 0, 0};
    public static int[] bestRooms = new int[] {0, 0, 0};
    public static int[] bestShots = new int[] {999, 999, 999};
    public static int[] bestEnemies = new int[] {999, 999, 999};
    public static int[] bestJumps = new int[] {999, 999, 999};
    public static int[] bestOrbs = new int[] {0, 0, 0};
    public static int[] bestMaxLives = new int[] {5, 5, 5};
    public static int[] bestTeleports = new int[] {0, 0, 0};
    public static int[] bestRevives = new int[] {999, 999, 999};

    /// <summary>
    /// Selects which per-mode slot, counter text, bullets field and respawn point the
    /// mode-dependent members use.
    /// </summary>
    public GameMode gameMode;
    /// <summary>
    /// Shown as the denominator of the bullets counter text.
    /// </summary>
    public int bulletClip = 2;

    /// <summary>
    /// Run statistics kept out of Unity serialization; they persist through progress.dat instead,
    /// and each is indexed by the GameMode value.
    /// </summary>
    [System.NonSerialized]
    public float[] currentTime = new float[3];
    [System.NonSerialized]
    public int[] currentDeaths = new int[3];
    [System.NonSerialized]
    public int[] currentScrolls = new int[3];
    [System.NonSerialized]
    public int[] currentRooms = new int[3];
    [System.NonSerialized]
    public int[] currentShots = new int[3];
    [System.NonSerialized]
    public int[] currentJumps = new int[3];
    /// <summary>
    /// Per-mode lives. When saving with a mode selected, the entry for the mode in play is replaced
    /// in the file by the player's target lives, and on load it is pushed into the player.
    /// </summary>
    [System.NonSerialized]
    public int[] currentLives = new int[] {5, 5, 5};
    [System.NonSerialized]
    public float[] currentMaxLives = new float[] {5, 5, 5};
    [System.NonSerialized]
    public int[] currentTeleports = new int[3];
    [System.NonSerialized]
    public int[] currentRevives = new int[3];

    [System.NonSerialized]
    public int[] enemiesKilled = new int[3];
    /// <summary>
    /// One row per mode, each read and written as ModifierType.Count booleans; the Morpheus row
    /// starts with its first two modifiers on.
    /// </summary>
    [System.NonSerialized]
    public bool[][] gameModifiersActive = new bool[][] { new bool[(int)GameModifier.ModifierType.Count], new bool[(int)GameModifier.ModifierType.Count], new bool[] { true, true, false, false, false }};

    /// <summary>
    /// Per-mode ammo behind the Bullets property. Original's value is stored early in the file; the
    /// other two are stored with their mode's stats.
    /// </summary>
    protected int bulletsOriginal = 2;
    protected int bulletsNeo = 2;
    protected int bulletsMorpheus = 2;

    /// <summary>
    /// Starting respawn positions per mode, replaced by SetRespawnPoint or by the saved x and y on
    /// load. Only x and y are saved, so z keeps its current value.
    /// </summary>
    protected Vector3 respawnPoint = new Vector3(-97, 1190, 0);
    protected Vector3 respawnPointNeo = new Vector3(1582, 1037, 0);
    protected Vector3 respawnPointMorpheus = new Vector3(1582, 397, 0);

	/// <summary>
	/// Assigned in Awake, so it is null until this component wakes, and it points to the most
	/// recently woken instance if several exist.
	/// </summary>
	private static GameProgress instance;
    public static GameProgress Instance
    {
        get { return instance; }
	}

    /// <summary>
    /// Totals grow as objects register and feed both the x/y counters and the all-collected
    /// achievement checks. Awake zeroes them, so only registrations made after it count.
    /// </summary>
    public int totalCoins = 0;
    public int totalCoinsNeo = 0;
    public int totalCoinsMorpheus = 0;
    public int totalGems = 0;
    public int totalOrbSockets = 0;

    /// <summary>
    /// Incremented by ActivateSocket and not written to the file as a field of its own; sockets
    /// save their own state.
    /// </summary>
    [System.NonSerialized]
    public int orbSocketsCollected = 0;
    [System.NonSerialized]
    public int orbShardsCollected;
    [System.NonSerialized]
    public int ghostsTriggered;

    /// <summary>
    /// Must be assigned before a save, and before a load that reaches the lives block, because both
    /// read or write through it.
    /// </summary>
    public Player player;
    public Amulet chalice;
    public Amulet goldenSpider;
    /// <summary>
    /// Per-mode collected coin counts, raised by CollectCoin. They are not saved as numbers; each
    /// coin writes its own state to the file.
    /// </summary>
    protected int coinsCollected = 0;
    protected int coinsCollectedNeo = 0;
    protected int coinsCollectedMorpheus = 0;
    protected int gemsCollected = 0;

    /// <summary>
    /// While either flag is true, the save loop holds dirty progress until
    /// SaveProgressWithLimitedLives opens the gate, and Start clears any dirty flag left over after
    /// the first load.
    /// </summary>
    public bool campfiresActive;
    public bool limitedLivesActive;

    /// <summary>
    /// Filled by the Register methods. List order is the order entries are written. Loading finds
    /// each saved id by a linear search of the matching list, so an object must be registered
    /// before LoadProgress runs for its state to be restored.
    /// </summary>
    protected List<Coin> coins;
    protected List<Chest> chests;
    protected List<Pot> pots;
    protected List<Destructible> breakables;
    protected List<PressurePlate> plates;
    protected List<LevelScreen> levels;
    /// <summary>
    /// Level screens whose completed icon was not active at registration; CheckAllMapChecked
    /// removes them once their icon is active.
    /// </summary>
    protected List<LevelScreen> uncheckedLevels;
    protected List<Amulet> amulets;
    protected List<Guardian> guardians;
    protected List<Socket> sockets;
    protected List<Orb> orbs;
    protected List<Door> doors;
    protected List<LifeCollectible> lifeCollectibles;
    protected List<OrbShard> orbShards; 

    /// <summary>
    /// When false, the lives block is saved and loaded purely from the arrays, and the player's
    /// lives are not touched.
    /// </summary>
    public bool gameModeSelected = true;

    /// <summary>
    /// SaveProgress and SaveProgressWithLimitedLives do nothing while this is false; LoadProgress
    /// sets it and ResetProgress clears it.
    /// </summary>
    public bool gameLoaded = false;
    /// <summary>
    /// Seconds of unscaled time left before a dirty save may be written. It is reset to
    /// timeBetweenSaves after each write and zeroed to force an early one.
    /// </summary>
    protected float saveWaitTime = 0;
    protected const float timeBetweenSaves = 20;
    protected bool saveDirty = false;
    /// <summary>
    /// Lets one dirty save through the loop's limited-lives/campfire gate; SaveToDisk clears it.
    /// </summary>
    protected bool saveWithLimitedLives = false;

    /// <summary>
    /// Allocates the registration lists and zeroes the totals, so registrations that arrive after
    /// this point find empty lists and fresh totals.
    /// </summary>
    private void Awake()
    {
        instance = this;

        coins = new List<Coin>();
        chests = new List<Chest>();
        pots = new List<Pot>();
        breakables = new List<Destructible>();
        plates = new List<PressurePlate>();
        levels = new List<LevelScreen>();
        uncheckedLevels = new List<LevelScreen>();
        amulets = new List<Amulet>();
        guardians = new List<Guardian>();
        sockets = new List<Socket>();
        orbs = new List<Orb>();
        doors = new List<Door>();
        lifeCollectibles = new List<LifeCollectible>();
        orbShards = new List<OrbShard>();

        // Random.Range with int arguments excludes the upper bound, so a missing key yields a seed
        // from 0 to 3. A stored value wins when present.
        randomizeSeedOriginal = CustomPlayerPrefs.GetInt("RandomizeSeed", UnityEngine.Random.Range(0, 4));
        randomizeSeedNeo = CustomPlayerPrefs.GetInt("RandomizeSeedNeo", UnityEngine.Random.Range(0, 4));
        randomizeSeedMorpheus = CustomPlayerPrefs.GetInt("RandomizeSeedMorpheus", UnityEngine.Random.Range(0, 4));
        
        totalCoins = 0;
        totalCoinsNeo = 0;
        totalCoinsMorpheus = 0;
        totalGems = 0;
        totalOrbSockets = 0;
    }

    /// <summary>
    /// Yielding two frames puts the first load after the Start calls of objects present at scene
    /// load. Their registrations are then in the lists that saved ids are matched against.
    /// </summary>
    private IEnumerator Start()
    {
        yield return null;
        yield return null;

        // Writing the seeds back persists any seed drawn at random in Awake.
        CustomPlayerPrefs.SetInt("RandomizeSeed", randomizeSeedOriginal);
        CustomPlayerPrefs.SetInt("RandomizeSeedNeo", randomizeSeedNeo);
        CustomPlayerPrefs.SetInt("RandomizeSeedMorpheus", randomizeSeedMorpheus);

        // Starting the timer full means nothing is written in the first 20 seconds unless a forced
        // save zeroes it.
        saveWaitTime = timeBetweenSaves;

        LoadProgress();

        // With limited lives or campfires on, a dirty flag left after loading is dropped, so the
        // timer does not write the just-loaded state back.
        if (limitedLivesActive || campfiresActive)
        {
            saveDirty = false;
        }

        StartCoroutine(DelayedSave());
    }

    /// <summary>
    /// Runs for the life of the component, once per frame. It drives the progress save and the
    /// settings save owned by PlatformSelection with the same pattern: count a wait down in
    /// unscaled time, then write if dirty. Unscaled time keeps the countdown moving while
    /// Time.timeScale is 0. Example: a coin collected 5 seconds after a write marks the save dirty,
    /// and the file is written about 15 seconds later, when the 20-second wait runs out.
    /// </summary>
    protected IEnumerator DelayedSave()
    {
        bool saveNowProgress = false;
        bool saveNowSettings = false;

        while (true)
        {
            if (saveWaitTime > 0)
            {
                saveWaitTime -= Time.unscaledDeltaTime;
            }
            else if (saveDirty)
            {
                // && binds tighter than ||, so this reads as (neither limited lives nor campfires)
                // or a requested limited-lives save. With either mode on and no such request,
                // dirty progress keeps waiting.
                if (!limitedLivesActive && !campfiresActive || saveWithLimitedLives) saveNowProgress = true;
            }

            if (PlatformSelection.saveSettingsWaitTime > 0)
            {
                PlatformSelection.saveSettingsWaitTime -= Time.unscaledDeltaTime;
            }
            else if (PlatformSelection.saveSettingsDirty)
            {
                saveNowSettings = true;
            }

            // The icon is shown and a frame is yielded before the blocking writes, so the icon can
            // be drawn before the frame that does the file work.
            if (saveNowProgress || saveNowSettings) SaveIcon.Show(true);

            yield return null;

            if (saveNowProgress || saveNowSettings)
            {
                if (saveNowProgress)
                {
                    saveNowProgress = false;
                    // SaveToDisk clears saveDirty and refills the timer, so the next iteration
                    // does not queue the same save again.
                    SaveToDisk();
                }
                if (saveNowSettings)
                {
                    saveNowSettings = false;
                    PlatformSelection.SaveSettingsToDisk();
                }

                SaveIcon.Show(false);

                // One more frame passes after the icon is hidden before the loop resumes counting.
                yield return null;
            }
        }
    }

    /// <summary>
    /// Shows collected/total for the current mode only; coins counted for other modes change their
    /// numbers without changing this text.
    /// </summary>
    public void UpdateCoinsCounter()
    {
        if (gameMode == GameMode.Neo)
        {
            GUIManager.Instance.coinsCounter.text = "" + coinsCollectedNeo + "/" + totalCoinsNeo;
        }
        else if (gameMode == GameMode.Morpheus)
        {
            GUIManager.Instance.coinsCounter.text = "" + coinsCollectedMorpheus + "/" + totalCoinsMorpheus;
        }
        else
        {
            GUIManager.Instance.coinsCounter.text = "" + coinsCollected + "/" + totalCoins;
        }
    }

    protected void UpdateGemsCounter()
    {
        GUIManager.Instance.gemsCounter.text = "" + gemsCollected + "/" + totalGems;
    }

    protected void UpdateOrbSocketsCounter()
    {
        GUIManager.Instance.orbSocketsCounter.text = "" + orbSocketsCollected + "/" + totalOrbSockets; 
    }

    /// <summary>
    /// The shard total is fixed at 4 here, and orbShardsIcons must hold at least 4 entries. Icon i
    /// shows when i is below the collected count, so 2 shards light icons 0 and 1.
    /// </summary>
    protected void UpdateOrbShardsCounter()
    {
        GUIManager.Instance.orbShardsCounter.text = "" + orbShardsCollected + "/4";
        for (int i = 0; i < 4; i++)
        {
            GUIManager.Instance.orbShardsIcons[i].SetActive(i < orbShardsCollected);
        }
    }

    public void UpdateBulletsCounter()
    {
        if (gameMode == GameMode.Neo)
        {
            GUIManager.Instance.bulletsCounter.text = "" + bulletsNeo + "/" + bulletClip;
        }
        else if (gameMode == GameMode.Morpheus)
        {
            GUIManager.Instance.bulletsCounter.text = "" + bulletsMorpheus + "/" + bulletClip;
        }
        else
        {
            GUIManager.Instance.bulletsCounter.text = "" + bulletsOriginal + "/" + bulletClip;
        }
    }

    /// <summary>
    /// Same choice as CoinsCollected, but for a given mode; any value other than Neo or Morpheus
    /// falls to Original.
    /// </summary>
    public int GetCoinsForGameMode(GameMode mode)
    {
        if (mode == GameMode.Neo)
        {
            return coinsCollectedNeo;
        }
        else if (mode == GameMode.Morpheus)
        {
            return coinsCollectedMorpheus;
        }
        else
        {
            return coinsCollected;
        }
    }

    public int CoinsCollected
    {
        get
        {
            if (gameMode == GameMode.Neo)
            {
                return coinsCollectedNeo;
            }
            else if (gameMode == GameMode.Morpheus)
            {
                return coinsCollectedMorpheus;
            }
            else
            {
                return coinsCollected;
            }
        }
    }

    /// <summary>
    /// Reads and writes the current mode's ammo. The setter refreshes the HUD, so callers do not
    /// need to.
    /// </summary>
    public int Bullets
    {
        get
        {
            if (gameMode == GameMode.Neo)
            {
                return bulletsNeo;
            }
            else if (gameMode == GameMode.Morpheus)
            {
                return bulletsMorpheus;
            }
            else
            {
                return bulletsOriginal;
            }
        }
        set
        {
            if (gameMode == GameMode.Neo)
            {
                bulletsNeo = value;
            }
            else if (gameMode == GameMode.Morpheus)
            {
                bulletsMorpheus = value;
            }
            else
            {
                bulletsOriginal = value;
            }
            UpdateBulletsCounter();
        }
    }

    /// <summary>
    /// Shared across modes. The setter refreshes the gem counter, which is why CollectGem
    /// increments through the property.
    /// </summary>
    public int Gems
    {
        get { return gemsCollected; }
        set
        {
            gemsCollected = value;
            UpdateGemsCounter();
        }
    }

    /// <summary>
    /// The coin's own coinType overrides the mode argument, so the argument matters only when coin
    /// is null. After the count and HUD update, every registered guardian re-checks its status,
    /// achievements are tested for the coin's mode, and a save is requested unless save is false.
    /// </summary>
    public void CollectCoin(Coin coin, bool save = true, GameMode mode = GameMode.Original)
    {
        GameMode coinMode = mode;
        if (coin != null)
        {
            coinMode = coin.coinType;
        }

        if (coinMode == GameMode.Neo)
        {
            coinsCollectedNeo++;
        }
        else if (coinMode == GameMode.Morpheus)
        {
            coinsCollectedMorpheus++;
        }
        else
        {
            coinsCollected++;
        }

        UpdateCoinsCounter();
        if (coin != null) coin.collected = true;
        foreach (Guardian guardian in guardians)
        {
            guardian.UpdateStatus();
        }
        // Original achievements are nested: HighFive at 5 coins, Got99 at 99, and Hoarder tested
        // only inside the 99 branch. For example, with 120 total coins the 99th coin unlocks Got99
        // and the 120th unlocks Hoarder.
        if (coinMode == GameMode.Original)
        {
            if (coinsCollected >= 5)
            {
                JalroVio.AchievementsManager.Instance.UnlockAchievement(JalroVio.AchievementsManager.AchievementID.HighFive, true);
                if (coinsCollected >= 99)
                {
                    JalroVio.AchievementsManager.Instance.UnlockAchievement(JalroVio.AchievementsManager.AchievementID.Got99, true);
                    if (coinsCollected >= totalCoins)
                    {
                        JalroVio.AchievementsManager.Instance.UnlockAchievement(JalroVio.AchievementsManager.AchievementID.Hoarder, true);
                    }
                }
            }
        }
        else if (coinMode == GameMode.Neo)
        {
            // Neo and Morpheus unlock their hoarder achievement once the collected count reaches
            // the registered total for that mode.
            if (coinsCollectedNeo >= totalCoinsNeo)
            {
                JalroVio.AchievementsManager.Instance.UnlockAchievement(JalroVio.AchievementsManager.AchievementID.NeoHoarder, true);
            }
        }
        else if (coinMode == GameMode.Morpheus)
        {
            if (coinsCollectedMorpheus >= totalCoinsMorpheus)
            {
                JalroVio.AchievementsManager.Instance.UnlockAchievement(JalroVio.AchievementsManager.AchievementID.MorpheusHoarder, true);
            }
        }
        if (save)
        {
            SaveProgress();
        }
    }

    /// <summary>
    /// Every gem unlocks Shiny. ChestMaster follows once the count reaches totalGems, which counts
    /// the chests registered as holding a gem.
    /// </summary>
    public void CollectGem(Gem gem, bool save = true)
    {
        Gems++;

        foreach (Guardian guardian in guardians)
        {
            guardian.UpdateStatus();
        }

        JalroVio.AchievementsManager.Instance.UnlockAchievement(JalroVio.AchievementsManager.AchievementID.Shiny, true);
        if (Gems >= totalGems)
        {
            JalroVio.AchievementsManager.Instance.UnlockAchievement(JalroVio.AchievementsManager.AchievementID.ChestMaster, true);
        }
        if (save)
        {
            SaveProgress();
        }
    }

    public void CollectChest(Chest chest, bool save = true)
    {
        chest.collected = true;
    }

    /// <summary>
    /// A pot that holds a coin makes no save request here, even when save is true.
    /// </summary>
    public void CollectPot(Pot pot, bool save = true)
    {
        pot.collected = true;

        if (save && !pot.holdsCoin)
        {
            SaveProgress();
        }
    }

    public void BreakDestructible(Destructible breakable, bool save = true)
    {
        breakable.isBroken = true;
        if(save) SaveProgress();
    }

    /// <summary>
    /// Only requests a save; the plate argument is not read.
    /// </summary>
    public void ActivatePressurePlate(PressurePlate plate, bool save = true)
    {
        if (save) SaveProgress();
    }

    /// <summary>
    /// The GateCrasher check runs only when save is true and reads each registered door's opened
    /// flag, so the door passed in counts only if it is already flagged. With no registered doors,
    /// the check passes at once.
    /// </summary>
    public void OpenDoor(Door door, bool save = true)
    {
        if (save)
        {
            bool allOpen = true;
            foreach (Door prevDoor in doors)
            {
                if (!prevDoor.opened)
                {
                    allOpen = false;
                    break;
                }
            }
            if (allOpen)
            {
                JalroVio.AchievementsManager.Instance.UnlockAchievement(JalroVio.AchievementsManager.AchievementID.GateCrasher, true);
            }
            SaveProgress();
        }
    }

    public int CountOpenedDoors()
    {
        int count = 0;
        foreach (Door door in doors)
        {
            if(door.opened)
            {
                count++;
            }
        }
        return count;
    }

    public int TotalDoors()
    {
        return doors.Count;
    }

    public void VisitLevelScreen(LevelScreen level, bool save = true)
    {
        if (save) SaveProgress();
    }

    /// <summary>
    /// The chalice and the golden spider are left out of the scroll count. Other amulets add to the
    /// slot chosen by their amuletType, which must be a valid index into the three-element array.
    /// </summary>
    public void CollectAmulet(Amulet amulet, bool save = true)
    {
        if (amulet != chalice && amulet != goldenSpider)
        {
            currentScrolls[(int)amulet.amuletType]++;
        }

        amulet.collected = true;

        if (save) SaveProgress();
    }

    public void CollectGuardian(Guardian guardian, bool save = true)
    {
        guardian.collected = true;

        if (save) SaveProgress();
    }

    /// <summary>
    /// Socketeer unlocks when the activated count reaches the number of registered sockets.
    /// </summary>
    public void ActivateSocket(Socket socket, bool save = true)
    {
        socket.activated = true;
        orbSocketsCollected++;

        UpdateOrbSocketsCounter();

        foreach (Guardian guardian in guardians)
        {
            guardian.UpdateStatus();
        }

        if(orbSocketsCollected >= totalOrbSockets)
        {
            JalroVio.AchievementsManager.Instance.UnlockAchievement(JalroVio.AchievementsManager.AchievementID.Socketeer, true);
        }

        if (save) SaveProgress();
    }

    /// <summary>
    /// A null orb still requests a save.
    /// </summary>
    public void CollectOrb(Orb orb, bool save = true)
    {
        if(orb != null) orb.collected = true;

        if (save) SaveProgress();
    }

    public void CollectOrbShard(OrbShard shard, bool save = true)
    {
        shard.collected = true;
        orbShardsCollected++;
        UpdateOrbShardsCounter();

        if (save) SaveProgress();
    }

    public void CollectLifeCollectible(LifeCollectible lifeCollectible, bool save = true)
    {
        if (lifeCollectible != null) lifeCollectible.collected = true;

        if (save) SaveProgress();
    }

    /// <summary>
    /// Coins with coinId -1 stay out of both the list and the totals, so they are neither counted
    /// nor saved. A coin already in the list is ignored, which keeps the totals from counting it
    /// twice.
    /// </summary>
    public void RegisterCoin(Coin coin)
    {
        if (coin.coinId != -1 && !coins.Contains(coin))
        {
            coins.Add(coin);
            if(coin.coinType == GameMode.Neo)
            {
                totalCoinsNeo++;
            }
            else if (coin.coinType == GameMode.Morpheus)
            {
                totalCoinsMorpheus++;
            }
            else
            {
                totalCoins++;
            }            
            UpdateCoinsCounter();
        }
    }

    /// <summary>
    /// A chest with a gem adds one to totalGems. Otherwise its coinsCount goes to the total for the
    /// mode named by its coin prefab's Coin component, so that prefab must carry a Coin. Example: a
    /// chest with coinsCount 3 and a Neo prefab raises totalCoinsNeo by 3.
    /// </summary>
    public void RegisterChest(Chest chest)
    {
        if (!chests.Contains(chest))
        {
            chests.Add(chest);
            if (chest.holdsGem)
            {
                totalGems++;
                UpdateGemsCounter();
            }
            else
            {
                if (chest.coinPrefab.GetComponent<Coin>().coinType == GameMode.Neo)
                {
                    totalCoinsNeo += chest.coinsCount;
                }
                else if (chest.coinPrefab.GetComponent<Coin>().coinType == GameMode.Morpheus)
                {
                    totalCoinsMorpheus += chest.coinsCount;
                }
                else
                {
                    totalCoins += chest.coinsCount;
                }
                UpdateCoinsCounter();
            }
        }
    }

    /// <summary>
    /// A pot holding a coin adds exactly one coin to the total for its prefab's mode; other pots
    /// change no totals.
    /// </summary>
    public void RegisterPot(Pot pot)
    {
        if (!pots.Contains(pot))
        {
            pots.Add(pot);
            if (pot.holdsCoin)
            {
                if (pot.coinPrefab.GetComponent<Coin>().coinType == GameMode.Neo)
                {
                    totalCoinsNeo += 1;
                }
                else if (pot.coinPrefab.GetComponent<Coin>().coinType == GameMode.Morpheus)
                {
                    totalCoinsMorpheus += 1;
                }
                else
                {
                    totalCoins += 1;
                }
                UpdateCoinsCounter();
            }
        }
    }

    public void RegisterDestructible(Destructible breakable)
    {
        if (!breakables.Contains(breakable))
        {
            breakables.Add(breakable);
        }
    }

    public void RegisterPressurePlate(PressurePlate plate)
    {
        if (!plates.Contains(plate))
        {
            plates.Add(plate);
        }
    }

    public void RegisterDoor(Door door)
    {
        if (!doors.Contains(door))
        {
            doors.Add(door);
        }
    }

    /// <summary>
    /// activeInHierarchy is tested here, so an icon hidden only because a parent is inactive still
    /// counts as unchecked.
    /// </summary>
    public void RegisterLevelScreen(LevelScreen level)
    {
        if (!levels.Contains(level))
        {
            levels.Add(level);
            if (level.hasCompletedIcon && !level.completedIcon.activeInHierarchy)
            {
                uncheckedLevels.Add(level);
            }
        }
    }

    public void RegisterAmulet(Amulet amulet)
    {
        if (!amulets.Contains(amulet))
        {
            amulets.Add(amulet);
        }
    }

    public void RegisterGuardian(Guardian guardian)
    {
        if (!guardians.Contains(guardian))
        {
            guardians.Add(guardian);
        }
    }

    public void RegisterSocket(Socket socket)
    {
        if (!sockets.Contains(socket))
        {
            sockets.Add(socket);
            totalOrbSockets++;
            UpdateOrbSocketsCounter();
        }
    }

    public void RegisterOrb(Orb orb)
    {
        if (!orbs.Contains(orb))
        {
            orbs.Add(orb);
        }
    }

    public void RegisterOrbShard(OrbShard shard)
    {
        if (!orbShards.Contains(shard))
        {
            orbShards.Add(shard);
        }
    }

    public void RegisterLifeCollectible(LifeCollectible lifeCollectible)
    {
        if (!lifeCollectibles.Contains(lifeCollectible))
        {
            lifeCollectibles.Add(lifeCollectible);
        }
    }

    /// <summary>
    /// Returns at once when the current mode's map achievement is already held. Otherwise it walks
    /// the unchecked list, dropping current-mode levels whose completed icon is now active and
    /// stopping at the first that is not; levels of other modes are skipped and kept. When no
    /// current-mode level is left unchecked, the mode's achievement unlocks.
    /// </summary>
    public void CheckAllMapChecked()
    {
        if ((gameMode == GameMode.Original && JalroVio.AchievementsManager.Instance.IsAchievementUnlocked(JalroVio.AchievementsManager.AchievementID.Check)) ||
            (gameMode == GameMode.Neo && JalroVio.AchievementsManager.Instance.IsAchievementUnlocked(JalroVio.AchievementsManager.AchievementID.NeoCompletionist)) ||
            (gameMode == GameMode.Morpheus && JalroVio.AchievementsManager.Instance.IsAchievementUnlocked(JalroVio.AchievementsManager.AchievementID.MorpheusCheck)))
        {
            return;
        }

        bool allChecked = true;
        for (int i = 0; i < uncheckedLevels.Count; i++)
        {
            if (gameMode == uncheckedLevels[i].levelType)
            {
                if (!uncheckedLevels[i].completedIcon.activeSelf)
                {
                    allChecked = false;
                    break;
                }
                else
                {
                    // Stepping i back keeps the loop from skipping the element that shifts into
                    // the removed slot. Example: with [A done, B of another mode, C not done], A
                    // is removed, B is skipped, and C ends the scan with allChecked false.
                    uncheckedLevels.RemoveAt(i);
                    --i;
                }
            }
        }
        if (allChecked)
        {
            if (gameMode == GameMode.Original)
            {
                JalroVio.AchievementsManager.Instance.UnlockAchievement(JalroVio.AchievementsManager.AchievementID.Check, true);
            }
            else if (gameMode == GameMode.Neo)
            {
                JalroVio.AchievementsManager.Instance.UnlockAchievement(JalroVio.AchievementsManager.AchievementID.NeoCompletionist, true);
            }
            else if (gameMode == GameMode.Morpheus)
            {
                JalroVio.AchievementsManager.Instance.UnlockAchievement(JalroVio.AchievementsManager.AchievementID.MorpheusCheck, true);
            }
        }
    }

    /// <summary>
    /// Counts kills for every mode, but only Original checks ColdHeart at 50 kills and requests a
    /// save.
    /// </summary>
    public void KillEnemy()
    {
        enemiesKilled[(int)gameMode]++;
        if (gameMode == GameMode.Original)
        {
            if (enemiesKilled[(int)gameMode] >= 50)
            {
                JalroVio.AchievementsManager.Instance.UnlockAchievement(JalroVio.AchievementsManager.AchievementID.ColdHeart, true);
            }
            SaveProgress();
        }
    }

    /// <summary>
    /// Uses scaled deltaTime, so play time stops while timeScale is 0, unlike the save countdown.
    /// </summary>
    private void Update()
    {
        currentTime[(int)gameMode] += Time.deltaTime;
    }

    /// <summary>
    /// Merges the current run into the current mode's records only, taking the minimum where less
    /// is better and the maximum otherwise. The mode-specific records change only in their own
    /// mode. Morpheus max lives is floored to an int first, so 6.5 is recorded as 6.
    /// </summary>
    public void UpdateBestStats()
    {
        int mode = (int)gameMode;

        bestTime[mode] = Mathf.Min(currentTime[mode], bestTime[mode]);
        bestDeaths[mode] = Mathf.Min(currentDeaths[mode], bestDeaths[mode]);
        bestCoins[mode] = Mathf.Max(CoinsCollected, bestCoins[mode]);
        bestScrolls[mode] = Mathf.Max(currentScrolls[mode], bestScrolls[mode]);
        bestRooms[mode] = Mathf.Max(currentRooms[mode], bestRooms[mode]);
        if (gameMode == GameMode.Original)
        {
            bestShots[mode] = Mathf.Min(currentShots[mode], bestShots[mode]);
            bestEnemies[mode] = Mathf.Min(enemiesKilled[mode], bestEnemies[mode]);
        } else if (gameMode == GameMode.Neo)
        {
            bestJumps[mode] = Mathf.Min(currentJumps[mode], bestJumps[mode]);
            bestOrbs[mode] = Mathf.Max(orbSocketsCollected, bestOrbs[mode]);
        } else if (gameMode == GameMode.Morpheus)
        {
            bestMaxLives[mode] = Mathf.Max(Mathf.FloorToInt(player.MaxLives), bestMaxLives[mode]);
            bestTeleports[mode] = Mathf.Min(currentTeleports[mode], bestTeleports[mode]);
            bestRevives[mode] = Mathf.Min(currentRevives[mode], bestRevives[mode]);
        }
    }

    /// <summary>
    /// Without the flag, this marks the save dirty and leaves the timing to DelayedSave. With the
    /// flag, it only pulls an already-dirty save forward by zeroing the wait; a clean save stays
    /// clean. A forced save is still held by the limited-lives/campfire gate, and nothing happens
    /// before the first load.
    /// </summary>
    public void SaveProgress(bool forceNowIfDirty = false)
    {
        if (!gameLoaded) return;

        if (forceNowIfDirty)
        {
            if (saveDirty) saveWaitTime = 0;
        }
        else
        {
            saveDirty = true;
        }
    }

    /// <summary>
    /// If progress is pending, this opens the limited-lives/campfire gate for one write and zeroes
    /// the wait, so the save loop writes on its next pass.
    /// </summary>
    public void SaveProgressWithLimitedLives()
    {
        if (!gameLoaded) return;

        if (saveDirty)
        {
            saveWithLimitedLives = true;
            saveWaitTime = 0;
        }
    }

    /// <summary>
    /// Flags and timer are reset before writing, so a save requested during the write waits the
    /// full interval. The file sits under persistentDataPath, in a subfolder named by the social
    /// platform's user id when that id is non-empty, so each signed-in user keeps separate
    /// progress.
    /// </summary>
    protected void SaveToDisk()
    {
        saveDirty = false;
        saveWithLimitedLives = false;
        saveWaitTime = timeBetweenSaves;

        FPSCounter.errorText = "Saving progress to disk";

        string userId = SocialPlatformManager.ActivePlatform.CurrentUserSocialId.Equals(string.Empty) ? string.Empty : "/" + SocialPlatformManager.ActivePlatform.CurrentUserSocialId;
        if (!Directory.Exists(Application.persistentDataPath + userId))
        {
            Directory.CreateDirectory(Application.persistentDataPath + userId);
        }

        FileStream file = File.OpenWrite(Application.persistentDataPath + userId + "/progress.dat");
        BinaryWriter writer = new BinaryWriter(file);

        BinaryWriterPushData(writer);

        writer.Close();
        file.Close();
    }

    /// <summary>
    /// Defines the progress.dat layout. BinaryReaderPullData reads the same fields in the same
    /// order and types, so any change here must be mirrored there. Collections are written as a
    /// count followed by each object's own Save output; the loader reads an id before handing each
    /// entry to Load. New fields go after the last section, where the loader's end-of-file checks
    /// let a shorter file stop early.
    /// </summary>
    public void BinaryWriterPushData(BinaryWriter writer)
    {
        writer.Write(coins.Count);
        foreach (Coin coin in coins)
        {
            coin.Save(writer);
        }

        writer.Write(chests.Count);
        foreach (Chest chest in chests)
        {
            chest.Save(writer);
        }

        writer.Write(pots.Count);
        foreach (Pot pot in pots)
        {
            pot.Save(writer);
        }

        writer.Write(breakables.Count);
        foreach (Destructible breakable in breakables)
        {
            breakable.Save(writer);
        }

        writer.Write(plates.Count);
        foreach (PressurePlate plate in plates)
        {
            plate.Save(writer);
        }

        writer.Write(levels.Count);
        foreach (LevelScreen level in levels)
        {
            level.Save(writer);
        }

        //Extra global variables and saving player state (mode dependent)

        writer.Write(bulletsOriginal);

        if (isDemo)
        {
            writer.Write(-97f);
            writer.Write(1190f);
        }
        else
        {
            writer.Write(respawnPoint.x);
            writer.Write(respawnPoint.y);
        }

        writer.Write(amulets.Count);
        foreach (Amulet amulet in amulets)
        {
            amulet.Save(writer);
        }

        writer.Write(guardians.Count);
        foreach (Guardian guardian in guardians)
        {
            guardian.Save(writer);
        }

        // Only Original's kill count is saved at this point; the Neo and Morpheus counts follow
        // with their mode stats.
        writer.Write(enemiesKilled[(int)GameMode.Original]);

        // Achievements are written in two counted blocks, IDs 0 to 14 and then 15 to 39. The
        // loader numbers the second block on from the first block's count, so the split must stay
        // in step with it.
        writer.Write(15);
        for (int i = 0; i < 15; i++)
        {
            writer.Write(JalroVio.AchievementsManager.Instance.IsAchievementUnlocked((JalroVio.AchievementsManager.AchievementID)i));
        }

        writer.Write(25);
        for (int i = 15; i < 40; i++)
        {
            writer.Write(JalroVio.AchievementsManager.Instance.IsAchievementUnlocked((JalroVio.AchievementsManager.AchievementID)i));
        }

        writer.Write(currentTime[(int)GameMode.Original]);
        writer.Write(currentDeaths[(int)GameMode.Original]);
        writer.Write(currentShots[(int)GameMode.Original]);

        writer.Write(sockets.Count);
        foreach (Socket socket in sockets)
        {
            socket.Save(writer);
        }

        writer.Write(orbs.Count);
        foreach (Orb orb in orbs)
        {
            orb.Save(writer);
        }

        // Neo's block: respawn x and y, time, deaths, shots, kills, jumps, then bullets. The
        // loader reads it back field for field.
        writer.Write(respawnPointNeo.x);
        writer.Write(respawnPointNeo.y);
        writer.Write(currentTime[(int)GameMode.Neo]);
        writer.Write(currentDeaths[(int)GameMode.Neo]);
        writer.Write(currentShots[(int)GameMode.Neo]);
        writer.Write(enemiesKilled[(int)GameMode.Neo]);
        writer.Write(currentJumps[(int)GameMode.Neo]);
        writer.Write(bulletsNeo);

        writer.Write(respawnPointMorpheus.x);
        writer.Write(respawnPointMorpheus.y);
        writer.Write(currentTime[(int)GameMode.Morpheus]);
        writer.Write(currentDeaths[(int)GameMode.Morpheus]);
        writer.Write(currentShots[(int)GameMode.Morpheus]);
        writer.Write(enemiesKilled[(int)GameMode.Morpheus]);
        writer.Write(currentLives[(int)GameMode.Morpheus]);
        writer.Write(currentTeleports[(int)GameMode.Morpheus]);
        writer.Write(bulletsMorpheus);

        //Save new items collected

        writer.Write(doors.Count);
        foreach (Door door in doors)
        {
            door.Save(writer);
        }

        writer.Write(lifeCollectibles.Count);
        foreach (LifeCollectible lifeCollectible in lifeCollectibles)
        {
            lifeCollectible.Save(writer);
        }

        // The loader reads this pair back as an int and a float and discards it; lives are
        // restored from the final block.
        writer.Write(player.CurrentLives);
        writer.Write(player.MaxLives);

        writer.Write(orbShards.Count);
        foreach (OrbShard shard in orbShards)
        {
            shard.Save(writer);
        }

        //New hard mode save data

        writer.Write(currentRevives[(int)GameMode.Morpheus]);
        writer.Write(ghostsTriggered);

        //Game modifiers

        for (int i = 0; i < 3; i++)
        {
            // ModifierType.Count booleans per mode, in mode order. The loader reads the same
            // number, so changing that enum changes the file size.
            for (int k = 0; k < (int)GameModifier.ModifierType.Count; k++)
            { 
                writer.Write(gameModifiersActive[i][k]);
            }
        }

        //Lives storage for all game modes

        for (int i = 0; i < 3; i++)
        {
            // For the mode in play, the player's target lives are written instead of the stored
            // arrays, so the saved values come from the player.
            if (gameModeSelected && i == (int)gameMode)
            {
                writer.Write(player.targetCurrentLives);
                writer.Write(player.targetMaxLives);
            }
            else
            {
                writer.Write(currentLives[i]);
                writer.Write(currentMaxLives[i]);
            }
        }
    }

    /// <summary>
    /// Marks the game as loaded before touching the file, so saves are allowed afterward even when
    /// no file exists. The path is built the same way as in SaveToDisk.
    /// </summary>
    public void LoadProgress()
    {
        gameLoaded = true;

        string userId = SocialPlatformManager.ActivePlatform.CurrentUserSocialId.Equals(string.Empty) ? string.Empty : "/" + SocialPlatformManager.ActivePlatform.CurrentUserSocialId;
        if (File.Exists(Application.persistentDataPath + userId + "/progress.dat"))
        {
            FileStream file = File.OpenRead(Application.persistentDataPath + userId + "/progress.dat");
            BinaryReader reader = new BinaryReader(file);

            // A file cut short inside a section loads what it holds; the rest keep their defaults.
            try
            {
                BinaryReaderPullData(reader, file);
            }
            catch (EndOfStreamException)
            {
            }

            CloseSaveFile(file, reader);
        }
    }

    /// <summary>
    /// Reads sections in the order BinaryWriterPushData writes them. Each collection section reads
    /// a count, then for each entry an id matched by linear search against the registered objects,
    /// whose Load reads the rest. After most sections, reaching the end of the file closes the
    /// reader and returns. Fields for the mode named by noLoadOnReset are still read but thrown
    /// away, so the reader stays aligned for later fields.
    /// </summary>
    public void BinaryReaderPullData(BinaryReader reader, Stream file)
    {
        int count = reader.ReadInt32();
        int id;

        bool hadId = false;
        for (int i = 0; i < count; i++)
        {
            id = reader.ReadInt32();
            hadId = false;
            foreach (Coin item in coins)
            {
                if (item.coinId == id)
                {
                    hadId = true;
                    item.Load(reader);
                    break;
                }
            }
            // An id with no registered object is logged and its payload skipped as one boolean.
            // The next id is read from the right place only when the unknown entry held exactly
            // that one boolean.
            if (!hadId)
            {
                Debug.LogWarning("PROGRESS LOAD: Read inexistent coin id: " + id);
                reader.ReadBoolean();
            }
        }

        // Position equal to Length means the file ended after this section; every later field
        // keeps its current value.
        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            id = reader.ReadInt32();
            hadId = false;
            foreach (Chest item in chests)
            {
                if (item.chestId == id)
                {
                    hadId = true;
                    item.Load(reader);
                    break;
                }
            }
            if (!hadId)
            {
                Debug.LogWarning("PROGRESS LOAD: Read inexistent chest id: " + id);
                reader.ReadBoolean();
            }
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            id = reader.ReadInt32();
            hadId = false;
            foreach (Pot item in pots)
            {
                if (item.potId == id)
                {
                    hadId = true;
                    item.Load(reader);
                    break;
                }
            }
            if (!hadId)
            {
                Debug.LogWarning("PROGRESS LOAD: Read inexistent pot id: " + id);
                reader.ReadBoolean();
            }
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            id = reader.ReadInt32();
            hadId = false;
            foreach (Destructible breakable in breakables)
            {
                if (breakable.destructibleId == id)
                {
                    hadId = true;
                    breakable.Load(reader);
                    break;
                }
            }
            if (!hadId)
            {
                Debug.LogWarning("PROGRESS LOAD: Read inexistent destructible id: " + id);
                reader.ReadBoolean();
            }
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            id = reader.ReadInt32();
            hadId = false;
            foreach (PressurePlate plate in plates)
            {
                if (plate.plateId == id)
                {
                    hadId = true;
                    plate.Load(reader);
                    break;
                }
            }
            if (!hadId)
            {
                Debug.LogWarning("PROGRESS LOAD: Read inexistent pressure plate id: " + id);
                reader.ReadBoolean();
            }
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            id = reader.ReadInt32();
            hadId = false;
            foreach (LevelScreen levelScreen in levels)
            {
                if (levelScreen.levelId == id)
                {
                    hadId = true;
                    levelScreen.Load(reader);
                    break;
                }
            }
            if (!hadId)
            {
                Debug.LogWarning("PROGRESS LOAD: Read inexistent level screen id: " + id);
                reader.ReadBoolean();
            }
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        // When Original is being reset, its three values are read and dropped so the following
        // sections still line up.
        if (noLoadOnReset != (int)GameMode.Original)
        {
            bulletsOriginal = reader.ReadInt32();
            respawnPoint.x = reader.ReadSingle();
            respawnPoint.y = reader.ReadSingle();
        }
        else
        {
            reader.ReadInt32();
            reader.ReadSingle();
            reader.ReadSingle();
        }

        // In demo builds the Original respawn point is forced to a fixed pair, whatever the file
        // held.
        if (isDemo)
        {
            respawnPoint.x = -578f;
            respawnPoint.y = 392f;
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            id = reader.ReadInt32();
            hadId = false;
            foreach (Amulet amulet in amulets)
            {
                if (amulet.amuletId == id)
                {
                    hadId = true;
                    amulet.Load(reader);
                    break;
                }
            }
            if (!hadId)
            {
                Debug.LogWarning("PROGRESS LOAD: Read inexistent amulet id: " + id);
                reader.ReadBoolean();
            }
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            id = reader.ReadInt32();
            hadId = false;
            foreach (Guardian guardian in guardians)
            {
                if (guardian.guardianId == id)
                {
                    hadId = true;
                    guardian.Load(reader);
                    break;
                }
            }
            if (!hadId)
            {
                Debug.LogWarning("PROGRESS LOAD: Read inexistent guardian id: " + id);
                reader.ReadBoolean();
            }
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        if (noLoadOnReset != (int)GameMode.Original)
        {
            enemiesKilled[(int)GameMode.Original] = reader.ReadInt32();
        }
        else
        {
            reader.ReadInt32();
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        // ReadBoolean is the left operand of ||, so it runs on every pass. If the prefs check came
        // first, a set pref would skip the read and misalign the rest of the file. IDs at or
        // beyond the manager's Count are read but not unlocked.
        count = reader.ReadInt32();

        for (int i = 0; i < count; i++)
        {
            if (reader.ReadBoolean() || CustomPlayerPrefs.GetInt("Achievement" + i, 0) == 1)
            {
                if (i < (int)JalroVio.AchievementsManager.AchievementID.Count)
                {
                    JalroVio.AchievementsManager.Instance.UnlockAchievement((JalroVio.AchievementsManager.AchievementID)i, false);
                }
            }
        }

        // A file that ends after the first achievement block gets fixed Original time, death and
        // shot values, unless Original is being reset.
        if (file.Position == file.Length)
        {
            if (noLoadOnReset != (int)GameMode.Original)
            {
                currentTime[(int)GameMode.Original] = 9000f;
                currentDeaths[(int)GameMode.Original] = 100;
                currentShots[(int)GameMode.Original] = 500;
            }
            CloseSaveFile(file, reader);
            return;
        }

        int secondCount = reader.ReadInt32();

        // The second block continues numbering after the first, so with the written counts of 15
        // and 25 it covers IDs 15 to 39.
        for (int i = count; i < count + secondCount; i++)
        {
            if (reader.ReadBoolean() || CustomPlayerPrefs.GetInt("Achievement" + i, 0) == 1)
            {
                if (i < (int)JalroVio.AchievementsManager.AchievementID.Count)
                {
                    JalroVio.AchievementsManager.Instance.UnlockAchievement((JalroVio.AchievementsManager.AchievementID)i, false);
                }
            }
        }

        if (file.Position == file.Length)
        {
            if (noLoadOnReset != (int)GameMode.Original)
            {
                currentTime[(int)GameMode.Original] = 9000f;
                currentDeaths[(int)GameMode.Original] = 100;
                currentShots[(int)GameMode.Original] = 500;
            }
            CloseSaveFile(file, reader);
            return;
        }

        if (noLoadOnReset != (int)GameMode.Original)
        {
            currentTime[(int)GameMode.Original] = reader.ReadSingle();
            // A time under one second while coinsCollected is above zero is treated as bad data:
            // the same fixed Original stats are set and the rest of the file is not read.
            if (currentTime[(int)GameMode.Original] < 1 && coinsCollected > 0)
            {
                //Catch bad data
                currentTime[(int)GameMode.Original] = 9000f;
                currentDeaths[(int)GameMode.Original] = 100;
                currentShots[(int)GameMode.Original] = 500;
                CloseSaveFile(file, reader);
                return;
            }
            currentDeaths[(int)GameMode.Original] = reader.ReadInt32();
            currentShots[(int)GameMode.Original] = reader.ReadInt32();
        }
        else
        {
            reader.ReadSingle();
            reader.ReadInt32();
            reader.ReadInt32();
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        // A zero socket count ends the load here, so the orbs and every field after them keep
        // their current values.
        count = reader.ReadInt32();
        if (count == 0)
        {
            CloseSaveFile(file, reader);
            return;
        }

        for (int i = 0; i < count; i++)
        {
            id = reader.ReadInt32();
            hadId = false;
            foreach (Socket socket in sockets)
            {
                if (socket.socketId == id)
                {
                    hadId = true;
                    socket.Load(reader);
                    break;
                }
            }
            if (!hadId)
            {
                Debug.LogWarning("PROGRESS LOAD: Read inexistent socket id: " + id);
                reader.ReadBoolean();
            }
        }

        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            id = reader.ReadInt32();
            hadId = false;
            foreach (Orb orb in orbs)
            {
                if (orb.orbId == id)
                {
                    hadId = true;
                    orb.Load(reader);
                    break;
                }
            }
            // Orb entries are skipped as two booleans, not one.
            if (!hadId)
            {
                Debug.LogWarning("PROGRESS LOAD: Read inexistent orb id: " + id);
                reader.ReadBoolean();
                reader.ReadBoolean();
            }
        }

        if (noLoadOnReset != (int)GameMode.Neo)
        {
            respawnPointNeo.x = reader.ReadSingle();
            respawnPointNeo.y = reader.ReadSingle();
        }
        else
        {
            reader.ReadSingle();
            reader.ReadSingle();
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        if (noLoadOnReset != (int)GameMode.Neo)
        {
            currentTime[(int)GameMode.Neo] = reader.ReadSingle();
            currentDeaths[(int)GameMode.Neo] = reader.ReadInt32();
            currentShots[(int)GameMode.Neo] = reader.ReadInt32();
            enemiesKilled[(int)GameMode.Neo] = reader.ReadInt32();
            currentJumps[(int)GameMode.Neo] = reader.ReadInt32();
            bulletsNeo = reader.ReadInt32();
        }
        else
        {
            reader.ReadSingle();
            reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        if (noLoadOnReset != (int)GameMode.Morpheus)
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();

            //Catch bad data in the event the file was read out of place
            if (Mathf.Abs(x) <= 0.01f && Mathf.Abs(y) <= 0f)
            {
                CloseSaveFile(file, reader);
                return;
            }

            respawnPointMorpheus.x = x;
            respawnPointMorpheus.y = y;
        }
        else
        {
            reader.ReadSingle();
            reader.ReadSingle();
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        if (noLoadOnReset != (int)GameMode.Morpheus)
        {
            currentTime[(int)GameMode.Morpheus] = reader.ReadSingle();
            currentDeaths[(int)GameMode.Morpheus] = reader.ReadInt32();
            currentShots[(int)GameMode.Morpheus] = reader.ReadInt32();
            enemiesKilled[(int)GameMode.Morpheus] = reader.ReadInt32();
            // This slot holds Morpheus currentLives as written, and it is skipped here; per-mode lives
            // come from the trailing block.
            reader.ReadInt32();
            currentTeleports[(int)GameMode.Morpheus] = reader.ReadInt32();
            bulletsMorpheus = reader.ReadInt32();
        }
        else
        {
            reader.ReadSingle();
            reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            id = reader.ReadInt32();
            hadId = false;
            foreach (Door door in doors)
            {
                if (door.doorId == id)
                {
                    hadId = true;
                    door.Load(reader);
                    break;
                }
            }
            if (!hadId)
            {
                Debug.LogWarning("PROGRESS LOAD: Read inexistent door id: " + id);
                reader.ReadBoolean();
            }
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            id = reader.ReadInt32();
            hadId = false;
            foreach (LifeCollectible lifeCollectible in lifeCollectibles)
            {
                if (lifeCollectible.lifeCollectibleId == id)
                {
                    hadId = true;
                    lifeCollectible.Load(reader);
                    break;
                }
            }
            if (!hadId)
            {
                Debug.LogWarning("PROGRESS LOAD: Read inexistent life collectible id: " + id);
                reader.ReadBoolean();
            }
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        // Both branches read and discard the player lives pair, since the final block supplies
        // lives.
        if (noLoadOnReset != (int)GameMode.Morpheus)
        {
            reader.ReadInt32();
            reader.ReadSingle();
        }
        else
        {
            reader.ReadInt32();
            reader.ReadSingle();
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        // As with sockets, a zero shard count ends the load, leaving revives, ghosts, modifiers
        // and lives at their current values.
        count = reader.ReadInt32();
        if (count == 0)
        {
            CloseSaveFile(file, reader);
            return;
        }

        for (int i = 0; i < count; i++)
        {
            id = reader.ReadInt32();
            hadId = false;
            foreach (OrbShard shard in orbShards)
            {
                if (shard.orbShardId == id)
                {
                    hadId = true;
                    shard.Load(reader);
                    break;
                }
            }
            if (!hadId)
            {
                Debug.LogWarning("PROGRESS LOAD: Read inexistent orb shard id: " + id);
                reader.ReadBoolean();
            }
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        if (noLoadOnReset != (int)GameMode.Morpheus)
        {
            currentRevives[(int)GameMode.Morpheus] = reader.ReadInt32();
            ghostsTriggered = reader.ReadInt32();
        }
        else
        {
            reader.ReadInt32();
            reader.ReadInt32();
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        // A mode being reset keeps its current modifier row while its bytes are skipped.
        for (int mode = 0; mode < 3; mode++)
        {
            for (int i = 0; i < (int)GameModifier.ModifierType.Count; i++)
            {
                if (noLoadOnReset != mode)
                {
                    gameModifiersActive[mode][i] = reader.ReadBoolean();
                }
                else
                {
                    reader.ReadBoolean();
                }
            }
        }

        if (file.Position == file.Length)
        {
            CloseSaveFile(file, reader);
            return;
        }

        for (int i = 0; i < 3; i++)
        {
            if (noLoadOnReset != i)
            {
                currentLives[i] = reader.ReadInt32();
                currentMaxLives[i] = reader.ReadSingle();
            }
            else
            {
                reader.ReadInt32();
                reader.ReadSingle();
            }
            // Lives are applied to the player for the mode in play, even when that mode's saved
            // values were skipped for a reset; in that case the array's current values are used.
            if (gameModeSelected && i == (int)gameMode)
            {
                player.SetLivesOnLoad(currentLives[i], currentMaxLives[i]);
            }
        }

        // Cleared only here, after a full read, so a load that returned earlier leaves the reset
        // skip in force.
        noLoadOnReset = -1;
    }

    /// <summary>
    /// Stores the whole vector, though only x and y reach the file.
    /// </summary>
    public void SetRespawnPoint(GameMode mode, Vector3 newPoint)
    {
        if (mode == GameMode.Neo)
        {
            respawnPointNeo = newPoint;
        }
        else if (mode == GameMode.Morpheus)
        {
            respawnPointMorpheus = newPoint;
        }
        else
        {
            respawnPoint = newPoint;
        }
    }

    /// <summary>
    /// Hands the current mode's point to the player before respawning, so points stored for other
    /// modes are not used.
    /// </summary>
    public void RespawnPlayer()
    {
        if (gameMode == GameMode.Neo)
        {
            player.SetRespawnPoint(respawnPointNeo);
        }
        else if (gameMode == GameMode.Morpheus)
        {
            player.SetRespawnPoint(respawnPointMorpheus);
        }
        else
        {
            player.SetRespawnPoint(respawnPoint);
        }
        
        player.Respawn();
    }

    /// <summary>
    /// Closes the reader before the stream it wraps.
    /// </summary>
    protected void CloseSaveFile(Stream file, BinaryReader reader)
    {
        reader.Close();
        file.Close();
    }

    /// <summary>
    /// Clears no per-mode values itself. It blocks saving by clearing gameLoaded, and sets
    /// noLoadOnReset to the current mode so the next LoadProgress rereads the file but skips this
    /// mode's fields. Only this mode's coin seed is redrawn and stored.
    /// </summary>
    public void ResetProgress()
    {
        saveDirty = false;
        saveWithLimitedLives = false;
        saveWaitTime = timeBetweenSaves; //next save would write the content of the old save, must wait out or it'll overwrite the cleared save values here

        gameLoaded = false;

        FPSCounter.errorText = "Reset progress called";

        noLoadOnReset = (int)gameMode;

        if (gameMode == GameMode.Neo)
        {
            randomizeSeedNeo = UnityEngine.Random.Range(0, 4);
            CustomPlayerPrefs.SetInt("RandomizeSeedNeo", randomizeSeedNeo);
        }
        else if (gameMode == GameMode.Morpheus)
        {
            randomizeSeedMorpheus = UnityEngine.Random.Range(0, 4);
            CustomPlayerPrefs.SetInt("RandomizeSeedMorpheus", randomizeSeedMorpheus);
        }
        else
        {
            randomizeSeedOriginal = UnityEngine.Random.Range(0, 4);
            CustomPlayerPrefs.SetInt("RandomizeSeed", randomizeSeedOriginal);
        }

        CustomPlayerPrefs.SetInt("DemoDialogShown", 0);

        PlatformSelection.SaveSettings(true);
    }
}
