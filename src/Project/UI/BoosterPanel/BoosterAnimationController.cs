/*
 * Singleton that fires the BlackCloud and Darken triggers on one cloud animator, with parameter
 * hashes computed once per instance rather than on each call.
 */
using UnityEngine;

public class BoosterAnimationController : GenericSingletonMonoBehaviour<BoosterAnimationController> {

    [SerializeField]
    private Animator cloudAnimator;
    private int blackCloudID = Animator.StringToHash("BlackCloud");
    private int darkenID = Animator.StringToHash("Darken");

	void Awake () {
        base.Awake();
	}

    public void TriggerCloudAnimation(){
        cloudAnimator.SetTrigger(blackCloudID);
    }

    public void TriggerDarken(){
        cloudAnimator.SetTrigger(darkenID);
    }
}
