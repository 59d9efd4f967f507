/*
 * Shows the current and smoothed frame rates each frame, or destroys itself at Start when display
 * is turned off.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{
	public Text fpsText;
	public float currentFps;
	public float averageFps;
	public bool enableFpsDisplay = true;
	protected const float framesForAverageFps = 10f;
	public static string errorText = "-";

	void Start()
	{
		if (!enableFpsDisplay)
		{
			Destroy(gameObject);
		}
	}

	void Update()
	{
		currentFps = 1f / Time.unscaledDeltaTime;
		// Moving average that gives each new sample a weight of 1/10: with an average of 60 and a
		// 30 FPS frame, (60 * 9 + 30) / 10 = 57.
		averageFps = ((averageFps * (framesForAverageFps - 1f)) + currentFps) / framesForAverageFps;
		fpsText.text = "Current: " + Mathf.RoundToInt(currentFps) + " FPS\nAverage: " + Mathf.RoundToInt(averageFps) + " FPS\n" + errorText;
	}
}
