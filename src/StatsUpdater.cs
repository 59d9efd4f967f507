using JalroVio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills current, target and best columns for the active game mode and toggles a medal per row. On
/// the credits screen it also grants achievements.
/// </summary>
public class StatsUpdater : MonoBehaviour
{
	public Text currentTime;

	public Text targetTimeLabel;

	public Text bestTime;

	public Text currentDeaths;

	public Text targetDeathsLabel;

	public Text bestDeaths;

	public Text currentCoins;

	public Text targetCoinsLabel;

	public Text bestCoins;

	public Text currentScrolls;

	public Text targetScrollsLabel;

	public Text bestScrolls;

	public Text currentRooms;

	public Text targetRoomsLabel;

	public Text bestRooms;

	public Text currentShots;

	public Text targetShotsLabel;

	public Text bestShots;

	public Text currentEnemies;

	public Text targetEnemiesLabel;

	public Text bestEnemies;

	public GameObject medalCurrentTime;

	public GameObject medalCurrentDeaths;

	public GameObject medalCurrentCoins;

	public GameObject medalCurrentScrolls;

	public GameObject medalCurrentRooms;

	public GameObject medalCurrentShots;

	public GameObject medalCurrentEnemies;

	public GameObject medalBestTime;

	public GameObject medalBestDeaths;

	public GameObject medalBestCoins;

	public GameObject medalBestScrolls;

	public GameObject medalBestRooms;

	public GameObject medalBestShots;

	public GameObject medalBestEnemies;

	public bool creditsStats;

	/// <summary>
	/// All target arrays are indexed by (int)GameMode. Times are in seconds, so 2400 is 40'00''.
	/// Each array is compared only in the slots of the modes that read it.
	/// </summary>
	public static float[] targetTime = new float[3] { 2400f, 900f, 1200f };

	public static int[] targetDeaths = new int[3] { 20, 10, 0 };

	public static int[] targetCoins = new int[3] { 120, 105, 115 };

	public static int[] targetScrolls = new int[3] { 3, 1, 1 };

	public static int[] targetRooms = new int[3] { 55, 20, 27 };

	public static int[] targetShots = new int[3] { 99, 999, 999 };

	public static int[] targetEnemies = new int[3] { 20, 999, 999 };

	public static int[] targetJumps = new int[3] { 9999, 100, 9999 };

	public static int[] targetOrbs = new int[3] { 9999, 12, 9999 };

	public static int[] targetMaxLives = new int[3] { 9999, 9999, 11 };

	public static int[] targetTeleports = new int[3] { 9999, 9999, 20 };

	private void Start()
	{
		UpdateStats();
	}

	private void OnEnable()
	{
		UpdateStats();
	}

	public void UpdateStats()
	{
		UpdateStatsByGameMode(GameProgress.Instance.gameMode);
	}

