/*
 * Clears the MulticolorTransform bool that MakeMulticolor sets whenever the animator state
 * carrying this behaviour exits.
 */
using UnityEngine;

public class PieceControllerState : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);

        animator.SetBool("MulticolorTransform", false);
    }
}
