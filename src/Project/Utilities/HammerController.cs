/*
 * Plays the lightning hit on one piece. When the hammered piece is this controller's own, it is
 * remembered, its sprite moves to sorting order 65, and the lightning and cloud animations start.
 * HammerAnimationHit then reports that remembered piece as exploded, so it needs a matching
 * OnPieceHammered first.
 */
using UnityEngine;

public class HammerController : MonoBehaviour {

    [SerializeField]
    private PieceController pieceController;
    [SerializeField]
    private Animator animator;
    private Piece hammeredPiece;
    private int lightningID = Animator.StringToHash("Lightning");
    private readonly int hammerLayer = 65;

    private void OnEnable(){
        SessionEventController.OnPieceHammered += OnPieceHammered;
    }

    private void OnDisable(){
        SessionEventController.OnPieceHammered -= OnPieceHammered;
    }

    private void OnPieceHammered(Piece piece){
        if(pieceController.Piece == piece){
            hammeredPiece = piece;
            pieceController.PieceSprite.sortingOrder = hammerLayer;
            animator.SetTrigger(lightningID);
            GenericSingletonMonoBehaviour<BoosterAnimationController>.Instance.TriggerCloudAnimation();
        }
    }

    public void HammerAnimationHit(){
        SessionEventController.TriggerPieceExploded(hammeredPiece);
    }
}
