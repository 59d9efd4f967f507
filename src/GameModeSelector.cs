/*
 * Shows the current game mode by activating the matching object, setting the matching sprite, or
 * both, indexed by the mode's integer value. It applies the mode at Start, then polls until a mode
 * has been selected, applies it again if it changed, and disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameModeSelector : MonoBehaviour
{
	public bool handleObjects;
	public GameObject[] gameModeObjects;

	public bool changeSprite;
	public Sprite[] gameModeSprites;

	protected GameProgress.GameMode currentSetMode;
	protected GameProgress gameProgress;

	void Start()
	{
		gameProgress = GameProgress.Instance;
		currentSetMode = gameProgress.gameMode;
		UpdateGameMode();
	}

	protected void UpdateGameMode()
	{
		if (handleObjects)
		{
			for (int i = 0; i < gameModeObjects.Length; i++)
			{
				if (gameModeObjects[i] != null)
				{
					// Activates only the entry whose index equals the mode and deactivates the
					// rest; null slots are skipped.
					gameModeObjects[i].SetActive(i == (int)currentSetMode);
				}
			}
		}
		if (changeSprite)
		{
			if (gameObject.GetComponent<SpriteRenderer>() != null)
			{
				gameObject.GetComponent<SpriteRenderer>().sprite = gameModeSprites[(int)currentSetMode];
			}
			if (gameObject.GetComponent<Image>() != null)
			{
				gameObject.GetComponent<Image>().sprite = gameModeSprites[(int)currentSetMode];
			}
		}
	}

	void Update()
	{
		if (gameProgress != null && gameProgress.gameModeSelected)
		{
			if (currentSetMode != gameProgress.gameMode)
			{
				currentSetMode = gameProgress.gameMode;
				UpdateGameMode();
			}
            // Polling stops once a selection is made, so later mode changes are not shown.
            enabled = false;
		}
	}
}
