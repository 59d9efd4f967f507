/*
 * Counts down a fixed session time in unscaled seconds and shows it as a clock. When it reaches
 * zero it shows a score summary once and almost freezes time. Holding a key combination resets
 * progress and reloads the game scene at any moment.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ContestCounter : MonoBehaviour
{
	public Text counterText;
	public GameObject resultsContainer;
	public Text resultsText;
	public float totalTime = 300;
	public Amulet[] secretScrolls;
	public GameObject counterContainer;

	protected float currentTime;

	protected bool resultsShown;

	void Start()
	{
		currentTime = totalTime;
		resultsContainer.SetActive(false);

		if (Screen.width >= 1920)
		{
			counterContainer.transform.localPosition = new Vector3(0, 100, 0);
		}
	}

	void Update ()
	{
		currentTime -= Time.unscaledDeltaTime;
		currentTime = Mathf.Clamp(currentTime, 0, totalTime);
		// Shows whole seconds, rounded up, as 0M:SS: 125.2 s becomes 126, shown as 02:06. The
		// leading 0 is always added, so ten minutes or more would print three digits.
		counterText.text = "0" + (Mathf.CeilToInt(currentTime) / 60) + ":" + ((Mathf.CeilToInt(currentTime) % 60 < 10) ? "0" : string.Empty) + (Mathf.CeilToInt(currentTime) % 60);

		if (currentTime <= 0)
		{
			if (!resultsShown)
			{
				ShowResults();
			}
		}

		if (Input.GetKey (KeyCode.LeftAlt) && Input.GetKey (KeyCode.Backspace)) {
			GameProgress.Instance.ResetProgress ();
			SceneManager.LoadScene ("Game", LoadSceneMode.Single);
			Time.timeScale = 1;
			GUIManager.guiShown = false;
			PlatformSelection.showSelection = true;
		}
	}

	protected void ShowResults()
	{
		int secretScrollsCollected = 0;
		foreach (Amulet scroll in secretScrolls)
		{
			if (scroll.collected)
			{
				secretScrollsCollected++;
			}
		}
		// Score weights are 1 per coin, 3 per gem and 5 per collected scroll: 10 coins, 2 gems and
		// 1 scroll give 10 + 6 + 5 = 21.
		int finalScore = GameProgress.Instance.CoinsCollected + (GameProgress.Instance.Gems * 3) + (secretScrollsCollected * 5);
		resultsText.text = "Thank you for playing\nThe Adventures of Elena Temple!\n------------------------------\nCoins: "+GameProgress.Instance.CoinsCollected+" x 1pt.\nGems: "+ GameProgress.Instance.Gems +" x 3pt.\nSecret Scrolls: "+secretScrollsCollected+" x 5PT.\n------------------------------\nYour final score: " + finalScore;
		resultsContainer.SetActive(true);
		// A near-zero timescale all but stops gameplay behind the results, and resultsShown keeps
		// this from running again each frame.
		Time.timeScale = 0.00001F;
		resultsShown = true;
	}
}
