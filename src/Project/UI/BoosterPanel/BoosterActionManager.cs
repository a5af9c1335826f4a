/*
 * Turns each booster-action session event, received only while this component is enabled, into a
 * sound effect and, for some boosters, a follow-up session event. OnBoosterAction dispatches on
 * the booster, and Undo has no case, so it does nothing here. The Lightning and RainbowBonanza
 * actions also set the overlay's ClickEnabled true for the length of their effect and clear it
 * from a game-scoped timer.
 */
using UnityEngine;

public class BoosterActionManager : MonoBehaviour {

    [SerializeField]
    private Animator animator;
    private int stillWindID =  Animator.StringToHash("StillWind");

    private void OnEnable(){
        SessionEventController.OnBoosterAction += OnBoosterAction;
    }

    private void OnDisable(){
        SessionEventController.OnBoosterAction -= OnBoosterAction;
    }

    private void OnBoosterAction(Booster booster, BoardCell boardCell){
        switch (booster){
            case Booster.StillWind:
                StillWindAction(boardCell);
                break;
            case Booster.CrossWinds:
                WindDirectionAction();
                break;
            case Booster.WhirlWind:
                FlipAction(boardCell);
                break;
            case Booster.Lightning:
                HammerAction(boardCell);
                break;
            case Booster.MulticolorPiece:
                MulticolorPieceAction(boardCell);
                break;
            case Booster.RainbowBonanza:
                MulticolorBombAction(boardCell);
                break;
        }
    }

    /// <summary>
    /// StillWind and CrossWinds only play a sound; no session event follows.
    /// </summary>
    private void StillWindAction(BoardCell cell){
        AudioManager.TriggerSfx("Rooted_Placed");
    }

    private void WindDirectionAction(){
        AudioManager.TriggerSfx("Wind_Direction_Changed");
    }

    private void FlipAction(BoardCell boardCell){
        AudioManager.TriggerSfx("Whirlwind_Placed");
        SessionEventController.TriggerFlipAction(boardCell);
    }
    
    private void HammerAction(BoardCell boardCell){
        // ClickEnabled is set first and reset by the 1.1 s timer below, which outlasts the 0.4 s
        // shake.
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
        // Timing from this call: the sound plays after 0.2 s, the shake of intensity 0.1 comes at
        // 0.4 s and ClickEnabled clears at 1.1 s, all on game-scope timers.
        AudioManager.TriggerSfxDelayed("Lightning_Placed", .2f);
        SessionEventController.TriggerHammerAction(boardCell);
        TimerUtility.Instance.RegisterTimer(0.4f, CountdownScope.Game, (param) => {
            GenericSingletonMonoBehaviour<CameraController>.Instance.ShakeCamera(.1f, .45f);
        });
        TimerUtility.Instance.RegisterTimer(1.1f, CountdownScope.Game, (value) => {
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
        });
    }

    private void MulticolorPieceAction(BoardCell boardCell){
        AudioManager.TriggerSfx("Rainbow_Placed");
        SessionEventController.TriggerMulticolorPieceNLAction(boardCell);
    }

    private void MulticolorBombAction(BoardCell boardCell){
        // Same ClickEnabled bracket as HammerAction, held for 1.7 s.
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
        AudioManager.TriggerSfx("Rainbow_Storm_Placed");
        SessionEventController.TriggerMulticolorBombAction(boardCell);
        TimerUtility.Instance.RegisterTimer(1.7f, CountdownScope.Game, (value) => {
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
        });

    }
}
