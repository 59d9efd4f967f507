/*
 * An enemy walks its parent object in a straight line to a point given by SetTarget, using the
 * parent's Moving component. SetTarget ignores calls while a walk is starting or running, and when
 * the target equals the current destination. StartMoving shows the walk animation for
 * moveStartDelay seconds and then sets Moving up for a one-way trip along a single axis. Update
 * keeps Moving running; once moveTowardsEnd turns false, it snaps the parent to the end and
 * disables Moving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Spider : Damager
{
    protected Vector3 destination;
    protected bool horizontal = false;
    protected Moving movingComponent;

    public float speed = 1f;
    public float moveStartDelay = 0.15f;

    protected bool canMove = true;

    void Awake()
    {
        destination = transform.parent.position;
        movingComponent = transform.parent.GetComponent<Moving>();
        anim = GetComponent<Animator>();
    }

    public void SetTarget(Vector3 newTarget) {
        // The z value is copied from the parent so that depth plays no part in the equality check
        // or the movement.
        newTarget.z = transform.parent.position.z;

        if (!canMove || movingComponent.enabled || destination == newTarget)
            return;

        // An x difference above 0.01 makes the walk horizontal; otherwise it is vertical and x is
        // ignored.
        horizontal = Mathf.Abs(transform.parent.position.x - newTarget.x) > 0.01f;

        destination = newTarget;

        StartCoroutine(StartMoving());
    }

    protected IEnumerator StartMoving() {
        canMove = false;
        anim.SetBool("Walk", true);
        movingComponent.enabled = true;
        movingComponent.isMoving = false;
        yield return new WaitForSeconds(moveStartDelay);
        canMove = true;

        movingComponent.moveTowardsEnd = true;
        movingComponent.startTime = 0;
        movingComponent.startTowardsEnd = true;
        movingComponent.beginPos = transform.parent.localPosition;
        // The world-space offset from the parent to the destination is added to the parent's local
        // position to give the local end point.
        movingComponent.endPos = transform.parent.localPosition + destination - transform.parent.position;
        // The duration is the distance on the active axis divided by speed; 3 units at speed 1.5
        // take 2 seconds.
        movingComponent.pathTime = Mathf.Abs(horizontal ? movingComponent.endPos.x - movingComponent.beginPos.x : movingComponent.endPos.y - movingComponent.beginPos.y) / speed;
        movingComponent.ignoreX = !horizontal;
        movingComponent.ignoreY = horizontal;
        movingComponent.ResetStart(true);
    }

    void Update()
    {        
        if (canMove && movingComponent.enabled) {
            movingComponent.isMoving = true;
            if (!movingComponent.moveTowardsEnd) {
                transform.parent.localPosition = movingComponent.endPos;
                movingComponent.enabled = false;
                anim.SetBool("Walk", false);
            }
        }
    }
}
