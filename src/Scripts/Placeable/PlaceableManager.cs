/*
 * Keeps the on-screen hand in step with the session. It listens to SessionEventController events,
 * builds block and bomb objects from the object pool into per-slot hand transforms, and removes
 * them when they are placed or when the hand is cleared. It also rebuilds the last placed block
 * when a move is retracted. placeableManagers holds the live controllers in slot order but skips
 * empty slots, so its indices match slot indices only when no earlier slot is empty, and several
 * methods adjust for this. While the game reports idle and no click arrives, a coroutine waits 20
 * seconds and then bounces each block in turn; any click or new hand stops it and resets the
 * pieces.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prime31.ZestKit;
using UnityEngine;

public class PlaceableManager : GenericSingletonMonoBehaviour<PlaceableManager>
{
    /// <summary>
    /// Parent transform of each hand slot, indexed by slot number; the same index selects the
    /// matching entry in shadow.
    /// </summary>
    [SerializeField]
    private Transform[] handSlots;
    /// <summary>
    /// One shadow object per hand slot, toggled by ShowShadow and HideShadow and scaled during the
    /// idle bounce.
    /// </summary>
    [SerializeField]
    private GameObject[] shadow;

    /// <summary>
    /// Controllers of the placeables now in the hand, in slot order with empty slots left out;
    /// GenerateHand replaces it with a new list for every hand.
    /// </summary>
    private List<PlaceableController> placeableManagers;
    /// <summary>
    /// Tween chains of the idle bounce now playing, kept so RefreshTimer can stop and recycle them.
    /// </summary>
    private List<TweenChain> idleChains = new List<TweenChain>();
    private BoardCell lastPlacedBoardCell;
    private BlockController lastPlacedBlock;
    private PieceController lastPlacedUpperPieceController;
    private PieceController lastPlacedLowerPieceController;
    /// <summary>
    /// Slot of the most recent placement or retraction; also rewritten as a side effect of reading
    /// LastPlacedIndex.
    /// </summary>
    private int lastPlacedBlockIndex;
    /// <summary>
    /// Counts GenerateHand calls from 1, so saved data is written on every second hand (the 2nd,
    /// 4th and so on).
    /// </summary>
    private int handSpawnTimer = 1;
    /// <summary>
    /// Last value passed to OnGameIdle; the idle coroutine only starts while it is true.
    /// </summary>
    private bool gameIdle;
    /// <summary>
    /// Running idle coroutine, kept so it can be stopped before a new one starts.
    /// </summary>
    private IEnumerator timerRoutine;
    /// <summary>
    /// Start flag of the latest RefreshTimer call. Update replays it on each click, so a click
    /// restarts the countdown without changing whether it should run.
    /// </summary>
    private bool latestFresh;
    /// <summary>
    /// Rest positions of the upper and lower piece of the block being bounced, captured at the
    /// start of each bounce.
    /// </summary>
    private Vector3 upperFirstPos, downFirstPos;

    /// <summary>
    /// Scans every slot and stores the highest empty slot index in lastPlacedBlockIndex; if no slot
    /// is empty, the previous value is returned unchanged. For a hand of [block, null] it returns
    /// 1.
    /// </summary>
    public int LastPlacedIndex
    {
        get
        {
            for (int i = 0; i < BoardParameters.Hand; i++)
            {
                if (TurnManager.Instance.hand.Placeables[i] == null)
                {
                    lastPlacedBlockIndex = i;
                }
            }
            return lastPlacedBlockIndex;
        }
    }

    private void Awake()
    {
        base.Awake();
        // Starts with an empty list, so handlers that read it before the first hand is built find
        // no entries.
        placeableManagers = new List<PlaceableController>();
    }

    private void OnEnable()
    {
        // Each subscription is paired with a removal in OnDisable, so a disabled manager gets no
        // session events and re-enabling does not add a handler twice.
        SessionEventController.OnHandCreate += CreateHand;
        SessionEventController.OnHandSpawned += PlaceableSpawns;
        SessionEventController.OnBlockPlacedOnCell += PlaceBlock;
        SessionEventController.OnBombPlacedOnCell += PlaceBomb;
        SessionEventController.OnHandRemove += RemoveHand;
        SessionEventController.OnDragBegin += OnDragBegin;
        SessionEventController.OnDragEnd += OnDragEnd;
        SessionEventController.OnLockHandSlot += OnLockHandSlot;
        SessionEventController.OnUnlockHandSlot += OnUnlockHandSlot;
        SessionEventController.OnLastMoveRetracted += OnLastMoveRetracted;
        SessionEventController.OnGameIdle += OnGameIdle;
    }

    private void OnDisable()
    {
        SessionEventController.OnHandCreate -= CreateHand;
        SessionEventController.OnHandSpawned -= PlaceableSpawns;
        SessionEventController.OnBlockPlacedOnCell -= PlaceBlock;
        SessionEventController.OnBombPlacedOnCell -= PlaceBomb;
        SessionEventController.OnHandRemove -= RemoveHand;
        SessionEventController.OnDragBegin -= OnDragBegin;
        SessionEventController.OnDragEnd -= OnDragEnd;
        SessionEventController.OnLockHandSlot -= OnLockHandSlot;
        SessionEventController.OnUnlockHandSlot -= OnUnlockHandSlot;
        SessionEventController.OnLastMoveRetracted -= OnLastMoveRetracted;
        SessionEventController.OnGameIdle -= OnGameIdle;
    }

    /// <summary>
    /// Undoes the last block placement. It recreates the saved block in the empty slot, flies it
    /// from the board cell back with a pop, returns the board pieces to the pool, clears the cell
    /// and puts the block back into the hand data.
    /// </summary>
    private void OnLastMoveRetracted()
    {
        // Same scan as LastPlacedIndex: the highest empty slot receives the block.
        for (int i = 0; i < BoardParameters.Hand; i++)
        {
            if (TurnManager.Instance.hand.Placeables[i] == null)
            {
                lastPlacedBlockIndex = i;
            }
        }
        // animEnabled false keeps GenerateBlock from appending to the list and from zeroing the
        // position, so the block can be inserted at its slot index and start its flight from the
        // board.
        BlockController controller = GenerateBlock(lastPlacedBlockIndex, PlayerData<PlayerSavedData>.Instance.SavedData.LastPlacedBlock, false);
        // Inserting rather than adding keeps list order equal to slot order.
        placeableManagers.Insert(lastPlacedBlockIndex, controller);
        BoardManager.Instance.GetCellController(PlayerData<PlayerSavedData>.Instance.SavedData.LastPlacedCell).HideShadow();
        lastPlacedLowerPieceController = SessionEventController.TriggerGetPieceController(PlayerData<PlayerSavedData>.Instance.SavedData.LastPlacedCell.LowerPiece);
        lastPlacedUpperPieceController = SessionEventController.TriggerGetPieceController(PlayerData<PlayerSavedData>.Instance.SavedData.LastPlacedCell.UpperPiece);
        // Starts the block at the lower piece's world position, moved down by
        // lowerPieceBlockOffset. Because the block is already parented to the slot, tweening its
        // local position to zero carries it back into the slot over 0.5 seconds.
        Vector3 blockPos = lastPlacedLowerPieceController.gameObject.transform.position + new Vector3(0, -OffsetParameters.lowerPieceBlockOffset, 0);
        controller.gameObject.transform.position = blockPos;
        controller.transform.ZKlocalPositionTo(Vector3.zero, 0.5f).setEaseType(EaseType.Linear).start();
        // ClickEnabled stays true during the 0.5 second scale pop and is set false in the inner
        // completion handler, after the slot shadow is shown again.
        OverlayManager.Instance.ClickEnabled = true;
        // Pop: the block scales up to 1.3 in 0.25 seconds, then back to 1 in 0.25 seconds with a
        // back-out overshoot.
        controller.transform.ZKlocalScaleTo(Vector3.one * 1.3f, 0.25f).setEaseType(EaseType.CubicOut).setCompletionHandler(param =>
        {
            controller.transform.ZKlocalScaleTo(Vector3.one, 0.25f).setEaseType(EaseType.BackOut).setCompletionHandler(value =>
            {
                ShowShadow(lastPlacedBlockIndex);
                OverlayManager.Instance.ClickEnabled = false;
            }).start();
        }).start();

        // The upper piece sprite draws one sorting order above the lower one.
        controller.upperPieceManager.PieceSprite.sortingOrder = 61;
        controller.lowerPieceManager.PieceSprite.sortingOrder = 60;

        // The board's piece objects are deactivated and reparented under the pool root, so the
        // pool can hand them out again.
        lastPlacedUpperPieceController.gameObject.SetActive(false);
        lastPlacedUpperPieceController.gameObject.transform.SetParent(ObjectPool.current.objectPooler);
        lastPlacedLowerPieceController.gameObject.SetActive(false);
        lastPlacedLowerPieceController.gameObject.transform.SetParent(ObjectPool.current.objectPooler);

        // The cell is cleared only after both piece lookups above have read it.
        PlayerData<PlayerSavedData>.Instance.SavedData.LastPlacedCell.Clear();
        TurnManager.Instance.hand.AddOnePlaceable(PlayerData<PlayerSavedData>.Instance.SavedData.LastPlacedBlock);
        UnDoController.Instance.OnBlockPlacedOnCell(null, null);
    }

    private void Update()
    {
        // Both press and release of the primary button restart the idle countdown, passing the
        // last start flag so a countdown that was off stays off.
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonDown(0))
        {
            RefreshTimer(latestFresh);
        }
    }

    /// <summary>
    /// Hands the create.
    /// </summary>
    /// <param name="hand">Hand.</param>
    private void CreateHand(Hand hand)
    {
        // A created hand and a spawned hand are both built the same way by GenerateHand.
        GenerateHand(hand);
    }

    /// <summary>
    /// Placeables the spawns.
    /// </summary>
    /// <param name="hand">Hand.</param>
    private void PlaceableSpawns(Hand hand)
    {
        GenerateHand(hand);
    }

    /// <summary>
    /// Places the block.
    /// </summary>
    /// <param name="block">Block.</param>
    /// <param name="boardCell">Board cell.</param>
    private void PlaceBlock(Block block, BoardCell boardCell)
    {
        // Finds the block controller holding this exact Block instance by reference, reports its
        // list index through TriggerHandPlaced, and drops it from the list. It saves the cell and
        // block so that OnLastMoveRetracted can undo the move.
        foreach (PlaceableController placeableController in placeableManagers)
        {
            if (placeableController.PlaceableType == PlaceableType.Block)
            {
                BlockController current = placeableController as BlockController;
                if (current.Block == block)
                {
                    // This is the index in the compacted list, which equals the slot number only
                    // when no earlier slot is empty.
                    lastPlacedBlockIndex = placeableManagers.IndexOf(placeableController);
                    SessionEventController.TriggerHandPlaced(lastPlacedBlockIndex);
                    // Removing inside foreach works only because the break below ends the loop
                    // before the enumerator advances; without the break, the next iteration would
                    // throw.
                    placeableManagers.Remove(current);

                    PlayerData<PlayerSavedData>.Instance.SavedData.LastPlacedCell = boardCell;
                    PlayerData<PlayerSavedData>.Instance.SavedData.LastPlacedBlock = current.Block;

                    // Both hand slot transforms return to unit scale.
                    handSlots[1].localScale = Vector3.one;
                    handSlots[0].localScale = Vector3.one;

                    AnalyticsController.Instance.OnBlockPlaced();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Places the bomb.
    /// </summary>
    /// <param name="bomb">Bomb.</param>
    /// <param name="boardCell">Board cell.</param>
    private void PlaceBomb(Bomb bomb, BoardCell boardCell)
    {
        // Same lookup as PlaceBlock, but for bombs; nothing is saved for undo and no index is
        // stored.
        foreach (PlaceableController placeableController in placeableManagers)
        {
            if (placeableController.PlaceableType == PlaceableType.Bomb)
            {
                BombController current = placeableController as BombController;
                if (current.Bomb == bomb)
                {
                    SessionEventController.TriggerHandPlaced(placeableManagers.IndexOf(placeableController));
                    placeableManagers.Remove(current);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Places the block again.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="controller">Controller.</param>
    private void PlaceBlockAgain(int index, BlockController controller)
    {
        // Reattaches an existing block to a slot. SetParent with false keeps the block's local
        // values, which are then zeroed so it sits at the slot origin.
        GameObject blockObject = controller.gameObject;
        blockObject.transform.SetParent(handSlots[index], false);
        blockObject.transform.localPosition = new Vector3(0, 0, 0);
        blockObject.SetActive(true);
        controller.PlaceBlockToHand(controller.Block, handSlots[index]);
    }

    /// <summary>
    /// Generates the hand.
    /// </summary>
    /// <param name="hand">Hand.</param>
    private void GenerateHand(Hand hand)
    {
        // Stops any idle bounce and restarts the countdown, then builds a fresh list from the hand
        // data.
        RefreshTimer(true);
        // The old list is replaced, not emptied; controllers still in it are not removed here.
        placeableManagers = new List<PlaceableController>();
        for (int i = 0; i < BoardParameters.Hand; i++)
        {
            Placeable placeable = hand.Placeables[i];
            if (placeable != null)
            {
                // Blocks get a shadow under their slot, bombs do not, and any other type builds
                // nothing.
                switch (placeable.PlaceableType)
                {
                    case PlaceableType.Block:
                        {

                            GenerateBlock(i, placeable);
                            ShowShadow(i);
                            break;
                        }
                    case PlaceableType.Bomb:
                        {
                            GenerateBomb(i, placeable);
                            break;
                        }
                    default:
                        break;
                }
            }
            // Fires once per slot, empty or not, so listeners get BoardParameters.Hand
            // notifications per hand.
            SessionEventController.TriggerPlaceableSpawn();
        }
        // With the counter starting at 1, the first hand skips saving and the second saves; the
        // save runs 0.5 seconds later on the game timer scope.
        if (handSpawnTimer % 2 == 0)
        {
            TimerUtility.Instance.RegisterTimer(0.5f, CountdownScope.Game, val =>
            {
                PlayerData<PlayerSavedData>.Instance.Save();
            });
        }
        handSpawnTimer++;
    }

    /// <summary>
    /// Generates the block.
    /// </summary>
    /// <param name="i">The index.</param>
    /// <param name="placeable">Placeable.</param>
    private BlockController GenerateBlock(int i, Placeable placeable, bool animEnabled = true)
    {
        // Pool index 1 supplies block objects; GenerateBomb uses index 2.
        GameObject block = ObjectPool.current.GetPooledObject(1);
        BlockController blockController = block.GetComponent<BlockController>();
        // Only the animated path appends to the list and snaps the block to the slot origin; the
        // retract path does both itself.
        if (animEnabled)
        {
            placeableManagers.Add(blockController);
        }
        // CreateBlock runs before the object is parented and activated.
        blockController.CreateBlock(placeable as Block, handSlots[i], animEnabled);
        block.transform.SetParent(handSlots[i], false);
        if (animEnabled)
        {
            block.transform.localPosition = new Vector3(0, 0, 0);
        }
        block.SetActive(true);
        return blockController;
    }

    /// <summary>
    /// Generates the bomb.
    /// </summary>
    /// <param name="i">The index.</param>
    /// <param name="placeable">Placeable.</param>
    private void GenerateBomb(int i, Placeable placeable)
    {
        // Works like the animated GenerateBlock path but for bombs: the bomb is always appended
        // and snapped to the slot origin, and no controller is returned.
        GameObject bomb = ObjectPool.current.GetPooledObject(2);
        BombController bombController = bomb.GetComponent<BombController>();
        placeableManagers.Add(bombController);
        bombController.CreateBomb(placeable as Bomb, handSlots[i]);
        bomb.transform.SetParent(handSlots[i], false);
        bomb.transform.localPosition = new Vector3(0, 0, 0);
        bomb.SetActive(true);
    }

    /// <summary>
    /// Removes the hand.
    /// </summary>
    private void RemoveHand()
    {
        // Walks backwards so removing entries does not shift the ones still to be visited.
        for (int i = placeableManagers.Count - 1; i >= 0; i--)
        {
            if (placeableManagers[i].PlaceableType == PlaceableType.Block)
            {
                BlockController block = placeableManagers[i] as BlockController;
                block.RemoveBlock();
                placeableManagers.Remove(block);
            }
            else if (placeableManagers[i].PlaceableType == PlaceableType.Bomb)
            {
                BombController bomb = placeableManagers[i] as BombController;
                bomb.RemoveBomb();
                placeableManagers.Remove(bomb);
            }
            // Hides one shadow per entry. Index 0 maps to shadow 1 when hand slot 0 is empty,
            // because the compacted list then starts with the placeable of a later slot.
            HideShadow(i == 0 && TurnManager.Instance.hand.Placeables[0] == null ? 1 : i);
        }
    }

    /// <summary>
    /// Raises the drag begin event.
    /// </summary>
    /// <param name="transform">Transform.</param>
    private void OnDragBegin(Transform transform)
    {
        // Here the index is the position in handSlots, so the hidden shadow is the dragged slot's
        // own, with no list mapping.
        for (int i = 0; i < handSlots.Length; i++)
        {
            if (handSlots[i].transform == transform)
            {
                HideShadow(i);
            }
        }

    }

    /// <summary>
    /// Raises the drag end event.
    /// </summary>
    /// <param name="transform">Transform.</param>
    private void OnDragEnd(Transform transform)
    {
        // Shows the shadow again for the slot whose transform has finished dragging.
        for (int i = 0; i < handSlots.Length; i++)
        {
            if (handSlots[i].transform == transform)
            {
                ShowShadow(i);
            }
        }
    }

    /// <summary>
    /// Raises the game idle event.
    /// </summary>
    /// <param name="value">If set to <c>true</c> value.</param>
    private void OnGameIdle(bool value)
    {
        // Stores the flag before RefreshTimer reads it; false stops the bounce and keeps the
        // countdown off.
        gameIdle = value;
        RefreshTimer(value);
    }

    /// <summary>
    /// Timers the routine.
    /// </summary>
    private IEnumerator TimerRoutine()
    {
        // After 20 seconds without a refresh, bounces the list entries one by one, 6 seconds
        // apart, and repeats. Count is reread on each pass, and the one-frame yield keeps an empty
        // list from looping without ever yielding.
        yield return new WaitForSeconds(20);
        while (true)
        {
            for (int i = 0; i < placeableManagers.Count; i++)
            {
                StartIdleAnimation(true, i);
                yield return new WaitForSeconds(6);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Refreshs the timer.
    /// </summary>
    /// <param name="start">If set to <c>true</c> start.</param>
    private void RefreshTimer(bool start)
    {
        // Every call stops the current coroutine and any running bounce; a new countdown starts
        // only when start is true and the game is idle.
        latestFresh = start;
        if (timerRoutine != null)
        {
            StopCoroutine(timerRoutine);
        }
        StartIdleAnimation(false, 0);
        if (start && gameIdle)
        {
            timerRoutine = TimerRoutine();
            StartCoroutine(timerRoutine);
        }
    }

    /// <summary>
    /// Starts the idle animation.
    /// </summary>
    /// <param name="start">If set to <c>true</c> start.</param>
    private void StartIdleAnimation(bool start, int index)
    {
        // With start true, plays one bounce on the block at this list index and skips non-block
        // entries. With start false, it stops all idle chains and resets the pieces and shadows.
        if (start)
        {
            if (placeableManagers[index].PlaceableType != PlaceableType.Block)
            {
                return;
            }
            BlockController controller = (BlockController)placeableManagers[index];
            int shadowIndex;
            // Same mapping as RemoveHand: when slot 0 is empty, list entry 0 is taken to sit in
            // slot 1, so that slot's shadow is animated.
            if (index == 0 && TurnManager.Instance.hand.Placeables[index] == null)
            {
                shadowIndex = 1;
            }
            else
            {
                shadowIndex = index;
            }
            Vector3 upperOffset = Vector3.up * 1.2f;
            Vector3 downOffset = Vector3.up * 0.8f;
            Transform upperTransform = controller.upperPieceManager.gameObject.transform;
            Transform downTransform = controller.lowerPieceManager.gameObject.transform;
            // Rest positions are read at each start, and every position chain ends on them, so
            // each piece settles where it began.
            upperFirstPos = upperTransform.localPosition;
            downFirstPos = downTransform.localPosition;
            idleChains.Clear();
            // Upper piece
            TweenChain chain1 = new TweenChain();
            // Position and scale use separate chains because a chain plays its tweens one after
            // another; started together, the two run in parallel.
            TweenChain chainPiece1 = new TweenChain();
            // part 1
            chain1.appendTween(upperTransform.ZKlocalPositionTo(upperFirstPos + upperOffset, 0.27f).setEaseType(EaseType.CubicOut));
            // The upper piece rises 1.2 units while scaling to 1.3 and falls back. It then makes
            // smaller bounces of 0.48 and 0.096 units at scales 1.1 and 1.05, for six steps
            // totalling 0.71 seconds.
            chainPiece1.appendTween(upperTransform.ZKlocalScaleTo(Vector3.one * 1.3f, 0.27f).setEaseType(EaseType.CubicOut));
            //part 2
            chain1.appendTween(upperTransform.ZKlocalPositionTo(upperFirstPos, 0.15f).setEaseType(EaseType.CubicIn));
            chainPiece1.appendTween(upperTransform.ZKlocalScaleTo(Vector3.one, 0.15f).setEaseType(EaseType.CubicIn));
            //part 3 bounce
            chain1.appendTween(upperTransform.ZKlocalPositionTo(upperFirstPos + upperOffset * 0.4f, 0.1f).setEaseType(EaseType.CubicOut));
            chainPiece1.appendTween(upperTransform.ZKlocalScaleTo(Vector3.one + Vector3.one * 0.1f, 0.1f).setEaseType(EaseType.CubicOut));
            //part 4
            chain1.appendTween(upperTransform.ZKlocalPositionTo(upperFirstPos, 0.07f).setEaseType(EaseType.CubicIn));
            chainPiece1.appendTween(upperTransform.ZKlocalScaleTo(Vector3.one, 0.07f).setEaseType(EaseType.CubicIn));
            //part 5
            chain1.appendTween(upperTransform.ZKlocalPositionTo(upperFirstPos + upperOffset * 0.08f, 0.07f).setEaseType(EaseType.CubicOut));
            chainPiece1.appendTween(upperTransform.ZKlocalScaleTo(Vector3.one + Vector3.one * 0.05f, 0.07f).setEaseType(EaseType.CubicOut));
            //part 6
            chain1.appendTween(upperTransform.ZKlocalPositionTo(upperFirstPos, 0.05f).setEaseType(EaseType.CubicIn));
            chainPiece1.appendTween(upperTransform.ZKlocalScaleTo(Vector3.one, 0.05f).setEaseType(EaseType.CubicIn));
            idleChains.Add(chain1);
            idleChains.Add(chainPiece1);

            //Lower piece
            TweenChain chain2 = new TweenChain();
            // The lower piece rises 0.8 units while scaling to 1.1, drops back, bounces 0.08 units
            // at 1.03 and settles, for four steps totalling 0.45 seconds.
            TweenChain chainPiece2 = new TweenChain();
            // The slot's shadow shrinks to 0.8 and then 0.92 in step with the lower piece's two
            // rises, returning to 1 after each.
            TweenChain chainShadow2 = new TweenChain();
            //part 1
            chain2.appendTween(downTransform.ZKlocalPositionTo(downFirstPos + downOffset, 0.25f).setEaseType(EaseType.CubicOut));
            chainPiece2.appendTween(downTransform.ZKlocalScaleTo(Vector3.one * 1.1f, 0.25f).setEaseType(EaseType.CubicOut));
            chainShadow2.appendTween(shadow[shadowIndex].transform.ZKlocalScaleTo(Vector3.one * 0.8f, 0.25f).setEaseType(EaseType.CubicOut));
            //part 2
            chain2.appendTween(downTransform.ZKlocalPositionTo(downFirstPos, 0.08f).setEaseType(EaseType.CubicIn));
            chainPiece2.appendTween(downTransform.ZKlocalScaleTo(Vector3.one, 0.08f).setEaseType(EaseType.CubicIn));
            chainShadow2.appendTween(shadow[shadowIndex].transform.ZKlocalScaleTo(Vector3.one, 0.08f).setEaseType(EaseType.CubicIn));

            //part 3 bounce
            chain2.appendTween(downTransform.ZKlocalPositionTo(downFirstPos + downOffset * 0.1f, 0.08f).setEaseType(EaseType.CubicInOut));
            chainPiece2.appendTween(downTransform.ZKlocalScaleTo(Vector3.one * 1.03f, 0.08f).setEaseType(EaseType.CubicInOut));
            chainShadow2.appendTween(shadow[shadowIndex].transform.ZKlocalScaleTo(Vector3.one * 0.92f, 0.08f).setEaseType(EaseType.CubicInOut));
            //part 4
            chain2.appendTween(downTransform.ZKlocalPositionTo(downFirstPos, 0.04f).setEaseType(EaseType.CubicIn));
            chainPiece2.appendTween(downTransform.ZKlocalScaleTo(Vector3.one, 0.04f).setEaseType(EaseType.CubicIn));
            chainShadow2.appendTween(shadow[shadowIndex].transform.ZKlocalScaleTo(Vector3.one, 0.04f).setEaseType(EaseType.CubicIn));

            idleChains.Add(chain2);
            idleChains.Add(chainPiece2);
            idleChains.Add(chainShadow2);
            // All five chains start in the same call, so the matching steps of each chain line up.
            idleChains.ForEach(item => item.start());
        }
        else
        {
            // Runs only if a bounce was started. Chains still running are stopped, all are
            // recycled, and the list is cleared.
            if (idleChains.Count > 0)
            {
                foreach (TweenChain item in idleChains)
                {
                    if (item != null)
                    {
                        if (item.isRunning())
                        {
                            item.stop(false, false);
                        }
                    }
                }

                idleChains.ForEach(item => item.recycleSelf());
                // ResetPositions restores the block pieces, and every shadow goes back to unit
                // scale, undoing a bounce that was cut off midway.
                foreach (BlockController placeable in placeableManagers.OfType<BlockController>())
                {
                    placeable.ResetPositions();
                }

                foreach (GameObject shadowObject in shadow)
                {
                    shadowObject.transform.localScale = Vector3.one;
                }

                idleChains.Clear();
            }
        }
    }

    /// <summary>
    /// Raises the lock hand slot event.
    /// </summary>
    /// <param name="slotNo">Slot no.</param>
    private void OnLockHandSlot(int slotNo)
    {
        // slotNo is used as a list index and the entry is cast to BlockController, so it must name
        // a block entry in the list.
        BlockController controller = (BlockController)placeableManagers[slotNo];
        controller.LockTouch();
    }

    /// <summary>
    /// Raises the unlock hand slot event.
    /// </summary>
    /// <param name="slotNo">Slot no.</param>
    private void OnUnlockHandSlot(int slotNo)
    {
        BlockController controller = (BlockController)placeableManagers[slotNo];
        controller.UnlockTouch();
    }

    /// <summary>
    /// Changes the state only when it differs; i is a slot index into shadow.
    /// </summary>
    public void ShowShadow(int i)
    {
        if (!shadow[i].activeInHierarchy)
        {
            shadow[i].SetActive(true);
        }
    }

    public void HideShadow(int i)
    {
        if (shadow[i].activeInHierarchy)
        {
            shadow[i].SetActive(false);
        }
    }

    /// <summary>
    /// Returns null when i is past the end of the list; otherwise returns the entry at i cast to
    /// BlockController.
    /// </summary>
    public BlockController GetBlockController(int i)
    {
        if (placeableManagers.Count <= i)
        {
            return null;
        }
        return (BlockController)placeableManagers[i];
    }
}
