/*
 * Runs a scripted, step-by-step board-game tutorial as a chain of command objects that all share
 * one queue. StartTutorial builds every step as a closure. It runs the step that matches the saved
 * TutorialIndex at once and enqueues the steps after it, so a player who left partway resumes at
 * the last saved checkpoint. As steps finish they raise TutorialIndex from 0 up to 7. The
 * interface properties expose the game-flow lock, pause permission, undo charging and booster
 * progress while the sequence runs. InitializeTutorial is expected to run first, because only it
 * assigns the arrow and text board the steps use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
class TutorialTestA : ITutorialTest
{
    /// <summary>
    /// Highlight targets supplied by the constructor: the two hand cells are highlighted during the
    /// block-placing steps, and fire and flag during the wind-reversal step.
    /// </summary>
    private IHightlightable leftHandCell;
    private IHightlightable rightHandCell;
    private IHightlightable fire;
    private IHightlightable flag;
    /// <summary>
    /// Starts true. The constructor clears it when the tutorial is off or already past index 0,
    /// firstCommand sets it true again, and fourteenthCommand releases it once the guided placement
    /// and wind part is over.
    /// </summary>
    private bool gameflowLocked = true;
    private bool pauseCanPressed = false;
    private Board board;
    /// <summary>
    /// The fixed hand blocks built in StartTutorial; the placing steps look up their controllers
    /// through these same instances.
    /// </summary>
    private Block preCreatedHandBlockLeft;
    private Block preCreatedHandBlockRight;
    /// <summary>
    /// Two cyan and one red piece that StartTutorial places into the preset board cells before the
    /// board is created.
    /// </summary>
    private Piece preCreatedPiece1 = new Piece(PieceColor.Cyan);
    private Piece preCreatedPiece2 = new Piece(PieceColor.Cyan);
    private Piece preCreatedPiece3 = new Piece(PieceColor.Red);
    /// <summary>
    /// Filled during the placing steps; sixthCommand reuses rightBlockController as assigned by
    /// fifthCommand.
    /// </summary>
    private BlockController leftBlockController;
    private BlockController rightBlockController;
    /// <summary>
    /// Replaced by sixthCommand with a new animator on a different path, so a later Stop acts on
    /// whichever instance was assigned last.
    /// </summary>
    private HandAnimator handanimator;
    /// <summary>
    /// East is set at board creation and blown in ninethCommand; eleventhCommand switches the
    /// TurnManager to west without changing this field.
    /// </summary>
    private Direction windDirection = Direction.E;
    /// <summary>
    /// Shared queue handed to every step command. StartTutorial fills it according to the saved
    /// index, and ClearTutorial empties it.
    /// </summary>
    Queue<Command> queueCommand = new Queue<Command>();
    /// <summary>
    /// Both are created in InitializeTutorial; the step closures and several command constructors
    /// read them.
    /// </summary>
    private InfoPanel textboard;
    private TutorialUIElement arrow;
    /// <summary>
    /// Makes StartTutorial build and start the sequence at most once per instance.
    /// </summary>
    private bool initialized = false;
    /// <summary>
    /// Set by boosterCommand's second callback and cleared by end and ClearTutorial; it feeds
    /// IsBoosterTutorialIsInProgress.
    /// </summary>
    private bool boosterTutorialIsInProgress = false;
    private bool rainbowTutorialEnabled = true;

    /// <summary>
    /// Undo is free only at index 2, the checkpoint where undoCommand and the undo-button prompt
    /// run; every other index, including resumed ones, returns true.
    /// </summary>
    bool ITutorialTest.IsUndoChargeable
    {
        get
        {
            if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 2)
            {
                return false;
            }
            return true;
        }
    }

    bool ITutorialTest.IsGameFlowLocked
    {
        get
        {
            return gameflowLocked;
        }
    }

    bool ITutorialTest.IsPauseCanBePressed
    {
        get
        {
            return pauseCanPressed;
        }
    }

    /// <summary>
    /// True from index 4, which enjoyWindinCommand sets, so the booster part and everything after
    /// it count as past the basic tutorial.
    /// </summary>
    bool ITutorialTest.IsBasicTutorialEnded
    {
        get
        {
            return GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex >= 4;
        }
    }

    /// <summary>
    /// The null check covers the case where InitializeTutorial skipped creating the rainbow command
    /// because the rainbow tutorial was disabled.
    /// </summary>
    bool ITutorialTest.IsBoosterTutorialIsInProgress
    {
        get
        {
            return boosterTutorialIsInProgress || (rainbowPieceConditionCommand != null && rainbowPieceConditionCommand.IsInProgress);
        }
    }

    /// <summary>
    /// Releases the game-flow and pause locks, stops the two conditional commands only if they are
    /// running, and drops every step not yet started. TutorialIndex and TutorialEnabled are left
    /// untouched.
    /// </summary>
    void ITutorialTest.ClearTutorial()
    {
        gameflowLocked = false;
        pauseCanPressed = true;
        boosterTutorialIsInProgress = false;
        if (boosterCommand != null && boosterCommand.InProgress)
        {
            boosterCommand.Stop();
        }
        if (rainbowPieceConditionCommand != null && rainbowPieceConditionCommand.IsInProgress)
        {
            rainbowPieceConditionCommand.Stop();
        }

        queueCommand.Clear();
    }

    /// <summary>
    /// Step commands built in StartTutorial. Their run order comes from the Enqueue calls at the
    /// end of StartTutorial, not from these names.
    /// </summary>
    QueueCommand firstCommand, secondCommand, fourthCommand, middleCommand, fifthCommand, sixthCommand,
    seventhCommand, eighthCommand, ninethCommand, eleventhCommand, fourteenthCommand, matchCommand,
    matchInfoCommand, changeCommand, boosterCommand2, boosterCommand3, end1, enjoyWindinCommand,
    enjoyWaitCommand, end;

    /// <summary>
    /// Kept as typed fields so ClearTutorial can query InProgress or IsInProgress and call Stop on
    /// them.
    /// </summary>
    BoosterConditionalCommand boosterCommand;
    RainbowPieceConditionCommand rainbowPieceConditionCommand;
    /// <summary>
    /// Stores the highlight targets. It unlocks flow and pause at once when nothing remains to
    /// guide from the start; for example, a saved index of 3 leaves gameflowLocked false and
    /// pauseCanPressed true.
    /// </summary>
    public TutorialTestA(IHightlightable leftHandCell, IHightlightable rightHandCell, IHightlightable fire, IHightlightable flag)
    {
        this.leftHandCell = leftHandCell;
        this.rightHandCell = rightHandCell;
        this.fire = fire;
        this.flag = flag;
        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialEnabled == false ||
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex > 0)
        {
            gameflowLocked = false;
            pauseCanPressed = true;
        }
    }

    /// <summary>
    /// Sends each analytics event at most once per saved profile, using a persisted bool array
    /// indexed by the enum value. The first TUTORIAL_STARTED sets its slot and sends; later calls
    /// find the slot true and do nothing. The array must be longer than the largest event value
    /// passed in.
    /// </summary>
    public void TriggerEvent(EventName ev)
    {
        int n = (int)ev;
        if (!GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialPersistance[n])
        {
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialPersistance[n] = true;
            List<EventParameter> param = new List<EventParameter>();


            // Only the booster and rainbow completion events also carry the game-over count and
            // score; every other event carries just the lifetime play duration.
            if (ev == EventName.TUTORIAL_RAINBOWSTONE_COMPLETED
                || ev == EventName.TUTORIAL_BOOSTER_COMPLETED
                )
            {
                param.Add(EventParameter.LIFETIME_PLAY_DURATION);
                param.Add(EventParameter.LIFETIME_GAMEOVER_COUNT);
                param.Add(EventParameter.SCORE);
            }
            else
            {
                param.Add(EventParameter.LIFETIME_PLAY_DURATION);
            }
            GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(ev, GenericSingletonMonoBehaviour<AnalyticsController>.Instance.GetParameters(param));
        }

    }

    /// <summary>
    /// Both branches create the hidden arrow and initialize the text board. Only with the rainbow
    /// tutorial enabled is the rainbow command built with an empty action and started. Otherwise
    /// that field stays null, and StartTutorial passes null to the commands that take it.
    /// </summary>
    void ITutorialTest.InitializeTutorial()
    {
        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RainbowTutorialEnabled)
        {
            arrow = new TutorialUIElement(GOItems.TutorialArrow);

            arrow.Enabled = false;
            textboard = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetUIItem<InfoPanel>(GOItems.TutorialBoard);
            textboard.Initialize();

            

            rainbowPieceConditionCommand = new RainbowPieceConditionCommand(() => { }, textboard);
            rainbowPieceConditionCommand.Execute();
        }

        if (!GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RainbowTutorialEnabled)
        {
            arrow = new TutorialUIElement(GOItems.TutorialArrow);

            arrow.Enabled = false;
            textboard = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetUIItem<InfoPanel>(GOItems.TutorialBoard);
            textboard.Initialize();
        }
       
    }

    /// <summary>
    /// Builds every step of the tutorial, runs the one that matches the saved checkpoint and queues
    /// the rest. Repeat calls return early.
    /// </summary>
    void ITutorialTest.StartTutorial()
    {
        if (initialized)
            return;
        initialized = true;
        
        // With the tutorial disabled, no commands are built and the queue stays empty.
        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialEnabled == false)
        {
            return;
        }

        
        // Pointing-hand graphic, hidden until the placing steps show and animate it.
        var hand = new TutorialUIElement(GOItems.TutorialHand);
        hand.Enabled = false;


        // Three board cells pre-filled before the board exists: cyan at (0,3), cyan at (1,3) and
        // red at (3,2). firstCommand hands them to BoardCreator.
        var block = new Block(null, preCreatedPiece1);
        var block2 = new Block(null, preCreatedPiece2);
        var block3 = new Block(null, preCreatedPiece3);

        var cell = new BoardCell(0, 3, block);
        var cell2 = new BoardCell(1, 3, block2);
        var cell3 = new BoardCell(3, 2, block3);
        List<BoardCell> preCreatedCellList = new List<BoardCell>() { cell, cell2, cell3 };

        // Each hand block holds one cyan and one red piece, passed in opposite order in the two
        // blocks.
        var left = new Piece(PieceColor.Cyan);
        var right = new Piece(PieceColor.Red);
        var right2 = new Piece(PieceColor.Red);
        var left2 = new Piece(PieceColor.Cyan);
        
        preCreatedHandBlockLeft = new Block(left, right);
        preCreatedHandBlockRight = new Block(right2, left2);

        // Unlike TriggerEvent, this group event is sent on every StartTutorial call that reaches
        // here.
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.TEST_TUTORIAL_GROUP_A, null);
        TriggerEvent(EventName.TUTORIAL_STARTED);

        // Assigned only inside firstCommand's action, once the board exists. They are passed by
        // value to the fifth and sixth command constructors, so those commands hold real cells
        // only if firstCommand's action has already run when they are constructed.
        BoardCell firstCell = null, secondCell = null;

        // First step: locks pause, undo and the dialog, disables score animations, builds the
        // board from the preset cells, publishes it and the east wind, and picks (2,2) and (1,4)
        // as the two target cells.
        firstCommand = new TapToContinueCommand(() =>
        {
            //SIGNALS
            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);
            SessionEventController.TriggerGameIdle(false);
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
            GenericSingletonMonoBehaviour<TurnManager>.Instance.ScoreAnimationsDisabled = true;
            GenericSingletonMonoBehaviour<UnDoController>.Instance.Locked = true;

            pauseCanPressed = false;
            gameflowLocked = true;
            board = BoardCreator.CreateBoard(preCreatedCellList);
            GenericSingletonMonoBehaviour<TurnManager>.Instance.Board = board;
            SessionEventController.TriggerBoardCreated(board);
            GenericSingletonMonoBehaviour<TurnManager>.Instance.windDirection = windDirection;
            SessionEventController.TriggerWindDirectionChanged(windDirection);

            firstCell = board.GetBoardcell(2, 2);
            secondCell = board.GetBoardcell(1, 4);

            GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
            // Overlay clicks stay off for 0.1 seconds of game-scope time; then clicks, full
            // gradient darkening and the first dialog are switched on together.
            TimerUtility.Instance.RegisterTimer(0.1f, CountdownScope.Game, (string p) =>
            {

                GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
                GenericSingletonMonoBehaviour<OverlayManager>.Instance.TextureType = DarkTextureType.Gradient;
                GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkAmount = 1f;
                GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
                GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.NativePopWithText(true, "tutorialtext1");
            });

        }, queueCommand);

        // A fresh profile may hold -1. It is normalised to 0 here so the index-0 branch below
        // enqueues the full sequence after this step.
        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == -1 ||
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 0)
        {
            firstCommand.Execute();
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex = 0;
        }



        // Shows the second dialog text and locks every booster before the hand appears.
        secondCommand = new TapToContinueCommand(() =>
        {
            //SIGNALS
            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
            GenericSingletonMonoBehaviour<TurnManager>.Instance.ScoreAnimationsDisabled = true;
            UIEventController.TriggerLockAllBoosters(true);
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.NativePopWithText(true, "tutorialtext2");



        }, queueCommand);


        // Clears the darkening and highlights and hides the dialog, leaving the board visible for
        // the hand that comes next.
        fourthCommand = new SimpleQueueCommand(() =>
        {
            //SIGNALS
            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
            GenericSingletonMonoBehaviour<TurnManager>.Instance.ScoreAnimationsDisabled = true;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.ClearAllHighlights();
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.NativePopWithText(false, "tutorialtext1");
        }, queueCommand);

        // Shared with later closures, which reassign it to a fresh list; the final end step
        // unlocks whichever list was assigned last.
        List<BlockController> controllers = new List<BlockController>();
        // Creates the hand from the two preset blocks, registers it with the TurnManager and
        // announces it. It then collects a controller per block and locks touch so neither block
        // can be dragged before the next step.
        middleCommand = new WaitToContinueQueueCommand(() =>
        {
            //SIGNALS
            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
            GenericSingletonMonoBehaviour<TurnManager>.Instance.ScoreAnimationsDisabled = true;
            var handObj = new Hand(preCreatedHandBlockLeft, preCreatedHandBlockRight);


            AudioManager.TriggerSfx("Hand_Generated");

            GenericSingletonMonoBehaviour<TurnManager>.Instance.hand = handObj;
            SessionEventController.TriggerHandCreated(handObj);
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
            foreach (var h in handObj.GetBlocks())
            {
                controllers.Add(SessionEventController.TriggerGetBlockController(h));
            }
            foreach (var c in controllers)
            {
                c.LockTouch();
            }

        }, 1, queueCommand);

        // Highlight handles are captured here so each placing step's completion callback can reset
        // what its action added.
        IHightlightable leftupper = null, leftlower = null, rightupper = null, rightlower = null;
        IHightlightable firstHighlightCell = null, leftBlock = null, rightBlock = null;
        // The hand pointer loops from (0,-1000) to (75,-160) toward the left hand block.
        handanimator = new HandAnimator(hand.transform, hand.image, new Vector2(0, -1000), new Vector2(75, -160));

        // Guides the first placement. The action unlocks both blocks, relocks the right one,
        // highlights the left block, its pieces, its hand cell and the first target cell, and
        // calls LockBoardcells with that cell. The completion callback resets those highlights,
        // unlocks the right block and stops the pointer.
        fifthCommand = new PlaceBlockToContinueCommand(() =>
        {
            //SIGNALS
            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
            GenericSingletonMonoBehaviour<TurnManager>.Instance.ScoreAnimationsDisabled = true;

            // The controllers collected by middleCommand are unlocked together; the right block is
            // then relocked below, leaving only the left block draggable.
            foreach (var c in controllers)
            {
                c.UnlockTouch();
            }
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.TextureType = DarkTextureType.Default;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkAmount = 0.7f;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;


            rightBlockController = SessionEventController.TriggerGetBlockController(preCreatedHandBlockRight);
            rightBlockController.LockTouch();

            leftBlockController = SessionEventController.TriggerGetBlockController(preCreatedHandBlockLeft);

            // SpriteHighlightItem components are added at run time; the completion callback resets
            // them.
            leftBlock = leftBlockController.gameObject.AddComponent<SpriteHighlightItem>();
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(leftHandCell);

            leftupper = leftBlockController.upperPieceManager.gameObject.AddComponent<SpriteHighlightItem>();
            leftlower = leftBlockController.lowerPieceManager.gameObject.AddComponent<SpriteHighlightItem>();
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(leftlower);
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(leftupper);
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(leftBlock);


            firstHighlightCell = GenericSingletonMonoBehaviour<BoardManager>.Instance.GetCellController(firstCell).gameObject.AddComponent<SpriteHighlightItem>(); ;
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(firstHighlightCell);

            GenericSingletonMonoBehaviour<BoardManager>.Instance.LockBoardcells(firstCell);
            //HAND HIGHLIGHT
            hand.Enabled = true;
            hand.Highlight = true;
            handanimator.StartLoop();
        },
        firstCell, queueCommand,
        () =>
        {
            leftupper.Reset();
            leftlower.Reset();
            firstHighlightCell.Reset();
            leftBlock.Reset();
            leftHandCell.Reset();


            // The right block's controller is fetched again and unlocked so the next step can use
            // it.
            rightBlockController = SessionEventController.TriggerGetBlockController(preCreatedHandBlockRight);
            rightBlockController.UnlockTouch();




            handanimator.Stop();
            hand.Enabled = false;
        });

        IHightlightable secondHighlightCell = null;
        // Guides the second placement from the right hand block to the second target cell,
        // mirroring fifthCommand.
        sixthCommand = new PlaceBlockToContinueCommand(() =>
        {
            //SIGNALS

            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
            GenericSingletonMonoBehaviour<TurnManager>.Instance.ScoreAnimationsDisabled = true;
            //HAND ANIM GO TO SECONDCELL FROM RIGHTHAND
            handanimator.Stop();
            hand.transform.anchoredPosition = new Vector2(240, -1000);
            handanimator = new HandAnimator(hand.transform, hand.image, new Vector2(240, -1000), new Vector2(-170, -625));
            handanimator.StartLoop();
            hand.Enabled = true;

            rightupper = rightBlockController.upperPieceManager.gameObject.AddComponent<SpriteHighlightItem>();
            rightlower = rightBlockController.lowerPieceManager.gameObject.AddComponent<SpriteHighlightItem>();
            rightBlock = rightBlockController.gameObject.AddComponent<SpriteHighlightItem>();



            GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(rightHandCell);
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(rightlower);
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(rightupper);
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(rightBlock);


            secondHighlightCell = GenericSingletonMonoBehaviour<BoardManager>.Instance.GetCellController(secondCell).gameObject.AddComponent<SpriteHighlightItem>(); ;
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(secondHighlightCell);

            // Clears the lock from the first placement before locking for the second cell.
            GenericSingletonMonoBehaviour<BoardManager>.Instance.UnlockBoardcells();
            GenericSingletonMonoBehaviour<BoardManager>.Instance.LockBoardcells(secondCell);
        }
        , secondCell, queueCommand, () =>
        {
            // Completion turns off overlay clicks, resets every highlight from the action, unlocks
            // the board and records the block-place milestone.
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
            rightupper.Reset();
            rightlower.Reset();
            rightBlock.Reset();
            secondHighlightCell.Reset();
            rightHandCell.Reset();
            GenericSingletonMonoBehaviour<BoardManager>.Instance.UnlockBoardcells();

            handanimator.Stop();
            hand.Enabled = false;
            //TRIGGER SIGNAL BlockPlaceCompleted

            TriggerEvent(EventName.TUTORIAL_BLOCKPLACE_COMPLETED);
        });

        // Info-panel page about the placed blocks; the command receives the text board it pops.
        seventhCommand = new TapToContinueCommand(() =>
        {
            //SIGNALS
            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
            GenericSingletonMonoBehaviour<TurnManager>.Instance.ScoreAnimationsDisabled = true;

            textboard.SafePopWithParameters(true, "tutorialheader3", "tutorialtext3", new Vector2(0, -250), new List<InfoPanelType>() { InfoPanelType.Step1Img_Hand });
        }, queueCommand, textboard);

        // Info-panel page about wind, with a wind animation and image.
        eighthCommand = new TapToContinueCommand(() =>
        {
            //SIGNALS
            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
            GenericSingletonMonoBehaviour<TurnManager>.Instance.ScoreAnimationsDisabled = true;

            textboard.SafePopWithParameters(true, "tutorialheader4", "tutorialtext4", new Vector2(0, -250), new List<InfoPanelType>() { InfoPanelType.Step3Anim_Wind, InfoPanelType.Step3Img_Wind });

        }, queueCommand, textboard);

        // Hides the panel and highlights and blows the stored east wind across the board, with its
        // sound delayed by 0.5 seconds. Board cells are unlocked so the wind can move the blocks.
        ninethCommand = new EndOfRunCommand(() =>
        {
            //SIGNALS
            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
            GenericSingletonMonoBehaviour<TurnManager>.Instance.ScoreAnimationsDisabled = true;

            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
            textboard.SafePopWithParameters(false, string.Empty, string.Empty, new Vector2());//POP OFF
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.ClearAllHighlights();
            AudioManager.TriggerSfxDelayed("Wind_Blow", 0.5f);
            //AIRFLOW MOVEMENT
            SessionEventController.TriggerWindBlow(windDirection);
            UIEventController.TriggerLockAllBoosters(true);
            GenericSingletonMonoBehaviour<BoardManager>.Instance.UnlockBoardcells();
        }, queueCommand);


        // Switches the wind to west in the TurnManager and broadcasts it, then darkens the screen
        // around the highlighted fire and flag and points the arrow at (0,445).
        eleventhCommand = new TapToContinueCommand(() =>
        {
            //SIGNALS
            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
            GenericSingletonMonoBehaviour<TurnManager>.Instance.ScoreAnimationsDisabled = true;
            GenericSingletonMonoBehaviour<TurnManager>.Instance.windDirection = Direction.W;
            SessionEventController.TriggerWindDirectionChanged(Direction.W);


            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(fire);
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(flag);
            //POPUP!!!
            textboard.SafePopWithParameters(true, "tutorialheader5", "tutorialtext5", new Vector2(0, -400), null, true);

            arrow.Enabled = true;
            arrow.transform.anchoredPosition = new Vector2(0, 445);

        }, queueCommand, textboard);

        // Ends the guided part: hides the arrow, panel and highlights, advances the turn and
        // releases the game-flow lock. It saves checkpoint 1 so a restart resumes at matchCommand.
        fourteenthCommand = new SimpleQueueCommand(() =>
        {
            arrow.Enabled = false;
            TriggerEvent(EventName.TUTORIAL_WIND_COMPLETED);
            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);
            textboard.SafePopWithParameters(false, string.Empty, string.Empty, new Vector2());//POP OFF
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.ClearAllHighlights();
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
            SessionEventController.TriggerProgressTurn();

            gameflowLocked = false;
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex = 1;
        }, queueCommand);

        // Waits for a match. The action unlocks undo and keeps pause blocked. The second callback
        // rebuilds the controller list from the current hand, locks those blocks and records the
        // match milestone.
        matchCommand = new MatchConditionalCommand(() =>
        {
            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);
            GenericSingletonMonoBehaviour<UnDoController>.Instance.Locked = false;
            pauseCanPressed = false;



        }, queueCommand, queueCommand, () =>
        {


            controllers = new List<BlockController>();

            List<Block> blocks = GenericSingletonMonoBehaviour<TurnManager>.Instance.hand.GetBlocks();
            foreach (var h in blocks)
            {
                controllers.Add(SessionEventController.TriggerGetBlockController(h));
            }
            foreach (var c in controllers)
            {
                c.LockTouch();
            }



            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);
            TriggerEvent(EventName.TUTORIAL_MATCH_COMPLETED);

        });

        // Resuming at checkpoint 1 starts directly at the match step.
        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 1)
        {
            matchCommand.Execute();
        }


        // Explains matches on a darkened screen with a match animation and image.
        matchInfoCommand = new TapToContinueCommand(() =>
        {
            //SIGNALS
            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);
            GenericSingletonMonoBehaviour<UnDoController>.Instance.Locked = false;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkAmount = 0.7f;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
            textboard.SafePopWithParameters(true, "tutorialheader7", "tutorialtext7", new Vector2(0, -250), new List<InfoPanelType>() { InfoPanelType.Step5Anim_Match, InfoPanelType.Step5Img_Match });

        }, queueCommand, textboard);

        // Closes the panel, unlocks every block in the current hand, turns score animations back
        // on and saves checkpoint 2.
        changeCommand = new SimpleQueueCommand(() =>
        {
            //SIGNALS
            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);

            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
            GenericSingletonMonoBehaviour<UnDoController>.Instance.Locked = false;
            textboard.SafePopWithParameters(false, string.Empty, string.Empty, new Vector2());//POP OFF
            controllers = new List<BlockController>();

            List<Block> blocks = GenericSingletonMonoBehaviour<TurnManager>.Instance.hand.GetBlocks();
            foreach (var h in blocks)
            {
                controllers.Add(SessionEventController.TriggerGetBlockController(h));
            }

            foreach (var c in controllers)
            {
                c.UnlockTouch();
            }

            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex = 2;
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
            GenericSingletonMonoBehaviour<TurnManager>.Instance.ScoreAnimationsDisabled = false;
            TriggerEvent(EventName.TUTORIAL_WIND_COMPLETED);
        }, queueCommand);


        // Held in a local variable, so ClearTutorial cannot stop it directly; only clearing the
        // queue drops it.
        UndoConditionalCommand undoCommand = new UndoConditionalCommand(() =>
        {
            //SIGNALS
            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);
            GenericSingletonMonoBehaviour<UnDoController>.Instance.Locked = false;
        }, queueCommand);
        // At checkpoint 2 the undo step runs directly; IsUndoChargeable is false for this index.
        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 2)
        {
            undoCommand.Execute();
        }


        IHightlightable upperHighlightable = null, lowerHighlightable = null;
        // Points at the undo button. It darkens the screen, highlights the button and both pieces
        // of the saved last placed cell, and locks every block controller so undo is the only
        // action. The arrow is flipped 180 degrees about z and sits at (-123,-640) when
        // LastPlacedIndex is 0, otherwise at (123,-640).
        UnDoButtonPressedCommand unDoButtonPressedCommand = new UnDoButtonPressedCommand(() =>
        {
            //SIGNALS

            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
            UIEventController.TriggerBoosterActivated(false);
            UIEventController.TriggerPauseButtonLocked(true);
            UIEventController.TriggerCanPauseGame(false);
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkAmount = 0.7f;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
            GenericSingletonMonoBehaviour<UnDoController>.Instance.HighlightButton = true;
            arrow.Enabled = true;
            arrow.transform.anchoredPosition = (GenericSingletonMonoBehaviour<PlaceableManager>.Instance.LastPlacedIndex == 0) ? new Vector2(-123, -640) : new Vector2(123, -640);

            // Taken from saved data, so the highlighted pieces are those in the cell recorded as
            // placed last.
            var cell = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LastPlacedCell;
            var upperPieceController = SessionEventController.TriggerGetPieceController(cell.UpperPiece);
            var lowerPieceController = SessionEventController.TriggerGetPieceController(cell.LowerPiece);


            lowerHighlightable = lowerPieceController.gameObject.AddComponent<SpriteHighlightItem>(); ;
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(lowerHighlightable);

            upperHighlightable = upperPieceController.gameObject.AddComponent<SpriteHighlightItem>(); ;
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(upperHighlightable);

            List<BlockController> blockControllers = SessionEventController.TriggerGetBlockControllers();
            foreach (BlockController blockController in blockControllers)
            {
                blockController.LockTouch();
            }

            arrow.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
            arrow.Highlight = true;
            textboard.SafePopWithParameters(true, "tutorialheader8", "tutorialtext8", new Vector2(0, 800), null, true);

        }, queueCommand, () =>
        {
            arrow.Highlight = false;
            arrow.Enabled = false;
            textboard.SafePopWithParameters(false, string.Empty, string.Empty, new Vector2());
            GenericSingletonMonoBehaviour<UnDoController>.Instance.HighlightButton = false;
            upperHighlightable.Reset();
            lowerHighlightable.Reset();
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex = 3;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
            List<BlockController> blockControllers = SessionEventController.TriggerGetBlockControllers();
            foreach (BlockController blockController in blockControllers)
            {
                blockController.UnlockTouch();
            }

            TriggerEvent(EventName.TUTORIAL_UNDO_COMPLETED);
            TriggerEvent(EventName.TUTORIAL_COMPLETED);
        });

        // Receives the rainbow command, which is null when InitializeTutorial found the rainbow
        // tutorial disabled.
        enjoyWaitCommand = new EndOfRunCommand(() =>
        {
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
        }, queueCommand, null, rainbowPieceConditionCommand);

        // Resuming at checkpoint 3 starts directly at the waiting step.
        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 3)
        {
            enjoyWaitCommand.Execute();
        }

        // Saves checkpoint 4 as soon as it runs, then shows a darkened panel; its completion
        // callback removes the overlay and unlocks the dialog.
        enjoyWindinCommand = new TapToContinueCommand(() =>
        {
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex = 4;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
            textboard.SafePopWithParameters(true, "tutorialheader12", "tutorialtext12", new Vector2(0, -30), null);
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
        }, queueCommand, textboard, () =>
        {
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
            textboard.SafePopWithParameters(false, string.Empty, string.Empty, new Vector2());
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = false;
        });


        // The action restores pause and booster use for normal play. The second callback locks the
        // hand blocks and all boosters and marks the booster tutorial as in progress.
        boosterCommand = new BoosterConditionalCommand(
        () =>
        {
            //SIGNALS
            SessionEventController.TriggerGameIdle(true);
            UIEventController.TriggerBoosterActivated(true);
            UIEventController.TriggerPauseButtonLocked(false);
            UIEventController.TriggerCanPauseGame(true);
            pauseCanPressed = true;
        }, queueCommand, rainbowPieceConditionCommand,
        () =>
        {


            controllers = new List<BlockController>();

            List<Block> blocks = GenericSingletonMonoBehaviour<TurnManager>.Instance.hand.GetBlocks();
            foreach (var h in blocks)
            {
                controllers.Add(SessionEventController.TriggerGetBlockController(h));
            }
            foreach (var c in controllers)
            {
                c.LockTouch();
            }
            UIEventController.TriggerLockAllBoosters(true);
            boosterTutorialIsInProgress = true;
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
        });

        // Resuming at checkpoint 4 starts directly at the booster step, and only the later booster
        // steps are queued.
        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 4)
        {
            boosterCommand.Execute();

        }
        // Locks the current hand blocks, unlocks only the booster returned by GetUnlockedBooster,
        // and highlights it with an explanation panel.
        boosterCommand2 = new TapBoosterToContinueCommand(() =>
        {

            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkAmount = 0.7f;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;

            controllers = new List<BlockController>();

            List<Block> blocks = GenericSingletonMonoBehaviour<TurnManager>.Instance.hand.GetBlocks();
            foreach (var h in blocks)
            {
                controllers.Add(SessionEventController.TriggerGetBlockController(h));
            }
            foreach (var c in controllers)
            {
                c.LockTouch();
            }

            Booster booster = UIEventController.GetUnlockedBooster();
            UIEventController.TriggerLockBooster(booster, false);

            textboard.SafePopWithParameters(true, "tutorialheader9", "tutorialtext9", new Vector2(0, -90));
            UIEventController.TriggerBoosterHighlight(true, booster);
        }, queueCommand);

        // The action saves checkpoint 5, unlocks every booster and clears the panel, highlights
        // and arrow. The second callback locks the current hand blocks.
        boosterCommand3 = new EndOfWindDirectionCommand(() =>
        {

            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex = 5;
            UIEventController.TriggerLockAllBoosters(false);
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
            textboard.SafePopWithParameters(false, string.Empty, string.Empty, new Vector2());
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.ClearAllHighlights();
            arrow.Enabled = false;

        }, queueCommand, rainbowPieceConditionCommand, () =>
        {

            controllers = new List<BlockController>();

            List<Block> blocks = GenericSingletonMonoBehaviour<TurnManager>.Instance.hand.GetBlocks();
            foreach (var h in blocks)
            {
                controllers.Add(SessionEventController.TriggerGetBlockController(h));
            }
            foreach (var c in controllers)
            {
                c.LockTouch();
            }


        });

        // Final explanation panel about boosters; its completion callback saves checkpoint 6.
        end1 = new TapToContinueCommand(() =>
        {
            UIEventController.TriggerLockAllBoosters(false);
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
            textboard.SafePopWithParameters(true, "tutorialheader11", "tutorialtext11", new Vector2(0, -180), new List<InfoPanelType>() { InfoPanelType.Step7Img_Boosters });
        }, queueCommand, textboard, () =>
        {
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex = 6;
        });

        // Resuming at checkpoint 5 runs this panel directly, leaving only end queued.
        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 5)
        {
            end1.Execute();
        }

        // Finishes for good: it disables the tutorial flag, saves index 7, unlocks the controllers
        // in the shared list, clears the booster flag and records booster completion.
        end = new SimpleQueueCommand(() =>
        {
            textboard.SafePopWithParameters(false, string.Empty, string.Empty, new Vector2());
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.ClearAllHighlights();
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialEnabled = false;
            pauseCanPressed = true;

            // After resuming at checkpoint 5 or 6 this is still the empty list created above, so
            // no blocks are unlocked here.
            foreach (var c in controllers)
            {
                c.UnlockTouch();
            }
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex = 7;
            TriggerEvent(EventName.TUTORIAL_BOOSTER_COMPLETED);
            boosterTutorialIsInProgress = false;
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = false;
        }, queueCommand);

        // Each branch queues the steps after the one run directly above. Index 0 gets everything
        // after firstCommand; for index 2, undoCommand already ran, so the queue starts at the
        // undo-button step. An index of 7 or higher matches no branch and leaves the queue empty.
        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 0)
        {
            queueCommand.Enqueue(secondCommand);
            queueCommand.Enqueue(fourthCommand);
            queueCommand.Enqueue(middleCommand);
            queueCommand.Enqueue(fifthCommand);
            queueCommand.Enqueue(sixthCommand);
            queueCommand.Enqueue(seventhCommand);
            queueCommand.Enqueue(eighthCommand);
            queueCommand.Enqueue(ninethCommand);
            queueCommand.Enqueue(eleventhCommand);
            queueCommand.Enqueue(fourteenthCommand);
            queueCommand.Enqueue(matchCommand);
            queueCommand.Enqueue(matchInfoCommand);
            queueCommand.Enqueue(changeCommand);
            queueCommand.Enqueue(undoCommand);
            queueCommand.Enqueue(unDoButtonPressedCommand);
            queueCommand.Enqueue(enjoyWaitCommand);
            queueCommand.Enqueue(enjoyWindinCommand);
            queueCommand.Enqueue(boosterCommand);
            queueCommand.Enqueue(boosterCommand2);
            queueCommand.Enqueue(boosterCommand3);
            queueCommand.Enqueue(end1);
            queueCommand.Enqueue(end);




        }
        else if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 1)
        {

            queueCommand.Enqueue(matchInfoCommand);
            queueCommand.Enqueue(changeCommand);
            queueCommand.Enqueue(undoCommand);
            queueCommand.Enqueue(unDoButtonPressedCommand);
            queueCommand.Enqueue(enjoyWaitCommand);
            queueCommand.Enqueue(enjoyWindinCommand);
            queueCommand.Enqueue(boosterCommand);
            queueCommand.Enqueue(boosterCommand2);
            queueCommand.Enqueue(boosterCommand3);
            queueCommand.Enqueue(end1);
            queueCommand.Enqueue(end);


        }
        else if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 2)
        {

            queueCommand.Enqueue(unDoButtonPressedCommand);
            queueCommand.Enqueue(enjoyWaitCommand);
            queueCommand.Enqueue(enjoyWindinCommand);
            queueCommand.Enqueue(boosterCommand);
            queueCommand.Enqueue(boosterCommand2);
            queueCommand.Enqueue(boosterCommand3);
            queueCommand.Enqueue(end1);
            queueCommand.Enqueue(end);

        }
        else if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 3)
        {
            queueCommand.Enqueue(enjoyWindinCommand);
            queueCommand.Enqueue(boosterCommand);
            queueCommand.Enqueue(boosterCommand2);
            queueCommand.Enqueue(boosterCommand3);
            queueCommand.Enqueue(end1);
            queueCommand.Enqueue(end);

        }
        else if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 4)
        {
            queueCommand.Enqueue(boosterCommand2);
            queueCommand.Enqueue(boosterCommand3);
            queueCommand.Enqueue(end1);
            queueCommand.Enqueue(end);
        }
        else if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 5)
        {
            // end1 already ran for checkpoint 5, so only end is left.
            queueCommand.Enqueue(end);
        }
        else if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 6)
        {

            // At checkpoint 6 no step is run directly; end is only placed in the queue.
            queueCommand.Enqueue(end);
        }

    }
}
