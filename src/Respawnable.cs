/*
 * Base for objects that return to a start state when the player leaves their level screen. Start
 * takes the animator, applies a forced respawn and registers with myLevel. myLevel is looked up
 * among the parents whenever the component is validated or reset in the editor. Entering a screen
 * sets isMoving, and leaving calls Respawn, which clears it.
 */
using System.Collections;
using UnityEngine;

public abstract class Respawnable : MonoBehaviour
{
    public bool isMoving;

    public LevelScreen myLevel;

    protected Animator respawnableAnim;

    protected virtual void Start()
    {
        respawnableAnim = GetComponent<Animator>();

        isMoving = false;
        Respawn(true);

        myLevel.RegisterRespawnable(this);
    }

    protected virtual void Update()
    {

    }

    protected virtual void FixedUpdate()
    {

    }

    public virtual void OnLevelScreenEnter()
    {
        isMoving = true;
    }

    public void OnLevelScreenExit()
    {
        Respawn();
    }

    public virtual void Respawn(bool forceRespawn = false)
    {
        // A forced respawn leaves isMoving unchanged.
        if (!forceRespawn)
            isMoving = false;

        if (respawnableAnim != null)
        {
            respawnableAnim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            StartCoroutine(ResetAnimatorCulling());
        }
    }

    protected IEnumerator ResetAnimatorCulling()
    {
        yield return null;

        if (respawnableAnim != null)
            respawnableAnim.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
    }

    private void OnValidate()
    {
        FindParentLevel();
    }

    private void Reset()
    {
        FindParentLevel();
    }

    protected void FindParentLevel()
    {
        myLevel = gameObject.GetComponentInParent<LevelScreen>();
    }
}
