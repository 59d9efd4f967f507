/*
 * Shows a save indicator on request and hides it 0.8 seconds of unscaled time after the save ends.
 * A coroutine started in Start polls that countdown every frame, so the delay also runs while the
 * game is paused. The scale follows screen height and is recomputed whenever the height changes.
 * Show is static and acts on the last-awakened instance; it does nothing while none exists.
 */
using System.Collections;
using UnityEngine;

public class SaveIcon : MonoBehaviour
{
	public static SaveIcon instance;

	public GameObject saveContainer;

	protected int lastHeight;

	protected float timeUntilHide;

	protected const float waitBeforeHide = 0.8f;

	private void Awake()
	{
		instance = this;
		Hide();
	}

	private void Start()
	{
		UpdateScaleOnResolutionChange();
		StartCoroutine(DelayedHide());
	}

	protected void UpdateScaleOnResolutionChange()
	{
		lastHeight = Screen.height;
		// Integer division gives whole steps: height 1080 gives 940/400 = 2, plus 1, so scale 3;
		// 720 gives 2; any height below 540 gives 1.
		int scale = (Screen.height - 140) / 400 + 1;
		saveContainer.GetComponent<RectTransform>().localScale = new Vector3(scale, scale, 1f);
	}

	private void Update()
	{
		if (Screen.height != lastHeight)
		{
			UpdateScaleOnResolutionChange();
		}
	}

	public static void Show(bool show)
	{
		if (instance != null)
		{
			if (show)
			{
				instance.saveContainer.SetActive(show);
			}
			else
			{
				// Hiding is only scheduled here, so the icon stays up for at least waitBeforeHide
				// after the save finishes.
				instance.timeUntilHide = waitBeforeHide;
			}
		}
	}

	protected IEnumerator DelayedHide()
	{
		while (true)
		{
			if (timeUntilHide > 0f)
			{
				timeUntilHide -= Time.unscaledDeltaTime;
				if (timeUntilHide <= 0f)
				{
					Hide();
				}
			}
			yield return null;
		}
	}

	protected void Hide()
	{
		saveContainer.SetActive(false);
	}
}
