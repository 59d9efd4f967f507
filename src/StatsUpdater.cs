/*
 * Fills a results panel with the current, target and best value of each statistic for the active
 * game mode. It turns on a medal object wherever a value meets its target. Target tables hold one
 * entry per mode, indexed by the mode's integer value. When creditsStats is set, the same pass
 * then reads the best-value medals' active flags to unlock achievements, so the medals must be set
 * before the unlock methods run.
 */
using JalroVio;
using UnityEngine;
using UnityEngine.UI;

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
	/// Each target array has three entries indexed by (int)GameMode; times are in seconds, so 2400
	/// shows as 40'00''.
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

	/// <summary>
	/// OnEnable runs before Start on first activation, so the stats are filled twice then and again
	/// on each later re-enable.
	/// </summary>
	private void OnEnable()
	{
		UpdateStats();
	}

	public void UpdateStats()
	{
		// Dereferences GameProgress.Instance, so it must exist before this panel is enabled.
		UpdateStatsByGameMode(GameProgress.Instance.gameMode);
	}

	protected void UpdateStatsByGameMode(GameProgress.GameMode gameMode)
	{
		int mode = (int)gameMode;
		SetTimeText(currentTime, GameProgress.Instance.currentTime[mode]);
		SetTimeText(targetTimeLabel, targetTime[mode]);
		SetTimeText(bestTime, GameProgress.bestTime[mode]);
		// In Morpheus the deaths row shows revives, but they are still compared against
		// targetDeaths.
		if (gameMode != GameProgress.GameMode.Morpheus)
		{
			currentDeaths.text = GameProgress.Instance.currentDeaths[mode].ToString();
			targetDeathsLabel.text = targetDeaths[mode].ToString();
			bestDeaths.text = GameProgress.bestDeaths[mode].ToString();
			// Deaths, time, shots and enemies earn a medal at or below target; coins, scrolls,
			// rooms, orbs and max lives earn one at or above.
			medalBestDeaths.SetActive(GameProgress.bestDeaths[mode] <= targetDeaths[mode]);
			medalCurrentDeaths.SetActive(GameProgress.Instance.currentDeaths[mode] <= targetDeaths[mode]);
		}
		else
		{
			currentDeaths.text = GameProgress.Instance.currentRevives[mode].ToString();
			targetDeathsLabel.text = targetDeaths[mode].ToString();
			bestDeaths.text = GameProgress.bestRevives[mode].ToString();
			medalBestDeaths.SetActive(GameProgress.bestRevives[mode] <= targetDeaths[mode]);
			medalCurrentDeaths.SetActive(GameProgress.Instance.currentRevives[mode] <= targetDeaths[mode]);
		}
		// Current coins come from a method that takes the mode, unlike the per-mode arrays read
		// elsewhere.
		currentCoins.text = GameProgress.Instance.GetCoinsForGameMode(gameMode).ToString();
		targetCoinsLabel.text = targetCoins[mode].ToString();
		bestCoins.text = GameProgress.bestCoins[mode].ToString();
		currentScrolls.text = GameProgress.Instance.currentScrolls[mode].ToString();
		targetScrollsLabel.text = targetScrolls[mode].ToString();
		bestScrolls.text = GameProgress.bestScrolls[mode].ToString();
		currentRooms.text = GameProgress.Instance.currentRooms[mode].ToString();
		targetRoomsLabel.text = targetRooms[mode].ToString();
		bestRooms.text = GameProgress.bestRooms[mode].ToString();
		// The shots row is reused per mode: shots for Original, orb sockets for Neo and max lives
		// for Morpheus. The enemies row is written only for Original and is otherwise left as it
		// was.
		if (gameMode == GameProgress.GameMode.Original)
		{
			currentShots.text = GameProgress.Instance.currentShots[mode].ToString();
			targetShotsLabel.text = targetShots[mode].ToString();
			bestShots.text = GameProgress.bestShots[mode].ToString();
			currentEnemies.text = GameProgress.Instance.enemiesKilled[mode].ToString();
			targetEnemiesLabel.text = targetEnemies[mode].ToString();
			bestEnemies.text = GameProgress.bestEnemies[mode].ToString();
			medalBestShots.SetActive(GameProgress.bestShots[mode] <= targetShots[mode]);
			medalBestEnemies.SetActive(GameProgress.bestEnemies[mode] <= targetEnemies[mode]);
			medalCurrentShots.SetActive(GameProgress.Instance.currentShots[mode] <= targetShots[mode]);
			medalCurrentEnemies.SetActive(GameProgress.Instance.enemiesKilled[mode] <= targetEnemies[mode]);
		}
		else if (gameMode == GameProgress.GameMode.Neo)
		{
			// orbSocketsCollected is a single value, not indexed by mode.
			currentShots.text = GameProgress.Instance.orbSocketsCollected.ToString();
			targetShotsLabel.text = targetOrbs[mode].ToString();
			bestShots.text = GameProgress.bestOrbs[mode].ToString();
			medalBestShots.SetActive(GameProgress.bestOrbs[mode] >= targetOrbs[mode]);
			medalCurrentShots.SetActive(GameProgress.Instance.orbSocketsCollected >= targetOrbs[mode]);
		}
		else if (gameMode == GameProgress.GameMode.Morpheus)
		{
			// MaxLives is floored to a whole number for both the text and the medal test.
			currentShots.text = Mathf.FloorToInt(GameProgress.Instance.player.MaxLives).ToString();
			targetShotsLabel.text = targetMaxLives[mode].ToString();
			bestShots.text = GameProgress.bestMaxLives[mode].ToString();
			medalBestShots.SetActive(GameProgress.bestMaxLives[mode] >= targetMaxLives[mode]);
			medalCurrentShots.SetActive(Mathf.FloorToInt(GameProgress.Instance.player.MaxLives) >= targetMaxLives[mode]);
		}
		// These four medal tests run for every mode, after the mode-specific rows.
		medalBestTime.SetActive(GameProgress.bestTime[mode] <= targetTime[mode]);
		medalBestCoins.SetActive(GameProgress.bestCoins[mode] >= targetCoins[mode]);
		medalBestScrolls.SetActive(GameProgress.bestScrolls[mode] >= targetScrolls[mode]);
		medalBestRooms.SetActive(GameProgress.bestRooms[mode] >= targetRooms[mode]);
		medalCurrentTime.SetActive(GameProgress.Instance.currentTime[mode] <= targetTime[mode]);
		medalCurrentCoins.SetActive(GameProgress.Instance.GetCoinsForGameMode(gameMode) >= targetCoins[mode]);
		medalCurrentScrolls.SetActive(GameProgress.Instance.currentScrolls[mode] >= targetScrolls[mode]);
		medalCurrentRooms.SetActive(GameProgress.Instance.currentRooms[mode] >= targetRooms[mode]);
		// Achievements are granted only from the credits panel.
		if (creditsStats)
		{
			if (gameMode == GameProgress.GameMode.Original)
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
			// Runs after the per-mode unlock, so earning the last mode's medal set can grant
			// MasterMedals in the same pass.
			UnlockMasterMedals();
		}
	}

	protected void UnlockMasterMedals()
	{
		// Needs all three per-mode medal achievements already unlocked.
		if (AchievementsManager.Instance.IsAchievementUnlocked(AchievementsManager.AchievementID.Medals) && AchievementsManager.Instance.IsAchievementUnlocked(AchievementsManager.AchievementID.NeoMedals) && AchievementsManager.Instance.IsAchievementUnlocked(AchievementsManager.AchievementID.MorpheusMedals))
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.MasterMedals, true);
		}
	}

	protected void UnlockAchievementsOriginal()
	{
		// activeSelf reads the medal's own flag set above, whether or not its parent is visible.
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
		// The full Original set needs all seven best medals, including enemies.
		if (medalBestTime.activeSelf && medalBestDeaths.activeSelf && medalBestCoins.activeSelf && medalBestScrolls.activeSelf && medalBestRooms.activeSelf && medalBestShots.activeSelf && medalBestEnemies.activeSelf)
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.Medals, true);
		}
	}

	protected void UnlockAchievementsNeo()
	{
		// The Neo set checks six medals; the enemies medal is not among them and is updated only
		// in Original mode.
		if (medalBestTime.activeSelf && medalBestDeaths.activeSelf && medalBestCoins.activeSelf && medalBestScrolls.activeSelf && medalBestRooms.activeSelf && medalBestShots.activeSelf)
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.NeoMedals, true);
		}
	}

	protected void UnlockAchievementsMorpheus()
	{
		// In Morpheus this medal reflects revives, as set in the branch above.
		if (medalBestDeaths.activeSelf)
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.IDontDie, true);
		}
		if (medalBestTime.activeSelf && medalBestDeaths.activeSelf && medalBestCoins.activeSelf && medalBestScrolls.activeSelf && medalBestRooms.activeSelf && medalBestShots.activeSelf)
		{
			AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.MorpheusMedals, true);
		}
	}

	protected void SetTimeText(Text field, float timeValue)
	{
		// Fractions are dropped: 754.9 becomes 754 and shows as 12'34'', and 65 shows as 01'05''.
		// Minutes above 99 print with three digits.
		int totalSeconds = Mathf.FloorToInt(timeValue);
		int minutes = totalSeconds / 60;
		field.text = (minutes <= 9 ? "0" : string.Empty) + minutes + "'";
		int seconds = totalSeconds % 60;
		field.text += (seconds <= 9 ? "0" : string.Empty) + seconds + "''";
	}
}
