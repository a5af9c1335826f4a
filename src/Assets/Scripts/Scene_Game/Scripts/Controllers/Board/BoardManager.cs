using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The board on screen: one BoardCellController per cell, named by its index (column + 5 * row).
/// Shows the pieces the cells hold, answers the hand's raycasts with the cell under them and marks the cells a drag can use.
/// </summary>
public class BoardManager : GenericSingletonMonoBehaviour<BoardManager>
{
    /// <summary>
    /// Indexed as column + BoardParameters.Column * row, so the list order must follow the cells
    /// row by row. With 5 columns, column 2 of row 1 is index 7.
    /// </summary>
    [SerializeField]
    private List<BoardCellController> cellControllers = new List<BoardCellController>();

    /// <summary>
    /// The piece's move animation: a piece the wind moved shows on its new cell when it has played.
    /// </summary>
    [SerializeField]
    private AnimationClip dropAnim;

    /// <summary>
    /// Null until the first OnBoardCreate; EmptyCellCount returns 0 until then.
    /// </summary>
    private Board board;

    public event Action<BoardCell> OnRainbowPieceCreated;

    private void Awake()
    {
        // This private Awake hides the base class's Awake, so it must call it explicitly.
        base.Awake();
    }

    private void OnEnable()
    {
        SessionEventController.OnBoardCreate += OnBoardCreate;
        SessionEventController.OnBoardClean += OnBoardClean;
        SessionEventController.OnPieceMovedOnCell += OnPieceMovedOnCell;
        SessionEventController.OnPieceMatchedOnCell += OnPieceMatchedOnCell;
        // A hammer hit is handled like a match: the shadow goes once the cell is empty.
        SessionEventController.OnHammerDestroy += OnPieceMatchedOnCell;
        SessionEventController.OnBlockPlacedOnCell += OnBlockPlacedOnCell;
        SessionEventController.OnBlockRaycastHitCell += OnBlockRaycastHitCell;
        SessionEventController.OnBombRaycastHitCell += OnBombRaycastHitCell;
        SessionEventController.OnBoosterRaycastHitCell += OnBoosterRaycastHitCell;
        SessionEventController.OnBlockDragRaycastHitCell += OnBlockDragRaycastHitCell;
        SessionEventController.OnBombDragRaycastHitCell += OnBombDragRaycastHitCell;
        // A block drag ending and a bomb drag ending both clear every highlight.
        SessionEventController.OnBlockDragEndWithMask += HideHighlights;
        SessionEventController.OnBombDragEnd += HideHighlights;
        SessionEventController.OnMulticolorBombAction += OnMulticolorPieceAction;
        SessionEventController.OnMulticolorPieceNLAction += OnMulticolorPieceAction;
    }

    private void OnDisable()
    {
        SessionEventController.OnBoardCreate -= OnBoardCreate;
        SessionEventController.OnBoardClean -= OnBoardClean;
        SessionEventController.OnPieceMovedOnCell -= OnPieceMovedOnCell;
        SessionEventController.OnPieceMatchedOnCell -= OnPieceMatchedOnCell;
        SessionEventController.OnHammerDestroy -= OnPieceMatchedOnCell;
        SessionEventController.OnBlockPlacedOnCell -= OnBlockPlacedOnCell;
        SessionEventController.OnBlockRaycastHitCell -= OnBlockRaycastHitCell;
        SessionEventController.OnBombRaycastHitCell -= OnBombRaycastHitCell;
        SessionEventController.OnBoosterRaycastHitCell -= OnBoosterRaycastHitCell;
        SessionEventController.OnBlockDragRaycastHitCell -= OnBlockDragRaycastHitCell;
        SessionEventController.OnBombDragRaycastHitCell -= OnBombDragRaycastHitCell;
        SessionEventController.OnBlockDragEndWithMask -= HideHighlights;
        SessionEventController.OnBombDragEnd -= HideHighlights;
        SessionEventController.OnMulticolorBombAction -= OnMulticolorPieceAction;
        SessionEventController.OnMulticolorPieceNLAction -= OnMulticolorPieceAction;
    }

    #region Board

    private void OnBoardCreate(Board board)
    {
        // Pieces from the previous board must go back to the pool first, or they stay under the
        // cell controllers.
        ReturnPieces();
        this.board = board;
        foreach (BoardCell cell in board.Cells)
        {
            BoardCellController controller = cellControllers[cell.Column + BoardParameters.Column * cell.Row];
            controller.CreateBoardCell(cell);
            controller.CollisionEnabled = true;
            controller.HideHighlight();
            // Only a lower piece gives the cell a shadow at creation.
            if (cell.LowerPiece != null)
            {
                CreatePiece(cell.LowerPiece, cell, 0);
                controller.ShowShadow();
            }
            if (cell.UpperPiece != null)
            {
                CreatePiece(cell.UpperPiece, cell, 1);
            }
        }
    }

