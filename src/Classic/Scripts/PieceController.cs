/*
 * Drives the visuals of one board piece: it picks the sprite for the piece's color, plays the
 * explode, move, flip, shake and wind effects, and returns the object to the pool. While enabled,
 * every instance subscribes to SessionEventController's static events, and each handler acts only
 * when the event's piece matches the piece this controller holds. Two renderer and animator pairs
 * share the work: pieceSprite and pieceAnimator show the resting and exploding piece, while
 * moveAnimSprite and moveAnimator are switched on for drops and swaps. The handlers toggle the
 * pairs so that one is visible at a time. An explode (ended by an animation event), a drop (ended
 * after the clip length) and a clear all deactivate the object and parent it under
 * ObjectPool.current.objectPooler, which runs OnDisable and removes the subscriptions.
 */
using Prime31.ZestKit;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Piece özelliklerini elinde tutan class
/// </summary>
public class PieceController : MonoBehaviour
{
    /// <summary>
    /// Piece otomatik yok olma animasyonu
    /// </summary>
    static int explodeBlueID = Animator.StringToHash("ExplodeBlue");

    /// <summary>
    /// Piece otomatik yok olma animasyonu
    /// </summary>
    static int explodeGreenID = Animator.StringToHash("ExplodeGreen");

    /// <summary>
    /// Piece otomatik yok olma animasyonu
    /// </summary>
    static int explodeRedID = Animator.StringToHash("ExplodeRed");

    /// <summary>
    /// Piece otomatik yok olma animasyonu
    /// </summary>
    static int explodePurpleID = Animator.StringToHash("ExplodePurple");

    /// <summary>
    /// Piece otomatik yok olma animasyonu
    /// </summary>
    static int explodeYellowID = Animator.StringToHash("ExplodeYellow");

    /// <summary>
    /// Piece otomatik yok olma animasyonu
    /// </summary>
    static int explodeMultiID = Animator.StringToHash("ExplodeMulti");

    /// <summary>
    /// Multicolor piece bekleme animasyonu
    /// </summary>
    static int multicolorIdleID = Animator.StringToHash("MulticolorIdle");

    /// <summary>
    /// Piece'in yukart ya dogru sprite degistirmeden hareket etmesi icin animasyon
    /// </summary>
    static int pieceMoveUpID = Animator.StringToHash("piece_move_up");

    /// <summary>
    /// Piece'in sag ya dogru sprite degistirmeden hareket etmesi icin animasyon
    /// </summary>
    static int pieceMoveRightID = Animator.StringToHash("piece_move_right");

    /// <summary>
    /// Piece'in asagi  dogru sprite degistirmeden hareket etmesi icin animasyon
    /// </summary>
    static int pieceMoveDownID = Animator.StringToHash("piece_move_down");

    /// <summary>
    /// Piece'in sola dogru sprite degistirmeden hareket etmesi icin animasyon
    /// </summary>
    static int pieceMoveLeftID = Animator.StringToHash("piece_move_left");

    /// <summary>
    /// Tile swapping alt piecelerin hareketi için anim
    /// </summary>
    static int pieceLowerFlipID = Animator.StringToHash("piece_lower_flip");

    /// <summary>
    /// Tile swapping üst piecelerin hareketi için anim
    /// </summary>
    static int pieceUpperFlipID = Animator.StringToHash("piece_upper_flip");

    /// <summary>
    /// Multi color piece ilk olustugunda animasyonun oynatilmasi icin kullanilan animasyon id
    /// </summary>
    static int multicolorTransformID = Animator.StringToHash("MulticolorTransform");

    /// <summary>
    /// multicolor transform bitince acilan anim
    /// </summary>
    static int multicolorLightID = Animator.StringToHash("MulticolorLight");

    /// <summary>
    /// Bu controller'in temsil ettigi piece
    /// </summary>
    [SerializeField]
    private Piece piece;

