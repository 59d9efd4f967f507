/*
 * When the animator enters its Hidden state, this calls Hide on the Collectible above it, which
 * deactivates that object.
 */
using UnityEngine;

public class CollectibleAnimatorBehavior : StateMachineBehaviour {

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (stateInfo.IsName("Hidden")) {
			animator.GetComponentInParent<Collectible>().Hide();
		}
	}
}
