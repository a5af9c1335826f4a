/*
 * Drives one two-piece block from the player's hand. It builds the upper and lower piece visuals,
 * follows the pointer while dragged, and on release either places the pieces on a board cell or
 * tweens back. Pointer-down sets lerping. OnDrag moves lerpTarget, and Update copies it to the
 * position each frame and raycasts from the lower piece to report hovered cells. Pointer-up
 * raycasts again and asks, through SessionEventController, whether a hit cell accepts the block.
 * The OnBlockPlaceValid callback then clears isReturningBack, spawns pooled pieces on the cell and
 * returns this object to the pool.
 */
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.EventSystems;

public class BlockController : MonoBehaviour, PlaceableController, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    private Block block;
    private Transform parent;
    /// <summary>
    /// Set to true on release and cleared only by OnBlockPlaceValid. Its value after the raycast
    /// loop decides whether the block snaps back to the hand.
    /// </summary>
    private bool isReturningBack;
    /// <summary>
    /// Blocks a second pointer-down from restarting a drag. It is released only when the return
    /// tween completes.
    /// </summary>
    private bool isDraggable = false;
    private bool isTouchable = true;
    [SerializeField] public PieceController upperPieceManager;
    [SerializeField] public PieceController lowerPieceManager;
    [SerializeField] private float lerpTime;
    /// <summary>
    /// The world point the block follows. Update assigns it directly each frame.
    /// </summary>
    private Vector2 lerpTarget;
    private Vector3 upperLocalPos = new Vector3(0f, OffsetParameters.upperPieceBlockOffset, 0f);
    private Vector3 lowerLocalPos = new Vector3(0f, OffsetParameters.lowerPieceBlockOffset, 0f);
    /// <summary>
    /// Lift step for the pieces. On animated creation the upper piece starts 0.9 above rest (3 ×
    /// 0.3) and the lower piece 0.3 above rest.
    /// </summary>
    private Vector3 offset = new Vector3(0f, 0.3f, 0f);
    private bool lerping = false;

    /// <summary>
    /// RemoveBlock sends this object back to the pool, so drag state is reset every time it is
    /// enabled again.
    /// </summary>
    void OnEnable()
    {
        SessionEventController.OnUpperPiecePlaceWhenCreate += PlaceUpperBlock;
        SessionEventController.OnLowerPiecePlaceWhenCreate += PlaceLowerBlock;
        SessionEventController.OnGetBlockController += OnGetBlockController;
        isTouchable = true;
        lerpTarget = Vector2.zero;
        isDraggable = false;
        lerping = false;
    }

    void OnDisable()
    {
        SessionEventController.OnUpperPiecePlaceWhenCreate -= PlaceUpperBlock;
        SessionEventController.OnLowerPiecePlaceWhenCreate -= PlaceLowerBlock;
        SessionEventController.OnGetBlockController -= OnGetBlockController;
    }

    void Update()
    {
        if (lerping)
        {
            transform.position = lerpTarget;
            HighlightCells();
        }
    }

    /// <summary>
    /// Lets other code fetch this controller through a session event. A multicast delegate with a
    /// return value yields the result of the last handler invoked.
    /// </summary>
    private BlockController OnGetBlockController()
    {
        return this;
    }

    public void CreateBlock(Block block, Transform parent, bool animEnabled = true)
    {
        this.block = block;
        this.parent = parent;
        GenerateBlock(animEnabled);
    }

    /// <summary>
    /// Same setup as GenerateBlock but without animation. It assumes the first two PieceController
    /// children are the upper and lower piece, in hierarchy order. Sorting orders 57 and 56 draw
    /// the upper piece over the lower.
    /// </summary>
    public void PlaceBlockToHand(Block block, Transform parent)
    {
        this.block = block;
        this.parent = parent;
        // Fewer than two PieceController children would throw here on the index access.
        var list = GetComponentsInChildren<PieceController>();
        upperPieceManager = list[0];
        lowerPieceManager = list[1];
        upperPieceManager.PlacePiece(block.UpperPiece, 57);
        lowerPieceManager.PlacePiece(block.LowerPiece, 56);
        upperPieceManager.gameObject.transform.localPosition = upperLocalPos;
        lowerPieceManager.gameObject.transform.localPosition = lowerLocalPos;
    }

    public void ResetPositions()
    {
        upperPieceManager.gameObject.transform.localPosition = upperLocalPos;
        lowerPieceManager.gameObject.transform.localPosition = lowerLocalPos;
        upperPieceManager.gameObject.transform.localScale = Vector3.one;
        lowerPieceManager.gameObject.transform.localScale = Vector3.one;
    }

    private void GenerateBlock(bool animEnabled = true)
    {
        var list = GetComponentsInChildren<PieceController>();
        upperPieceManager = list[0];
        lowerPieceManager = list[1];
        upperPieceManager.CreatePiece(block.UpperPiece, 57, null);
        lowerPieceManager.CreatePiece(block.LowerPiece, 56, null);
        if (!animEnabled)
        {
            upperPieceManager.gameObject.transform.localPosition = upperLocalPos;
            lowerPieceManager.gameObject.transform.localPosition = lowerLocalPos;
            return;
        }
        // Example: the block scale grows from 0.01 to 1 in 0.11 s. Then the lower piece drops to
        // rest in 0.2 s and the upper piece in 0.24 s, so the upper piece lands last.
        upperPieceManager.gameObject.transform.localPosition += offset * 3f;
        lowerPieceManager.gameObject.transform.localPosition += offset;
        transform.localScale = Vector3.one * 0.01f;
        transform.ZKlocalScaleTo(new Vector3(1, 1, 1), 0.11f).setEaseType(Prime31.ZestKit.EaseType.ExpoOut).setCompletionHandler((value) =>
        {
            // The completion runs later, and RemoveBlock may have nulled these references by then.
            if (lowerPieceManager != null)
            {
                lowerPieceManager.gameObject.transform.ZKlocalPositionTo(lowerLocalPos, 0.2f).setEaseType(EaseType.QuintIn).start();
            }
            if (upperPieceManager != null)
            {
                upperPieceManager.gameObject.transform.ZKlocalPositionTo(upperLocalPos, 0.24f).setEaseType(EaseType.QuintIn).start();
            }
        }).start();
    }

    /// <summary>
    /// Piece references are dropped so that the next reuse fetches them again from the children.
    /// </summary>
    public void RemoveBlock()
    {
        gameObject.SetActive(false);
        transform.SetParent(ObjectPool.current.objectPooler);
        upperPieceManager = null;
        lowerPieceManager = null;
    }

    public void LockTouch()
    {
        isTouchable = false;
    }

    public void UnlockTouch()
    {
        isTouchable = true;
    }

    /// <summary>
    /// Starts a drag. Sorting orders 59 and 58 lift both pieces above their hand orders, and the
    /// target is offset upward so the block sits above the finger.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (isTouchable)
        {
            if (isDraggable) { return; }

            SessionEventController.TriggerGameIdle(false);
            isDraggable = true;
            lerping = true;
            upperPieceManager.PieceSprite.sortingOrder = 59;
            lowerPieceManager.PieceSprite.sortingOrder = 58;
            var pos = Camera.main.ScreenToWorldPoint(eventData.position);
            lerpTarget = new Vector3(pos.x, pos.y + OffsetParameters.handDragFirstOffsetY, pos.z);
            SessionEventController.TriggerBlockDragWithMask(lerpTarget);
            upperPieceManager.gameObject.transform.ZKlocalPositionTo(upperLocalPos + 1f * offset, 0.05f).setEaseType(EaseType.QuintIn).start();
            SessionEventController.TriggerDragBegin(transform.parent);
            OnBeginDrag(eventData);
        }
    }

    /// <summary>
    /// Does nothing unless a drag is in progress.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (isTouchable)
        {
            if (!lerping)
            {
                return;
            }

            SessionEventController.TriggerGameIdle(true);
            SessionEventController.TriggerBlockDragEndWithMask();
            var list = new List<RaycastResult>();
            // Placement is decided by the lower piece's screen position, not the pointer's,
            // matching what HighlightCells reports during the drag.
            eventData.position = Camera.main.WorldToScreenPoint(lowerPieceManager.transform.position);
            EventSystem.current.RaycastAll(eventData, list);
            // Assume the block must return. A handler that calls OnBlockPlaceValid with an empty
            // cell during the loop below clears this flag.
            isReturningBack = true;
            var upperTween = upperPieceManager.gameObject.transform.ZKlocalPositionTo(upperLocalPos, 0.04f).setEaseType(EaseType.QuintIn);
            var chain = new TweenChain();
            chain.appendTween(upperTween).start();
            
            foreach (var item in list)
            {
                // Cells named "Border" are never offered for placement.
                if (item.gameObject.tag == "BoardCell" && item.gameObject.name != "Border")
                {
                    SessionEventController.TriggerBlockRaycastHitCell(item.gameObject.name, block, OnBlockPlaceValid);
                }
            }

            // lerping is cleared immediately so Update stops overriding the return tween.
            // isDraggable stays true until the 0.2 s tween completes, so pointer-downs are ignored
            // until then.
            if (isReturningBack)
            {
                AudioManager.TriggerSfx("Block_Placed_Forbidden_Zone");
                var resetChain = new TweenChain();
                lerping = false;
                resetChain.appendTween(transform.ZKlocalPositionTo(Vector2.zero, 0.2f).setEaseType(EaseType.QuintOut)).setCompletionHandler(value =>
                {
                    SessionEventController.TriggerDragEnd(transform.parent);
                    lerpTarget = Vector3.zero;
                    isDraggable = false;
                }).start();
                upperPieceManager.PieceSprite.sortingOrder = 55;
                lowerPieceManager.PieceSprite.sortingOrder = 50;
            }
            GenericSingletonMonoBehaviour<BoardManager>.Instance.HighlightCells(item => item == null);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (isTouchable)
        {
            SessionEventController.TriggerDragBegin(transform.parent);
        }
    }

    /// <summary>
    /// Follows the pointer only while a drag is active.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (isTouchable)
        {
            if (!lerping)
            {
                return;
            }

            var pos = Camera.main.ScreenToWorldPoint(eventData.position);
            pos.y = pos.y + OffsetParameters.handDragOffsetY;

            // Clamps only the vertical position, for example 6.0 becomes 4.77 and -10 becomes
            // -9.24. The horizontal position is left free.
            pos.y = Mathf.Min(Mathf.Max(-9.24f, pos.y), 4.77f);

            lerpTarget = pos;

            // The drag mask follows the lower piece rather than the raw pointer.
            SessionEventController.TriggerBlockDragWithMask(lowerPieceManager.transform.position);
        }

    }

    /// <summary>
    /// Reports each raycast hit under the lower piece. A board cell reports its name, and any other
    /// hit object reports "Border". With no hits, nothing is reported.
    /// </summary>
    private void HighlightCells()
    {
        var list = new List<RaycastResult>();
        var pointerData = new PointerEventData(EventSystem.current);
        pointerData.position = Camera.main.WorldToScreenPoint(lowerPieceManager.transform.position);
        EventSystem.current.RaycastAll(pointerData, list);
        foreach (var item in list)
        {
            if (item.gameObject.tag == "BoardCell")
            {
                SessionEventController.TriggerBlockDragRaycastHitCell(item.gameObject.name);
            }
            else
            {
                SessionEventController.TriggerBlockDragRaycastHitCell("Border");
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// When the cell is empty, the block model is committed and two pooled piece objects are
    /// spawned on the cell. The two Place calls reassign both piece references before RemoveBlock
    /// nulls them. When the cell is not empty, nothing changes and the block returns.
    /// </summary>
    private void OnBlockPlaceValid(bool isEmpty, BoardCell cell, Transform cellTransform)
    {
        if (isEmpty)
        {
            isReturningBack = false;
            block.PlaceOnCell(cell);
            PlaceLowerBlock(block.LowerPiece, cellTransform, cell, true);
            PlaceUpperBlock(block.UpperPiece, cellTransform, cell, true);
            RemoveBlock();
            AudioManager.TriggerSfx("Block_Placed");
            SessionEventController.TriggerBlockPlaceOnCell(block, cell);
        }
    }

    /// <summary>
    /// Pool slot 0 supplies the piece object. worldPositionStays is false, so lowerLocalPos is
    /// applied relative to the cell. Both sprites take the row-based layer with index 0.
    /// </summary>
    private void PlaceLowerBlock(Piece piece, Transform cellParent, BoardCell cell, bool dust)
    {
        var newBlockObj = ObjectPool.current.GetPooledObject(0);
        lowerPieceManager = newBlockObj.GetComponent<PieceController>();
        lowerPieceManager.CreatePiece(piece, BoardParameters.lowerPieceLayer, null);
        newBlockObj.transform.SetParent(cellParent, false);
        newBlockObj.transform.localPosition = lowerLocalPos;
        newBlockObj.SetActive(true);

        lowerPieceManager.PieceSprite.sortingOrder = 
            GenericSingletonMonoBehaviour<LayerOrderController>.Instance.GetPieceLayer(cell.Row, 0);
        lowerPieceManager.MoveAnimSprite.sortingOrder =
            GenericSingletonMonoBehaviour<LayerOrderController>.Instance.GetPieceLayer(cell.Row, 0);
    }

    /// <summary>
    /// Mirrors PlaceLowerBlock, using index 1 so the upper piece sorts by its own row layer.
    /// </summary>
    private void PlaceUpperBlock(Piece piece, Transform cellParent, BoardCell cell, bool dust)
    {
        var newBlockObj = ObjectPool.current.GetPooledObject(0);
        upperPieceManager = newBlockObj.GetComponent<PieceController>();
        upperPieceManager.CreatePiece(piece, BoardParameters.upperPieceLayer, null);
        newBlockObj.transform.SetParent(cellParent, false);
        newBlockObj.transform.localPosition = upperLocalPos;
        newBlockObj.SetActive(true);

        upperPieceManager.PieceSprite.sortingOrder = 
            GenericSingletonMonoBehaviour<LayerOrderController>.Instance.GetPieceLayer(cell.Row, 1);
        upperPieceManager.MoveAnimSprite.sortingOrder =
            GenericSingletonMonoBehaviour<LayerOrderController>.Instance.GetPieceLayer(cell.Row, 1);
    }

    public Block Block
    {
        get { return block; }
    }

    public PlaceableType PlaceableType
    {
        get { return PlaceableType.Block; }
    }
}