    /// <summary>
    /// Piece'in orijinal rengi
    /// </summary>
    [SerializeField]
    private SpriteRenderer pieceSprite;

    /// <summary>
    /// Tile üzerindeki Piece'in animasyon owner'ı olan animator
    /// </summary>
    [SerializeField]
    private Animator pieceAnimator;

    /// <summary>
    /// Hareketli Piece'in sprite'i
    /// </summary>
    [SerializeField]
    private SpriteRenderer moveAnimSprite;

    /// <summary>
    /// Piece'in hareketini yapan animator
    /// </summary>
    [SerializeField]
    private Animator moveAnimator;

    /// <summary>
    /// Multi piece cizgilerinin hareketi icin kullanilan animator
    /// </summary>
    [SerializeField]
    private Animator multicolorLightAnimator;

    /// <summary>
    /// Piece'in hareket animasyonu, suresi kadar beklenir
    /// </summary>
    [SerializeField]
    private AnimationClip dropAnim;

    /// <summary>
    /// Set when an explosion starts and cleared by ExplodePiece. While it is true, Update will not
    /// put a multicolor piece back into its idle animation.
    /// </summary>
    private bool willDestroy;

    /// <summary>
    /// True while a wind direction is active. EffectByWindRoutine polls it every frame and, once it
    /// turns false, restores firstPosition and ends.
    /// </summary>
    private bool effectedByWind;

    /// <summary>
    /// Captured in OnEnable each time the object is enabled. OnDisable restores the rotation, so a
    /// shake tween left half done does not carry over to the pooled object's next use. The position
    /// is the rest point that the wind routine offsets from and returns to.
    /// </summary>
    private Transform firstTransform;

    private Quaternion firstRotation;

    private Vector3 firstPosition;

    /// <summary>
    /// Set by FlipLowerAndUpperPiece. The wind routine declares its own local of the same name, so
    /// it does not read this field.
    /// </summary>
    bool flipped = false;

    /// <summary>
    /// One-shot flag read by Update: when it is true for a multicolor piece that is not being
    /// destroyed, Update sets the idle bool and clears the flag. OnEnable and MakeMulticolor set
    /// it, and PieceDropDestroy clears it.
    /// </summary>
    private bool multicolorTransformEnded;

    /// <summary>
    /// Unit offset for each compass direction, used to push the piece when wind blows. Only N, E, S
    /// and W are mapped, so other Direction values produce no movement.
    /// </summary>
    private readonly Dictionary<Direction, Vector3> directionPivotMap = new Dictionary<Direction, Vector3>()
    {
        { Direction.E, Vector3.right },
        { Direction.W, -Vector3.right },
        { Direction.N, Vector3.up },
        { Direction.S, -Vector3.up },
    };

    /// <summary>
    /// Object enabled callback
    /// </summary>
    private void OnEnable()
    {
        // The events are static and shared by every controller, so each handler below compares the
        // event's piece with its own and ignores all others.
        SessionEventController.OnPieceExplode += OnPieceExplode;
        SessionEventController.OnPieceDropped += OnPieceDropped;
        SessionEventController.OnPieceClear += OnPieceClear;
        SessionEventController.OnPieceSwap += FlipLowerAndUpperPiece;
        SessionEventController.OnDropUpperPieceDown += OnDropUpperPieceDown;
        SessionEventController.EffectByWind += EffectByWind;
        SessionEventController.OnShakePiece += OnShakePiece;
        // OnGetPieceController returns this. When several controllers are subscribed, invoking a
        // multicast delegate yields only the return value of the last subscriber.
        SessionEventController.OnGetPieceController += OnGetPieceController;

        firstTransform = GetComponent<Transform>();
        firstPosition = firstTransform.position;
        firstRotation = firstTransform.rotation;

        // Reading Piece.PieceColor requires piece to be assigned already, either serialized or
        // from a CreatePiece call made before the object was pooled. A re-enabled multicolor piece
        // gets its flag set so the next Update restarts its idle animation.
        if (Piece.PieceColor == PieceColor.Multicolor)
        {
            multicolorTransformEnded = true;
        }

        GeneratePiece();
    }

