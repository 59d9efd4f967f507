/*
 * Drives a platform-picker front end and the hand-off into the game. Awake and the Start coroutine
 * set up a white cover, two music sources and the carousel. Update reads input to rotate the
 * carousel or open an exit dialog, and on Submit runs AnimatePlaySelection, which fades out, calls
 * HideSelectionShowGame and then ShowGameIntros for the logo, game-mode, modifier and start
 * screens before disabling this object. Settings live in static fields and CustomPlayerPrefs:
 * SaveSettings marks them dirty, a per-frame coroutine writes them to settings.dat after a delay,
 * and LoadSettings reads the same field order back through BinaryReaderPullData.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using JalroVio;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

/// <summary>
/// Awake overwrites the static instance with each new object, so the most recently awakened one is
/// the one others reach through it.
/// </summary>
public class PlatformSelection : MonoBehaviour
{
    /// <summary>
    /// Picks which payload PrepareData and OnFinishLoading write or read: this class's settings
    /// fields, or GameProgress's own progress data.
    /// </summary>
    public enum SaveLoad
    {
        Settings,
        Progress
    }

    /// <summary>
    /// Multiplier on Time.deltaTime in AnimateSelection, so a slide lasts 1 / speed seconds, e.g.
    /// 0.5 s at speed 2. Update ignores carousel input while a slide runs, so this also sets how
    /// fast a held stick steps.
    /// </summary>
    public float speed = 1f;

    public static PlatformSelection instance;
    /// <summary>
    /// Maps the slide's linear 0..1 time to the 0..1 blend used for position, scale and border
    /// size.
    /// </summary>
    public AnimationCurve movementCurve;
    public Text titleText;
    public Image logoImage;
    public Text description;
    public Text introText;

    /// <summary>
    /// Index into selectionImages, selectionBorders, descriptionTexts and platforms, all read at
    /// the same index, so each needs at least selectionImages.Length entries.
    /// </summary>
    public int selectedIndex;

    public GameObject[] selectionImages;
    public SpriteRenderer[] selectionBorders;
    public GameObject platformsContainer;
    public GameObject gameContainer;
    public SimulatedPlatform simulationMgr;
    /// <summary>
    /// Virtual platform for each carousel slot; HideSelectionShowGame hands the chosen one to
    /// simulationMgr.
    /// </summary>
    public SimulatedPlatform.VirtualPlatform[] platforms;
    public Image whiteFade;
    public float fadeSpeed;
    public Camera selectionCamera;
    public AudioSource selectionMusic;
    public AudioClip[] selectionMusicClips;
    /// <summary>
    /// Indices into selectionMusicClips giving the play order; UpdateSelectionMusic steps through
    /// it and wraps back to the start.
    /// </summary>
    public int[] selectionMusicOrder;
    public AudioSource changeSelectionSound;
    public AudioSource playSelectionSound;
    public AudioClip[] changeSelectionClips;
    public string[] descriptionTexts;
    public GameObject playContainer;
    public bool isDemo;
    public Text notAvailableText;
    public GameObject[] demoObjects;
    /// <summary>
    /// Platforms that may be started in a demo build; any other slot shows notAvailableText instead
    /// of the play prompt.
    /// </summary>
    public List<SimulatedPlatform.VirtualPlatform> demoPlatforms;
    /// <summary>
    /// Slot shown first in a demo build, unless the carousel is skipped or entered directly.
    /// </summary>
    public int demoStartIndex;
    public AudioMixer audioMixer;

    public GameObject introCanvas;
    public GameObject introLogo;
    public GameObject introGameText;
    public GameObject continueText;

    public GameObject gameCamera;
    public GameObject musicManager;

    public AudioClip logoSoundLight;
    public AudioClip logoSoundHeavy;
    public AudioClip introTextSound;
    public AudioClip continueTextSound;

    public GameObject exitDialog;
    public GameObject exitYesArrows;
    public GameObject exitNoArrows;
    public AudioClip exitDialogMoveSound;
    public AudioClip exitDialogPressSound;

    public GameObject userAvatar;
    public Text userName;

    public GameObject signInButton;
    public GameObject changeUserButton;

    public Text syncingUserText;
    public Text syncingProgressText;
    public Text loadingProgressText;

    /// <summary>
    /// Cleared by FadeMusic(false); UpdateSelectionMusic keeps crossfading only while it is true.
    /// </summary>
    protected bool selectionMusicPlaying = true;
    /// <summary>
    /// Two sources, so one track can fade out while the next fades in; activeMusicAudioSource (0 or
    /// 1) names the one currently leading.
    /// </summary>
    protected AudioSource[] musicAudioSources;
    protected int currentMusicIndex;
    protected int activeMusicAudioSource;

    protected bool playingIntro = true;

    /// <summary>
    /// True while the carousel is sliding or the game is being entered; Update reads no carousel
    /// input while it is set.
    /// </summary>
    protected bool updatingSelection;

    /// <summary>
    /// Per-slot start and end values for AnimateSelection. UpdateSelection(true) fills them and
    /// Start sizes them.
    /// </summary>
    protected float[] finalPos;
    protected float[] startPos;
    protected Vector2[] finalBorderSize;
    protected Vector2[] startBorderSize;
    protected Vector3[] finalImageScale;
    protected Vector3[] startImageScale;

    protected Material whiteFadeMat;
    /// <summary>
    /// Last alpha written by FadeWhite; each call starts from the value read back from the
    /// material.
    /// </summary>
    protected float currentWhiteAlpha;

    /// <summary>
    /// skipIntro records that Update already started FadeToSelection, so Start does not run it a
    /// second time. canSkipIntro opens the skip window shortly after the splash ends.
    /// </summary>
    protected bool skipIntro;
    protected bool canSkipIntro;

    protected bool exitDialogShown;

    /// <summary>
    /// Blocks the exit dialog from the moment a platform is confirmed until ShowGameIntros ends.
    /// </summary>
    protected bool goingToGame;
    protected bool exitYesSelected;

    /// <summary>
    /// Static save scheduling shared by every caller of SaveSettings: the dirty flag asks for a
    /// write, and the wait counts down in unscaled seconds before CheckDelayedSettingsSave acts on
    /// it.
    /// </summary>
    public static bool saveSettingsDirty;
    public static float saveSettingsWaitTime;
    /// <summary>
    /// Every disk write resets the wait to this, so ordinary marks reach disk at most once a minute
    /// unless SaveSettings(true) cuts the wait short.
    /// </summary>
    public const float timeBetweenSettingsSaves = 60f;

    /// <summary>
    /// Screen height at the last rescale; Update compares it each frame to detect a resolution
    /// change.
    /// </summary>
    protected int lastScreenHeight;

    /// <summary>
    /// Static, so it keeps its value when a new instance starts. Update clears it once a platform
    /// is confirmed, and a later Start that finds it false goes straight to the game intros.
    /// </summary>
    public static bool showSelection = true;
    /// <summary>
    /// When set, the next Start opens on the carousel without the intro text and then clears the
    /// flag.
    /// </summary>
    public static bool straightToSelection;

    /// <summary>
    /// Set to resume at a checkpoint. ShowGameIntros consumes it, skips the menus and restores
    /// checkpointGameMode.
    /// </summary>
    public static bool reloadingCheckpoint;
    public static GameProgress.GameMode checkpointGameMode;

    protected Vector3 titleOriginalPos;

    public AudioClip buttonSelectSound;
    public AudioClip buttonPressSound;

    public CustomButton[] gameModeButtons;
    public GameObject gameModesContainer;
    public GameObject[] gameModesOnContainers;
    public GameObject[] gameModesOffContainers;

    public GameObject gameModifiersContainer;
    public Text gameModifierDescription;
    public GameModifier[] gameModifiers;
    public CustomButton[] gameModifierButtons;
    public Text gameModifiersToggle;
    public RectTransform modifierIconsContainer;
    public GameObject arrowRightTowardsRhino;
    /// <summary>
    /// Seconds that must pass between two cursor moves in the game-mode and modifier menus.
    /// </summary>
    public float buttonChangeDelay = 0.3f;

    protected CustomButton selectedButton;
    /// <summary>
    /// Unscaled seconds since the last cursor move, clamped to buttonChangeDelay + 0.1 so it never
    /// builds up a large surplus.
    /// </summary>
    protected float lastButtonChangeTime;

    /// <summary>
    /// Handle of the fade-in started by Start, kept so AnimatePlaySelection can stop it before
    /// fading out; FadeMusic clears it when it finishes.
    /// </summary>
    protected Coroutine fadeMusicCoroutine;

    /// <summary>
    /// Version int written first by PrepareData; OnFinishLoading reads it and discards it.
    /// </summary>
    private const int saveDataVersion = 1;
    /// <summary>
    /// Initial capacity of PrepareData's memory stream, which can still grow past it.
    /// </summary>
    private const int saveDataSize = 16384;

    /// <summary>
    /// Set by OnNewUserSignedIn and cleared by OnFinishLoading for a settings load.
    /// </summary>
    public bool settingsLoading;

    /// <summary>
    /// Runs before Start. The screen starts fully white so Start can fade it away, the game
    /// container stays hidden until HideSelectionShowGame, and the second music source is created
    /// here.
    /// </summary>
    private void Awake()
    {
        instance = this;

        Application.targetFrameRate = 60;

        GameProgress.isDemo = isDemo;

        gameContainer.SetActive(false);

        whiteFade.gameObject.SetActive(true);

        whiteFadeMat = whiteFade.material;
        // Opaque white at alpha 1; FadeWhite reads this alpha back as its starting point.
        whiteFadeMat.SetColor("_Color", new Color(1f, 1f, 1f, 1f));

        playingIntro = true;

        playContainer.GetComponent<Animator>().SetBool("Show", false);

        // In a demo build the notice is active but transparent; AnimateSelection raises its alpha
        // for platforms outside demoPlatforms.
        notAvailableText.gameObject.SetActive(isDemo);
        Color c = notAvailableText.color;
        c.a = 0f;
        notAvailableText.color = c;

        foreach (GameObject obj in demoObjects)
        {
            obj.SetActive(isDemo);
        }

        // The added source copies the mixer group, so both halves of a crossfade pass through the
        // same mixer volume.
        musicAudioSources = new AudioSource[2];
        musicAudioSources[0] = selectionMusic;
        musicAudioSources[1] = selectionMusic.gameObject.AddComponent<AudioSource>();
        musicAudioSources[1].playOnAwake = false;
        musicAudioSources[1].loop = true;
        musicAudioSources[1].outputAudioMixerGroup = musicAudioSources[0].outputAudioMixerGroup;
    }

    /// <summary>
    /// Runs as a coroutine. Settings load first, so SelectedPlatform and the mixer levels come from
    /// disk before anything reads them.
    /// </summary>
    private IEnumerator Start()
    {
        signInButton.SetActive(false);
        changeUserButton.SetActive(false);

        LoadSettings();

        syncingUserText.transform.parent.gameObject.SetActive(false);

        // Runs for the life of this object, turning SaveSettings marks into disk writes.
        StartCoroutine(CheckDelayedSettingsSave());

        Cursor.visible = false;

        GameProgress.isDemo = isDemo;

        // A demo build opens on demoStartIndex only for a normal first visit; in every other case
        // the saved platform is restored.
        if (!isDemo || straightToSelection || !showSelection)
        {
            selectedIndex = CustomPlayerPrefs.GetInt("SelectedPlatform");
        }
        else
        {
            selectedIndex = demoStartIndex;
        }

        // Taken when a platform was already confirmed: the carousel is skipped and the game is set
        // up under the intros at once, with updatingSelection set so the carousel stays idle.
        if (!showSelection)
        {
            updatingSelection = true;
            HideSelectionShowGame();

            whiteFade.gameObject.SetActive(false);

            // A checkpoint reload goes straight on; otherwise one real-time second passes first,
            // which the near-zero time scale set by HideSelectionShowGame does not stretch.
            if (!reloadingCheckpoint)
            {
                yield return new WaitForSecondsRealtime(1f);
            }

            yield return StartCoroutine(ShowGameIntros());

            yield break;
        }

        titleOriginalPos = logoImage.rectTransform.position;

        UpdateScaleOnResolutionChange();

        // Sized before any animated UpdateSelection call, which writes into these per-slot arrays.
        finalPos = new float[selectionImages.Length];
        startPos = new float[selectionImages.Length];
        finalBorderSize = new Vector2[selectionImages.Length];
        startBorderSize = new Vector2[selectionImages.Length];
        finalImageScale = new Vector3[selectionImages.Length];
        startImageScale = new Vector3[selectionImages.Length];

        UpdateSelection(false);

        // With straightToSelection the carousel shows at once; otherwise only the intro text is
        // visible until FadeToSelection swaps them.
        introText.gameObject.SetActive(!straightToSelection);
        titleText.gameObject.SetActive(straightToSelection);
        logoImage.gameObject.SetActive(straightToSelection);
        description.gameObject.SetActive(straightToSelection);
        platformsContainer.SetActive(straightToSelection);

        userAvatar.SetActive(false);

        // Source 0 starts the first clip in selectionMusicOrder with both sources at volume zero,
        // and FadeMusic then raises it.
        currentMusicIndex = 0;
        activeMusicAudioSource = 0;
        musicAudioSources[activeMusicAudioSource].clip = selectionMusicClips[selectionMusicOrder[currentMusicIndex]];
        musicAudioSources[activeMusicAudioSource].Play();
        musicAudioSources[0].volume = 0f;
        musicAudioSources[1].volume = 0f;
        fadeMusicCoroutine = StartCoroutine(FadeMusic());

        StartCoroutine(UpdateSelectionMusic());

        yield return new WaitForSecondsRealtime(0.05f);

        yield return StartCoroutine(FadeWhite(0f));

        if (straightToSelection)
        {
            playingIntro = false;
            playContainer.GetComponent<Animator>().SetBool("Show", true);
            straightToSelection = false;
        }
        else
        {
            // Counts scaled seconds while the engine splash plays so the later wait can subtract
            // them. The intro then ends about 5.9 s after this loop began, e.g. a 2 s splash
            // leaves 5.9 - 2 - 0.2 = 3.7 s of further waiting.
            float splashTime = 0;
            while (SplashScreen.isFinished == false)
            {
                splashTime += Time.deltaTime;
                yield return null;
            }

            yield return new WaitForSeconds(0.2f);
            // Skipping is allowed only from here, 0.2 s after the splash ends, and Update then
            // needs a Submit release.
            canSkipIntro = true;
            yield return new WaitForSeconds(5.9f - splashTime - 0.2f);

            // If Update already skipped, it has started FadeToSelection itself.
            if (!skipIntro)
            {
                yield return StartCoroutine(FadeToSelection());
            }
        }
    }

    /// <summary>
    /// Picks an integer UI scale from the screen height: n = (height - 140) / 400 + 1 with integer
    /// division, so 720 gives 2, 1080 gives 3 and heights under 540 give 1. The description's
    /// horizontal anchor span shrinks to 0.9 / n of the width, offsetting the n-fold scale; n = 3
    /// spans 0.35 to 0.65.
    /// </summary>
    protected void UpdateScaleOnResolutionChange()
    {
        lastScreenHeight = Screen.height;

        int n = (Screen.height - 140) / 400 + 1;
        Vector3 s = new Vector3(n, n, 1);

        titleText.rectTransform.localScale = s;
        logoImage.rectTransform.localScale = s;
        description.rectTransform.localScale = s;
        introText.rectTransform.localScale = s;
        description.rectTransform.anchorMin = new Vector2(0.5f - 0.45f / n, description.rectTransform.anchorMin.y);
        description.rectTransform.anchorMax = new Vector2(0.5f + 0.45f / n, description.rectTransform.anchorMin.y);
    }

    /// <summary>
    /// Called both by Start's timer and by Update's skip. Clearing canSkipIntro first stops a
    /// second Submit from starting another copy.
    /// </summary>
    protected IEnumerator FadeToSelection()
    {
        canSkipIntro = false;

        // The intro text is swapped for the carousel while the screen is fully white, so the
        // change is hidden.
        yield return StartCoroutine(FadeWhite(1f));

        introText.gameObject.SetActive(false);
        titleText.gameObject.SetActive(true);
        logoImage.gameObject.SetActive(true);
        description.gameObject.SetActive(true);
        platformsContainer.SetActive(true);

        yield return new WaitForSeconds(0.1f);

        yield return StartCoroutine(FadeWhite(0f));

        playingIntro = false;
        playContainer.GetComponent<Animator>().SetBool("Show", true);
    }

    /// <summary>
    /// Each frame it rescales on a height change, then handles the intro skip, the carousel input
    /// and the exit dialog, each gated by its own state flags.
    /// </summary>
    private void Update()
    {
        if (lastScreenHeight != Screen.height)
        {
            UpdateScaleOnResolutionChange();
        }

        // GetButtonUp fires on release, so one press triggers the skip once.
        if (playingIntro && canSkipIntro && CustomInput.GetButtonUp("Submit") && SplashScreen.isFinished)
        {
            skipIntro = true;

            StartCoroutine(FadeToSelection());
        }

        // Horizontal is checked before Submit, so a tilted stick outranks Submit in the same
        // frame. Each step starts a slide that sets updatingSelection, so a held stick advances
        // once per slide.
        if (!updatingSelection && !playingIntro && !exitDialogShown)
        {
            if (CustomInput.GetAxis("Horizontal") < -0.2f)
            {
                // The length is added before the modulo so the index wraps instead of going
                // negative: with 5 slots, left from 0 gives (0 - 1 + 5) % 5 = 4.
                selectedIndex = (selectedIndex - 1 + selectionImages.Length) % selectionImages.Length;
                PlayChangeSelectionSound();
                UpdateSelection(true);
            }
            else
            {
                if (CustomInput.GetAxis("Horizontal") > 0.2f)
                {
                    selectedIndex = (selectedIndex + 1) % selectionImages.Length;
                    PlayChangeSelectionSound();
                    UpdateSelection(true);
                }
                else if (CustomInput.GetButtonUp("Submit"))
                {
                    // The choice is saved before the demo check, so even a platform the demo
                    // refuses becomes the remembered selection.
                    CustomPlayerPrefs.SetInt("SelectedPlatform", selectedIndex);
                    SaveSettings(false);
                    if (!isDemo || demoPlatforms.Contains(platforms[selectedIndex]))
                    {
                        playSelectionSound.Play();
                        StartCoroutine(AnimatePlaySelection());
                        // Cleared here so that the Start of a later instance skips the carousel
                        // and enters the game directly.
                        showSelection = false;
                    }
                }
            }
        }

        // Cancel toggles the dialog and each toggle plays the press sound; opening it always puts
        // the cursor on No.
        if (!playingIntro && !goingToGame)
        {
            if (CustomInput.GetButtonUp("Cancel"))
            {
                exitDialogShown = !exitDialogShown;
                exitDialog.SetActive(exitDialogShown);
                changeSelectionSound.PlayOneShot(exitDialogPressSound);
                if (exitDialogShown)
                {
                    exitYesSelected = false;
                    exitYesArrows.SetActive(exitYesSelected);
                    exitNoArrows.SetActive(!exitYesSelected);
                }
            }
            else
            {
                if (exitDialogShown)
                {
                    // Left selects Yes and right selects No; the move sound plays only when the
                    // choice actually changes.
                    if (CustomInput.GetAxis("Horizontal") < -0.2f)
                    {
                        if (!exitYesSelected)
                        {
                            exitYesSelected = true;
                            changeSelectionSound.PlayOneShot(exitDialogMoveSound);
                            exitYesArrows.SetActive(exitYesSelected);
                            exitNoArrows.SetActive(!exitYesSelected);
                        }
                    }
                    else
                    {
                        if (CustomInput.GetAxis("Horizontal") > 0.2f)
                        {
                            if (exitYesSelected)
                            {
                                exitYesSelected = false;
                                changeSelectionSound.PlayOneShot(exitDialogMoveSound);
                                exitYesArrows.SetActive(exitYesSelected);
                                exitNoArrows.SetActive(!exitYesSelected);
                            }
                        }
                        else if (CustomInput.GetButtonUp("Submit"))
                        {
                            // Yes quits the application; No closes the dialog.
                            if (exitYesSelected)
                            {
                                Application.Quit();
                            }
                            else
                            {
                                exitDialogShown = false;
                                exitDialog.SetActive(exitDialogShown);
                                changeSelectionSound.PlayOneShot(exitDialogPressSound);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks a random clip when any are assigned; with an empty array the source replays whatever
    /// clip it already holds.
    /// </summary>
    protected void PlayChangeSelectionSound()
    {
        if (changeSelectionClips.Length > 0)
        {
            changeSelectionSound.clip = changeSelectionClips[Random.Range(0, changeSelectionClips.Length)];
        }

        changeSelectionSound.Play();
    }

    /// <summary>
    /// Lays out the carousel around selectedIndex. With animate false every slot is placed at once
    /// and the description updated; with animate true only start and end values are recorded, and
    /// AnimateSelection moves the slots. The selected slot sits at x 0 at full scale with a 660 x
    /// 440 border, the others at 0.67 scale with a 450 x 300 border.
    /// </summary>
    protected void UpdateSelection(bool animate)
    {
        updatingSelection = true;

        Debug.Log("SELECTED INDEX ON UPDATE SELECTION: " + selectedIndex);

        for (int i = 0; i < selectionImages.Length; i++)
        {
            if (selectedIndex == i)
            {
                if (!animate)
                {
                    selectionImages[i].transform.localScale = new Vector3(1f, 1f, 1f);
                    selectionBorders[i].size = new Vector2(660f, 440f);
                    selectionImages[i].transform.parent.localPosition = new Vector3(0f, 0f, 9f);
                }
                else
                {
                    finalPos[i] = 0;
                    startPos[i] = selectionImages[i].transform.parent.localPosition.x;
                    finalBorderSize[i] = new Vector2(660f, 440f);
                    startBorderSize[i] = selectionBorders[i].size;
                    finalImageScale[i] = new Vector3(1f, 1f, 1f);
                    startImageScale[i] = selectionImages[i].transform.localScale;
                }
            }
            else
            {
                // diff is the signed distance from the selection the short way round the ring.
                // With 5 slots and selection 0, slot 1 gives 1, slot 2 gives 2, slot 3 gives (3 +
                // 2 + 5) % 5 - 2 = -2 and slot 4 gives -1.
                int diff = (i - selectedIndex + selectionImages.Length / 2 + selectionImages.Length) % selectionImages.Length - selectionImages.Length / 2;

                if (!animate)
                {
                    selectionImages[i].transform.localScale = new Vector3(0.67f, 0.67f, 1f);
                    selectionBorders[i].size = new Vector2(450f, 300f);
                    // x = 105 * sign + 463 * diff, so neighbours sit at ±568 and the next ones out
                    // at ±1031. A z of 10 keeps them at a different depth from the selected slot's
                    // 9.
                    selectionImages[i].transform.parent.localPosition = new Vector3(105f * Mathf.Sign(diff) + 463f * diff, 0f, 10f);
                }
                else
                {
                    finalPos[i] = 105f * Mathf.Sign(diff) + 463f * diff;
                    startPos[i] = selectionImages[i].transform.parent.localPosition.x;
                    finalBorderSize[i] = new Vector2(450f, 300f);
                    startBorderSize[i] = selectionBorders[i].size;
                    finalImageScale[i] = new Vector3(0.67f, 0.67f, 1f);
                    startImageScale[i] = selectionImages[i].transform.localScale;

                    // A slot whose side flips jumps straight to its end position instead of
                    // sliding across the centre. With 5 slots, moving from 0 to 1 takes slot 3
                    // from -1031 to +1031, so it snaps. The slot leaving the centre starts at 0
                    // and is excluded by the second test.
                    if (Mathf.Sign(finalPos[i]) != Mathf.Sign(startPos[i]) && startPos[i] != 0f)
                    {
                        startPos[i] = finalPos[i];
                    }
                }
            }
        }

        // The instant path finishes here; the animated path leaves updatingSelection set until
        // AnimateSelection ends.
        if (!animate)
        {
            description.text = descriptionTexts[selectedIndex];
            updatingSelection = false;
        }
        else
        {
            StartCoroutine(AnimateSelection());
        }
    }

    /// <summary>
    /// Runs the slide over 1 / speed seconds of scaled time. The description collapses to nothing
    /// over the first 40%, its text is swapped while hidden, and it grows back over the last 40%.
    /// The play prompt stays hidden throughout.
    /// </summary>
    protected IEnumerator AnimateSelection()
    {
        updatingSelection = true;

        float currentTime = 0f;
        float originalHeight = description.rectTransform.rect.height;
        Vector2 descriptionSize = description.rectTransform.sizeDelta;
        bool changedText = false;

        playContainer.GetComponent<Animator>().SetBool("Show", false);

        if (isDemo)
        {
            Color c = notAvailableText.color;
            c.a = 0f;
            notAvailableText.color = c;
        }

        while (currentTime < 1f)
        {
            // Clamped so the last step lands exactly on 1 and the loop ends with every slot at its
            // final value.
            currentTime = Mathf.Clamp01(currentTime + Time.deltaTime * speed);

            float percentage = movementCurve.Evaluate(currentTime);

            for (int i = 0; i < selectionImages.Length; i++)
            {
                selectionImages[i].transform.localScale = Vector3.Lerp(startImageScale[i], finalImageScale[i], percentage);
                selectionBorders[i].size = Vector2.Lerp(startBorderSize[i], finalBorderSize[i], percentage);
                selectionImages[i].transform.parent.localPosition = new Vector3(Mathf.Lerp(startPos[i], finalPos[i], percentage), 0f, i == selectedIndex ? 9f : 10f);
            }

            // Height example for a starting height H: at t = 0.2 it is H * (0.4 - 0.2) / 0.4 = H /
            // 2, and at t = 0.8 it is H * (0.8 - 0.6) / 0.4 = H / 2. Between 0.4 and 0.6 the
            // height is held at -10 and the text is replaced once.
            if (currentTime > 0.4f && currentTime < 0.6f)
            {
                descriptionSize.y = -10f;

                if (!changedText)
                {
                    description.text = descriptionTexts[selectedIndex];
                    changedText = true;
                }
            }
            else
            {
                descriptionSize.y = currentTime <= 0.5f ? originalHeight * (0.4f - currentTime) / 0.4f : originalHeight * (currentTime - 0.6f) / 0.4f;
            }
            description.rectTransform.sizeDelta = descriptionSize;

            yield return null;
        }

        descriptionSize.y = originalHeight;
        description.rectTransform.sizeDelta = descriptionSize;

        updatingSelection = false;

        // In a demo build, a platform outside demoPlatforms gets the not-available notice instead
        // of the play prompt.
        if (!isDemo || demoPlatforms.Contains(platforms[selectedIndex]))
        {
            playContainer.GetComponent<Animator>().SetBool("Show", true);
        }
        else
        {
            Color c = notAvailableText.color;
            c.a = 1f;
            notAvailableText.color = c;
        }
    }

    /// <summary>
    /// Moves the white cover's alpha toward targetAlpha by fadeSpeed per real second, yielding each
    /// frame until it matches. Unscaled time keeps it moving while HideSelectionShowGame holds the
    /// time scale near zero. Clamping at the target gives an exact match, so the equality test ends
    /// the loop; fadeSpeed 2 at 60 fps takes about 30 frames from 0 to 1.
    /// </summary>
    protected IEnumerator FadeWhite(float targetAlpha)
    {
        currentWhiteAlpha = whiteFadeMat.GetColor("_Color").a;

        while (currentWhiteAlpha != targetAlpha)
        {
            if (currentWhiteAlpha < targetAlpha)
            {
                currentWhiteAlpha = Mathf.Clamp(currentWhiteAlpha + Time.unscaledDeltaTime * fadeSpeed, 0f, targetAlpha);
            }
            else
            {
                currentWhiteAlpha = Mathf.Clamp(currentWhiteAlpha - Time.unscaledDeltaTime * fadeSpeed, targetAlpha, 1f);
            }

            whiteFadeMat.SetColor("_Color", new Color(1f, 1f, 1f, currentWhiteAlpha));

            yield return null;
        }
    }

    /// <summary>
    /// Moves from the carousel to the game: music fades out, the screen goes white, the game is
    /// swapped in behind the cover, the cover fades and ShowGameIntros runs. updatingSelection and
    /// goingToGame stay set until ShowGameIntros clears them.
    /// </summary>
    protected IEnumerator AnimatePlaySelection()
    {
        updatingSelection = true;
        goingToGame = true;
        // Stops a still-running fade-in so it cannot raise the volume while the fade-out lowers
        // it.
        if (fadeMusicCoroutine != null)
        {
            StopCoroutine(fadeMusicCoroutine);
            fadeMusicCoroutine = null;
        }
        // Not awaited, so the music fades at the same time as the white-out.
        StartCoroutine(FadeMusic(false));

        yield return StartCoroutine(FadeWhite(1f));
        yield return new WaitForSeconds(0.1f);

        HideSelectionShowGame();

        yield return StartCoroutine(FadeWhite(0f));

        yield return StartCoroutine(ShowGameIntros());
    }

    /// <summary>
    /// Two routes end in one shared set-up block. A checkpoint reload restores the saved mode and
    /// skips every menu; otherwise the logo, game-mode menu, optional modifier menu and start text
    /// run in turn. Waits use real time and menus use unscaled deltas because the time scale stays
    /// at 0.00001 until this method restores it.
    /// </summary>
    protected IEnumerator ShowGameIntros()
    {
        if (reloadingCheckpoint)
        {
            // Consumed here so the next entry runs the full menus.
            reloadingCheckpoint = false;

            // Shows the loading text and polls until GameProgress reports gameLoaded, which
            // OnFinishLoading sets for a progress load.
            if (!GameProgress.Instance.gameLoaded)
            {
                loadingProgressText.gameObject.SetActive(true);
                yield return new WaitForSecondsRealtime(0.5f);

                while (!GameProgress.Instance.gameLoaded)
                {
                    yield return null;
                }

                loadingProgressText.gameObject.SetActive(false);
            }

            GameProgress.Instance.gameMode = checkpointGameMode;
            GameProgress.Instance.gameModeSelected = true;
            // Resuming counts as one more revive and one more death in the checkpoint's mode
            // before progress is saved.
            GameProgress.Instance.currentRevives[(int)checkpointGameMode]++;
            GameProgress.Instance.currentDeaths[(int)checkpointGameMode]++;
            GameProgress.Instance.player.SetLivesOnLoad(GameProgress.Instance.currentLives[(int)GameProgress.Instance.gameMode], GameProgress.Instance.currentMaxLives[(int)GameProgress.Instance.gameMode]);
            GameProgress.Instance.SaveProgress(false);

            musicManager.SetActive(true);
            Time.timeScale = 1f;
        }
        else
        {
            introLogo.SetActive(true);

            // These three platforms get the light logo sound; every other platform gets the heavy
            // one.
            if (platforms[selectedIndex] == SimulatedPlatform.VirtualPlatform.ColorNSBOS ||
                platforms[selectedIndex] == SimulatedPlatform.VirtualPlatform.SomeToyAdvanced ||
                platforms[selectedIndex] == SimulatedPlatform.VirtualPlatform.Emulator)
            {
                changeSelectionSound.PlayOneShot(logoSoundLight);
            }
            else
            {
                changeSelectionSound.PlayOneShot(logoSoundHeavy);
            }

            yield return new WaitForSecondsRealtime(1f);

            // The music manager is enabled with the Secrets tag for the menus; the tag changes to
            // Normal once the player starts.
            MusicManager.Instance.currentTags = new MusicManager.MusicTag[] { MusicManager.MusicTag.Secrets };
            musicManager.SetActive(true);
            MusicManager.Instance.ForceFadeOutSong();

            // A release of Submit, Cancel or Fire1 dismisses the logo.
            while (!CustomInput.GetButtonUp("Submit") && !CustomInput.GetButtonUp("Cancel") && !CustomInput.GetButtonUp("Fire1"))
            {
                yield return null;
            }

            changeSelectionSound.PlayOneShot(buttonPressSound);

            introLogo.SetActive(false);

            gameModesContainer.SetActive(true);

            // Every mode button is reset, then the one saved as LastGameMode is highlighted; the
            // saved value must be a valid index into gameModeButtons.
            for (int i = 0; i < gameModeButtons.Length; ++i)
            {
                gameModeButtons[i].SetNormalState();
                gameModesOnContainers[i].SetActive(false);
                gameModesOffContainers[i].SetActive(true);
            }


            int lastMode = CustomPlayerPrefs.GetInt("LastGameMode", 0);
            selectedButton = gameModeButtons[lastMode];
            selectedButton.SetHighlightedState();
            gameModesOnContainers[lastMode].SetActive(true);
            gameModesOffContainers[lastMode].SetActive(false);

            // Skips a frame so the release that closed the logo is not also read as a mode choice.
            yield return null;

            while (!GameProgress.Instance.gameModeSelected)
            {
                // Pressing down shows the pressed look; the choice is committed only on release.
                if (CustomInput.GetButtonDown("Submit"))
                {
                    selectedButton.SetPressedState();
                }

                if (CustomInput.GetButtonUp("Submit"))
                {
                    selectedButton.SetHighlightedState();
                    GameProgress.Instance.gameModeSelected = true;
                    // The button's index is cast straight to GameMode, so gameModeButtons must
                    // follow the GameMode order. The 10-second floor on the wait delays the
                    // settings write that SaveSettings marks below.
                    GameProgress.Instance.gameMode = (GameProgress.GameMode)GetGameModeIndex(selectedButton);
                    CustomPlayerPrefs.SetInt("LastGameMode", (int)GameProgress.Instance.gameMode);
                    saveSettingsWaitTime = Mathf.Max(10f, saveSettingsWaitTime);
                    SaveSettings(false);
                    break;
                }

                // A cursor move needs buttonChangeDelay seconds since the last change and is
                // refused while the button shows as pressed.
                lastButtonChangeTime = Mathf.Clamp(lastButtonChangeTime + Time.unscaledDeltaTime, 0f, buttonChangeDelay + 0.1f);

                if (lastButtonChangeTime >= buttonChangeDelay && selectedButton.buttonState != CustomButton.State.Pressed)
                {
                    // The threshold scales with the time scale, which is 0.00001 here, so 0.2 *
                    // 0.00001 = 0.000002 and almost any tilt counts. Input.ResetInputAxes clears
                    // Unity's input state for a frame before the move.
                    if (CustomInput.GetAxis("Horizontal") > 0.2f * Time.timeScale)
                    {
                        if (selectedButton.navigation.selectOnRight != null)
                        {
                            Input.ResetInputAxes();
                            ChangeSelectedButton(selectedButton.navigation.selectOnRight.gameObject.GetComponent<CustomButton>());
                        }
                    }
                    else if (CustomInput.GetAxis("Horizontal") < -0.2f * Time.timeScale)
                    {
                        if (selectedButton.navigation.selectOnLeft != null)
                        {
                            Input.ResetInputAxes();
                            ChangeSelectedButton(selectedButton.navigation.selectOnLeft.gameObject.GetComponent<CustomButton>());
                        }
                    }
                }

                yield return null;
            }

            gameModesContainer.SetActive(false);

            GameProgress.Instance.player.SetLivesOnLoad(GameProgress.Instance.currentLives[(int)GameProgress.Instance.gameMode], GameProgress.Instance.currentMaxLives[(int)GameProgress.Instance.gameMode]);
            // UpdateGameModifiers runs first so unlocks earned from best times are in
            // CustomPlayerPrefs before each modifier's Initialize call; the modifier menu opens
            // only when at least one modifier is unlocked.
            bool modifiersUnlocked = false;
            UpdateGameModifiers();
            for (int i = 0; i < gameModifiers.Length; ++i)
            {
                gameModifiers[i].isActive = GameProgress.Instance.gameModifiersActive[(int)GameProgress.Instance.gameMode][i];
                gameModifiers[i].Initialize();
                modifiersUnlocked |= gameModifiers[i].isUnlocked;
            }

            if (modifiersUnlocked)
            {
                changeSelectionSound.PlayOneShot(buttonPressSound);
                gameModifiersContainer.SetActive(true);

                for (int i = 0; i < gameModifierButtons.Length; ++i)
                {
                    gameModifierButtons[i].SetNormalState();
                }

                // RhinoArmor is shown only once it is unlocked, and the icon row shifts 22 units
                // left to make room for it.
                int totalModifiers = gameModifiers[(int)GameModifier.ModifierType.RhinoArmor].isUnlocked ? 5 : 4;
                gameModifiers[(int)GameModifier.ModifierType.RhinoArmor].gameObject.SetActive(totalModifiers == 5);
                modifierIconsContainer.localPosition = new Vector3(12 - (totalModifiers - 4) * 22f, modifierIconsContainer.localPosition.y, modifierIconsContainer.localPosition.z);
                arrowRightTowardsRhino.SetActive(totalModifiers == 5);

                // The cursor starts on the first modifier with button 0, the modifier row,
                // highlighted; button 1 confirms.
                int selectedModifier = 0;
                gameModifiers[selectedModifier].Select(true);
                gameModifierDescription.text = gameModifiers[selectedModifier].GetDescription();
                gameModifiersToggle.text = gameModifiers[selectedModifier].isUnlocked ? "Toggle" : "Locked";

                selectedButton = gameModifierButtons[0];
                selectedButton.SetHighlightedState();

                yield return null;

                // Submit on the row toggles the current modifier if it is unlocked and refreshes
                // its description. The loop's only exit is a Submit release on button 1.
                while (true)
                {
                    if (CustomInput.GetButtonDown("Submit"))
                    {
                        selectedButton.SetPressedState();
                    }

                    if (CustomInput.GetButtonUp("Submit"))
                    {
                        selectedButton.SetHighlightedState();

                        if (selectedButton == gameModifierButtons[1])
                        {
                            // The toggles are copied into this mode's row of gameModifiersActive
                            // and saved only here, on confirm.
                            for (int i = 0; i < gameModifiers.Length; ++i)
                            {
                                GameProgress.Instance.gameModifiersActive[(int)GameProgress.Instance.gameMode][i] = gameModifiers[i].isActive;
                            }
                            GameProgress.Instance.SaveProgress(false);
                            GameProgress.Instance.SaveProgressWithLimitedLives();
                            break;
                        }

                        changeSelectionSound.PlayOneShot(buttonPressSound);
                        if (gameModifiers[selectedModifier].isUnlocked)
                        {
                            gameModifiers[selectedModifier].Toggle();
                            gameModifierDescription.text = gameModifiers[selectedModifier].GetDescription();
                        }
                    }

                    lastButtonChangeTime = Mathf.Clamp(lastButtonChangeTime + Time.unscaledDeltaTime, 0f, buttonChangeDelay + 0.1f);

                    if (lastButtonChangeTime >= buttonChangeDelay && selectedButton.buttonState != CustomButton.State.Pressed)
                    {
                        // Stick threshold: 0.6 with a controller, otherwise 0.1 times the time
                        // scale.
                        float v = 0.2f;
                        if (VibrationManager.usingController)
                        {
                            v = 0.6f;
                        }
                        else
                        {
                            v = 0.1f * Time.timeScale;
                        }

                        // Vertical moves between the row and the confirm button; Select keeps the
                        // current modifier highlighted only while the row is selected.
                        if (CustomInput.GetAxis("Vertical") > v)
                        {
                            if (selectedButton.navigation.selectOnUp != null)
                            {
                                Input.ResetInputAxes();
                                selectedButton.SetNormalState();
                                selectedButton = selectedButton.navigation.selectOnUp.gameObject.GetComponent<CustomButton>();
                                selectedButton.SetHighlightedState();
                                lastButtonChangeTime = 0f;
                                changeSelectionSound.PlayOneShot(buttonSelectSound);
                                gameModifiers[selectedModifier].Select(selectedButton == gameModifierButtons[0]);
                            }
                        }
                        else if (CustomInput.GetAxis("Vertical") < -v)
                        {
                            if (selectedButton.navigation.selectOnDown != null)
                            {
                                Input.ResetInputAxes();
                                selectedButton.SetNormalState();
                                selectedButton = selectedButton.navigation.selectOnDown.gameObject.GetComponent<CustomButton>();
                                selectedButton.SetHighlightedState();
                                lastButtonChangeTime = 0f;
                                changeSelectionSound.PlayOneShot(buttonSelectSound);
                                gameModifiers[selectedModifier].Select(selectedButton == gameModifierButtons[0]);
                            }
                        }
                        else if (CustomInput.GetAxis("Horizontal") > v)
                        {
                            // Horizontal moves across modifiers only while the row is selected,
                            // within 0..totalModifiers - 1, that is 0..3 with RhinoArmor hidden
                            // and 0..4 with it shown.
                            if (selectedModifier < totalModifiers - 1 && selectedButton == gameModifierButtons[0])
                            {
                                gameModifiers[selectedModifier].Select(false);
                                selectedModifier++;
                                Input.ResetInputAxes();
                                lastButtonChangeTime = 0f;
                                changeSelectionSound.PlayOneShot(buttonSelectSound);
                                gameModifiers[selectedModifier].Select(true);
                                gameModifierDescription.text = gameModifiers[selectedModifier].GetDescription();
                                gameModifiersToggle.text = gameModifiers[selectedModifier].isUnlocked ? "Toggle" : "Locked";
                            }
                        }
                        else if (CustomInput.GetAxis("Horizontal") < -v)
                        {
                            if (selectedModifier > 0 && selectedButton == gameModifierButtons[0])
                            {
                                gameModifiers[selectedModifier].Select(false);
                                selectedModifier--;
                                Input.ResetInputAxes();
                                lastButtonChangeTime = 0f;
                                changeSelectionSound.PlayOneShot(buttonSelectSound);
                                gameModifiers[selectedModifier].Select(true);
                                gameModifierDescription.text = gameModifiers[selectedModifier].GetDescription();
                                gameModifiersToggle.text = gameModifiers[selectedModifier].isUnlocked ? "Toggle" : "Locked";
                            }
                        }
                    }

                    yield return null;
                }

                gameModifiersContainer.SetActive(false);
            }

            // Progress with no coins collected counts as new and gets the intro text; any other
            // progress gets the continue text.
            if (GameProgress.Instance.CoinsCollected <= 0)
            {
                introGameText.SetActive(true);
                changeSelectionSound.PlayOneShot(introTextSound);
            }
            else
            {
                continueText.SetActive(true);
                changeSelectionSound.PlayOneShot(continueTextSound);
            }

            yield return new WaitForSecondsRealtime(1f);

            while (!CustomInput.GetButtonUp("Submit") && !CustomInput.GetButtonUp("Cancel") && !CustomInput.GetButtonUp("Fire1"))
            {
                yield return null;
            }

            // Time resumes at normal speed and the music switches to the Normal tag.
            Time.timeScale = 1f;
            MusicManager.Instance.currentTags = new MusicManager.MusicTag[] { MusicManager.MusicTag.Normal };
            MusicManager.Instance.ForceFadeOutSong();
        }

        // Shared finish for both routes: it applies the mode's modifiers to the player and UI,
        // grants achievements, respawns the player and raises OnGameStart.
        Time.timeScale = 1f;
        GameProgress.Instance.player.orbIconContainer.transform.parent.gameObject.SetActive(GameProgress.Instance.gameMode == GameProgress.GameMode.Neo);
        GUIManager.Instance.blockGui = false;
        GUIManager.guiShown = false;
        GameProgress.Instance.UpdateCoinsCounter();
        GameProgress.Instance.UpdateBulletsCounter();
        GameProgress.Instance.limitedLivesActive = GameProgress.Instance.gameModifiersActive[(int)GameProgress.Instance.gameMode][(int)GameModifier.ModifierType.LimitedLives];
        GameProgress.Instance.campfiresActive = GameProgress.Instance.gameModifiersActive[(int)GameProgress.Instance.gameMode][(int)GameModifier.ModifierType.Campfires];
        // The lives panel shows when LimitedLives or Campfires is on, but its game and GUI
        // backgrounds show only with LimitedLives.
        GameProgress.Instance.player.livesUIBackgroundGame.transform.parent.gameObject.SetActive(GameProgress.Instance.limitedLivesActive || GameProgress.Instance.campfiresActive);
        GameProgress.Instance.player.livesUIBackgroundGame.gameObject.SetActive(GameProgress.Instance.limitedLivesActive);
        GameProgress.Instance.player.livesUIBackgroundGUI.gameObject.SetActive(GameProgress.Instance.limitedLivesActive);
        GameProgress.Instance.player.playerControl.DoubleJumpEnabled = GameProgress.Instance.gameModifiersActive[(int)GameProgress.Instance.gameMode][(int)GameModifier.ModifierType.DoubleJump];
        GameProgress.Instance.player.playerControl.infiniteAmmo = GameProgress.Instance.gameModifiersActive[(int)GameProgress.Instance.gameMode][(int)GameModifier.ModifierType.InfiniteAmmo];
        GameProgress.Instance.player.invincible = GameProgress.Instance.gameModifiersActive[(int)GameProgress.Instance.gameMode][(int)GameModifier.ModifierType.RhinoArmor];

        // Any active modifier unlocks GameChanger, except that in Morpheus mode LimitedLives and
        // Campfires do not count.
        for (int i = 0; i < (int)GameModifier.ModifierType.Count; ++i)
        {
            if (GameProgress.Instance.gameModifiersActive[(int)GameProgress.Instance.gameMode][i])
            {
                if (GameProgress.Instance.gameMode == GameProgress.GameMode.Morpheus)
                {
                    switch (i)
                    {
                        case (int)GameModifier.ModifierType.LimitedLives:
                        case (int)GameModifier.ModifierType.Campfires:
                            continue;
                    }
                }

                AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.GameChanger);
                break;
            }
        }

        // EasyMode needs DoubleJump and InfiniteAmmo together; NewWayToPlay needs LimitedLives and
        // Campfires together, outside Morpheus.
        if (GameProgress.Instance.gameModifiersActive[(int)GameProgress.Instance.gameMode][(int)GameModifier.ModifierType.DoubleJump] && GameProgress.Instance.gameModifiersActive[(int)GameProgress.Instance.gameMode][(int)GameModifier.ModifierType.InfiniteAmmo])
        {
            AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.EasyMode);
        }

        if (GameProgress.Instance.gameMode != GameProgress.GameMode.Morpheus && GameProgress.Instance.gameModifiersActive[(int)GameProgress.Instance.gameMode][(int)GameModifier.ModifierType.LimitedLives] && GameProgress.Instance.gameModifiersActive[(int)GameProgress.Instance.gameMode][(int)GameModifier.ModifierType.Campfires])
        {
            AchievementsManager.Instance.UnlockAchievement(AchievementsManager.AchievementID.NewWayToPlay);
        }

        // Lives are set again after the modifiers are applied, right before the respawn.
        GameProgress.Instance.player.SetLivesOnLoad(GameProgress.Instance.currentLives[(int)GameProgress.Instance.gameMode], GameProgress.Instance.currentMaxLives[(int)GameProgress.Instance.gameMode]);
        GameProgress.Instance.RespawnPlayer();

        if (GameProgress.OnGameStart != null)
        {
            GameProgress.OnGameStart();
        }

        introGameText.SetActive(false);
        continueText.SetActive(false);

        introCanvas.SetActive(false);

        // Deactivating this object stops the coroutines it started, including the music and
        // settings-save loops. The two flags below are still reset because no yield comes first.
        gameObject.SetActive(false);

        updatingSelection = false;
        goingToGame = false;
    }

    /// <summary>
    /// Returns the position of selectedButton in gameModeButtons, or -1 when it is not there.
    /// </summary>
    protected int GetGameModeIndex(CustomButton button)
    {
        for (int i = 0; i < gameModeButtons.Length; ++i)
        {
            if (gameModeButtons[i] == selectedButton)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Moves the highlight: the old button returns to normal with its mode's off panel, the new one
    /// is highlighted with its on panel, and the move timer restarts. Both lookups go through
    /// GetGameModeIndex, so a -1 result would index the panel arrays out of range.
    /// </summary>
    protected void ChangeSelectedButton(CustomButton newButton, bool playSound = true)
    {
        int modeIndex;

        if (selectedButton != null)
        {
            selectedButton.SetNormalState();
            modeIndex = GetGameModeIndex(selectedButton);
            gameModesOnContainers[modeIndex].SetActive(false);
            gameModesOffContainers[modeIndex].SetActive(true);
        }

        selectedButton = newButton;
        selectedButton.SetHighlightedState();

        modeIndex = GetGameModeIndex(selectedButton);
        gameModesOnContainers[modeIndex].SetActive(true);
        gameModesOffContainers[modeIndex].SetActive(false);
        lastButtonChangeTime = 0f;

        if (playSound)
        {
            changeSelectionSound.PlayOneShot(buttonSelectSound);
        }
    }

    /// <summary>
    /// Swaps the selection screen for the game behind the white cover. The time scale of 0.00001
    /// nearly freezes the game until ShowGameIntros resets it to 1, and clearing gameModeSelected
    /// makes the mode loop wait for a fresh choice.
    /// </summary>
    private void HideSelectionShowGame()
    {
        Time.timeScale = 0.00001f;

        simulationMgr.selectedPlatform = platforms[selectedIndex];

        gameContainer.SetActive(true);
        GameProgress.Instance.player.orbIconContainer.transform.parent.gameObject.SetActive(false);
        GameProgress.Instance.player.livesUIBackgroundGame.transform.parent.gameObject.SetActive(false);
        GameProgress.Instance.gameModeSelected = false;
        titleText.gameObject.SetActive(false);
        logoImage.gameObject.SetActive(false);
        description.gameObject.SetActive(false);
        userAvatar.SetActive(false);
        musicManager.SetActive(false);

        // Places the game camera at y 1440 for the intro view.
        gameCamera.transform.localPosition = new Vector3(0f, 1440f, -10f);

        introCanvas.SetActive(true);
        introLogo.SetActive(false);
        introGameText.SetActive(false);

        GUIManager.Instance.blockGui = true;
        GUIManager.guiShown = true;

        // The selection camera now draws only the UI layer and clears just depth, so its canvas
        // renders over whatever earlier cameras drew.
        selectionCamera.cullingMask = LayerMask.GetMask("UI");
        selectionCamera.clearFlags = CameraClearFlags.Depth;
    }

    /// <summary>
    /// A fade-in raises only the leading source, by fadeSpeed per second, until it reaches 1; a
    /// fade-out lowers both sources to 0. The flag set at entry also tells UpdateSelectionMusic to
    /// stop once a fade-out begins.
    /// </summary>
    protected IEnumerator FadeMusic(bool fadeIn = true)
    {
        selectionMusicPlaying = fadeIn;

        while ((fadeIn && musicAudioSources[activeMusicAudioSource].volume < 1f) ||
               (!fadeIn && (musicAudioSources[0].volume > 0f || musicAudioSources[1].volume > 0f)))
        {
            if (fadeIn)
            {
                musicAudioSources[activeMusicAudioSource].volume = musicAudioSources[activeMusicAudioSource].volume + Time.deltaTime * fadeSpeed;
            }
            else
            {
                musicAudioSources[0].volume = Mathf.Clamp(musicAudioSources[0].volume - Time.deltaTime * fadeSpeed, 0f, 1f);
                musicAudioSources[1].volume = Mathf.Clamp(musicAudioSources[1].volume - Time.deltaTime * fadeSpeed, 0f, 1f);
            }

            yield return null;
        }

        fadeMusicCoroutine = null;
    }

    /// <summary>
    /// Waits until the leading source passes 90% of its clip, then hands the lead to the other
    /// source, loads the next clip in selectionMusicOrder and starts it at the old source's
    /// playback position.
    /// </summary>
    protected IEnumerator UpdateSelectionMusic()
    {
        while (selectionMusicPlaying)
        {
            if (musicAudioSources[activeMusicAudioSource].time < musicAudioSources[activeMusicAudioSource].clip.length * 0.9f)
            {
                yield return null;
                continue;
            }

            activeMusicAudioSource = (activeMusicAudioSource + 1) % 2;
            currentMusicIndex = (currentMusicIndex + 1) % selectionMusicOrder.Length;
            musicAudioSources[activeMusicAudioSource].clip = selectionMusicClips[selectionMusicOrder[currentMusicIndex]];
            musicAudioSources[activeMusicAudioSource].Play();
            musicAudioSources[activeMusicAudioSource].time = musicAudioSources[(activeMusicAudioSource + 1) % 2].time;
            // While the new source is past 90% of its clip, the old source gets (length - time) *
            // 10 and the new one the remainder, so the two always sum to 1. For a 60 s clip both
            // are 0.5 at 59.95 s. The loop ends once the new source's position falls below the 90%
            // mark, as when looping playback wraps.
            while (selectionMusicPlaying && musicAudioSources[activeMusicAudioSource].time >= musicAudioSources[activeMusicAudioSource].clip.length * 0.9f)
            {
                musicAudioSources[(activeMusicAudioSource + 1) % 2].volume = (musicAudioSources[activeMusicAudioSource].clip.length - musicAudioSources[activeMusicAudioSource].time) * 10f;
                musicAudioSources[activeMusicAudioSource].volume = 1f - musicAudioSources[(activeMusicAudioSource + 1) % 2].volume;
                yield return null;
            }

            // After the handover the volumes are pinned to 0 and 1, unless a fade-out has taken
            // over.
            if (selectionMusicPlaying)
            {
                musicAudioSources[(activeMusicAudioSource + 1) % 2].volume = 0f;
                musicAudioSources[activeMusicAudioSource].volume = 1f;
            }
        }
    }

    /// <summary>
    /// Each frame the shared wait counts down. Once it is spent and the settings are dirty, the
    /// save icon shows, one frame passes so it can draw, the file is written and the icon hidden.
    /// With the wait at 0, a SaveSettings() call is written two frames later, and a further mark
    /// then waits the 60 s set by SaveSettingsToDisk.
    /// </summary>
    protected IEnumerator CheckDelayedSettingsSave()
    {
        bool saveSettingsNow = false;
        while (true)
        {
            if (saveSettingsWaitTime > 0f)
            {
                saveSettingsWaitTime -= Time.unscaledDeltaTime;
            }
            else if (saveSettingsDirty)
            {
                saveSettingsNow = true;
                SaveIcon.Show(true);
            }

            yield return null;

            if (!saveSettingsNow)
                continue;

            saveSettingsNow = false;

            SaveSettingsToDisk();

            SaveIcon.Show(false);

            yield return null;
        }
    }

    /// <summary>
    /// With false the settings are marked dirty and left for the timer. With true an already-dirty
    /// state is written as soon as CheckDelayedSettingsSave next runs, and a clean state is left
    /// alone.
    /// </summary>
    public static void SaveSettings(bool forceNowIfDirty = false)
    {
        if (forceNowIfDirty)
        {
            if (saveSettingsDirty)
            {
                saveSettingsWaitTime = 0f;
            }
        }
        else
        {
            saveSettingsDirty = true;
        }
    }

    /// <summary>
    /// Clears the dirty flag and restarts the 60 s wait before writing, then creates the per-user
    /// folder if needed and writes BinaryWriterPushData's fields to settings.dat.
    /// </summary>
    public static void SaveSettingsToDisk()
    {
        saveSettingsDirty = false;
        saveSettingsWaitTime = timeBetweenSettingsSaves;

        // Use sub folder if social ID is defined
        string userAppend = SocialPlatformManager.ActivePlatform.CurrentUserSocialId.Equals(string.Empty) ? string.Empty : "/" + SocialPlatformManager.ActivePlatform.CurrentUserSocialId;

        // Check first if the folder exist, need to create it otherwise file write will fail
        if (!Directory.Exists(Application.persistentDataPath + userAppend))
            Directory.CreateDirectory(Application.persistentDataPath + userAppend);

        FileStream fileStream = File.OpenWrite(Application.persistentDataPath + userAppend + "/settings.dat");
        BinaryWriter writer = new BinaryWriter(fileStream);

        BinaryWriterPushData(writer);

        writer.Close();
        fileStream.Close();
    }

    /// <summary>
    /// Field order is the file format: BinaryReaderPullData reads these values back in exactly this
    /// order and type, so new fields belong at the end. The first four ints are sound volume, music
    /// volume, platform and seed, with defaults 5, 4, 0 and the current seed.
    /// </summary>
    protected static void BinaryWriterPushData(BinaryWriter writer)
    {
        writer.Write(CustomPlayerPrefs.GetInt("SoundVol", 5));
        writer.Write(CustomPlayerPrefs.GetInt("MusicVol", 4));
        writer.Write(CustomPlayerPrefs.GetInt("SelectedPlatform", 0));
        writer.Write(CustomPlayerPrefs.GetInt("RandomizeSeed", GameProgress.randomizeSeedOriginal));
        // Original block: a float time then six ints, 28 bytes, starting at byte 16 after the four
        // leading ints.
        writer.Write(GameProgress.bestTime[(int)GameProgress.GameMode.Original]);
        writer.Write(GameProgress.bestDeaths[(int)GameProgress.GameMode.Original]);
        writer.Write(GameProgress.bestCoins[(int)GameProgress.GameMode.Original]);
        writer.Write(GameProgress.bestScrolls[(int)GameProgress.GameMode.Original]);
        writer.Write(GameProgress.bestRooms[(int)GameProgress.GameMode.Original]);
        writer.Write(GameProgress.bestShots[(int)GameProgress.GameMode.Original]);
        writer.Write(GameProgress.bestEnemies[(int)GameProgress.GameMode.Original]);
        writer.Write(ZoomMessage.timesShown);
        // These three fields sit between the Original and Neo records. The reader expects them
        // here, so they cannot be moved next to the other platform data.
        writer.Write(SimulatedPlatform.lastPlayedPlatform);
        writer.Write(SimulatedPlatform.lastOrtho);
        writer.Write(SimulatedPlatform.lastScreenHeight);
        // Neo block: time, seven stats, then seed, last game mode and orbs, which the reader takes
        // in the same order.
        writer.Write(GameProgress.bestTime[(int)GameProgress.GameMode.Neo]);
        writer.Write(GameProgress.bestDeaths[(int)GameProgress.GameMode.Neo]);
        writer.Write(GameProgress.bestCoins[(int)GameProgress.GameMode.Neo]);
        writer.Write(GameProgress.bestScrolls[(int)GameProgress.GameMode.Neo]);
        writer.Write(GameProgress.bestRooms[(int)GameProgress.GameMode.Neo]);
        writer.Write(GameProgress.bestShots[(int)GameProgress.GameMode.Neo]);
        writer.Write(GameProgress.bestEnemies[(int)GameProgress.GameMode.Neo]);
        writer.Write(GameProgress.bestJumps[(int)GameProgress.GameMode.Neo]);
        writer.Write(CustomPlayerPrefs.GetInt("RandomizeSeedNeo", GameProgress.randomizeSeedNeo));
        writer.Write(CustomPlayerPrefs.GetInt("LastGameMode", 0));
        writer.Write(GameProgress.bestOrbs[(int)GameProgress.GameMode.Neo]);
        // Morpheus block: time, six stats, then max lives, revives and teleports.
        writer.Write(GameProgress.bestTime[(int)GameProgress.GameMode.Morpheus]);
        writer.Write(GameProgress.bestDeaths[(int)GameProgress.GameMode.Morpheus]);
        writer.Write(GameProgress.bestCoins[(int)GameProgress.GameMode.Morpheus]);
        writer.Write(GameProgress.bestScrolls[(int)GameProgress.GameMode.Morpheus]);
        writer.Write(GameProgress.bestRooms[(int)GameProgress.GameMode.Morpheus]);
        writer.Write(GameProgress.bestShots[(int)GameProgress.GameMode.Morpheus]);
        writer.Write(GameProgress.bestEnemies[(int)GameProgress.GameMode.Morpheus]);
        writer.Write(GameProgress.bestMaxLives[(int)GameProgress.GameMode.Morpheus]);
        writer.Write(GameProgress.bestRevives[(int)GameProgress.GameMode.Morpheus]);
        writer.Write(GameProgress.bestTeleports[(int)GameProgress.GameMode.Morpheus]);
        // One int per modifier type with no count in front, so the reader relies on the same
        // ModifierType.Count.
        for (int i = 0; i < (int)GameModifier.ModifierType.Count; ++i)
        {
            writer.Write(CustomPlayerPrefs.GetInt("GameModifierUnlocked" + i));
        }
        // Writes the achievement count in front of the flags.
        writer.Write((int)AchievementsManager.AchievementID.Count);
        for (int i = 0; i < (int)AchievementsManager.AchievementID.Count; ++i)
        {
            writer.Write(AchievementsManager.Instance.IsAchievementUnlocked((AchievementsManager.AchievementID)i));
        }
    }

    public void NintendoSave(SaveLoad operationType)
    {
        return;
    }

    /// <summary>
    /// Builds an in-memory copy of the settings or the progress behind a leading saveDataVersion
    /// int, the layout OnFinishLoading expects.
    /// </summary>
    protected byte[] PrepareData(SaveLoad operationType)
    {
        byte[] data;

        using (MemoryStream stream = new MemoryStream(saveDataSize))
        {
            BinaryWriter writer = new BinaryWriter(stream);

            writer.Write(saveDataVersion);

            switch (operationType)
            {
                case SaveLoad.Settings:
                    BinaryWriterPushData(writer);
                    break;

                case SaveLoad.Progress:
                    GameProgress.Instance.BinaryWriterPushData(writer);
                    break;
            }

            stream.Close();
            data = stream.GetBuffer();
            writer.Close();
        }

        return data;
    }

    /// <summary>
    /// Reads settings.dat from the same per-user folder SaveSettingsToDisk writes to; with no file,
    /// nothing changes and the current values stay.
    /// </summary>
    protected void LoadSettings()
    {
        // Use sub folder if social ID is defined
        string userAppend = SocialPlatformManager.ActivePlatform.CurrentUserSocialId.Equals(string.Empty) ? string.Empty : "/" + SocialPlatformManager.ActivePlatform.CurrentUserSocialId;

        Debug.Log(Application.persistentDataPath + userAppend + "/settings.dat");

        if (File.Exists(Application.persistentDataPath + userAppend + "/settings.dat"))
        {
            FileStream fileStream = File.OpenRead(Application.persistentDataPath + userAppend + "/settings.dat");
            BinaryReader reader = new BinaryReader(fileStream);

            // A file cut short inside a section loads what it holds; the rest keep their values.
            try
            {
                BinaryReaderPullData(reader);
            }
            catch (EndOfStreamException)
            {
            }

            Debug.Log("Loaded settings: soundVol=" + CustomPlayerPrefs.GetInt("SoundVol", -1) + " musicVol=" + CustomPlayerPrefs.GetInt("MusicVol", -1) + " platform=" + CustomPlayerPrefs.GetInt("SelectedPlatform", -1) + " seed=" + CustomPlayerPrefs.GetInt("RandomizeSeed", -1));

            reader.Close();
            fileStream.Close();
        }
    }

    /// <summary>
    /// Restores first-run values: all modifier and achievement prefs to 0, volumes to 5 and 4,
    /// platform and game mode to 0, and records to their worst values, such as 36000 s for time and
    /// 999 for deaths, so any finished run improves on them. Each record array gets three entries,
    /// one per game mode.
    /// </summary>
    protected void ResetStaticData()
    {
        for (int i = 0; i < (int)GameModifier.ModifierType.Count; ++i)
        {
            CustomPlayerPrefs.SetInt("GameModifierUnlocked" + i, 0);
        }

        for (int i = 0; i < (int)AchievementsManager.AchievementID.Count; ++i)
        {
            CustomPlayerPrefs.SetInt("Achievement" + i, 0);
        }

        CustomPlayerPrefs.SetInt("SoundVol", 5);
        CustomPlayerPrefs.SetInt("MusicVol", 4);
        CustomPlayerPrefs.SetInt("SelectedPlatform", 0);
        CustomPlayerPrefs.SetInt("LastGameMode", 0);

        GameProgress.bestTime = new float[3] { 36000f, 36000f, 36000f };
        GameProgress.bestDeaths = new int[3] { 999, 999, 999 };
        GameProgress.bestCoins = new int[3];
        GameProgress.bestScrolls = new int[3];
        GameProgress.bestRooms = new int[3];
        GameProgress.bestShots = new int[3] { 999, 999, 999 };
        GameProgress.bestEnemies = new int[3] { 999, 999, 999 };
        GameProgress.bestJumps = new int[3] { 999, 999, 999 };
        GameProgress.bestOrbs = new int[3];
        GameProgress.bestMaxLives = new int[3] { 5, 5, 5 };
        GameProgress.bestTeleports = new int[3];
        GameProgress.bestRevives = new int[3] { 999, 999, 999 };
    }

    /// <summary>
    /// Reads BinaryWriterPushData's layout section by section. Before each optional section it
    /// stops if the stream is exhausted, and before each mode block it stops if the stored time is
    /// under 10 s, leaving that block and every later one untouched. An early return also skips the
    /// UpdateGameModifiers call at the end, which ShowGameIntros makes again before the modifier
    /// menu.
    /// </summary>
    protected void BinaryReaderPullData(BinaryReader reader)
    {
        int value;

        value = reader.ReadInt32();
        CustomPlayerPrefs.SetInt("SoundVol", value);
        // Volume steps map to decibels: 0 mutes at -80 dB, otherwise -5 * (5 - value), so 5 gives
        // 0 dB, 4 gives -5 dB and 1 gives -20 dB.
        audioMixer.SetFloat("SoundVol", value == 0 ? -80f : -5f * (5 - value));
        Debug.Log("READ SETTINGS SOUND VOLUME: " + value);

        value = reader.ReadInt32();
        CustomPlayerPrefs.SetInt("MusicVol", value);
        audioMixer.SetFloat("MusicVol", value == 0 ? -80f : -5f * (5 - value));
        Debug.Log("READ SETTINGS MUSIC VOLUME: " + value);

        value = reader.ReadInt32();
        CustomPlayerPrefs.SetInt("SelectedPlatform", value);
        Debug.Log("SELECTED PLATFORM: " + CustomPlayerPrefs.GetInt("SelectedPlatform", -1));

        value = reader.ReadInt32();
        CustomPlayerPrefs.SetInt("RandomizeSeed", value);
        GameProgress.randomizeSeedOriginal = value;

        // A file holding only the four leading ints ends here, after 16 bytes.
        if (reader.BaseStream.Position == reader.BaseStream.Length)
        {
            return;
        }

        float bestTime = reader.ReadSingle();

        // A time under 10 s is not taken as a record, and reading stops with that float already
        // consumed.
        if (bestTime < 10f)
        {
            return;
        }

        GameProgress.bestTime[(int)GameProgress.GameMode.Original] = bestTime;
        GameProgress.bestDeaths[(int)GameProgress.GameMode.Original] = reader.ReadInt32();
        GameProgress.bestCoins[(int)GameProgress.GameMode.Original] = reader.ReadInt32();
        GameProgress.bestScrolls[(int)GameProgress.GameMode.Original] = reader.ReadInt32();
        GameProgress.bestRooms[(int)GameProgress.GameMode.Original] = reader.ReadInt32();
        GameProgress.bestShots[(int)GameProgress.GameMode.Original] = reader.ReadInt32();
        GameProgress.bestEnemies[(int)GameProgress.GameMode.Original] = reader.ReadInt32();

        if (reader.BaseStream.Position == reader.BaseStream.Length)
        {
            return;
        }

        ZoomMessage.timesShown = reader.ReadInt32();
        SimulatedPlatform.lastPlayedPlatform = reader.ReadInt32();
        SimulatedPlatform.lastOrtho = reader.ReadSingle();
        SimulatedPlatform.lastScreenHeight = reader.ReadInt32();

        if (reader.BaseStream.Position == reader.BaseStream.Length)
        {
            return;
        }

        bestTime = reader.ReadSingle();

        if (bestTime < 10f)
        {
            return;
        }

        GameProgress.bestTime[(int)GameProgress.GameMode.Neo] = bestTime;
        GameProgress.bestDeaths[(int)GameProgress.GameMode.Neo] = reader.ReadInt32();
        GameProgress.bestCoins[(int)GameProgress.GameMode.Neo] = reader.ReadInt32();
        GameProgress.bestScrolls[(int)GameProgress.GameMode.Neo] = reader.ReadInt32();
        GameProgress.bestRooms[(int)GameProgress.GameMode.Neo] = reader.ReadInt32();
        GameProgress.bestShots[(int)GameProgress.GameMode.Neo] = reader.ReadInt32();
        GameProgress.bestEnemies[(int)GameProgress.GameMode.Neo] = reader.ReadInt32();
        GameProgress.bestJumps[(int)GameProgress.GameMode.Neo] = reader.ReadInt32();
        value = reader.ReadInt32();
        CustomPlayerPrefs.SetInt("RandomizeSeedNeo", value);
        GameProgress.randomizeSeedNeo = value;

        CustomPlayerPrefs.SetInt("LastGameMode", reader.ReadInt32());

        GameProgress.bestOrbs[(int)GameProgress.GameMode.Neo] = reader.ReadInt32();

        if (reader.BaseStream.Position == reader.BaseStream.Length)
        {
            return;
        }

        bestTime = reader.ReadSingle();

        if (bestTime < 10f)
        {
            return;
        }

        GameProgress.bestTime[(int)GameProgress.GameMode.Morpheus] = bestTime;
        GameProgress.bestDeaths[(int)GameProgress.GameMode.Morpheus] = reader.ReadInt32();
        GameProgress.bestCoins[(int)GameProgress.GameMode.Morpheus] = reader.ReadInt32();
        GameProgress.bestScrolls[(int)GameProgress.GameMode.Morpheus] = reader.ReadInt32();
        GameProgress.bestRooms[(int)GameProgress.GameMode.Morpheus] = reader.ReadInt32();
        GameProgress.bestShots[(int)GameProgress.GameMode.Morpheus] = reader.ReadInt32();
        GameProgress.bestEnemies[(int)GameProgress.GameMode.Morpheus] = reader.ReadInt32();
        GameProgress.bestMaxLives[(int)GameProgress.GameMode.Morpheus] = reader.ReadInt32();
        GameProgress.bestRevives[(int)GameProgress.GameMode.Morpheus] = reader.ReadInt32();
        GameProgress.bestTeleports[(int)GameProgress.GameMode.Morpheus] = reader.ReadInt32();

        if (reader.BaseStream.Position == reader.BaseStream.Length)
        {
            return;
        }

        for (int i = 0; i < (int)GameModifier.ModifierType.Count; ++i)
        {
            CustomPlayerPrefs.SetInt("GameModifierUnlocked" + i, reader.ReadInt32());
        }

        if (reader.BaseStream.Position == reader.BaseStream.Length)
        {
            return;
        }

        // The stored count, not the current AchievementID.Count, sets how many flags are read, so
        // a file with fewer flags leaves the later achievement prefs as they were.
        int achievementCount = reader.ReadInt32();
        for (int i = 0; i < achievementCount; ++i)
        {
            CustomPlayerPrefs.SetInt("Achievement" + i, reader.ReadBoolean() ? 1 : 0);
        }

        UpdateGameModifiers();
    }

    /// <summary>
    /// Unlock rules that only ever turn modifiers on: 36000 is the "no record" sentinel from
    /// ResetStaticData. A finished Neo run unlocks InfiniteAmmo. A finished Morpheus run unlocks
    /// LimitedLives and Campfires. A finished run in any mode unlocks DoubleJump.
    /// </summary>
    protected void UpdateGameModifiers()
    {
        if (GameProgress.bestTime[(int)GameProgress.GameMode.Neo] < 36000f)
        {
            CustomPlayerPrefs.SetInt("GameModifierUnlocked" + (int)GameModifier.ModifierType.InfiniteAmmo, 1);
        }
        if (GameProgress.bestTime[(int)GameProgress.GameMode.Morpheus] < 36000f)
        {
            CustomPlayerPrefs.SetInt("GameModifierUnlocked" + (int)GameModifier.ModifierType.LimitedLives, 1);
            CustomPlayerPrefs.SetInt("GameModifierUnlocked" + (int)GameModifier.ModifierType.Campfires, 1);
        }
        if (GameProgress.bestTime[(int)GameProgress.GameMode.Original] < 36000f ||
            GameProgress.bestTime[(int)GameProgress.GameMode.Neo] < 36000f ||
            GameProgress.bestTime[(int)GameProgress.GameMode.Morpheus] < 36000f)
        {
            CustomPlayerPrefs.SetInt("GameModifierUnlocked" + (int)GameModifier.ModifierType.DoubleJump, 1);
        }
    }

    public void NintendoLoad(SaveLoad operationType)
    {
        return;
    }

    public void NintendoResetProgress()
    {
        return;
    }

    public void XBoxSave(SaveLoad operationType)
    {
        return;
    }


    /// <summary>
    /// Routes a save request by kind: progress goes to GameProgress.SaveProgress with its default
    /// arguments, and settings are only marked dirty for the delayed writer.
    /// </summary>
    private void MarkDirty(SaveLoad operationType)
    {
        if (operationType == SaveLoad.Progress)
        {
            GameProgress.Instance.SaveProgress();
        }
        else
        {
            SaveSettings();
        }
    }

    public void OnXboxFinishSavingProgress(bool success)
    {
        return;
    }

    public void OnXboxFinishSavingSettings(bool success)
    {
        return;
    }

    public void XBoxLoad(SaveLoad operationType)
    {
        return;
    }

    public void OnXboxFinishLoadingProgress(byte[] data)
    {
        return;
    }

    public void OnXboxFinishLoadingSettings(byte[] data)
    {
        return;
    }

    /// <summary>
    /// Marks the load finished before the null check, so code polling gameLoaded or settingsLoading
    /// moves on even when no data arrives. Otherwise the first int, the version written by
    /// PrepareData, is skipped unchecked and the rest goes to the matching reader.
    /// </summary>
    protected void OnFinishLoading(SaveLoad operationType, byte[] data)
    {
        if (operationType == SaveLoad.Progress)
        {
            GameProgress.Instance.gameLoaded = true;
        }
        else
        {
            settingsLoading = false;
        }

        if (data == null)
        {
            return;
        }

        using (MemoryStream stream = new MemoryStream(data))
        {
            BinaryReader reader = new BinaryReader(stream);

            reader.ReadInt32();
            switch (operationType)
            {
                case SaveLoad.Settings:
                    BinaryReaderPullData(reader);
                    break;

                case SaveLoad.Progress:
                    GameProgress.Instance.BinaryReaderPullData(reader, stream);
                    break;
            }

            reader.Close();
            stream.Close();
        }
    }

    /// <summary>
    /// Runs as a coroutine: the syncing text shows for one frame while ResetStaticData restores
    /// defaults, then presence is refreshed and the carousel is laid out at once from the reset
    /// SelectedPlatform, which is 0. settingsLoading is set here and cleared only by
    /// OnFinishLoading.
    /// </summary>
    public IEnumerator OnNewUserSignedIn()
    {
        syncingUserText.transform.parent.gameObject.SetActive(true);

        settingsLoading = true;

        ResetStaticData();

        yield return null;

        syncingUserText.transform.parent.gameObject.SetActive(false);

        PresenceManager.currentPresenceId = string.Empty;
        PresenceManager.UpdatePresence("ELENATEMPLE_PLATFORMS");
        selectedIndex = CustomPlayerPrefs.GetInt("SelectedPlatform", 0);
        UpdateSelection(false);
    }

    public void XBoxResetProgress()
    {
        return;
    }

    public void OnXboxFinishResettingProgress(bool success)
    {
        return;
    }

    private void OnDestroy()
    {
    }
}
