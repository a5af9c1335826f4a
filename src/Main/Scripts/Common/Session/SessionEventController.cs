/*
 * Static event hub through which game, board, hand, piece, wind, booster and drag code notify each
 * other. Each Trigger method checks its event for subscribers and invokes them synchronously in
 * subscription order, so raising an event with no listeners does nothing. The class keeps no state
 * beyond the subscriber lists, which persist until removed, so listeners unsubscribe themselves,
 * as the queue commands do. Two Func fields work in reverse: controllers register providers, and
 * the lookup methods call every provider to collect them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SessionEventController {
	/// <summary>
	/// Multicast provider list: invoking the delegate directly would return only the last
	/// provider's result, so the lookups below walk the invocation list instead.
	/// </summary>
	public static Func<PieceController> OnGetPieceController;
	/// <summary>
	/// Same provider scheme for block controllers, read by TriggerGetBlockControllers.
	/// </summary>
	public static Func<BlockController> OnGetBlockController;

	#region Game State ----

	/// <summary>
	/// Parameterless delegate shared by the game started and game ended events.
	/// </summary>
	public delegate void GameStateEvent();
	public static event GameStateEvent OnGameStarted;
	public static void TriggerGameIdle(bool value) { if (OnGameIdle != null) OnGameIdle(value); }
	public static event System.Action<bool> OnGameIdle;
	public static void TriggerRetractLastMove() { if (OnLastMoveRetracted != null) OnLastMoveRetracted(); }
	public static event System.Action OnLastMoveRetracted;
	public static void TriggerProgressTurn() { if (OnProgressTurn != null) OnProgressTurn(); }
	public static event System.Action OnProgressTurn;


	/// <summary>
	/// Invoking a null event would throw NullReferenceException, hence the check before every call
	/// in this class.
	/// </summary>
	public static void TriggerGameStarted() {
		if (OnGameStarted != null) OnGameStarted();
	}

	public static event GameStateEvent OnGameEnded;

	public static void TriggerGameEnded() {
		if (OnGameEnded != null) OnGameEnded();
	}

	#endregion

	#region Board State
	/// <summary>
	/// Board events hand the Board instance itself to listeners; creation and cleaning share this
	/// signature.
	/// </summary>
	public delegate void BoardEvent(Board board);

	public static event BoardEvent OnBoardCreate;

	public static void TriggerBoardCreated(Board board) {
		if (OnBoardCreate != null) OnBoardCreate(board);
	}

	public static event BoardEvent OnBoardClean;

	public static void TriggerBoardClean(Board board) {
		if (OnBoardClean != null) OnBoardClean(board);
	}

	#endregion

	#region Hand State

	/// <summary>
	/// Hand creation and hand spawning are separate notifications with the same Hand argument.
	/// </summary>
	public delegate void HandEvent(Hand hand);
	public static event HandEvent OnHandCreate;
	public static void TriggerHandCreated(Hand hand) {
		if (OnHandCreate != null) OnHandCreate(hand);
	}

	public static event HandEvent OnHandSpawned;
	public static void TriggerHandSpawned(Hand hand) {
		if (OnHandSpawned != null) OnHandSpawned(hand);
	}

	#endregion

	#region Block Event
	/// <summary>
	/// Reports a block landing on a BoardCell, whereas OnPlaceBlock carries the target cell's
	/// Transform instead of the BoardCell.
	/// </summary>
	public delegate void BlockCellEvent(Block block, BoardCell boardCell);
	public static event BlockCellEvent OnBlockPlacedOnCell;

	public static void TriggerBlockPlaceOnCell(Block block, BoardCell boardCell) {
		if (OnBlockPlacedOnCell != null) OnBlockPlacedOnCell(block, boardCell);
	}

	public delegate void BlockTransformEvent(Block block, Transform cellTransform);
	public static event BlockTransformEvent OnPlaceBlock;

	public static void TriggerPlaceBlock(Block block, Transform cellTransform) {
		if (OnPlaceBlock != null) OnPlaceBlock(block, cellTransform);
	}

	#endregion

	#region Piece Event
	/// <summary>
	/// Piece movement carries both the piece and the destination cell; the match event below
	/// carries only the cell.
	/// </summary>
	public delegate void PieceCellEvent(Piece piece, BoardCell boardCell);

	public static event PieceCellEvent OnPieceMovedOnCell;

	public static void TriggerPieceMovedOnCell(Piece piece, BoardCell boardCell) {
		if (OnPieceMovedOnCell != null) OnPieceMovedOnCell(piece, boardCell);
	}

	public delegate void BoardCellEvent(BoardCell boardCell);

	public static event BoardCellEvent OnPieceMatchedOnCell;

	public static void TriggerPieceMatchedOnCell(BoardCell boardCell) {
		if (OnPieceMatchedOnCell != null) OnPieceMatchedOnCell(boardCell);
	}

	#endregion

	#region Bomb Event
	/// <summary>
	/// Bomb placement mirrors block placement, with a Bomb in place of the Block.
	/// </summary>
	public delegate void BombCellEvent(Bomb bomb, BoardCell boardCell);
	public static event BombCellEvent OnBombPlacedOnCell;

	public static void TriggerBombPlacedOnCell(Bomb bomb, BoardCell boardCell) {
		if (OnBombPlacedOnCell != null) OnBombPlacedOnCell(bomb, boardCell);
	}

	#endregion

	#region Interaction Event
	/// <summary>
	/// Raycast queries pass the hit cell's name plus a callback through which a listener answers
	/// with a validity flag, the BoardCell and its Transform. With no subscriber the callback is
	/// never invoked, so a caller cannot count on an answer arriving.
	/// </summary>
	public delegate void StringBlockEvent(string name, Block block, Action<bool, BoardCell, Transform> resultCallback);

	public static event StringBlockEvent OnBlockRaycastHitCell;

	public static void TriggerBlockRaycastHitCell(string cellName, Block block, Action<bool, BoardCell, Transform> resultCallback) {
		if (OnBlockRaycastHitCell != null) OnBlockRaycastHitCell(cellName, block, resultCallback);
	}

	/// <summary>
	/// Bomb variant of the query: the answer carries validity and the cell but no Transform.
	/// </summary>
	public delegate void StringBombEvent(string name, Action<bool, BoardCell> resultCallback);

	public static event StringBombEvent OnBombRaycastHitCell;

	public static void TriggerBombRaycastHitCell(string cellName, Action<bool, BoardCell> resultCallback) {
		if (OnBombRaycastHitCell != null) OnBombRaycastHitCell(cellName, resultCallback);
	}

	/// <summary>
	/// Booster variant: the callback receives only the BoardCell, with no validity flag.
	/// </summary>
	public delegate void StringBoosterEvent(string name, Action<BoardCell> resultCallback);

	public static event StringBoosterEvent OnBoosterRaycastHitCell;

	public static void TriggerBoosterRaycastHitCell(string cellName, Action<BoardCell> resultCallback) {
		if (OnBoosterRaycastHitCell != null) OnBoosterRaycastHitCell(cellName, resultCallback);
	}

	#endregion

	#region Piece Action Event

	public delegate void PieceEvent(Piece piece);

	/// <summary>
	/// Each piece action trigger forwards the single Piece to its own event; exploding, hammering
	/// and clearing are separate events.
	/// </summary>
	public static void TriggerPieceExploded(Piece piece) {
		if (OnPieceExplode != null) OnPieceExplode(piece);
	}
	public static void TriggerPieceHammered(Piece piece) {
		if (OnPieceHammered != null) OnPieceHammered(piece);
	}
	/// <summary>
	/// Upper and lower placement differ only in which event fires; both forward the piece, its
	/// Transform and the cell.
	/// </summary>
	public static void TriggerUpperPiecePlaceWhenCreate(Piece piece, Transform transform, BoardCell cell) {
		if (OnUpperPiecePlaceWhenCreate != null) OnUpperPiecePlaceWhenCreate(piece, transform, cell);
	}

	public static void TriggerLowerPiecePlaceWhenCreate(Piece piece, Transform transform, BoardCell cell) {
		if (OnLowerPiecePlaceWhenCreate != null) OnLowerPiecePlaceWhenCreate(piece, transform, cell);
	}
	
	public static event PieceTransformEvent OnUpperPiecePlaceWhenCreate;
	public static event PieceTransformEvent OnLowerPiecePlaceWhenCreate;

	/// <summary>
	/// Optional dust defaults to false when a raiser omits it, as both placement triggers above do,
	/// so their listeners always receive false.
	/// </summary>
	public delegate void PieceTransformEvent(Piece piece, Transform transform, BoardCell cell, bool dust = false);
	public static event PieceEvent OnPieceExplode;
	public static event PieceEvent OnDropUpperPieceDown;
	public static event PieceEvent OnPieceHammered;
	/// <summary>
	/// Hammer destruction is reported per cell, unlike OnPieceHammered, which reports the piece.
	/// </summary>
	public static event BoardCellEvent OnHammerDestroy;
	/// <summary>
	/// Carries a piece plus side, order, darken and match values; TriggerMakePieceMulticolor
	/// supplies false for match unless given.
	/// </summary>
	public delegate void PieceEventWithOrder(Piece piece, bool isleft, int order, bool darken, bool match);
	public static event PieceEventWithOrder OnMakePieceMulticolor;

	/// <summary>
	/// Passes the matched cells and an accompanying int; EndOfRunCommand listens here to note that
	/// a match happened.
	/// </summary>
	public static event BoardCellListIntEvent OnMatchOccured;
	public delegate void BoardCellListIntEvent(List<BoardCell> boardCellList, int number);

	public static void TriggerMatchOccured(List<BoardCell> boardCellList, int number) {
		if (OnMatchOccured != null) OnMatchOccured(boardCellList, number);
	}

	#endregion

	#region Hand Action Event
	/// <summary>
	/// Hand removal carries no argument, so listeners cannot tell from the event alone which hand
	/// went.
	/// </summary>
	public static event VoidEvent OnHandRemove;
	#endregion

	#region Wind Event
	/// <summary>
	/// OnWindBlow and OnWindDirectionSelected, declared further down, use this same DirectionEvent
	/// signature but are separate events with their own triggers.
	/// </summary>
	public delegate void DirectionEvent(Direction direction);
	public static event DirectionEvent OnWindDirectionChanged;
	public static event VoidEvent OnWindBlowed;
	public static event VoidEvent OnPlaceableSpawn;
	public static event VoidEvent OnWindDirectionChangeCompleted;
	#endregion

	#region Booster actions
	/// <summary>
	/// Booster actions come in two shapes: parameterless ones and ones given the target BoardCell;
	/// OnBoosterAction also names the Booster used.
	/// </summary>
	public delegate void BoosterActionEvent();
	public delegate void BoosterCellActionEvent(BoardCell cell);
	public static event BoosterCellEvent OnBoosterAction;
	public delegate void BoosterCellEvent(Booster booster, BoardCell cell);
	public static event BoosterActionEvent OnRandomWindAction;
	public static event BoosterCellActionEvent OnBigBombAction;
	public static event BoosterCellActionEvent OnFlipAction;
	public static event BoosterCellActionEvent OnHurricaneAction;
	public static event BoosterCellActionEvent OnColorBombAction;
	public static event BoosterCellActionEvent OnMulticolorBombAction;
	public static event BoosterCellActionEvent OnHammerAction;
	public static event BoosterCellActionEvent OnMulticolorPieceAction;
	public static event BoosterCellActionEvent OnMulticolorPieceNLAction;
	public static event BoosterCellActionEvent OnStillWindAction;
	public static event BoosterActionEvent OnWindDirectionAction;
	public static event BoosterActionEvent OnRedealAction;
	public static event BoosterActionEvent OnEarthquakeAction;
	#endregion

	#region Drag Event
	/// <summary>
	/// Drag begin and end carry a Transform, raycast-hit events carry the hovered cell's name, and
	/// the drag-end events below carry nothing.
	/// </summary>
	public static event TransformEvent OnDragBegin;
	public delegate void TransformEvent(Transform cellTransform);
	public static event TransformEvent OnDragEnd;
	public static event StringEvent OnBlockDragRaycastHitCell;
	public static event StringEvent OnBombDragRaycastHitCell;
	public static event StringEvent OnBigBombDragRaycastHitCell;
	public static event StringEvent OnStormDragRaycastHitCell;
	public static event StringEvent OnHurricaneDragRaycastHitCell;
	public static event StringEvent OnColorBombsDragRaycastHitCell;
	public delegate void StringEvent(string name);
	public static event VoidEvent OnBombDragEnd;
	public static event VoidEvent OnPieceAnimDropped;
	public static event VoidEvent OnBigBombDragEnd;
	public static event VoidEvent OnStormDragEnd;
	public static event VoidEvent OnHurricaneDragEnd;
	public static event VoidEvent OnColorBombsDragEnd;
	#endregion

	#region Piece Event

	/// <summary>
	/// OnPieceDropped and EffectByWind both carry a piece and a direction and are raised by
	/// TriggerPieceDropped and TriggerEffectByWind.
	/// </summary>
	public delegate void PieceDirectionEvent(Piece piece, Direction direction);
	public static event PieceDirectionEvent OnPieceDropped;
	public static event PieceDirectionEvent EffectByWind;
	/// <summary>
	/// BoosterConditionalCommand and EndOfRunCommand listen here, so raising a direction change can
	/// run their completion handlers synchronously inside this call.
	/// </summary>
	public static void TriggerWindDirectionChanged(Direction direction) {
		if (OnWindDirectionChanged != null) OnWindDirectionChanged(direction);
	}

	public static void TriggerWindBlow(Direction direction) {
		if (OnWindBlow != null) OnWindBlow(direction);
	}

	public static void TriggerWindDirectionSelected(Direction direction) {
		if (OnWindDirectionSelected != null) OnWindDirectionSelected(direction);
	}

	public static void TriggerPieceDropped(Piece piece, Direction direction) {
		if (OnPieceDropped != null) OnPieceDropped(piece, direction);
	}
	#endregion

	/// <summary>
	/// Int events cover hand placement and locking or unlocking a hand slot; the int is passed
	/// through unchanged.
	/// </summary>
	public delegate void IntEvent(int number);
	public static event IntEvent OnHandPlaced;
	public static event IntEvent OnLockHandSlot;
	public static event IntEvent OnUnlockHandSlot;

	public static event DirectionEvent OnWindDirectionSelected;

	public static event DirectionEvent OnWindBlow;

	public static event PieceEvent OnPieceClear;
	public static void TriggerPieceClear(Piece piece) {
		if (OnPieceClear != null) OnPieceClear(piece);
	}

	/// <summary>
	/// Generic booster notification naming both the booster and its target cell, separate from the
	/// per-booster events below.
	/// </summary>
	public static void TriggerBoosterAction(Booster booster, BoardCell cell) {
		if (OnBoosterAction != null) OnBoosterAction(booster, cell);
	}

	public static void TriggerRandomWindAction() {
		if (OnRandomWindAction != null) OnRandomWindAction();
	}

	public static void TriggerWindDirectionAction() {
		if (OnWindDirectionAction != null) OnWindDirectionAction();
	}

	public static void TriggerRedealAction() {
		if (OnRedealAction != null) OnRedealAction();
	}

	/// <summary>
	/// Each cell-targeted booster trigger passes the chosen BoardCell to its own event only; none
	/// of them raises OnBoosterAction.
	/// </summary>
	public static void TriggerBigBombAction(BoardCell cell) {
		if (OnBigBombAction != null) OnBigBombAction(cell);
	}

	public static void TriggerFlipAction(BoardCell cell) {
		if (OnFlipAction != null) OnFlipAction(cell);
	}

	public static void TriggerHammerAction(BoardCell cell) {
		if (OnHammerAction != null) OnHammerAction(cell);
	}

	public static void TriggerStillWindAction(BoardCell cell) {
		if (OnStillWindAction != null) OnStillWindAction(cell);
	}

	public static void TriggerHurricaneAction(BoardCell cell) {
		if (OnHurricaneAction != null) OnHurricaneAction(cell);
	}

	/// <summary>
	/// The earthquake action takes no cell; TriggerEarthquakeBoosterUsage further down raises a
	/// different event.
	/// </summary>
	public static void TriggerEarthquakeAction() {
		if (OnEarthquakeAction != null) OnEarthquakeAction();
	}

	public static void TriggerColorBombAction(BoardCell cell) {
		if (OnColorBombAction != null) OnColorBombAction(cell);
	}

	public static void TriggerMulticolorBombAction(BoardCell cell) {
		if (OnMulticolorBombAction != null) OnMulticolorBombAction(cell);
	}
	public static void TriggerMulticolorPieceAction(BoardCell cell) {
		if (OnMulticolorPieceAction != null) OnMulticolorPieceAction(cell);
	}
	public static void TriggerMulticolorPieceNLAction(BoardCell cell) {
		if (OnMulticolorPieceNLAction != null) OnMulticolorPieceNLAction(cell);
	}

	public static event VoidEvent OnEarthquakeBoosterUsage;

	public static void TriggerDragBegin(Transform transform) {
		if (OnDragBegin != null) OnDragBegin(transform);
	}

	public static void TriggerDragEnd(Transform transform) {
		if (OnDragEnd != null) OnDragEnd(transform);
	}

	public static void TriggerBombDragRaycastHitCell(string cellName) {
		if (OnBombDragRaycastHitCell != null) OnBombDragRaycastHitCell(cellName);
	}

	public static void TriggerBlockDragRaycastHitCell(string cellName) {
		if (OnBlockDragRaycastHitCell != null) OnBlockDragRaycastHitCell(cellName);
	}

	public static void TriggerBigBombDragRaycastHitCell(string cellName) {
		if (OnBigBombDragRaycastHitCell != null) OnBigBombDragRaycastHitCell(cellName);
	}

	/// <summary>
	/// Flip drag hits are raised on the Storm event, so listeners subscribe to
	/// OnStormDragRaycastHitCell to see them.
	/// </summary>
	public static void TriggerFlipDragRaycastHitCell(string cellName) {
		if (OnStormDragRaycastHitCell != null) OnStormDragRaycastHitCell(cellName);
	}

	public static void TriggerHurricaneDragRaycastHitCell(string cellName) {
		if (OnHurricaneDragRaycastHitCell != null) OnHurricaneDragRaycastHitCell(cellName);
	}
	public static void TriggerColorBombsDragRaycastHitCell(string cellName) {
		if (OnColorBombsDragRaycastHitCell != null) OnColorBombsDragRaycastHitCell(cellName);
	}

	/// <summary>
	/// OnWindBlowed takes no direction, unlike OnWindBlow, which TriggerWindBlow raises.
	/// </summary>
	public static void TriggerWindBlowed() {
		if (OnWindBlowed != null) OnWindBlowed();
	}
	public static void TriggerBombDragEnd() 
	{
		if (OnBombDragEnd != null) OnBombDragEnd();
	}

	public static void TriggerPlaceableSpawn() 
	{ 
		if (OnPlaceableSpawn != null) OnPlaceableSpawn();
	}

	/// <summary>
	/// Raises OnWindDirectionChangeCompleted; subscribe to that event to hear this trigger.
	/// </summary>
	public static void TriggerWindDirectionChangeAnim() {
		if (OnWindDirectionChangeCompleted != null) OnWindDirectionChangeCompleted();
	}

	public static void TriggerPieceAnimDropped() {
		if (OnPieceAnimDropped != null) OnPieceAnimDropped();
	}
	 
	public static void TriggerBigBombDragEnd() 
	{
		if (OnBigBombDragEnd != null) OnBigBombDragEnd();
	}
	
	/// <summary>
	/// A flip drag end likewise fires OnStormDragEnd.
	/// </summary>
	public static void TriggerFlipDragEnd() {
		if (OnStormDragEnd != null) OnStormDragEnd();
	}
	
	public static void TriggerHurricaneDragEnd() {
		if (OnHurricaneDragEnd != null) OnHurricaneDragEnd();
	}
	public static void TriggerColorBombsDragEnd() {
		if (OnColorBombsDragEnd != null) OnColorBombsDragEnd();
	}
	
	public static void TriggerHandRemoved() {
		if (OnHandRemove != null) OnHandRemove();
	}

	public static void TriggerEarthquakeBoosterUsage() {
		if (OnEarthquakeBoosterUsage != null) OnEarthquakeBoosterUsage();
	}

	public static void TriggerDropUpperPieceDown(Piece piece) {
		if (OnDropUpperPieceDown != null) OnDropUpperPieceDown(piece);
	}
	/// <summary>
	/// match is optional and false unless given; all five values reach listeners unchanged.
	/// </summary>
	public static void TriggerMakePieceMulticolor(Piece piece, bool isLeft, int order, bool darken, bool match = false) {
		if (OnMakePieceMulticolor != null) OnMakePieceMulticolor(piece, isLeft, order, darken, match);
	}

	public static void TriggerHammerDestroy(BoardCell boardCell) {
		if (OnHammerDestroy != null) OnHammerDestroy(boardCell);

	}

	/// <summary>
	/// A masked drag reports a Vector3 on each call, with a separate end event that carries no
	/// data.
	/// </summary>
	public static event Vector3Event OnBlockDragWithMask;

	public delegate void Vector3Event(Vector3 vector3);

	public static event VoidEvent OnBlockDragEndWithMask;

	public static void TriggerBlockDragWithMask(Vector3 vector3) {
		if (OnBlockDragWithMask != null) OnBlockDragWithMask(vector3);
	}

	public static void TriggerBlockDragEndWithMask() {
		if (OnBlockDragEndWithMask != null) OnBlockDragEndWithMask();
	}

	/// <summary>
	/// OnBlowWind is parameterless and distinct from both OnWindBlow and OnWindBlowed.
	/// </summary>
	public static event VoidEvent OnBlowWind;
	public static void TriggerLockHandSlot(int number) {
		if (OnLockHandSlot != null) OnLockHandSlot(number);
		
	}
	public static void TriggerUnlockHandSlot(int number) {
		if (OnUnlockHandSlot != null) OnUnlockHandSlot(number);
	}

	public static void TriggerBlowWind() {
		if (OnBlowWind != null) OnBlowWind();
	}

	/// <summary>
	/// The bool given to TriggerWindDirectionStarted reaches listeners as used.
	/// </summary>
	public static event WindDirectionStartedEvent OnWindDirectionStarted;
	public delegate void WindDirectionStartedEvent(bool used);
	public static event VoidEvent OnMulticolorPiecePlaced;
	public static void TriggerMulticolorPiecePlaced() {
		if (OnMulticolorPiecePlaced != null) OnMulticolorPiecePlaced();
	}

	public static void TriggerEffectByWind(Piece piece, Direction dir) {
		if (EffectByWind != null) EffectByWind(piece, dir);
	}

	public static void TriggerWindDirectionStarted(bool value) {
		if (OnWindDirectionStarted != null) OnWindDirectionStarted(value);
		
	}

	/// <summary>
	/// Uses System.Action rather than a custom delegate; subscribing works the same way.
	/// </summary>
	public static event Action<Piece> OnShakePiece;
	public static void TriggerShakePiece(Piece piece) {
		if (OnShakePiece != null) OnShakePiece(piece);
	}

	/// <summary>
	/// Delegate types may be declared anywhere in the class body, so VoidEvent can back events
	/// declared above it.
	/// </summary>
	public delegate void VoidEvent();

	public static event PieceBoolEvent OnPieceSwap;
	/// <summary>
	/// The bool is forwarded as isTrue without interpretation.
	/// </summary>
	public delegate void PieceBoolEvent(Piece piece, bool isTrue);
	public static void TriggerPieceSwap(Piece piece, bool isTrue) {
		if (OnPieceSwap != null) OnPieceSwap(piece, isTrue);

	}

	public static void TriggerHandPlaced(int number) {
		if (OnHandPlaced != null)
			OnHandPlaced(number);
	}

	
	/// <summary>
	/// Calls every registered provider in registration order and collects the results, so a
	/// provider added twice is called twice and appears twice. With no providers it returns an
	/// empty list, not null. The list is rebuilt on every call.
	/// </summary>
	public static List<PieceController> TriggerGetPieceControllers() {
		List<PieceController> _pieceControllerList = new List<PieceController>();
		if (OnGetPieceController != null) {
			foreach (Func<PieceController> item in OnGetPieceController.GetInvocationList()) {
				_pieceControllerList.Add(item());
			}
		}
			
		return _pieceControllerList;
	}

	public static List<PieceController> TriggerGetPieceControllers(List<Piece> pieceList) {
		List<PieceController> _pieceControllerList = TriggerGetPieceControllers();
		// Keeps only controllers whose Piece is in pieceList; order follows registration, not
		// pieceList, and pieces without a controller are simply missing. Example: providers for
		// pieces A, B and C, with pieceList [C, A], give [A's controller, C's controller].
		_pieceControllerList.RemoveAll(item => !pieceList.Contains(item.Piece));
		return _pieceControllerList;
	}

	public static PieceController TriggerGetPieceController(Piece piece) {
		List <PieceController> _pieceControllerList = TriggerGetPieceControllers();
		// List.Find returns the first controller for the piece, or null when none is registered.
		return _pieceControllerList.Find(item => item.Piece == piece);
	}

	public static List<BlockController> TriggerGetBlockControllers() {
		List<BlockController> _blockControllerList = new List<BlockController>();
		if (OnGetBlockController != null) {
			foreach (Func<BlockController> item in OnGetBlockController.GetInvocationList()) {
				_blockControllerList.Add(item());
			}
		}

		return _blockControllerList;
	}

	/// <summary>
	/// Same lookup for blocks: builds the full list, then returns the first match or null.
	/// </summary>
	public static BlockController TriggerGetBlockController(Block block) {
		List<BlockController> _blockControllerList = TriggerGetBlockControllers();
		return _blockControllerList.Find(item => item.Block == block);
	}

}