    /// <summary>
    /// Object disabled callback
    /// </summary>
    private void OnDisable()
    {
        SessionEventController.OnPieceExplode -= OnPieceExplode;
        SessionEventController.OnPieceDropped -= OnPieceDropped;
        SessionEventController.OnPieceClear -= OnPieceClear;
        SessionEventController.OnPieceSwap -= FlipLowerAndUpperPiece;
        SessionEventController.OnDropUpperPieceDown -= OnDropUpperPieceDown;
        SessionEventController.EffectByWind -= EffectByWind;
        SessionEventController.OnShakePiece -= OnShakePiece;
        SessionEventController.OnGetPieceController -= OnGetPieceController;

        // Only the rotation is restored; the wind routine's position offset is not undone here.
        transform.rotation = firstRotation;
    }

    /// <summary>
    /// Shake piece callback.
    /// </summary>
    private void OnShakePiece (Piece piece)
    {
        if (this.piece == piece)
        {
            // Tilts the piece 25 degrees about the local X axis over 0.1 s. The completion handler
            // then tweens it back to 0 over another 0.1 s, giving a 0.2 s nod.
            transform.ZKlocalRotationTo(Quaternion.AngleAxis(25, Vector3.right), 0.1f).setCompletionHandler((item) =>
            {
                transform.ZKlocalRotationTo(Quaternion.AngleAxis(0, Vector3.right), 0.1f).start();
            }).start();
        }
    }

    /// <summary>
    /// Update
    /// </summary>
    private void Update()
    {
        // Checking GetBool first means the bool is written only when it is off. Clearing the flag
        // afterwards makes this a single write for each time the flag is set.
        if (Piece.PieceColor == PieceColor.Multicolor && !PieceAnimator.GetBool(multicolorIdleID) && !willDestroy && multicolorTransformEnded)
        {
            PieceAnimator.SetBool(multicolorIdleID, true);

            multicolorTransformEnded = false;
        }

        // Reapplies the multicolor sprite every frame while the move renderer is visible, so a
        // moving multicolor piece keeps that sprite.
        if (Piece.PieceColor == PieceColor.Multicolor && MoveAnimSprite.enabled)
        {
            MoveAnimSprite.sprite = SpriteHandler.Instance.pieceColorMulticolor;
        }
    }

