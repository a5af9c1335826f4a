/*
 * Runs the scripted group-B tutorial by building a chain of tutorial commands that all share one
 * Queue<Command>. Most steps follow the same pattern: a setup delegate that locks the UI and
 * highlights targets, a condition such as a tap, a block placement or a wind change, and sometimes
 * a completion delegate. The saved TutorialIndex picks the resume point: -1 or 0 runs the full
 * sequence, 1 resumes at the booster section, 2 only shows the closing panel. Other values queue
 * nothing. InitializeTutorial has to run before StartTutorial, because several commands receive
 * textboard and rainbowPieceConditionCommand as constructor arguments at build time. The
 * gameflowLocked, pauseCanPressed and boosterTutorialIsInProgress flags are read through the
 * ITutorialTest properties, and ClearTutorial resets them together with the queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class TutorialTestB : ITutorialTest
{
  /// <summary>
  /// Starts locked so gameplay waits for the tutorial. The constructor unlocks it when the tutorial
  /// is off or already past index 0. The first raccoon message and both wind-change steps lock it
  /// again, and endOfTutorialWindChange and ClearTutorial release it.
  /// </summary>
  private bool gameflowLocked = true;

  /// <summary>
  /// Highlight targets injected by the constructor: the two hand slots are highlighted during
  /// placement steps and reset afterwards, and fire is highlighted in the fire explanation step.
  /// </summary>
  private IHightlightable leftHandCell;
  private IHightlightable rightHandCell;
  private IHightlightable fire;

  /// <summary>
  /// Current scripted wind. It starts at E, firstEndOfRun sets it to W and selectRainDirection sets
  /// it back to E. The timer delegates read this field when they fire, so each wind blow uses the
  /// value current at that moment, not at build time.
  /// </summary>
  private Direction windDirection = Direction.E;

  /// <summary>
  /// Reported through IsPauseCanBePressed. It is false during the guided part and set true again by
  /// the constructor, boosterCommand, end and ClearTutorial.
  /// </summary>
  private bool pauseCanPressed = false;

  /// <summary>
  /// Built inside the first raccoon message and handed to TurnManager, so it stays null until that
  /// command has executed.
  /// </summary>
  private Board board;

  /// <summary>
  /// The single queue passed to every command built in StartTutorial. ClearTutorial empties it,
  /// which drops every pending step at once.
  /// </summary>
  private Queue<Command> queueCommand = new Queue<Command>();

  /// <summary>
  /// Set by boosterCommand's second delegate and cleared by end and ClearTutorial. It feeds
  /// IsBoosterTutorialIsInProgress together with the rainbow command's own state.
  /// </summary>
  private bool boosterTutorialIsInProgress = false;

  /// <summary>
  /// The first hand's blocks are kept as fields because the first two placement steps look up their
  /// BlockControllers again long after the hand was created.
  /// </summary>
  private Block preCreatedHandBlockLeft1;
  private Block preCreatedHandBlockRight1;

  private bool rainbowTutorialEnabled = true;
  /// <summary>
  /// Reassigned by every placement step. The right-side controller fetched in a left-block step is
  /// the one the following right-block step highlights.
  /// </summary>
  private BlockController leftBlockController;
  private BlockController rightBlockController;
  /// <summary>
  /// Replaced at each placement step with new start and end points. Each step calls Stop on the
  /// previous animator before building the next one, so only one loop runs.
  /// </summary>
  private HandAnimator handanimator;


  /// <summary>
  /// References to the commands that belong to the main sequence. ClearTutorial needs
  /// boosterCommand to stop it while in progress; the rest of the steps are only locals of
  /// StartTutorial.
  /// </summary>
  private QueueCommand raccoonMessage1;
  private QueueCommand raccoonMessage2;
  private QueueCommand beforeFirstHandGeneration;
  private QueueCommand firstHandGeneration;
  private QueueCommand firstPlaceBlockCommand;
  private QueueCommand secondPlaceBlockCommand;
  private QueueCommand firstPanelMessage;
  private QueueCommand secondPanelMessage;
  private QueueCommand firstEndOfRun;
  private QueueCommand thirdPanelMessage;
  private QueueCommand secondHandGeneration;
  private QueueCommand matchCommand;
  private QueueCommand matchInfoCommand;
  private QueueCommand changeCommand;
  private BoosterConditionalCommand boosterCommand;
  private QueueCommand boosterCommand2;
  private QueueCommand boosterCommand3;
  private QueueCommand end1;
  private QueueCommand enjoyWindinCommand;
  private QueueCommand enjoyWaitCommand;
  private QueueCommand end;
  private RainbowPieceConditionCommand rainbowPieceConditionCommand;

  /// <summary>
  /// Info panel fetched from TutorialHolder in InitializeTutorial and shared by every panel step.
  /// Commands built with it receive whatever value it has when StartTutorial runs.
  /// </summary>
  InfoPanel textboard;

  /// <summary>
  /// Pointer graphic created hidden in InitializeTutorial. It is shown only by the fire explanation
  /// step and hidden again by the next hand generation and by boosterCommand3.
  /// </summary>
  TutorialUIElement arrow;

  /// <summary>
  /// The tent and flag arguments are accepted but not stored. Only the two hand cells and fire are
  /// kept.
  /// </summary>
  public TutorialTestB(IHightlightable leftHandCell, IHightlightable rightHandCell, IHightlightable tent, IHightlightable fire, IHightlightable flag)
  {
    this.leftHandCell = leftHandCell;
    this.rightHandCell = rightHandCell;
    this.fire = fire;

    // When the tutorial is disabled or the saved index is above 0, gameplay and pause start
    // unlocked. For example, index 1 (basic part done, booster part pending) already unlocks both
    // here.
    if (!GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialEnabled || GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex > 0)
    {
      gameflowLocked = false;
      pauseCanPressed = true;
    }
  }

  /// <summary>
  /// Sends each analytics event at most once across sessions. The event's enum value indexes the
  /// persisted TutorialPersistance array, and the flag is set before sending. A second call with
  /// the same event, even after a restart, finds the flag true and does nothing.
  /// </summary>
  public void TriggerEvent(EventName ev)
  {
    int index = (int)ev;
    if (!GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialPersistance[index])
    {
      GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialPersistance[index] = true;

      var parameterList = new List<EventParameter>();
      // The two completion events for the rainbow stone and the booster carry play duration,
      // game-over count and score. Every other tutorial event only carries lifetime play duration.
      if (ev == EventName.TUTORIAL_RAINBOWSTONE_COMPLETED || ev == EventName.TUTORIAL_BOOSTER_COMPLETED)
      {
        parameterList.Add(EventParameter.LIFETIME_PLAY_DURATION);
        parameterList.Add(EventParameter.LIFETIME_GAMEOVER_COUNT);
        parameterList.Add(EventParameter.SCORE);
      }
      else
      {
        parameterList.Add(EventParameter.LIFETIME_PLAY_DURATION);
      }
      GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(
        ev,
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.GetParameters(parameterList)
      );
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
  /// Always true in this tutorial variant, whatever the current step.
  /// </summary>
  bool ITutorialTest.IsUndoChargeable
  {
    get
    {
      return true;
    }
  }

  /// <summary>
  /// True once the basic part is finished. endOfTutorialWindChange sets index 1, and later steps
  /// raise it to 2, 3 or 6, all of which count as ended.
  /// </summary>
  bool ITutorialTest.IsBasicTutorialEnded
  {
    get
    {
      return GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex >= 1;
    }
  }


  bool ITutorialTest.IsBoosterTutorialIsInProgress
  {
    get
    {
      // && binds tighter than ||, so this reads as boosterTutorialIsInProgress OR (the rainbow
      // command exists AND is in progress). The null check matters because the rainbow command is
      // only created when the rainbow tutorial is enabled.
      return boosterTutorialIsInProgress || (rainbowPieceConditionCommand != null) && rainbowPieceConditionCommand.IsInProgress;
    }
  }

  /// <summary>
  /// Ends the tutorial at any point. It unlocks flow and pause, stops the booster and rainbow
  /// commands only if they are running, and empties the queue so no further step starts. It does
  /// not touch the saved TutorialIndex.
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
  /// The two conditions are complementary, so exactly one branch runs. Both create the hidden arrow
  /// and initialize the textboard; only the rainbow-enabled branch also creates the rainbow
  /// condition command with an empty callback and starts it right away.
  /// </summary>
  void ITutorialTest.InitializeTutorial()
  {
    if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RainbowTutorialEnabled)
    {
      arrow = new TutorialUIElement(GOItems.TutorialArrow);
      arrow.Enabled = false;
      textboard = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetUIItem<InfoPanel>(GOItems.TutorialBoard);
      textboard.Initialize();
      rainbowPieceConditionCommand = new RainbowPieceConditionCommand(delegate { }, textboard);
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
  /// Guards StartTutorial to a single run per instance. The flag is set before the TutorialEnabled
  /// check, so a disabled tutorial also makes every later call return immediately.
  /// </summary>
  private bool initialized = false;
  void ITutorialTest.StartTutorial()
  {


    if (initialized)
    {
      return;
    }

    initialized = true;

    if (!GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialEnabled)
    {
      return;
    }


    // Pointer hand used by the placement steps. It stays hidden until a placement step enables it
    // and starts an animator on it.
    TutorialUIElement hand = new TutorialUIElement(GOItems.TutorialHand);
    hand.Enabled = false;


    // Hand 1 is two mixed blocks: the left block is cyan over red and the right block is red over
    // cyan.
    Piece createdHandBlock1Upper = new Piece(PieceColor.Cyan);
    Piece createdHandBlock1Lower = new Piece(PieceColor.Red);

    Piece createdHandBlock2Upper = new Piece(PieceColor.Red);
    Piece createdHandBlock2Lower = new Piece(PieceColor.Cyan);


    preCreatedHandBlockLeft1 = new Block(createdHandBlock1Upper, createdHandBlock1Lower);
    preCreatedHandBlockRight1 = new Block(createdHandBlock2Upper, createdHandBlock2Lower);


    // Hand 2 is one all-cyan and one all-red block. Hand 3 is again mixed, with red over cyan on
    // the left and cyan over red on the right.
    Block preCreatedHandBlockLeft2 = new Block(new Piece(PieceColor.Cyan), new Piece(PieceColor.Cyan));
    Block preCreatedHandBlockRight2 = new Block(new Piece(PieceColor.Red), new Piece(PieceColor.Red));

    Block preCreatedHandBlockLeft3 = new Block(new Piece(PieceColor.Red), new Piece(PieceColor.Cyan));
    Block preCreatedHandBlockRight3 = new Block(new Piece(PieceColor.Cyan), new Piece(PieceColor.Red));

    TriggerEvent(EventName.TUTORIAL_NEW_STARTED);

    // Unlike the once-only TriggerEvent path, this group event is sent on every StartTutorial that
    // gets past the enabled check.
    GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.TEST_TUTORIAL_GROUP_B, null);

    // Target cells are assigned only inside the first raccoon message, after the board exists.
    // Later delegates capture these variables, so they read the filled values when they run. They
    // stay null when resuming at index 1 or 2, but the steps that use them are not queued then.
    BoardCell firstCell = null;
    BoardCell secondCell = null;
    BoardCell thirdCell = null;
    BoardCell fourthCell = null;
    BoardCell fifthCell = null;
    BoardCell sixthCell = null;

    // Fetched and initialized in the first raccoon message and reused by every placement step to
    // mark the target cell.
    CellHighlighter cellHighlighter = null;


    // First step. It locks pause, raccoon dialog, undo and game flow, creates the tutorial board
    // from an empty cell list, registers it with TurnManager, and announces the starting wind
    // direction. It then picks the six scripted target cells.
    raccoonMessage1 = new ClickNextToContinueCommand(delegate
    {

      GenericSingletonMonoBehaviour<OverlayManager>.Instance.NextButtonText = "next";

      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);
      SessionEventController.TriggerGameIdle(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
      GenericSingletonMonoBehaviour<UnDoController>.Instance.Locked = true;
      pauseCanPressed = false;
      gameflowLocked = true;

      board = BoardCreator.CreateBoard(new List<BoardCell>());

      GenericSingletonMonoBehaviour<TurnManager>.Instance.Board = board;
      SessionEventController.TriggerBoardCreated(board);

      GenericSingletonMonoBehaviour<TurnManager>.Instance.windDirection = windDirection;
      SessionEventController.TriggerWindDirectionChanged(windDirection);

      // Targets come in pairs per hand: first/second for hand 1, third/fourth for hand 2,
      // fifth/sixth for hand 3. Each pair is left block, then right block.
      firstCell = board.GetBoardcell(1, 1);
      secondCell = board.GetBoardcell(2, 3);
      thirdCell = board.GetBoardcell(3, 2);
      fourthCell = board.GetBoardcell(3, 4);
      fifthCell = board.GetBoardcell(0, 1);
      sixthCell = board.GetBoardcell(2, 1);

      cellHighlighter = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetComponent<CellHighlighter>("CellHighlighter");
      cellHighlighter.Initialize();

      // Clicks stay off for 0.1 game-time seconds. Then the timer enables them, switches to a full
      // gradient darkening and pops the first raccoon text.
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
      TimerUtility.Instance.RegisterTimer(0.1f, CountdownScope.Game, delegate (string p)
      {
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.TextureType = DarkTextureType.Gradient;
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkAmount = 1;
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
        GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.NativePopWithText(true, "tutorialtext1");
      });


    }, queueCommand);

    // Only a fresh start (-1) or a restart during the basic part (0) shows the first message
    // directly. The index is then normalized to 0, so -1 also falls into the index-0 branch at the
    // end and gets the rest of the sequence queued.
    if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == -1 || GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 0)
    {
      raccoonMessage1.Execute();
      GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex = 0;
    }

    // Second raccoon message. It also locks all boosters, which stay locked until the booster
    // section unlocks them.
    raccoonMessage2 = new ClickNextToContinueCommand(delegate ()
    {
      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
      UIEventController.TriggerLockAllBoosters(true);
      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.NativePopWithText(true, "tutorialtext2");
    }, queueCommand);

    // Clears the intro: removes darkening and highlights and closes the raccoon popup that
    // tutorialtext1 opened.
    beforeFirstHandGeneration = new SimpleQueueCommand(delegate
    {

      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;

      GenericSingletonMonoBehaviour<HighlightManager>.Instance.ClearAllHighlights();
      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.NativePopWithText(false, "tutorialtext1");



    }, queueCommand);

    // Captured by the hand and placement delegates. Hand generation appends controllers and locks
    // them, and placement steps unlock every entry. The list is not cleared between hands, and the
    // booster steps replace it with a fresh list built from TurnManager's current hand.
    List<BlockController> controllers = new List<BlockController>();


    // Puts the fixed first hand into TurnManager and announces it. Both blocks are then
    // touch-locked so nothing can be dragged before the first placement step highlights a target.
    firstHandGeneration = new WaitToContinueQueueCommand(delegate
    {

      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;

      Hand startingHand = new Hand(new Placeable[] { preCreatedHandBlockLeft1, preCreatedHandBlockRight1 });
      AudioManager.TriggerSfx("Hand_Generated");
      GenericSingletonMonoBehaviour<TurnManager>.Instance.hand = startingHand;
      SessionEventController.TriggerHandCreated(startingHand);
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;

      foreach (Block block in startingHand.GetBlocks())
      {
        controllers.Add(SessionEventController.TriggerGetBlockController(block));
      }

      foreach (BlockController controller in controllers)
      {
        controller.LockTouch();
      }

    }, 1, queueCommand);


    // Highlight components added during a placement step and reset in its completion delegate.
    // Each later step overwrites them with new components.
    IHightlightable leftupper = null;
    IHightlightable leftlower = null;
    IHightlightable rightupper = null;
    IHightlightable rightlower = null;

    IHightlightable firstHighlightCell = null;
    IHightlightable leftBlock = null;
    IHightlightable rightBlock = null;


    // Built from the hand element's transform and image. The pointer loops from (0,-1000) to
    // (-200,-44), toward the left hand slot; later steps stop it and build new animators with
    // their own points.
    handanimator = new HandAnimator(hand.transform, hand.image,
                                                            new Vector2(0, -1000), new Vector2(-200, -44));

    // First guided placement, completed by placing onto firstCell. It unlocks all hand blocks,
    // then re-locks the right block, so only the left block can be dragged. It highlights the left
    // slot, the block and both its pieces, marks the target cell and starts the pointer.
    firstPlaceBlockCommand = new PlaceBlockToContinueCommand(delegate
    {
      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
      foreach (BlockController cb in controllers)
      {
        cb.UnlockTouch();
      }
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.TextureType = DarkTextureType.Default;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkAmount = 0.7f;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;


      rightBlockController = SessionEventController.TriggerGetBlockController(preCreatedHandBlockRight1);
      rightBlockController.LockTouch();

      leftBlockController = SessionEventController.TriggerGetBlockController(preCreatedHandBlockLeft1);
      leftBlock = leftBlockController.gameObject.AddComponent<SpriteHighlightItem>();
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(leftHandCell);
      leftupper = leftBlockController.upperPieceManager.gameObject.AddComponent<SpriteHighlightItem>();
      leftlower = leftBlockController.lowerPieceManager.gameObject.AddComponent<SpriteHighlightItem>();

      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(leftlower);
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(leftupper);
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(leftBlock);

      // A new SpriteHighlightItem is added to the target cell's GameObject. The cell highlighter
      // is moved onto it and drawn one sorting order above it. For example, a cell Index of 5
      // gives order 6.
      firstHighlightCell = GenericSingletonMonoBehaviour<BoardManager>.Instance.GetCellController(firstCell).gameObject.AddComponent<SpriteHighlightItem>();

      cellHighlighter.Enable = true;
      cellHighlighter.position = ((SpriteHighlightItem)firstHighlightCell).transform.position;
      cellHighlighter.SortingOrder = firstHighlightCell.Index + 1;

      // Passes only the target cell to LockBoardcells. The following right-block step calls
      // UnlockBoardcells before passing its own cell.
      GenericSingletonMonoBehaviour<BoardManager>.Instance.LockBoardcells(firstCell);

      hand.Enabled = true;
      hand.Highlight = true;


      handanimator.StartLoop();

    }, firstCell, queueCommand, delegate
    {
      leftupper.Reset();
      leftlower.Reset();
      leftBlock.Reset();
      leftHandCell.Reset();
      rightBlockController = SessionEventController.TriggerGetBlockController(preCreatedHandBlockRight1);
      rightBlockController.UnlockTouch();

      handanimator.Stop();
      hand.Enabled = false;

      cellHighlighter.Enable = false;

      TriggerEvent(EventName.TUTORIAL_NEW_PLACEDBLOCK_1);


    });


    IHightlightable secondHighlightCell = null;

    // Second guided placement onto secondCell with the right block. The pointer is moved to start
    // at (240,-1000) before the new animator is built, so it does not flash at its old position.
    secondPlaceBlockCommand = new PlaceBlockToContinueCommand(delegate
    {
      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
      handanimator.Stop();


      hand.transform.anchoredPosition = new Vector2(240, -1000);
      handanimator = new HandAnimator(hand.transform, hand.image,
                                                              new Vector2(240, -1000), new Vector2(86, -425));
      handanimator.StartLoop();
      hand.Enabled = true;


      rightupper = rightBlockController.upperPieceManager.gameObject.AddComponent<SpriteHighlightItem>();
      rightlower = rightBlockController.lowerPieceManager.gameObject.AddComponent<SpriteHighlightItem>();
      rightBlock = rightBlockController.gameObject.gameObject.AddComponent<SpriteHighlightItem>();
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(rightHandCell);
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(rightlower);
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(rightupper);
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(rightBlock);


      secondHighlightCell = GenericSingletonMonoBehaviour<BoardManager>.Instance.GetCellController(secondCell).gameObject.AddComponent<SpriteHighlightItem>();
      GenericSingletonMonoBehaviour<BoardManager>.Instance.UnlockBoardcells();
      GenericSingletonMonoBehaviour<BoardManager>.Instance.LockBoardcells(secondCell);

      cellHighlighter.Enable = true;
      cellHighlighter.position = ((SpriteHighlightItem)secondHighlightCell).transform.position;
      cellHighlighter.SortingOrder = secondHighlightCell.Index + 1;

    }, secondCell, queueCommand, delegate
    {
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
      rightupper.Reset();
      rightlower.Reset();
      rightBlock.Reset();
      rightHandCell.Reset();
      GenericSingletonMonoBehaviour<BoardManager>.Instance.UnlockBoardcells();


      handanimator.Stop();
      hand.Enabled = false;

      TriggerEvent(EventName.TUTORIAL_NEW_PLACEDBLOCK_2);


      TimerUtility.Instance.RegisterTimer(1, CountdownScope.Game, delegate (string val)
      {
        SessionEventController.TriggerWindBlow(windDirection);
        AudioManager.TriggerSfxDelayed("Wind_Blow", 0.5f);
      });



      cellHighlighter.Enable = false;

    });


    // Waits for the end of the turn. Its first delegate does nothing; the second locks
    // TurnManager's wind animation, which only endOfTutorialWindChange releases again.
    EndOfTurnCommand endOfTurn1 = new EndOfTurnCommand(()=>{

    }, delegate ()
    {
      GenericSingletonMonoBehaviour<TurnManager>.Instance.WindAnimationLocked = true;
    }, queueCommand, true, 0.5f);


    // First explanation panel, anchored at y -250 with the hand image. It restores the "next"
    // button label and turns on darkening.
    firstPanelMessage = new ClickNextToContinueCommand(delegate
    {
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.NextButtonText = "next";
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;

      textboard.SafePopWithParameters(true, "tutorialheader3", "tutorialtext3", new Vector2(0f, -250f), new List<InfoPanelType>() { InfoPanelType.Step1Img_Hand }, true);
    }, queueCommand, textboard);

    // Second panel with the wind animation and wind image, placed a bit higher at y -168.
    secondPanelMessage = new ClickNextToContinueCommand(delegate
    {
      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
      textboard.SafePopWithParameters(true, "tutorialheader4", "tutorialtext4", new Vector2(0f, -168f), new List<InfoPanelType>() { InfoPanelType.Step3Anim_Wind,InfoPanelType.Step3Img_Wind }, true);

    }, queueCommand, textboard);

    // Closes the panels, clears highlights, unlocks cells and turns the wind to W. TurnManager
    // gets W immediately, while the direction-change event fires 0.5 game-time seconds later to
    // line up with the delayed wind sound.
    firstEndOfRun = new EndOfRunCommand(delegate
    {
      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
      textboard.SafePopWithParameters(false, string.Empty, string.Empty, new Vector2());
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.ClearAllHighlights();

      UIEventController.TriggerLockAllBoosters(true);
      GenericSingletonMonoBehaviour<BoardManager>.Instance.UnlockBoardcells();

      AudioManager.TriggerSfxDelayed("Wind_Blow", 0.5f);

      windDirection = Direction.W;
      GenericSingletonMonoBehaviour<TurnManager>.Instance.windDirection = windDirection;
      TimerUtility.Instance.RegisterTimer(0.5f, CountdownScope.Game, delegate (string val)
      {
        SessionEventController.TriggerWindDirectionChanged(windDirection);

      });

    }, queueCommand);

    // Waits for the wind change to finish, then locks game flow again for the following panels.
    EndOfWindDirectionChangeCommand endOfWindchangeCommand1 = new EndOfWindDirectionChangeCommand(
      delegate ()
      {
        gameflowLocked = true;
      },
      delegate ()
      {

      }, queueCommand, true, 0.5f);




    // Panel explaining the new wind behaviour, placed at y -240 with the wind animation.
    thirdPanelMessage = new ClickNextToContinueCommand(delegate
    {
      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
      textboard.SafePopWithParameters(true, "tutorialheader14", "tutorialtext14", new Vector2(0f, -240f), new List<InfoPanelType>() { InfoPanelType.BStep10Anim_Wind }, true);
    }, queueCommand, textboard);

    // Highlights the fire object and shows the arrow at (0,445) with a text panel low at y -400.
    QueueCommand tutorialEndOfFire = new ClickNextToContinueCommand(delegate
    {
      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(fire);
      textboard.SafePopWithParameters(true, "tutorialheader5", "tutorialtext5", new Vector2(0f, -400), null, true);
      arrow.Enabled = true;
      arrow.transform.anchoredPosition = new Vector2(0, 445);
    }, queueCommand, textboard);

    // Hides the arrow and panel, clears highlights and deals the fixed second hand. As with the
    // first hand, both blocks are touch-locked until the next placement step.
    secondHandGeneration = new WaitToContinueQueueCommand(delegate
    {

      arrow.Enabled = false;

      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      textboard.SafePopWithParameters(false, string.Empty, string.Empty, new Vector2());
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.ClearAllHighlights();
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;

      Hand startingHand = new Hand(new Placeable[] { preCreatedHandBlockLeft2, preCreatedHandBlockRight2 });
      AudioManager.TriggerSfx("Hand_Generated");
      GenericSingletonMonoBehaviour<TurnManager>.Instance.hand = startingHand;
      SessionEventController.TriggerHandCreated(startingHand);
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;

      foreach (Block block in startingHand.GetBlocks())
      {
        controllers.Add(SessionEventController.TriggerGetBlockController(block));
      }

      foreach (BlockController controller in controllers)
      {
        controller.LockTouch();
      }

    }, 0.5f, queueCommand);


    // Left-block placement for hand 2 onto thirdCell. It repeats the first placement pattern with
    // the pointer aimed at (345,-230) and sends the third placement event on completion.
    QueueCommand newTutorialBoostershint1 = new PlaceBlockToContinueCommand(delegate
    {

      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
      foreach (BlockController cb in controllers)
      {
        cb.UnlockTouch();
      }
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.TextureType = DarkTextureType.Default;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkAmount = 0.7f;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;


      rightBlockController = SessionEventController.TriggerGetBlockController(preCreatedHandBlockRight2);
      rightBlockController.LockTouch();

      leftBlockController = SessionEventController.TriggerGetBlockController(preCreatedHandBlockLeft2);
      leftBlock = leftBlockController.gameObject.AddComponent<SpriteHighlightItem>();
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(leftHandCell);
      leftupper = leftBlockController.upperPieceManager.gameObject.AddComponent<SpriteHighlightItem>();
      leftlower = leftBlockController.lowerPieceManager.gameObject.AddComponent<SpriteHighlightItem>();

      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(leftlower);
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(leftupper);
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(leftBlock);

      firstHighlightCell = GenericSingletonMonoBehaviour<BoardManager>.Instance.GetCellController(thirdCell).gameObject.AddComponent<SpriteHighlightItem>();

      GenericSingletonMonoBehaviour<BoardManager>.Instance.LockBoardcells(thirdCell);

      handanimator.Stop();

      hand.Enabled = true;
      hand.transform.anchoredPosition = new Vector2(0, -1000);
      handanimator = new HandAnimator(hand.transform, hand.image,
                                                               new Vector2(0, -1000), new Vector2(345, -230));
      handanimator.StartLoop();


      cellHighlighter.Enable = true;
      cellHighlighter.position = ((SpriteHighlightItem)firstHighlightCell).transform.position;
      cellHighlighter.SortingOrder = firstHighlightCell.Index + 1;

    }, thirdCell, queueCommand, delegate
    {
      leftupper.Reset();
      leftlower.Reset();
      leftBlock.Reset();
      leftHandCell.Reset();
      rightBlockController = SessionEventController.TriggerGetBlockController(preCreatedHandBlockRight2);
      rightBlockController.UnlockTouch();

      handanimator.Stop();
      hand.Enabled = false;

      cellHighlighter.Enable = false;

      TriggerEvent(EventName.TUTORIAL_NEW_PLACEDBLOCK_3);


    });


    // Right-block placement onto fourthCell. On completion the wind blows in the current direction
    // 0.5 game-time seconds later.
    QueueCommand newTutorialBoostershint3 = new PlaceBlockToContinueCommand(delegate
    {

      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
      handanimator.Stop();


      hand.transform.anchoredPosition = new Vector2(240, -1000);
      handanimator = new HandAnimator(hand.transform, hand.image,
                                                              new Vector2(240, -1000), new Vector2(350, -680));
      handanimator.StartLoop();
      hand.Enabled = true;


      rightupper = rightBlockController.upperPieceManager.gameObject.AddComponent<SpriteHighlightItem>();
      rightlower = rightBlockController.lowerPieceManager.gameObject.AddComponent<SpriteHighlightItem>();
      rightBlock = rightBlockController.gameObject.AddComponent<SpriteHighlightItem>();

      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(rightHandCell);
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(rightlower);
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(rightupper);
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(rightBlock);

      secondHighlightCell = GenericSingletonMonoBehaviour<BoardManager>.Instance.GetCellController(fourthCell).gameObject.AddComponent<SpriteHighlightItem>();
      GenericSingletonMonoBehaviour<BoardManager>.Instance.UnlockBoardcells();
      GenericSingletonMonoBehaviour<BoardManager>.Instance.LockBoardcells(fourthCell);

      cellHighlighter.Enable = true;
      cellHighlighter.position = ((SpriteHighlightItem)secondHighlightCell).transform.position;
      cellHighlighter.SortingOrder = secondHighlightCell.Index + 1;

    }, fourthCell, queueCommand, delegate
    {
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
      rightupper.Reset();
      rightlower.Reset();
      rightBlock.Reset();
      rightHandCell.Reset();
      GenericSingletonMonoBehaviour<BoardManager>.Instance.UnlockBoardcells();

      handanimator.Stop();

      hand.Enabled = false;


      TriggerEvent(EventName.TUTORIAL_NEW_PLACEDBLOCK_4);

      TimerUtility.Instance.RegisterTimer(0.5f, CountdownScope.Game, delegate (string val)
      {
        SessionEventController.TriggerWindBlow(windDirection);

        AudioManager.TriggerSfxDelayed("Wind_Blow", 0.5f);

      });



      cellHighlighter.Enable = false;

    });


    // Waits for the second turn to end. Both delegates are empty.
    EndOfTurnCommand endOfTurn2 = new EndOfTurnCommand(delegate ()
    {
    }, delegate ()
    {
    }, queueCommand, true, 0.5f);

    // Match explanation panel. Its closing delegate hides the panel and darkening before the wind
    // is reset.
    QueueCommand newTutorialBoostershint4 = new ClickNextToContinueCommand(delegate
    {
      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
      textboard.SafePopWithParameters(true, "tutorialheader7", "tutorialtext7", new Vector2(0f, -250f), new List<InfoPanelType>() { InfoPanelType.BStep17Anim_Match }, true);
    }, queueCommand, textboard, delegate
    {
      textboard.SafePopWithParameters(false, string.Empty, string.Empty, new Vector2());
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;

    });



    // Resets the wind to E in TurnManager and in the field, locks game flow again and announces E
    // right away with no delay.
    QueueCommand selectRainDirection = new SimpleQueueCommand(
         delegate
         {
           GenericSingletonMonoBehaviour<TurnManager>.Instance.windDirection = Direction.E;
           windDirection = Direction.E;
           gameflowLocked = true;
           SessionEventController.TriggerWindDirectionChanged(Direction.E);
         },
         queueCommand);

    // Waits for the E wind change to finish. Both delegates are empty.
    EndOfWindDirectionChangeCommand endOfWindchangeCommand2 = new EndOfWindDirectionChangeCommand(delegate ()
    {

    }, delegate ()
    {

    }, queueCommand, true, 0.5f);


    // Clears panel, arrow and highlights, then deals the fixed third hand with both blocks
    // touch-locked.
    WaitToContinueQueueCommand thirdHandGeneration = new WaitToContinueQueueCommand(delegate
    {

      arrow.Enabled = false;

      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      textboard.SafePopWithParameters(false, string.Empty, string.Empty, new Vector2());
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.ClearAllHighlights();
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;

      Hand startingHand = new Hand(new Placeable[] { preCreatedHandBlockLeft3, preCreatedHandBlockRight3 });
      AudioManager.TriggerSfx("Hand_Generated");
      GenericSingletonMonoBehaviour<TurnManager>.Instance.hand = startingHand;
      SessionEventController.TriggerHandCreated(startingHand);
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;

      foreach (Block block in startingHand.GetBlocks())
      {
        controllers.Add(SessionEventController.TriggerGetBlockController(block));
      }

      foreach (BlockController controller in controllers)
      {
        controller.LockTouch();
      }

    }, 0.5f, queueCommand);


    // Left-block placement for hand 3 onto fifthCell, with the pointer aimed at (-400,20), sending
    // the fifth placement event.
    QueueCommand newTutorialBoostershint6 = new PlaceBlockToContinueCommand(delegate
    {

      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
      foreach (BlockController cb in controllers)
      {
        cb.UnlockTouch();
      }
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.TextureType = DarkTextureType.Default;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkAmount = 0.7f;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;


      rightBlockController = SessionEventController.TriggerGetBlockController(preCreatedHandBlockRight3);
      rightBlockController.LockTouch();

      leftBlockController = SessionEventController.TriggerGetBlockController(preCreatedHandBlockLeft3);
      leftBlock = leftBlockController.gameObject.AddComponent<SpriteHighlightItem>();
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(leftHandCell);
      leftupper = leftBlockController.upperPieceManager.gameObject.AddComponent<SpriteHighlightItem>();
      leftlower = leftBlockController.lowerPieceManager.gameObject.AddComponent<SpriteHighlightItem>();

      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(leftlower);
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(leftupper);
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(leftBlock);

      firstHighlightCell = GenericSingletonMonoBehaviour<BoardManager>.Instance.GetCellController(fifthCell).gameObject.AddComponent<SpriteHighlightItem>();

      GenericSingletonMonoBehaviour<BoardManager>.Instance.LockBoardcells(fifthCell);

      handanimator.Stop();


      hand.transform.anchoredPosition = new Vector2(0, -1000);

      handanimator = new HandAnimator(hand.transform, hand.image,
                                                               new Vector2(0, -1000), new Vector2(-400, 20));
      handanimator.StartLoop();

      hand.Enabled = true;


      cellHighlighter.Enable = true;
      cellHighlighter.position = ((SpriteHighlightItem)firstHighlightCell).transform.position;
      cellHighlighter.SortingOrder = firstHighlightCell.Index + 1;





    }, fifthCell, queueCommand, delegate
    {
      leftupper.Reset();
      leftlower.Reset();
      leftBlock.Reset();
      leftHandCell.Reset();
      rightBlockController = SessionEventController.TriggerGetBlockController(preCreatedHandBlockRight3);
      rightBlockController.UnlockTouch();

      handanimator.Stop();
      hand.Enabled = false;

      cellHighlighter.Enable = false;

      TriggerEvent(EventName.TUTORIAL_NEW_PLACEDBLOCK_5);


    });


    // Right-block placement onto sixthCell, with the pointer aimed at (80,-15). On completion it
    // sends the sixth event and schedules the wind blow after 0.5 game-time seconds.
    QueueCommand newTutorialBoostershint61 = new PlaceBlockToContinueCommand(delegate
    {

      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
      handanimator.Stop();


      hand.transform.anchoredPosition = new Vector2(240, -1000);
      handanimator = new HandAnimator(hand.transform, hand.image,
                                                              new Vector2(240, -1000), new Vector2(80, -15));
      handanimator.StartLoop();
      hand.Enabled = true;


      rightupper = rightBlockController.upperPieceManager.gameObject.AddComponent<SpriteHighlightItem>();
      rightlower = rightBlockController.lowerPieceManager.gameObject.AddComponent<SpriteHighlightItem>();
      rightBlock = rightBlockController.gameObject.AddComponent<SpriteHighlightItem>();

      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(rightHandCell);
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(rightlower);
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(rightupper);
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(rightBlock);

      secondHighlightCell = GenericSingletonMonoBehaviour<BoardManager>.Instance.GetCellController(sixthCell).gameObject.AddComponent<SpriteHighlightItem>();
      GenericSingletonMonoBehaviour<BoardManager>.Instance.UnlockBoardcells();
      GenericSingletonMonoBehaviour<BoardManager>.Instance.LockBoardcells(sixthCell);

      cellHighlighter.Enable = true;
      cellHighlighter.position = ((SpriteHighlightItem)secondHighlightCell).transform.position;
      cellHighlighter.SortingOrder = secondHighlightCell.Index + 1;

    }, sixthCell, queueCommand, delegate
    {
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
      rightupper.Reset();
      rightlower.Reset();
      rightBlock.Reset();
      rightHandCell.Reset();
      GenericSingletonMonoBehaviour<BoardManager>.Instance.UnlockBoardcells();


      handanimator.Stop();
      hand.Enabled = false;

      TriggerEvent(EventName.TUTORIAL_NEW_PLACEDBLOCK_6);


      TimerUtility.Instance.RegisterTimer(0.5f, CountdownScope.Game, delegate (string val)
      {
        SessionEventController.TriggerWindBlow(windDirection);

        AudioManager.TriggerSfxDelayed("Wind_Blow", 0.5f);

      });



      cellHighlighter.Enable = false;

    });


    // Waits for the third turn to end. Both delegates are empty.
    EndOfTurnCommand endOfTurn3 = new EndOfTurnCommand(delegate ()
    {


    }, delegate ()
    {


    }, queueCommand, true, 0.5f);


    // L-shaped match panel. Its closing delegate hides panel and darkening.
    ClickNextToContinueCommand newTutorialBoostershint71 = new ClickNextToContinueCommand(delegate
    {

      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);


      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
      textboard.SafePopWithParameters(true, "tutorialheader15", "tutorialtext15", new Vector2(0f, -250f), new List<InfoPanelType>() { InfoPanelType.BStep23Anim_LMatch }, true);
    }, queueCommand, textboard, delegate
    {
      textboard.SafePopWithParameters(false, string.Empty, string.Empty, new Vector2());
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
    });

    // Closing message of the basic part. It switches the next button to "ok" after 0.3 game-time
    // seconds, unlocks the raccoon dialog and shows the happy raccoon sprite. Its closing delegate
    // also unlocks undo.
    QueueCommand newTutorialBoostershint7 = new ClickNextToContinueCommand(delegate
    {
      TimerUtility.Instance.RegisterTimer(0.3f, CountdownScope.Game, delegate (string p)
      {
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.NextButtonText = "ok";

      });

      UIEventController.TriggerBoosterActivated(false);
      UIEventController.TriggerPauseButtonLocked(true);
      UIEventController.TriggerCanPauseGame(false);

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = false;

      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
      textboard.RaccoonSprite = GenericSingletonMonoBehaviour<SpriteHandler>.Instance.characterWithHappiness;
      textboard.SafePopWithParameters(true, "tutorialheader16", "tutorialtext16", new Vector2(0f, -400f));


    }, queueCommand, textboard, delegate
    {
      textboard.SafePopWithParameters(false, string.Empty, string.Empty, new Vector2());
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
      GenericSingletonMonoBehaviour<UnDoController>.Instance.Locked = false;

    });



    // Hands control back to normal play. It releases the wind animation lock and game flow, and
    // re-announces TurnManager's current wind. It saves index 1, so a restart from here skips
    // straight to the booster section, and sends the basic completion event.
    QueueCommand endOfTutorialWindChange = new SimpleQueueCommand(delegate
    {
      GenericSingletonMonoBehaviour<TurnManager>.Instance.WindAnimationLocked = false;
      gameflowLocked = false;
      SessionEventController.TriggerWindDirectionChanged(GenericSingletonMonoBehaviour<TurnManager>.Instance.windDirection);
      GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex = 1;
      TriggerEvent(EventName.TUTORIAL_NEW_COMPLETED);

    }, queueCommand);



    // Booster gate. It receives rainbowPieceConditionCommand as built, which is null when the
    // rainbow tutorial is disabled. The first delegate re-enables idle, boosters and pause. The
    // second collects the current hand's controllers into a new list, locks them and all boosters,
    // and marks the booster tutorial as running.
    boosterCommand = new BoosterConditionalCommand(delegate
    {
      SessionEventController.TriggerGameIdle(true);
      UIEventController.TriggerBoosterActivated(true);
      UIEventController.TriggerPauseButtonLocked(false);
      UIEventController.TriggerCanPauseGame(true);

      pauseCanPressed = true;
    }, queueCommand, rainbowPieceConditionCommand, delegate
    {
      controllers = new List<BlockController>();
      List<Block> blocks2 = GenericSingletonMonoBehaviour<TurnManager>.Instance.hand.GetBlocks();
      foreach (Block block in blocks2)
      {
        controllers.Add(SessionEventController.TriggerGetBlockController(block));
      }

      foreach (BlockController controller in controllers)
      {
        controller.LockTouch();
      }
      UIEventController.TriggerLockAllBoosters(true);
      boosterTutorialIsInProgress = true;
      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = true;
    });
    // When resuming at index 1 this gate is started directly, and the index-1 branch below queues
    // only the steps after it. At index 0 it is queued instead, right after
    // endOfTutorialWindChange.
    if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 1)
    {
      boosterCommand.Execute();
    }


    // Re-locks the current hand blocks, then unlocks and highlights only the booster returned by
    // GetUnlockedBooster, with an explanation panel near y -90.
    boosterCommand2 = new TapBoosterToContinueCommand(delegate
    {
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkAmount = 0.7f;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
      controllers = new List<BlockController>();
      List<Block> blocks2 = GenericSingletonMonoBehaviour<TurnManager>.Instance.hand.GetBlocks();
      foreach (Block block in blocks2)
      {
        controllers.Add(SessionEventController.TriggerGetBlockController(block));
      }

      foreach (BlockController controller in controllers)
      {
        controller.LockTouch();
      }
      Booster unlockedBooster = UIEventController.GetUnlockedBooster();
      UIEventController.TriggerLockBooster(unlockedBooster, false);
      textboard.SafePopWithParameters(true, "tutorialheader9", "tutorialtext9", new Vector2(0f, -90f));
      UIEventController.TriggerBoosterHighlight(true, unlockedBooster);
    }, queueCommand);



    // The first delegate saves index 2, unlocks all boosters and clears panel, highlights and
    // arrow. The second re-locks the current hand's blocks into a fresh controller list.
    boosterCommand3 = new EndOfWindDirectionCommand(delegate
    {
      GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex = 2;
      UIEventController.TriggerLockAllBoosters(false);
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
      textboard.SafePopWithParameters(false, string.Empty, string.Empty, new Vector2());
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.ClearAllHighlights();
      arrow.Enabled = false;
    }, queueCommand, rainbowPieceConditionCommand, delegate
    {
      controllers = new List<BlockController>();
      List<Block> blocks2 = GenericSingletonMonoBehaviour<TurnManager>.Instance.hand.GetBlocks();
      foreach (Block block in blocks2)
      {
        controllers.Add(SessionEventController.TriggerGetBlockController(block));
      }

      foreach (BlockController controller in controllers)
      {
        controller.LockTouch();
      }
    });


    // Panel describing the boosters. It unlocks them and the raccoon dialog, and its closing
    // delegate saves index 6.
    end1 = new TapToContinueCommand(delegate
    {
      UIEventController.TriggerLockAllBoosters(false);
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
      textboard.SafePopWithParameters(true, "tutorialheader11", "tutorialtext11", new Vector2(0f, -180f), new List<InfoPanelType>() { InfoPanelType.Step7Img_Boosters });

      GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Locked = false;

    }, queueCommand, textboard, delegate
    {
      GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex = 6;
    }
    );

    // Resuming at index 2 shows this panel directly, and only end is queued below.
    if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 2)
    {
      end1.Execute();
    }

    // Final step. It closes the panel and darkening and disables the tutorial, so later
    // StartTutorial calls return early. It unlocks every controller in the current list, saves
    // index 3 and sends the booster completion event.
    end = new SimpleQueueCommand(delegate
    {
      textboard.SafePopWithParameters(false, string.Empty, string.Empty, new Vector2());
      GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
      GenericSingletonMonoBehaviour<HighlightManager>.Instance.ClearAllHighlights();
      GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialEnabled = false;

      pauseCanPressed = true;
      foreach (BlockController controller in controllers)
      {
        controller.UnlockTouch();
      }

      GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex = 3;
      TriggerEvent(EventName.TUTORIAL_BOOSTER_COMPLETED);
      boosterTutorialIsInProgress = false;
    }, queueCommand);

    //Advance or start from the beginning
    if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 0)
    {
      // The first raccoon message already ran above, so the queue starts at the second message.
      // The 31 steps then run in the order listed through end.
      queueCommand.Enqueue(raccoonMessage2);
      queueCommand.Enqueue(beforeFirstHandGeneration);
      queueCommand.Enqueue(firstHandGeneration);
      queueCommand.Enqueue(firstPlaceBlockCommand);
      queueCommand.Enqueue(secondPlaceBlockCommand);
      queueCommand.Enqueue(endOfTurn1);
      queueCommand.Enqueue(firstPanelMessage);
      queueCommand.Enqueue(secondPanelMessage);
      queueCommand.Enqueue(firstEndOfRun);
      queueCommand.Enqueue(endOfWindchangeCommand1);
      queueCommand.Enqueue(thirdPanelMessage);
      queueCommand.Enqueue(tutorialEndOfFire);
      queueCommand.Enqueue(secondHandGeneration);
      queueCommand.Enqueue(newTutorialBoostershint1);
      queueCommand.Enqueue(newTutorialBoostershint3);
      queueCommand.Enqueue(endOfTurn2);
      queueCommand.Enqueue(newTutorialBoostershint4);
      queueCommand.Enqueue(selectRainDirection);
      queueCommand.Enqueue(endOfWindchangeCommand2);
      queueCommand.Enqueue(thirdHandGeneration);
      queueCommand.Enqueue(newTutorialBoostershint6);
      queueCommand.Enqueue(newTutorialBoostershint61);
      queueCommand.Enqueue(endOfTurn3);
      queueCommand.Enqueue(newTutorialBoostershint71);
      queueCommand.Enqueue(newTutorialBoostershint7);
      queueCommand.Enqueue(endOfTutorialWindChange);
      queueCommand.Enqueue(boosterCommand);
      queueCommand.Enqueue(boosterCommand2);
      queueCommand.Enqueue(boosterCommand3);
      queueCommand.Enqueue(end1);
      queueCommand.Enqueue(end);

    }
    else if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 1)
    {
      // boosterCommand was already started directly for index 1, so the queue continues with the
      // booster tap step.
      queueCommand.Enqueue(boosterCommand2);
      queueCommand.Enqueue(boosterCommand3);
      queueCommand.Enqueue(end1);
      queueCommand.Enqueue(end);
    }
    else if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == 2)
    {
      // end1 was already executed for index 2. Any other index, such as 3 or 6, leaves the queue
      // empty.
      queueCommand.Enqueue(end);
    }
  }

  /// <summary>
  /// The interface entry point forwards to the class's own once-only TriggerEvent.
  /// </summary>
  void ITutorialTest.TriggerEvent(EventName ev)
  {
    TriggerEvent(ev);
  }
}
