/*
 * Presents the game through one of seven virtual screen styles and lets the player zoom and switch
 * between them. Choosing a style indexes every per-platform array by the enum value. It swaps
 * display and GUI materials, the background colour, the interlace overlay, the shadow displays and
 * which camera rig is active, and it sets sound pitch and post-processing. Zoom changes the active
 * camera's orthographic size within limits recomputed from the screen aspect, then moves that
 * camera. The last zoom, platform and screen height are kept in static fields, so a matching
 * screen reuses the zoom.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;

public class SimulatedPlatform : MonoBehaviour
{
	/// <summary>
	/// Enum values index the per-platform arrays, so each array needs seven entries; Count is not a
	/// platform and is absent from machinesInOrder.
	/// </summary>
	public enum VirtualPlatform
	{
		SomeToy = 0,
		SomeToyAdvanced = 1,
		Maple = 2,
		BlackWhiteTV = 3,
		InvertedGreenPC = 4,
		ColorNSBOS = 5,
		Emulator = 6,
		Count = 7
	}

	public VirtualPlatform selectedPlatform;

	public Color[] bgColors;

	public Material[] materials;

	public Material[] guiMaterials;

	public Sprite[] interlaceSprites;

	public GameObject display;

	public GameObject shadowDisplay;

	public GameObject interlaceCamera;

	public GameObject interlace;

	public GameObject guiDisplay;

	public GameObject guiShadowDisplay;

	public GameObject guiDisplayBg;

	public GameObject guiScreenCamera;

	public Camera[] platformCameras;

	/// <summary>
	/// Lower bound for the default zoom chosen when no saved zoom is reused.
	/// </summary>
	public int[] minOrthos;

	/// <summary>
	/// Scaled by aspect ratio into minOrtho, and also the floor a saved zoom must meet to be
	/// restored.
	/// </summary>
	public int[] minimestOrthos;

	public float[] minYPos;

	public float[] referenceAspectRatios;

	public AudioMixer masterAudio;

	protected int lastHeight;

	protected Vector3 originalCameraPos;

	protected float currentZoomSpeed;

	protected float aspectRatio;

	public float zoomSpeed = 10f;

	protected float minOrtho;

	/// <summary>
	/// Both bounds are recomputed on every resolution change before any size is applied.
	/// </summary>
	protected float maxOrtho = 540f;

	public static int lastPlayedPlatform = 0;

	public static float lastOrtho;

	public static int lastScreenHeight;

	/// <summary>
	/// Index into machinesInOrder, whose cycling order differs from the enum order; this index, not
	/// the enum value, is what gets saved.
	/// </summary>
	protected int selectedMachine;

	protected VirtualPlatform[] machinesInOrder = new VirtualPlatform[]
	{
		VirtualPlatform.BlackWhiteTV,
		VirtualPlatform.InvertedGreenPC,
		VirtualPlatform.Maple,
		VirtualPlatform.SomeToy,
		VirtualPlatform.SomeToyAdvanced,
		VirtualPlatform.ColorNSBOS,
		VirtualPlatform.Emulator
	};

	protected Vector3[] originalCameraPositions;

	private void Start()
	{
		// If selectedPlatform is not in the list, selectedMachine keeps its default of 0.
		for (int i = 0; i < machinesInOrder.Length; i++)
		{
			if (selectedPlatform == machinesInOrder[i])
			{
				selectedMachine = i;
				break;
			}
		}
		// Positions are captured before the first activation because every placement branch
		// offsets the camera from them.
		originalCameraPositions = new Vector3[platformCameras.Length];
		for (int j = 0; j < platformCameras.Length; j++)
		{
			originalCameraPositions[j] = platformCameras[j].transform.localPosition;
		}
		ActivateSimulatedPlatform();
	}

	protected void ActivateSimulatedPlatform()
	{
		int platformIndex = (int)selectedPlatform;
		currentZoomSpeed = zoomSpeed;
		shadowDisplay.SetActive(selectedPlatform == VirtualPlatform.SomeToyAdvanced);
		guiShadowDisplay.SetActive(selectedPlatform == VirtualPlatform.SomeToyAdvanced);
		// The overlay camera runs only when this platform has an interlace sprite.
		interlaceCamera.SetActive(interlaceSprites[platformIndex] != null);
		if (interlaceCamera.activeSelf)
		{
			interlace.GetComponent<SpriteRenderer>().sprite = interlaceSprites[platformIndex];
		}
		GetComponent<Camera>().backgroundColor = bgColors[platformIndex];
		guiDisplayBg.GetComponent<Renderer>().material.color = bgColors[platformIndex];
		display.GetComponent<Renderer>().material = materials[platformIndex];
		guiDisplay.GetComponent<Renderer>().material = guiMaterials[platformIndex];
		guiShadowDisplay.GetComponent<GUIShadow>().UpdateGUIMaterial();
		for (int i = 0; i < platformCameras.Length; i++)
		{
			if (i == platformIndex)
			{
				platformCameras[i].transform.parent.gameObject.SetActive(true);
				// originalCameraPos must be set before the resize call, which places the camera
				// relative to it.
				originalCameraPos = originalCameraPositions[i];
				UpdateOnScreenResolutionChange();
			}
			else
			{
				platformCameras[i].transform.parent.gameObject.SetActive(false);
			}
		}
		// Sound effects play at pitch 0.8 only on BlackWhiteTV.
		masterAudio.SetFloat("SfxPitch", (selectedPlatform != VirtualPlatform.BlackWhiteTV) ? 1f : 0.8f);
		GetComponent<PostProcessingBehaviour>().enabled = selectedPlatform == VirtualPlatform.InvertedGreenPC;
		guiScreenCamera.GetComponent<PostProcessingBehaviour>().enabled = selectedPlatform == VirtualPlatform.InvertedGreenPC;
	}

	private void Update()
	{
		if (Screen.height != lastHeight)
		{
			UpdateOnScreenResolutionChange();
		}
		int platformIndex = (int)selectedPlatform;
		if (CustomInput.GetButton("ZoomIn") || CustomInput.GetAxis("ZoomInTrigger") > 0.1f)
		{
			if (platformCameras[platformIndex].orthographicSize > minOrtho)
			{
				UpdateCameraOrthoSize(platformCameras[platformIndex].orthographicSize - currentZoomSpeed * Time.unscaledDeltaTime);
				// Held zoom speeds up: each frame multiplies the speed by 1 + 2·dt, capped at five
				// times zoomSpeed. Starting from 10, it reaches 50 after roughly 0.8 s. Releasing
				// the input resets it in the else branch.
				currentZoomSpeed = Mathf.Min(currentZoomSpeed + 2f * Time.unscaledDeltaTime * currentZoomSpeed, zoomSpeed * 5f);
			}
		}
		else if (CustomInput.GetButton("ZoomOut") || CustomInput.GetAxis("ZoomOutTrigger") > 0.1f)
		{
			if (platformCameras[platformIndex].orthographicSize < maxOrtho)
			{
				UpdateCameraOrthoSize(platformCameras[platformIndex].orthographicSize + currentZoomSpeed * Time.unscaledDeltaTime);
				currentZoomSpeed = Mathf.Min(currentZoomSpeed + 2f * Time.unscaledDeltaTime * currentZoomSpeed, zoomSpeed * 5f);
			}
		}
		else
		{
			currentZoomSpeed = zoomSpeed;
		}
		if (CustomInput.GetButtonUp("MachineLeft"))
		{
			// Adding the length keeps the result non-negative: from 0 this gives (0 - 1 + 7) % 7 =
			// 6, the last machine.
			selectedMachine = (selectedMachine - 1 + machinesInOrder.Length) % machinesInOrder.Length;
			SelectNewPlatform();
		}
		else if (CustomInput.GetButtonUp("MachineRight"))
		{
			selectedMachine = (selectedMachine + 1) % machinesInOrder.Length;
			SelectNewPlatform();
		}
		for (int i = 0; i < machinesInOrder.Length; i++)
		{
			// Keys 1–7 select machines in machinesInOrder order.
			if (Input.GetKeyUp(KeyCode.Alpha1 + i))
			{
				selectedMachine = i;
				SelectNewPlatform();
				break;
			}
		}
	}

	private void SelectNewPlatform()
	{
		selectedPlatform = machinesInOrder[selectedMachine];
		CustomPlayerPrefs.SetInt("SelectedPlatform", selectedMachine);
		ActivateSimulatedPlatform();
	}

	protected void UpdateOnScreenResolutionChange()
	{
		aspectRatio = (float)Screen.width / (float)Screen.height;
		// A screen wider than 16:9 lowers the cap: 21:9 (aspect 2.333) gives 540 / 1.3125 ≈ 411,
		// while 16:9 or narrower keeps 540.
		maxOrtho = 540f / Mathf.Max(1f, aspectRatio / 1.7777778f);
		// A screen narrower than the platform's reference aspect raises the minimum: reference
		// 1.778 on a 4:3 screen multiplies minimestOrthos by 1.333.
		minOrtho = minimestOrthos[(int)selectedPlatform] * Mathf.Max(1f, referenceAspectRatios[(int)selectedPlatform] / aspectRatio);
		// A saved zoom is reused only for the same platform and screen height, and only if it is
		// not below that platform's floor. Otherwise the default is half the screen height (540 at
		// 1080), clamped between minOrthos and maxOrtho.
		if (lastPlayedPlatform == (int)selectedPlatform && lastScreenHeight == Screen.height && lastOrtho >= minimestOrthos[(int)selectedPlatform])
		{
			UpdateCameraOrthoSize(Mathf.Max(Mathf.Min(lastOrtho, maxOrtho), minimestOrthos[(int)selectedPlatform]));
		}
		else
		{
			UpdateCameraOrthoSize(Mathf.Max(Mathf.Min(Screen.height / 2, maxOrtho), minOrthos[(int)selectedPlatform]));
		}
	}

	protected void UpdateCameraOrthoSize(float newOrtho)
	{
		int platformIndex = (int)selectedPlatform;
		// Recording the height here stops Update from running the resize again on the next frame.
		lastHeight = Screen.height;
		newOrtho = Mathf.Min(newOrtho, maxOrtho);
		// minOrtho is applied last, so it wins if it is larger than maxOrtho.
		platformCameras[platformIndex].orthographicSize = Mathf.Max(minOrtho, newOrtho);
		lastScreenHeight = lastHeight;
		lastOrtho = platformCameras[platformIndex].orthographicSize;
		lastPlayedPlatform = platformIndex;
		PlatformSelection.SaveSettings(false);
		if (selectedPlatform == VirtualPlatform.ColorNSBOS)
		{
			// On ColorNSBOS, zooming in moves the camera up by 540 minus the size, and y is capped
			// at minYPos rather than floored.
			platformCameras[platformIndex].transform.localPosition = originalCameraPos - new Vector3(0f, platformCameras[platformIndex].orthographicSize - 540f, 0f);
			Vector3 localPosition = platformCameras[platformIndex].transform.localPosition;
			localPosition.y = Mathf.Min(localPosition.y, minYPos[platformIndex]);
			platformCameras[platformIndex].transform.localPosition = localPosition;
		}
		else if (selectedPlatform == VirtualPlatform.Emulator)
		{
			// xShift is 0 at size 540 and rises linearly to 4 at size 360 or below; y moves by the
			// size change divided by 1.75.
			float xShift = 4f * (540f - Mathf.Max(360f, platformCameras[platformIndex].orthographicSize)) / 180f;
			platformCameras[platformIndex].transform.localPosition = originalCameraPos + new Vector3(xShift, (platformCameras[platformIndex].orthographicSize - 540f) / 1.75f);
			Vector3 localPosition = platformCameras[platformIndex].transform.localPosition;
			// The floor depends on size: at 424 it is minYPos minus 60, and at 324 it is minYPos.
			localPosition.y = Mathf.Max(localPosition.y, minYPos[platformIndex] - (1f - (424f - platformCameras[platformIndex].orthographicSize) / 100f) * 60f);
			platformCameras[platformIndex].transform.localPosition = localPosition;
		}
		else
		{
			if (selectedPlatform == VirtualPlatform.SomeToy)
			{
				// Same shape as the Emulator shift, but up to 11 units.
				float xShift = 11f * (540f - Mathf.Max(360f, platformCameras[platformIndex].orthographicSize)) / 180f;
				platformCameras[platformIndex].transform.localPosition = originalCameraPos + new Vector3(xShift, platformCameras[platformIndex].orthographicSize - 540f);
			}
			else
			{
				// At size 540 the camera sits at its captured position; smaller sizes lower it one
				// unit per unit of size, floored at minYPos below.
				platformCameras[platformIndex].transform.localPosition = originalCameraPos + new Vector3(0f, platformCameras[platformIndex].orthographicSize - 540f);
			}
			Vector3 localPosition = platformCameras[platformIndex].transform.localPosition;
			localPosition.y = Mathf.Max(localPosition.y, minYPos[platformIndex]);
			platformCameras[platformIndex].transform.localPosition = localPosition;
		}
	}
}
