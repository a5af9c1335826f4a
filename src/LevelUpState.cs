/*
 * Raises the level-up state exit event whenever its animator state is entered.
 */
using UnityEngine;

public class LevelUpState : StateMachineBehaviour {
    public override void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
    {
        UIEventController.TriggerLevelUpStateExit();
    }
}