    private void OnBoardClean(Board board)
    {
        ReturnPieces();
    }

    private void ReturnPieces()
    {
        foreach (BoardCellController controller in cellControllers)
        {
            // The true argument includes inactive pieces. Reparenting to the pooler takes them off
            // the cell, so later child searches no longer find them.
            foreach (PieceController piece in controller.GetComponentsInChildren<PieceController>(true))
            {
                piece.gameObject.SetActive(false);
                piece.transform.SetParent(ObjectPool.current.objectPooler);
            }
            controller.HideHighlight();
            controller.HideShadow();
        }
    }

    /// <summary>
    /// Shows a piece on a cell with a pooled PieceController, as the lower (0) or upper (1) piece.
    /// </summary>
    private PieceController CreatePiece(Piece piece, BoardCell cell, int pieceIndex)
    {
        // Pool slot 0 must hold objects with a PieceController.
        GameObject pieceObject = ObjectPool.current.GetPooledObject(0);
        PieceController controller = pieceObject.GetComponent<PieceController>();
        controller.CreatePiece(piece, pieceIndex == 0 ? BoardParameters.lowerPieceLayer : BoardParameters.upperPieceLayer);
        // With false, the piece keeps its local values relative to the cell, so the offset below
        // is relative to the cell.
        pieceObject.transform.SetParent(GetCellController(cell).transform, false);
        pieceObject.transform.localPosition = new Vector3(0f, pieceIndex == 0 ? OffsetParameters.lowerPieceBlockOffset : OffsetParameters.upperPieceBlockOffset, 0f);
        pieceObject.SetActive(true);
        // Both sprites share one sorting order, from the row and the lower/upper index.
        int layer = GenericSingletonMonoBehaviour<LayerOrderController>.Instance.GetPieceLayer(cell.Row, pieceIndex);
        controller.PieceSprite.sortingOrder = layer;
        controller.MoveAnimSprite.sortingOrder = layer;
        return controller;
    }

    /// <summary>
    /// The wind moved a piece onto this cell: it shows there when its move animation has played.
    /// </summary>
    private void OnPieceMovedOnCell(Piece piece, BoardCell cell)
    {
        PieceController controller = CreatePiece(piece, cell, 0);
        // Hidden until the move animation length has passed.
        controller.PieceSprite.enabled = false;
        TimerUtility.Instance.RegisterTimer(dropAnim.length, CountdownScope.Game, param =>
        {
            // The controller may have been pooled and reused for another piece by then, so it is
            // shown only if it still holds this piece and is active. Dust and shadow run either
            // way.
            if (controller.Piece == piece && controller.gameObject.activeSelf)
            {
                controller.PieceSprite.enabled = true;
            }
            CreateDropDust(cell);
            ShowShadow(cell);
        });
    }

    private void OnPieceMatchedOnCell(BoardCell cell)
    {
        // The shadow stays while either piece remains.
        if (cell.GetTopmostPiece() == null)
        {
            HideShadow(cell);
        }
    }

    private void OnBlockPlacedOnCell(Block block, BoardCell cell)
    {
        GetCellController(cell).ShowShadow(true);
        CreateDropDust(cell);
    }

    private void OnMulticolorPieceAction(BoardCell cell)
    {
        GenerateMulticolorPieceOnCell(cell);
        SessionEventController.TriggerMulticolorPiecePlaced();
    }

    /// <summary>
    /// The top piece of the cell becomes a rainbow piece.
    /// </summary>
    public void GenerateMulticolorPieceOnCell(BoardCell cell)
    {
        // The cell must hold a piece; a null topmost piece fails on the next line.
        Piece piece = cell.GetTopmostPiece();
        piece.PieceColor = PieceColor.Multicolor;
        // Upper piece uses layer index 1, lower uses 0.
        int layer = GenericSingletonMonoBehaviour<LayerOrderController>.Instance.GetPieceLayer(cell.Row, cell.UpperPiece == piece ? 1 : 0);
        // Without the true argument only active controllers are searched. If none holds the piece,
        // only its color changes and the event still fires.
        PieceController controller = Array.Find(GetCellController(cell).GetComponentsInChildren<PieceController>(), item => item.Piece == piece);
        if (controller != null)
        {
            controller.CreatePiece(piece, layer);
            controller.MakeMulticolor(layer);
        }
        if (OnRainbowPieceCreated != null)
        {
            OnRainbowPieceCreated(cell);
        }
    }

    #endregion

    #region Raycasts

    private BoardCellController GetCellController(string cellName)
    {
        int index;
        // Cell names are index strings. A non-number or out-of-range name gives null, and the
        // raycast handlers then never invoke their callback.
        if (!int.TryParse(cellName, out index) || index < 0 || index >= cellControllers.Count)
        {
            return null;
        }
        return cellControllers[index];
    }