    /// <summary>
    /// Piece'i istenilen özelliklere göre yaratır
    /// </summary>
    /// <param name="piece"></param>
    public void CreatePiece(Piece piece, int orderInLayer, PieceController controller = null)
    {
        // Switches to the static renderer pair, which is the resting state expected of a fresh
        // piece.
        this.piece = piece;

        PieceSprite.enabled = true;
        PieceAnimator.enabled = true;
        moveAnimSprite.enabled = false;

        GeneratePiece();

        // The sort order is set after GeneratePiece. The move sprite's parent then has its local
        // position and rotation zeroed, so a reused object starts centred on its tile wherever an
        // earlier animation left it.
        PieceSprite.sortingOrder = orderInLayer;

        //curr piece is moving piece.
        moveAnimSprite.transform.parent.transform.localPosition = Vector3.zero;
        moveAnimSprite.transform.parent.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Updates only the sort order and recentres the move sprite's parent. Unlike CreatePiece, it
    /// does not change the stored piece, the sprites or which renderer is enabled.
    /// </summary>
    public void PlacePiece(Piece piece, int orderInLayer)
    {
        PieceSprite.sortingOrder = orderInLayer;

        //curr piece is moving piece.
        moveAnimSprite.transform.parent.transform.localPosition = Vector3.zero;
        moveAnimSprite.transform.parent.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Piece'in rengini belirler
    /// </summary>
    private void GeneratePiece()
    {
        // Colors map to sprites as written: Cyan uses the blue sprite and Blue uses the green one,
        // matching the explode triggers in OnPieceExplode. Both renderers get the same sprite, so
        // switching between them shows no change. A color not listed leaves both sprites as they
        // were.
        switch (piece.PieceColor)
        {
            case PieceColor.Cyan:

                PieceSprite.sprite = SpriteHandler.Instance.pieceColorBlue;
                moveAnimSprite.sprite = SpriteHandler.Instance.pieceColorBlue;

                break;

            case PieceColor.Blue:

                PieceSprite.sprite = SpriteHandler.Instance.pieceColorGreen;
                moveAnimSprite.sprite = SpriteHandler.Instance.pieceColorGreen;

                break;

            case PieceColor.Red:

                PieceSprite.sprite = SpriteHandler.Instance.pieceColorRed;
                moveAnimSprite.sprite = SpriteHandler.Instance.pieceColorRed;

                break;

            case PieceColor.Purple:

                PieceSprite.sprite = SpriteHandler.Instance.pieceColorPurple;
                moveAnimSprite.sprite = SpriteHandler.Instance.pieceColorPurple;

                break;

            case PieceColor.Yellow:

                PieceSprite.sprite = SpriteHandler.Instance.pieceColorYellow;
                moveAnimSprite.sprite = SpriteHandler.Instance.pieceColorYellow;

                break;

            case PieceColor.Multicolor:

                PieceSprite.sprite = SpriteHandler.Instance.pieceColorMulticolor;
                moveAnimSprite.sprite = SpriteHandler.Instance.pieceColorMulticolor;

                break;
        }
    }

    /// <summary>
    /// Piece otomatik yok olma callback'i
    /// </summary>
    /// <param name="piece"></param>
    public void OnPieceExplode(Piece piece)
    {
        if (this.piece == piece)
        {
            willDestroy = true;

            // The explosion plays on the static animator, so the static pair is switched back on
            // even if a drop or swap left the move sprite showing.
            PieceSprite.enabled = true;
            PieceAnimator.enabled = true;
            moveAnimSprite.enabled = false;

            switch (piece.PieceColor)
            {
                case PieceColor.Cyan:

                    PieceAnimator.SetTrigger(explodeBlueID);

                    break;

                case PieceColor.Blue:

                    PieceAnimator.SetTrigger(explodeGreenID);

                    break;

                case PieceColor.Red:

                    PieceAnimator.SetTrigger(explodeRedID);

                    break;

                case PieceColor.Purple:

                    PieceAnimator.SetTrigger(explodePurpleID);

                    break;

                case PieceColor.Yellow:

                    PieceAnimator.SetTrigger(explodeYellowID);

                    break;

                case PieceColor.Multicolor:

                    // Idle is cleared before the trigger fires. willDestroy then stops Update from
                    // setting idle again while the explosion plays.
                    PieceAnimator.SetBool(multicolorIdleID, false);
                    PieceAnimator.SetTrigger(explodeMultiID);                    

                    break;
            }
        }
    }

    /// <summary>
    /// Patlatma animasyonu bittiğinde pieceı yok eder.
    /// </summary>
    private void ExplodePiece()
    {
        // Called from the explode animation event. Resetting willDestroy before pooling lets the
        // reused object return to idle. Deactivating runs OnDisable, which removes the
        // subscriptions, and the object is then parented under the pool.
        willDestroy = false;

        // NOTE: Explode animation event invoke callback
        gameObject.SetActive(false);
        transform.SetParent(ObjectPool.current.objectPooler);
    }

    private PieceController OnGetPieceController ()
    {
        return this;
    }

    /// <summary>
    /// Bir piecenin yönlendirildiği callback
    /// </summary>
    public void OnPieceDropped(Piece piece, Direction direction)
    {
        if (this.piece == piece) 
        {
            // Moves run on the move animator, so the static pair is hidden for the duration of the
            // move.
            PieceSprite.enabled = false;
            PieceAnimator.enabled = false;
            moveAnimSprite.enabled = true;

            switch (direction) 
            {
                case Direction.N:
                    MoveAnimator.SetTrigger(pieceMoveUpID);
                    break;

                case Direction.E:
                    MoveAnimator.SetTrigger(pieceMoveRightID);
                    break;

                case Direction.S:
                    MoveAnimator.SetTrigger(pieceMoveDownID);
                    break;

                case Direction.W:
                    MoveAnimator.SetTrigger(pieceMoveLeftID);
                    break;
            }
            // For a direction other than N, E, S or W no trigger fires, but the coroutine still
            // pools the piece after the clip length.
            StartCoroutine(PieceDropDestroy());
        }
    }

    /// <summary>
    /// Waits dropAnim.length seconds; for example, with a 0.25 s clip the piece is pooled 0.25 s
    /// after OnPieceDropped. Clearing multicolorTransformEnded first stops Update from starting
    /// idle during the move. The static pair is restored before deactivation, so the pooled object
    /// is back in the state that CreatePiece sets.
    /// </summary>
    public IEnumerator PieceDropDestroy() 
    {
        multicolorTransformEnded = false;
        yield return new WaitForSeconds(dropAnim.length);
        moveAnimSprite.enabled = false;
        PieceSprite.enabled = true;
        PieceAnimator.enabled = true;
        this.gameObject.SetActive(false);
        this.transform.SetParent(ObjectPool.current.objectPooler);
    }

    /// <summary>
    /// Removes the piece immediately, with no animation or delay, and sends it straight back to the
    /// pool.
    /// </summary>
    public void OnPieceClear(Piece piece)
    {
        if (this.piece == piece)
        {
            gameObject.SetActive(false);
            transform.SetParent(ObjectPool.current.objectPooler);
        }
    }

    private void FlipLowerAndUpperPiece(Piece piece, bool isLowerPiece)
    {
        if (this.piece == piece)
        {
            PieceSprite.enabled = false;
            PieceAnimator.enabled = false;
            moveAnimSprite.enabled = true;

            // Lower and upper pieces get separate move layers from BoardParameters, so one draws
            // over the other while they swap.
            if (isLowerPiece)
            {
                moveAnimSprite.sortingOrder = BoardParameters.lowerPieceMoveLayer;
                MoveAnimator.SetTrigger(pieceLowerFlipID);
            }
            else
            {
                moveAnimSprite.sortingOrder = BoardParameters.upperPieceMoveLayer;
                MoveAnimator.SetTrigger(pieceUpperFlipID);
            }

            flipped = true;
        }
    }

    private void OnDropUpperPieceDown(Piece piece)
    {
        DropUpperPieceDown(piece);
    }

    private void DropUpperPieceDown(Piece piece)
    {
        if(this.piece == piece)
        {
            // Deferred by BoardParameters.pieceDestroyDelay on the Game countdown scope. When the
            // timer fires, the piece snaps to its parent's origin and takes the lower-piece layer.
            TimerUtility.Instance.RegisterTimer(BoardParameters.pieceDestroyDelay, CountdownScope.Game, (param) =>
            {
                transform.localPosition = Vector3.zero;
                PieceSprite.sortingOrder = BoardParameters.lowerPieceLayer;
            }, null);
        }
    }

    /// <summary>
    /// Starts the transform animation through a bool that PieceControllerState clears on state
    /// exit. The flag also makes the next Update set the idle bool, unless an explosion is pending.
    /// The order argument becomes the static sprite's sort order and defaults to 0.
    /// </summary>
    public void MakeMulticolor(int order = 0)
    {
        PieceAnimator.SetBool(multicolorTransformID, true);
        PieceSprite.sortingOrder = order;
        multicolorTransformEnded = true;
    }

    /// <summary>
    /// Multi color piece sand animatiion event
    /// </summary>
    public void MulticolorPieceCreateAnim()
    {
        // Triggers the separate light animator that animates the multicolor piece's lines.
        multicolorLightAnimator.SetTrigger(multicolorLightID);
    }

    public Piece Piece
    {
        get
        {
            return piece;
        }
    }

    public SpriteRenderer PieceSprite
    {
        get
        {
            return pieceSprite;
        }
    }

    public SpriteRenderer MoveAnimSprite
    {
        get
        {
            return moveAnimSprite;
        }
        set 
        {
            moveAnimSprite = value;
        }
    }

    public Animator MoveAnimator
    {
        get
        {
            return moveAnimator;
        }
        set
        {
            moveAnimator = value;
        }
    }

    public Animator PieceAnimator
    {
        get
        {
            return pieceAnimator;
        }
        set
        {
            pieceAnimator = value;
        }
    }
    /// <summary>
    /// Direction.Empty switches the wind off: the running routine sees effectedByWind as false on
    /// its next frame, restores firstPosition and ends. Any other direction starts a routine, and
    /// the activeInHierarchy check is needed because StartCoroutine requires an active object.
    /// </summary>
    public void EffectByWind (Piece piece, Direction dir = Direction.Empty)
    {
        if (piece == this.piece && gameObject.activeInHierarchy)
        {
            effectedByWind = dir != Direction.Empty ? true : false;

            if (effectedByWind)
            {
                StartCoroutine(EffectByWindRoutine(dir));
            }
        }
    }

	private IEnumerator EffectByWindRoutine (Direction dir)
    {
        // The local flipped means moving outward. The distance swings between 0 and distanceLimit
        // along the pivot, starting outward from 0.1.
        bool flipped = true;
        float distanceLimit = 0.3f;
        float distance = 0.1f;


        while (true)
        {
            if (!effectedByWind)
            {
                transform.position = firstPosition;
                break;
            }

            Vector3 pivot;
            if (directionPivotMap.TryGetValue(dir, out pivot))
            {

                if (flipped)
                {
                    if (distance > distanceLimit)
                    {
                        distance = distanceLimit;
                        flipped = false;
                    }
                    else
                    {
                        // Lerp closes only a fraction of the gap, so the target of 0.31 lies just
                        // past the limit to make sure the limit is crossed. At 60 fps, t is about
                        // 0.083, so the first step goes from 0.1 to about 0.1 + 0.21 × 0.083 ≈
                        // 0.117.
                        distance = Mathf.Lerp(distance, distanceLimit + 0.01f, Time.deltaTime * 5);
                    }
                }
                else
                {
                    if (distance < 0)
                    {
                        distance = 0;
                        flipped = true;
                        // At rest the routine pauses 1 s before pushing out again. A stop request
                        // made during the pause takes effect only after the pause ends.
                        yield return new WaitForSeconds(1f);
                    }
                    else
                    {
                        // The return is slower (t = deltaTime × 3) and targets -0.01, so the
                        // distance drops below 0 and the branch above fires.
                        distance = Mathf.Lerp(distance, -0.01f, Time.deltaTime * 3);
                    }
                }

                // Offsets from firstPosition in world space, so the piece sways at most 0.3 units
                // along the wind direction.
                transform.position = firstPosition + (pivot * distance);
            }

            yield return null; 
        }
    }

    /// <summary>
    /// For a mapped direction this yields every frame without changing anything and never ends on
    /// its own. For an unmapped direction it ends at once.
    /// </summary>
    private IEnumerator SliderRoutine (Direction dir)
    {
        Vector3 pivot;
        if (directionPivotMap.TryGetValue(dir, out pivot))
        {
            while (true)
            {
                yield return null; 
            }
        }
    }
}
