using UnityEngine;

/// <summary>
/// Moves its object back and forth between the local positions beginPos and endPos, taking
/// pathTime seconds each way at speed 1, while isMoving. Leaving the room puts it back at its start.
/// </summary>
public class Moving : Respawnable
{
    public Vector3 beginPos;
    public Vector3 endPos;
    public float pathTime = 2f;
    public float speed = 1f;

    /// <summary>
    /// Direction of travel; cleared on reaching endPos and set again on reaching beginPos.
    /// </summary>
    public bool moveTowardsEnd = true;

    /// <summary>
    /// Seconds along the path from beginPos, and the direction, that the object starts with.
    /// </summary>
    public float startTime = 0f;
    public bool startTowardsEnd = true;

    /// <summary>
    /// An ignored axis keeps whatever value the object has.
    /// </summary>
    public bool ignoreX = false;
    public bool ignoreY = false;

    protected float currentTime;

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (!isMoving)
            return;

        currentTime += (moveTowardsEnd ? 1f : -1f) * Time.deltaTime * speed;

        if (currentTime >= pathTime)
        {
            currentTime = pathTime;
            moveTowardsEnd = false;
        }
        else if (currentTime <= 0f)
        {
            currentTime = 0f;
            moveTowardsEnd = true;
        }

        ApplyPosition();
    }

    /// <summary>
    /// Goes back to startTime and startTowardsEnd; with setPosition the object is also placed there.
    /// </summary>
    public void ResetStart(bool setPosition)
    {
        currentTime = Mathf.Clamp(startTime, 0f, pathTime);
        moveTowardsEnd = startTowardsEnd;

        if (setPosition)
            ApplyPosition();
    }

    /// <summary>
    /// The forced respawn at start keeps the position the object was placed at; leaving the room
    /// puts it back at its start.
    /// </summary>
    public override void Respawn(bool forceRespawn = false)
    {
        base.Respawn(forceRespawn);

        ResetStart(!forceRespawn);
    }

    protected void ApplyPosition()
    {
        Vector3 newPos = pathTime > 0f ? Vector3.Lerp(beginPos, endPos, currentTime / pathTime) : endPos;

        if (ignoreX)
            newPos.x = transform.localPosition.x;
        if (ignoreY)
            newPos.y = transform.localPosition.y;

        transform.localPosition = newPos;
    }
}