    private void OnBlockRaycastHitCell(string cellName, Block block, Action<bool, BoardCell, Transform> resultCallback)
    {
        BoardCellController controller = GetCellController(cellName);
        if (controller != null && controller.BoardCell != null)
        {
            // True means the lower slot is free, so the block can land.
            resultCallback(controller.BoardCell.LowerPiece == null, controller.BoardCell, controller.transform);
        }
    }

    /// <summary>
    /// Answers with whether the cell is empty: a bomb lands only on a cell with a piece.
    /// </summary>
    private void OnBombRaycastHitCell(string cellName, Action<bool, BoardCell> resultCallback)
    {
        BoardCellController controller = GetCellController(cellName);
        if (controller != null && controller.BoardCell != null)
        {
            // True means the cell has no piece, the case where a bomb cannot land.
            resultCallback(controller.BoardCell.GetTopmostPiece() == null, controller.BoardCell);
        }
    }

    private void OnBoosterRaycastHitCell(string cellName, Action<BoardCell> resultCallback)
    {
        BoardCellController controller = GetCellController(cellName);
        if (controller != null && controller.BoardCell != null)
        {
            resultCallback(controller.BoardCell);
        }
    }

    private void OnBlockDragRaycastHitCell(string cellName)
    {
        ShowDropHighlight(cellName, cell => cell.LowerPiece == null);
    }

    private void OnBombDragRaycastHitCell(string cellName)
    {
        ShowDropHighlight(cellName, cell => cell.GetTopmostPiece() != null);
    }

    /// <summary>
    /// Marks the cell under a dragged placeable: the default mark where it can land, red where it can't.
    /// </summary>
    private void ShowDropHighlight(string cellName, Func<BoardCell, bool> canLand)
    {
        // If no cell matches the name, every highlight is hidden.
        BoardCellController hovered = GetCellController(cellName);
        foreach (BoardCellController controller in cellControllers)
        {
            if (controller == hovered && controller.BoardCell != null)
            {
                if (canLand(controller.BoardCell))
                {
                    controller.TurnHighlightDefault();
                }
                else
                {
                    controller.TurnHighlightRed();
                }
                controller.ShowHighlight();
            }
            else
            {
                controller.HideHighlight();
            }
        }
    }

    private void HideHighlights()
    {
        // A match that is always false hides every highlight.
        HighlightCells(cell => false);
    }

    #endregion

    #region Cells

    public Vector3 GetBoardCellPosition(BoardCell cell)
    {
        return GetCellController(cell).transform.position;
    }

    public BoardCellController GetCellController(BoardCell cell)
    {
        // Reference lookup. It returns null for a cell no controller is bound to, and the callers
        // below then fail on it.
        return cellControllers.Find(controller => controller.BoardCell == cell);
    }

    public List<BoardCellController> GetControllers(Predicate<BoardCell> match)
    {
        // Controllers with no bound cell are skipped.
        return cellControllers.FindAll(controller => controller.BoardCell != null && match(controller.BoardCell));
    }

    public void HighlightCells(Func<BoardCell, bool> match)
    {
        foreach (BoardCellController controller in cellControllers)
        {
            if (controller.BoardCell != null && match(controller.BoardCell))
            {
                controller.TurnHighlightDefault();
                controller.ShowHighlight();
            }
            else
            {
                controller.HideHighlight();
            }
        }
    }

    /// <summary>
    /// Only the given cell takes a block.
    /// </summary>
    public void LockBoardcells(BoardCell cell)
    {
        // Every other controller stops colliding until UnlockBoardcells.
        cellControllers.ForEach(controller => controller.CollisionEnabled = controller.BoardCell == cell);
    }

    public void UnlockBoardcells()
    {
        cellControllers.ForEach(controller => controller.CollisionEnabled = true);
    }

    /// <summary>
    /// The wind doesn't move the cell's upper piece at the next blow.
    /// </summary>
    public void LockBoardcellForWindShield(BoardCell cell)
    {
        cell.Locked = true;
    }

    public void ShowShadow(BoardCell cell)
    {
        if (cell.GetTopmostPiece() != null)
        {
            GetCellController(cell).ShowShadow(true);
        }
    }

    public void HideShadow(BoardCell cell)
    {
        GetCellController(cell).HideShadow();
    }

    public void CreateDropDust(BoardCell cell)
    {
        GetCellController(cell).TriggerBlockDustAnim();
    }

    public int EmptyCellCount
    {
        // Counts cells whose lower slot is empty; upper pieces are ignored.
        get { return board == null ? 0 : board.Cells.FindAll(cell => cell.LowerPiece == null).Count; }
    }

    #endregion
}
