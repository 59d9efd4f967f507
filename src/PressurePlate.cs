/*
 * A plate pressed by the player or hit by a bullet or projectile. Pressing it animates the plate
 * and changes a target's sprite size and, unless ignorePosition is set, its position. A live press
 * plays sound and dust, shakes the camera and vibrates, while TransitionTarget interpolates the
 * target. A press replayed by Load applies the end state at once. ResetPlate restores only the
 * plate, not the target.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class PressurePlate : MonoBehaviour
{
    public GameObject target;
    public Vector2 newSize;
    public Vector3 newPos;

    public bool ignorePosition;

    public float transitionTime;
    public float initialWaitTime = 0.2f;

    public AudioClip pressSound;
    public AudioSource wallMoveSoundSource;

    public GameObject mapShortcutHide;

    public bool triggerPressAnimation = true;

    public bool useLocalPosition;
    public bool dynamicStart;

    public bool handleCollider;
    public bool colliderMustBeEnabled;
    public bool activateCollider = true;

    public int plateId = -1;
    public bool lockedId;

    public bool serialize = true;

    [HideInInspector] public bool activated;

    public ParticleSystem[] dustEmitters;

    public GameProgress.GameMode plateType;

    protected Animator anim;
    protected Vector2 originalSize;
    protected Vector3 originalPos;

    private void Start()
    {
        // newPos is entered relative to the target's parent, and adding the parent position
        // converts it to world space.
        if (!useLocalPosition)
            newPos += target.transform.parent.position;
        SetOriginalPos();

        anim = GetComponent<Animator>();

        if (wallMoveSoundSource == null)
            wallMoveSoundSource = GetComponent<AudioSource>();

        if (serialize)
            GameProgress.Instance.RegisterPressurePlate(this);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!activated && collision.enabled && collision.gameObject.CompareTag("Player"))
            ActivatePlate();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // colliderMustBeEnabled lets shots press the plate only while the plate's own collider is
        // on.
        if (!activated && (collision.gameObject.CompareTag("Bullet") || collision.gameObject.CompareTag("Projectile")) && (!colliderMustBeEnabled || GetComponent<Collider2D>().enabled))
            ActivatePlate();
    }

    public void ActivatePlate(bool onLoad = false)
    {
        activated = true;
        // dynamicStart records the target's start state at press time instead of at Start.
        if (dynamicStart)
            SetOriginalPos();

        if (triggerPressAnimation)
        {
            // Animating regardless of visibility for one frame lets the Pressed trigger take
            // effect even when the plate is offscreen. ResetCullingMode restores culling on the
            // next frame.
            anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            StartCoroutine(ResetCullingMode());

            anim.ResetTrigger("Reset");
            anim.SetTrigger("Pressed");

            if (!onLoad)
            {
                float vol = GetComponent<AudioSource>().volume;
                GetComponent<AudioSource>().PlayOneShot(pressSound, vol > 0f ? 1f / vol : 1f);          // play at volume 1.0 regardless of set source volume
            }
        }

        if (mapShortcutHide != null)
            mapShortcutHide.SetActive(false);

        // Shrinks the box from its reset size of 12 by 2 to 10 by 1. With offsets of 1 and 0.5,
        // the bottom edge stays at y = 0 in both states.
        if (GetComponent<BoxCollider2D>() != null)
        {
            GetComponent<BoxCollider2D>().size = new Vector2(10.0f, 1.0f);
            GetComponent<BoxCollider2D>().offset = new Vector2(0.0f, 0.5f);
        }

        // The second argument is true only for a live press of a serialized plate.
        GameProgress.Instance.ActivatePressurePlate(this, serialize && !onLoad);

        if (onLoad)
        {
            SpriteRenderer sprite = target.GetComponent<SpriteRenderer>();
            sprite.size = newSize;

            if (handleCollider && target.GetComponent<Collider2D>() != null)
                target.GetComponent<Collider2D>().enabled = activateCollider;

            if (!ignorePosition)
            {
                if (useLocalPosition)
                    target.transform.localPosition = newPos;
                else
                    target.transform.position = newPos;
            }
        }
        else
        {
            StartCoroutine(DoVibrate());
            StartCoroutine(TransitionTarget());
        }
    }

    protected IEnumerator DoVibrate()
    {
        yield return new WaitForSeconds(initialWaitTime);

        // A horizontal shake is chosen when the target moves in x or changes width, otherwise a
        // vertical one. Both last transitionTime.
        if ((!ignorePosition && originalPos.x != newPos.x) || originalSize.x != newSize.x)
            CameraFollow.Shake(CameraFollow.ScreenShake.Horizontal, transitionTime);
        else
            CameraFollow.Shake(CameraFollow.ScreenShake.Vertical, transitionTime);

        VibrationManager.Vibrate(true, transitionTime);
    }

    protected IEnumerator ResetCullingMode()
    {
        yield return null;

        if (anim != null)
            anim.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
    }

    /// <summary>
    /// Interpolates by the fraction 1 - remainingTime / transitionTime. With transitionTime 2,
    /// after 0.5 seconds remainingTime is 1.5 and the fraction is 0.25. The last frame can push the
    /// fraction past 1, so size and position are set exactly afterwards. With transitionTime 0, the
    /// loop, sound and dust are all skipped.
    /// </summary>
    protected IEnumerator TransitionTarget()
    {
        float remainingTime = transitionTime;
        SpriteRenderer sprite = target.GetComponent<SpriteRenderer>();

        if (initialWaitTime > 0)
            yield return new WaitForSeconds(initialWaitTime);

        if (remainingTime > 0)
        {
            wallMoveSoundSource.Play();

            foreach (ParticleSystem system in dustEmitters)
                system.Play();
        }

        // enable/disable target collider while moving
        if (handleCollider && target.GetComponent<Collider2D>() != null)
            target.GetComponent<Collider2D>().enabled = activateCollider;

        while (remainingTime > 0f)
        {
            remainingTime -= Time.deltaTime;
            sprite.size = originalSize + (newSize - originalSize) * (1 - remainingTime / transitionTime);

            if (!ignorePosition)
            {
                // Local movement adds each frame's share of the offset through Translate. World
                // movement sets the interpolated point through the Rigidbody2D.
                if (useLocalPosition)
                    target.transform.Translate((newPos - originalPos) * (Time.deltaTime / transitionTime));
                else
                    target.GetComponent<Rigidbody2D>().MovePosition(originalPos + (newPos - originalPos) * (1 - remainingTime / transitionTime));
            }

            yield return null;
        }
        sprite.size = newSize;

        if (!ignorePosition)
        {
            if (useLocalPosition)
                target.transform.localPosition = newPos;
            else
                target.transform.position = newPos;
        }

        foreach (ParticleSystem system in dustEmitters)
            system.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

        // Fades the wall sound to two thirds and then one third of its volume over 0.3 seconds,
        // then stops it and restores the original volume.
        float originalVolume = wallMoveSoundSource.volume;

        wallMoveSoundSource.volume = originalVolume / 1.5f;
        yield return new WaitForSeconds(0.15f);
        wallMoveSoundSource.volume = originalVolume / 3.0f;
        yield return new WaitForSeconds(0.15f);
        wallMoveSoundSource.Stop();
        wallMoveSoundSource.volume = originalVolume;
    }

    private void SetOriginalPos()
    {
        originalSize = target.GetComponent<SpriteRenderer>().size;
        if (useLocalPosition)
            originalPos = target.transform.localPosition;
        else
            originalPos = target.transform.position;
    }

    public void ResetPlate()
    {
        activated = false;

        if (triggerPressAnimation && anim != null)
        {
            anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            StartCoroutine(ResetCullingMode());

            anim.ResetTrigger("Pressed");
            anim.SetTrigger("Reset");
        }

        if (GetComponent<BoxCollider2D>() != null)
        {
            GetComponent<BoxCollider2D>().size = new Vector2(12.0f, 2.0f);
            GetComponent<BoxCollider2D>().offset = new Vector2(0.0f, 1.0f);
        }
    }

    void OnValidate()
    {
        GenerateId();
    }

    void Reset()
    {
        GenerateId();
    }

    /// <summary>
    /// Picks the lowest non-negative id that no active plate uses. plateId is cleared first so this
    /// plate's own old id counts as free. With ids 0, 1 and 3 taken it becomes 2.
    /// </summary>
    private void GenerateId()
    {
        if (lockedId)
            return;

        plateId = -1;
        PressurePlate[] plates = FindObjectsOfType<PressurePlate>();

        int id = 0;
        while (plateId == -1)
        {
            bool foundSameId = false;
            foreach (PressurePlate plate in plates)
            {
                if (id == plate.plateId)
                {
                    foundSameId = true;
                    break;
                }
            }

            if (!foundSameId)
            {
                plateId = id;
                break;
            }

            id++;
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(plateId);
        writer.Write(activated);
    }

    public void Load(BinaryReader reader)
    {
        // The flag is always read so the stream stays aligned, but plates of the noLoadOnReset
        // mode keep their current state.
        if ((int) plateType != GameProgress.noLoadOnReset)
            activated = reader.ReadBoolean();
        else
            reader.ReadBoolean();

        // A restored press replays through ActivatePlate(true), which sets the target's end state
        // without press sound, shake or motion.
        if (activated)
            ActivatePlate(true);
    }
}
