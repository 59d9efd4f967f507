/*
 * Moves the camera between fixed screen cells of screenX by screenY units, following the player's
 * front and back anchors. Each frame Update calls TrackPlayer. When the player's cell changes, the
 * camera either snaps to it or runs TransitionCamera, which nearly freezes game time, slides x and
 * then y, and raises ScreenChange. The static Shake method sets static timers, and the CheckShake
 * coroutine reads them every 0.08 seconds and turns them into small offsets through DoShake. While
 * transitionStarted is set, tracking and shaking are both held off.
 */
using System.Collections;
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public delegate void OnScreenChange(Vector2 oldPos, Vector2 newPos);
    public static event OnScreenChange ScreenChange;

    public float screenX = 240.0f;
    public float screenY = 160.0f;

    public float transitionTimeX = 1.5f;

    public Transform playerFollowFront;
    public Transform playerFollowBack;
    public Player player;

    public float targetFrontX, targetBackX, targetY;

    [HideInInspector] public bool transitionStarted;

    private float transitionTimeY;

    /// <summary>
    /// Remaining shake time per direction, in seconds. They are static so the static Shake method
    /// can set them, and Awake clears them again.
    /// </summary>
    protected static float shakeLeftTime = 0;
    protected static float shakeRightTime = 0;
    protected static float shakeUpTime = 0;
    protected static float shakeDownTime = 0;
    protected static float shakeHorizontalTime = 0;
    protected static float shakeVerticalTime = 0;
    protected static float shakeAllTime = 0;
    protected const float shakeStepValue = 0.08f;
    /// <summary>
    /// Time left until the next shake step. Setting it to zero makes CheckShake apply a step on its
    /// next frame.
    /// </summary>
    protected static float shakeStepTime;
    /// <summary>
    /// Set whenever a nonzero offset is applied, so the camera is recentred once all timers run
    /// out.
    /// </summary>
    protected bool shakeDirty;

    protected float previousHorizontalOffset;
    protected float previousVerticalOffset;
    protected float targetX;
    protected float absCamX;

    public enum ScreenShake { Left, Right, Up, Down, Horizontal, Vertical, All }

    private void Awake()
    {
        // Scales the y transition by the screen aspect so both axes move at the same speed: 1.5 *
        // 160 / 240 gives 1.0 second.
        transitionTimeY = transitionTimeX * screenY / screenX;

        shakeLeftTime = 0;
        shakeRightTime = 0;
        shakeUpTime = 0;
        shakeDownTime = 0;
        shakeHorizontalTime = 0;
        shakeVerticalTime = 0;
        shakeAllTime = 0;

        shakeStepTime = shakeStepValue;
    }

    private IEnumerator Start()
    {
        transitionStarted = true;

        for (int i = 0; i < 3; i++)          // give time for other things to setup before checking shake
            yield return null;

        StartCoroutine(CheckShake());
        while (GUIManager.Instance.blockGui)
            yield return null;

        transitionStarted = false;
        TrackPlayer(true);

        if (ScreenChange != null)
            ScreenChange(new Vector2(-1, -1), new Vector2(transform.position.x, transform.position.y));
    }

    private void Update()
    {
        if (!transitionStarted && !player.isDying)
            TrackPlayer();
    }

    /// <summary>
    /// Integer division that rounds down when the operands have opposite signs. Both operands are
    /// truncated to int first: -50 / 240 truncates to 0, and subtracting 1 gives -1.
    /// </summary>
    protected int NegativeFloatDiv(float a, float b)
    {
        if (a * b >= 0)
            return (int) a / (int) b;
        else
            return (int) a / (int) b - 1;
    }

    public void TrackPlayer(bool snap = false)
    {
        // Adding half a screen before dividing picks the nearest cell. x = 130 gives 250 / 240 =
        // 1, so the target is 240. x = 100 gives 0. x = -150 gives -30, which rounds down to -1,
        // so the target is -240.
        targetFrontX = NegativeFloatDiv(playerFollowFront.transform.position.x + screenX / 2.0f, screenX) * screenX;
        targetY = NegativeFloatDiv(playerFollowFront.transform.position.y + screenY / 2.0f, screenY) * screenY;

        targetBackX = NegativeFloatDiv(playerFollowBack.transform.position.x + screenX / 2.0f, screenX) * screenX;

        // A move starts only when both anchors lie outside the camera's cell horizontally, or the
        // vertical cell differs, with 5 units of tolerance. The camera settles on the back
        // anchor's cell.
        if ((Mathf.Abs(targetFrontX - transform.position.x) > 5.0f && Mathf.Abs(targetBackX - transform.position.x) > 5.0f) || Mathf.Abs(targetY - transform.position.y) > 5.0f)
        {
            if (snap)
                transform.position = new Vector3(targetBackX, targetY, transform.position.z);
            else
                StartCoroutine(TransitionCamera());
        }
    }

    protected IEnumerator TransitionCamera()
    {
        // passedTime divides deltaTime by this scale to recover real elapsed time, so the slide
        // still takes transitionTimeX seconds. The slide is held while a GUI is shown.
        Time.timeScale = 0.00001f;      // prevents glitching a few frames into the new screen
        transitionStarted = true;
        float passedTime = 0;

        // finish x transition first
        float originalPosX = transform.position.x;
        while (Mathf.Abs(targetBackX - transform.position.x) > 5.0f)
        {
            yield return null;
            if (!GUIManager.guiShown)
            {
                passedTime += Time.deltaTime / Time.timeScale;
                transform.position = new Vector3(Mathf.Lerp(originalPosX, targetBackX, passedTime / transitionTimeX), transform.position.y,
                                                 transform.position.z);
            }
        }

        transform.position = new Vector3(targetBackX, transform.position.y, transform.position.z);
        passedTime = 0;

        // then start y transition
        float originalPosY = transform.position.y;
        while (Mathf.Abs(targetY - transform.position.y) > 5.0f)
        {
            yield return null;
            if (!GUIManager.guiShown)
            {
                passedTime += Time.deltaTime / Time.timeScale;
                transform.position = new Vector3(transform.position.x, Mathf.Lerp(originalPosY, targetY, passedTime / transitionTimeY),
                                                 transform.position.z);
            }
        }
        transform.position = new Vector3(transform.position.x, targetY, transform.position.z);

        Time.timeScale = 1f;
        transitionStarted = false;

        if (ScreenChange != null)
            ScreenChange(new Vector2(originalPosX, originalPosY), new Vector2(targetBackX, targetY));
    }

    public static void Shake(ScreenShake direction, float duration)
    {
        // Each branch keeps the longer of the running and the requested duration instead of adding
        // them. A vertical shake cancels a horizontal one. A single-direction shake cancels the
        // other three single directions and forces an immediate step.
        if (direction == ScreenShake.All)
        {
            shakeAllTime = Mathf.Max(shakeAllTime, duration);
        }
        else if (direction == ScreenShake.Horizontal)
        {
            shakeHorizontalTime = Mathf.Max(shakeHorizontalTime, duration);
        }
        else if (direction == ScreenShake.Vertical)
        {
            shakeVerticalTime = Mathf.Max(shakeVerticalTime, duration);
            shakeHorizontalTime = 0;
        }
        else
        {
            shakeLeftTime = direction == ScreenShake.Left ? Mathf.Max(shakeLeftTime, duration) : 0;
            shakeRightTime = direction == ScreenShake.Right ? Mathf.Max(shakeRightTime, duration) : 0;
            shakeUpTime = direction == ScreenShake.Up ? Mathf.Max(shakeUpTime, duration) : 0;
            shakeDownTime = direction == ScreenShake.Down ? Mathf.Max(shakeDownTime, duration) : 0;
            shakeStepTime = 0;
        }
    }

    /// <summary>
    /// A single direction gives an offset of 2 units. Two opposite directions alternate between -1
    /// and 0: Mathf.Sign(0) is 1, so after a previous offset of 0 the next is -1, then 0, then -1.
    /// The camera is then placed at its cell centre plus these offsets, except during a transition.
    /// </summary>
    protected void DoShake(bool left, bool right, bool up, bool down)
    {
        if (transitionStarted)
            return;

        float horizontalAdd = 1;
        float verticalAdd = 1;

        if (left)
        {
            if (right)
                horizontalAdd = Mathf.Sign(horizontalAdd) == Mathf.Sign(previousHorizontalOffset) ? -horizontalAdd : 0;
            else
                horizontalAdd = -2 * horizontalAdd;
        }
        else if (right)
        {
            horizontalAdd *= 2;
        }
        else
        {
            horizontalAdd = 0;
        }

        if (down)
        {
            if (up)
                verticalAdd = Mathf.Sign(verticalAdd) == Mathf.Sign(previousVerticalOffset) ? -verticalAdd : 0;
            else
                verticalAdd = -2 * verticalAdd;
        }
        else if (up)
        {
            verticalAdd *= 2;
        }
        else
        {
            verticalAdd = 0;
        }

        if (horizontalAdd != 0 || verticalAdd != 0)
            shakeDirty = true;
        previousHorizontalOffset = horizontalAdd;
        previousVerticalOffset = verticalAdd;

        // can't use camera pos directly because accuracy isn't enough, so we approximate using mod indices
        absCamX = Mathf.Abs(transform.position.x);
        // Rounds the absolute x to the nearest multiple of 240 using its integer part, then
        // restores the sign. x = 238 gives a remainder of 238, which is at least 120, so the
        // result is 238 + 240 - 238 = 240. x = 242 gives 242 - 2 = 240.
        targetX = Mathf.Sign(transform.position.x) * (Mathf.FloorToInt(absCamX) % 240 < 120 ? absCamX - Mathf.FloorToInt(absCamX) % 240 : absCamX + 240 - Mathf.FloorToInt(absCamX) % 240);
        transform.position = new Vector3(targetX + horizontalAdd, targetY + verticalAdd, transform.position.z);
    }

    protected IEnumerator CheckShake()
    {
        while (true)
        {
            while (shakeStepTime > 0)
            {
                shakeStepTime -= Time.deltaTime;
                yield return null;
            }

            shakeStepTime = shakeStepValue;

            // Only the first active timer in this order is applied in a step, though all of them
            // count down below.
            if (shakeLeftTime > 0)
                DoShake(true, false, false, false);
            else if (shakeRightTime > 0)
                DoShake(false, true, false, false);
            else if (shakeUpTime > 0)
                DoShake(false, false, true, false);
            else if (shakeDownTime > 0)
                DoShake(false, false, false, true);
            else if (shakeHorizontalTime > 0)
                DoShake(true, true, false, false);
            else if (shakeVerticalTime > 0)
                DoShake(false, false, true, true);
            else if (shakeAllTime > 0)
                DoShake(true, true, true, true);
            else if (shakeDirty)
            {
                shakeDirty = false;
                previousHorizontalOffset = 0;
                previousVerticalOffset = 0;

                if(!transitionStarted)
                {
                    absCamX = Mathf.Abs(transform.position.x);
                    targetX = Mathf.Sign(transform.position.x) * (Mathf.FloorToInt(absCamX) % 240 < 120 ? absCamX - Mathf.FloorToInt(absCamX) % 240 : absCamX + 240 - Mathf.FloorToInt(absCamX) % 240);
                    transform.position = new Vector3(targetX, targetY, transform.position.z);
                }
            }

            // Every timer loses one step per pass, so a 0.3-second shake stays active for four
            // steps, at 0.3, 0.22, 0.14 and 0.06.
            shakeAllTime = Mathf.Max(shakeAllTime - shakeStepValue, 0);
            shakeVerticalTime = Mathf.Max(shakeVerticalTime - shakeStepValue, 0);
            shakeHorizontalTime = Mathf.Max(shakeHorizontalTime - shakeStepValue, 0);
            shakeLeftTime = Mathf.Max(shakeLeftTime - shakeStepValue, 0);
            shakeRightTime = Mathf.Max(shakeRightTime - shakeStepValue, 0);
            shakeUpTime = Mathf.Max(shakeUpTime - shakeStepValue, 0);
            shakeDownTime = Mathf.Max(shakeDownTime - shakeStepValue, 0);
        }
    }
}