	protected void UpdateStatsByGameMode(GameProgress.GameMode gameMode)
	{
		int num = (int)gameMode;
		SetTimeText(currentTime, GameProgress.Instance.currentTime[num]);
		SetTimeText(targetTimeLabel, targetTime[num]);
		SetTimeText(bestTime, GameProgress.bestTime[num]);
		// Morpheus counts revives instead of deaths, against the same deaths targets.
		if (gameMode != GameProgress.GameMode.Morpheus)
		{
			currentDeaths.text = GameProgress.Instance.currentDeaths[num].ToString();
			targetDeathsLabel.text = targetDeaths[num].ToString();
			bestDeaths.text = GameProgress.bestDeaths[num].ToString();
			medalBestDeaths.SetActive(GameProgress.bestDeaths[num] <= targetDeaths[num]);
			medalCurrentDeaths.SetActive(GameProgress.Instance.currentDeaths[num] <= targetDeaths[num]);
		}
		else
		{
			currentDeaths.text = GameProgress.Instance.currentRevives[num].ToString();
			targetDeathsLabel.text = targetDeaths[num].ToString();
			bestDeaths.text = GameProgress.bestRevives[num].ToString();
			medalBestDeaths.SetActive(GameProgress.bestRevives[num] <= targetDeaths[num]);
			medalCurrentDeaths.SetActive(GameProgress.Instance.currentRevives[num] <= targetDeaths[num]);
		}
		currentCoins.text = GameProgress.Instance.GetCoinsForGameMode(gameMode).ToString();
		targetCoinsLabel.text = targetCoins[num].ToString();
		bestCoins.text = GameProgress.bestCoins[num].ToString();
		currentScrolls.text = GameProgress.Instance.currentScrolls[num].ToString();
		targetScrollsLabel.text = targetScrolls[num].ToString();
		bestScrolls.text = GameProgress.bestScrolls[num].ToString();
		currentRooms.text = GameProgress.Instance.currentRooms[num].ToString();
		targetRoomsLabel.text = targetRooms[num].ToString();
		bestRooms.text = GameProgress.bestRooms[num].ToString();
		// The shots row is reused per mode: shots for mode 0, orb sockets for Neo and max lives
		// for Morpheus. The enemies row is written only for mode 0 and is otherwise left as it
		// was.
		if (num == 0)
		{
			currentShots.text = GameProgress.Instance.currentShots[num].ToString();
			targetShotsLabel.text = targetShots[num].ToString();
			bestShots.text = GameProgress.bestShots[num].ToString();
			currentEnemies.text = GameProgress.Instance.enemiesKilled[num].ToString();
			targetEnemiesLabel.text = targetEnemies[num].ToString();
			bestEnemies.text = GameProgress.bestEnemies[num].ToString();
			medalBestShots.SetActive(GameProgress.bestShots[num] <= targetShots[num]);
			medalBestEnemies.SetActive(GameProgress.bestEnemies[num] <= targetEnemies[num]);
			medalCurrentShots.SetActive(GameProgress.Instance.currentShots[num] <= targetShots[num]);
			medalCurrentEnemies.SetActive(GameProgress.Instance.enemiesKilled[num] <= targetEnemies[num]);
		}
		else if (gameMode == GameProgress.GameMode.Neo)
		{
			currentShots.text = GameProgress.Instance.orbSocketsCollected.ToString();
			targetShotsLabel.text = targetOrbs[num].ToString();
			bestShots.text = GameProgress.bestOrbs[num].ToString();
			// Orbs and max lives are "at least" targets, unlike shots.
			medalBestShots.SetActive(GameProgress.bestOrbs[num] >= targetOrbs[num]);
			medalCurrentShots.SetActive(GameProgress.Instance.orbSocketsCollected >= targetOrbs[num]);
		}
		else if (gameMode == GameProgress.GameMode.Morpheus)
		{
			// Floored, so fractional max lives do not count toward the target.
			currentShots.text = Mathf.FloorToInt(GameProgress.Instance.player.MaxLives).ToString();
			targetShotsLabel.text = targetMaxLives[num].ToString();
			bestShots.text = GameProgress.bestMaxLives[num].ToString();
			medalBestShots.SetActive(GameProgress.bestMaxLives[num] >= targetMaxLives[num]);
			medalCurrentShots.SetActive(Mathf.FloorToInt(GameProgress.Instance.player.MaxLives) >= targetMaxLives[num]);
		}
		// Time and deaths are "at most" targets. Coins, scrolls and rooms are "at least" targets.
		medalBestTime.SetActive(GameProgress.bestTime[num] <= targetTime[num]);
		medalBestCoins.SetActive(GameProgress.bestCoins[num] >= targetCoins[num]);
		medalBestScrolls.SetActive(GameProgress.bestScrolls[num] >= targetScrolls[num]);
		medalBestRooms.SetActive(GameProgress.bestRooms[num] >= targetRooms[num]);
		medalCurrentTime.SetActive(GameProgress.Instance.currentTime[num] <= targetTime[num]);
		medalCurrentCoins.SetActive(GameProgress.Instance.GetCoinsForGameMode(gameMode) >= targetCoins[num]);
		medalCurrentScrolls.SetActive(GameProgress.Instance.currentScrolls[num] >= targetScrolls[num]);
		medalCurrentRooms.SetActive(GameProgress.Instance.currentRooms[num] >= targetRooms[num]);
		// The achievement checks read medal activeSelf back, so they must run after all the
		// SetActive calls above. Only best-run medals count.
		if (creditsStats)
		{
			if (num == 0)
			{
				UnlockAchievementsOriginal();
			}
			else if (gameMode == GameProgress.GameMode.Neo)
			{
				UnlockAchievementsNeo();
			}
			else if (gameMode == GameProgress.GameMode.Morpheus)
			{
				UnlockAchievementsMorpheus();
			}
			// Runs after the mode's own unlocks, so a medal set earned in this pass counts toward
			// MasterMedals at once.
			UnlockMasterMedals();
		}
	}

	protected void UnlockMasterMedals()
	{
		if (AchievementsManager.Instance.IsAchievementUnlocked(AchievementsManager.AchievementID.Medals) && AchievementsManager.Instance.IsAchievementUnlocked(AchievementsManager.AchievementID.NeoMedals) && AchievementsManager.Instance.IsAchievementUnlocked(AchievementsManager.AchievementID.MorpheusMedals))
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.MasterMedals, true);
		}
	}

	protected void UnlockAchievementsOriginal()
	{
		if (medalBestTime.activeSelf)
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.Sprinter, true);
		}
		if (medalBestDeaths.activeSelf)
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.Deaths, true);
		}
		if (medalBestShots.activeSelf)
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.Shots, true);
		}
		if (medalBestEnemies.activeSelf)
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.Pacifist, true);
		}
		if (medalBestTime.activeSelf && medalBestDeaths.activeSelf && medalBestCoins.activeSelf && medalBestScrolls.activeSelf && medalBestRooms.activeSelf && medalBestShots.activeSelf && medalBestEnemies.activeSelf)
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.Medals, true);
		}
	}

	protected void UnlockAchievementsNeo()
	{
		// Neo and Morpheus have no enemies row, so their medal sets need six medals, not seven.
		if (medalBestTime.activeSelf && medalBestDeaths.activeSelf && medalBestCoins.activeSelf && medalBestScrolls.activeSelf && medalBestRooms.activeSelf && medalBestShots.activeSelf)
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.NeoMedals, true);
		}
	}

	protected void UnlockAchievementsMorpheus()
	{
		if (medalBestDeaths.activeSelf)
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.IDontDie, true);
		}
		if (medalBestTime.activeSelf && medalBestDeaths.activeSelf && medalBestCoins.activeSelf && medalBestScrolls.activeSelf && medalBestRooms.activeSelf && medalBestShots.activeSelf)
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.MorpheusMedals, true);
		}
	}

	/// <summary>
	/// Formats whole seconds as minutes'seconds''. 754.9 gives 12'34''. Fractions are dropped, and
	/// 100 minutes or more just widen, e.g. 6000 gives 100'00''.
	/// </summary>
	protected void SetTimeText(Text field, float timeValue)
	{
		int num = Mathf.FloorToInt(timeValue);
		int num2 = num / 60;
		field.text = ((num2 <= 9) ? "0" : string.Empty) + num2 + "'";
		num2 = num % 60;
		field.text = field.text + ((num2 <= 9) ? "0" : string.Empty) + num2 + "''";
	}
}
