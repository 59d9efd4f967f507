using UnityEngine;

/// <summary>
/// Class to pass animation events on to the Player script.
/// </summary>
public class PlayerAnimatorBehavior : StateMachineBehaviour
{
	/// <summary>
	/// Code to handle custom animation events.
	/// </summary>
	/// <param name="animator">The character's animator.</param>
	/// <param name="stateInfo">Information about the current animation state.</param>
	/// <param name="layerIndex">The index of the current animtion layer.</param>
	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// The Land state tells PlayerControl the landing has started.
		if(stateInfo.IsName("Land"))
		{
			animator.GetComponentInParent<PlayerControl>().Land();
		}
		else if(stateInfo.IsName("Walk"))
		{
			// Walking is set on entering the Walk state and cleared on leaving it.
			animator.GetComponentInParent<PlayerControl>().walking = true;
		}
	}

	/// <summary>
	/// Clears the walking flag set in OnStateEnter.
	/// </summary>
	override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        if (stateInfo.IsName("Walk"))
        {
            animator.GetComponentInParent<PlayerControl>().walking = false;
        }
    }
}
