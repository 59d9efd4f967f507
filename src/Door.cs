/*
 * A door opens once the player enters its trigger, reports itself to GameProgress, and can be
 * restored from save data. Start registers the door, and DoOpen disables the collider and picks
 * the animator flag for a live opening or an opening on load. In the editor, OnValidate and Reset
 * give the door the lowest doorId that no other Door in the scene uses, unless lockedId is set.
 * Save writes doorId and then opened, while Load reads only the bool, so the reader must already
 * be past the id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Door : MonoBehaviour
{
    public bool lockedId = false;
    public int doorId = -1;
    public bool opened = false;
    public GameProgress.GameMode doorType = GameProgress.GameMode.Morpheus;

    protected Animator myAnim;
    protected BoxCollider2D myCollider;
    protected AudioSource myAudio;

    void Start()
    {
        myAnim = GetComponent<Animator>();
        myCollider = GetComponent<BoxCollider2D>();
        myAudio = GetComponent<AudioSource>();

        GameProgress.Instance.RegisterDoor(this);
    }

    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.tag.Equals("Player")) {
            DoOpen(false);
        }
    }

    protected void DoOpen(bool onLoad) {
        opened = true;
        myCollider.enabled = false;
        myAnim.SetBool("Opened", !onLoad);
        myAnim.SetBool("OpenedOnLoad", onLoad);
        // The door animates while culled for one frame so that its open state is applied even off
        // screen; ResetCullingMode switches back to CullCompletely on the next frame.
        myAnim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        StartCoroutine(ResetCullingMode());

        GameProgress.Instance.OpenDoor(this, !onLoad);

        // Vibration and sound happen only when the player opens the door, not on load; Stop before
        // Play restarts the clip from its start.
        if (!onLoad) {
            StartCoroutine(DoVibrate());
            myAudio.Stop();
            myAudio.Play();
        }
    }

    protected IEnumerator DoVibrate() {
        yield return null;
        VibrationManager.Vibrate(true, 0.05f);
    }

    protected IEnumerator ResetCullingMode() {
        yield return null;
        if (myAnim != null)
            myAnim.cullingMode = AnimatorCullingMode.CullCompletely;
    }

    void OnValidate()
    {
        GenerateId();
    }

    void Reset() {
        GenerateId();
    }

    void GenerateId() {
        if (lockedId)
            return;
        
        // This door is included in the search, and resetting its id to -1 first keeps its old id
        // from blocking itself; if the other doors hold 0, 1 and 3, this door gets 2.
        doorId = -1;

        Door[] doors = GameObject.FindObjectsOfType<Door>();
        int trialId = 0;

        while (doorId == -1) {
            bool found = false;
            foreach(Door door in doors) {
                if (trialId == door.doorId) {
                    found = true;
                    break;
                }
            }
            if (!found) {
                doorId = trialId;
                break;
            }
            trialId ++;
        }
    }

    public void Save(BinaryWriter writer) {
        writer.Write(doorId);
        writer.Write(opened);
    }

    public void Load(BinaryReader reader) {
        // A door whose type matches noLoadOnReset still reads the saved bool so the stream stays
        // aligned, but it keeps its current opened value.
        if ((int)doorType != GameProgress.noLoadOnReset)
            opened = reader.ReadBoolean();
        else
            reader.ReadBoolean();

        if (opened)
            DoOpen(true);
    }
}
