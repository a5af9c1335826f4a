/*
 * Drives the turn loop of a block-placement board game by reacting to session and UI events rather
 * than being called directly. A placement removes a block from the hand, and an emptied hand
 * starts a wind blow. The wind's board effect moves upper pieces and calls MatchPieces, which
 * clears matches in staggered sweeps, scores them, can turn large matches into multicolor pieces
 * and re-runs itself for cascades. When a sweep settles, SetWindDirection picks a new direction,
 * and completion of that change calls ProgressTurn, which refills the hand and can end the game
 * through CheckGameOver. Board, hand, score and wind direction are mirrored into the shared
 * saved-data singleton so a game can resume, and a ScorePoints of -1 marks that no game is saved.
 */
using Prime31.ZestKit;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Turn manager manages the flow of the game. It is notified when the player inputs blocks, and triggers appropriate events:
/// triggers wind blow animations; calculates scores; checks if there are any empty cell; spawns blocks on the hand & triggers GameOver when needed.
/// </summary>
public class TurnManager : GenericSingletonMonoBehaviour<TurnManager>
{
    /// <summary>
    /// Running score of the current game; changed by matches and OnScoreAdded and written to saved
    /// data by PersistGameState.
    /// </summary>
    int score = 0;
    /// <summary>
    /// Copy of the saved high score taken at game start, used here only to refresh the high score
    /// display.
    /// </summary>
    int highscore = 0;
    /// <summary>
    /// Null until OnStartNewGame creates or loads a board; LoadBoard keeps an existing instance
    /// instead of replacing it.
    /// </summary>
    public Board Board { get; set; }
    /// <summary>
    /// Raised by SetWindDirection after each new direction is chosen, before the change is
    /// announced.
    /// </summary>
    public event System.Action OnTurnEnded;
    public Hand hand { get; set; }
    /// <summary>
    /// While true, cascades whose matches contain a multicolor cell pause in RainbowWaitRoutine
    /// until it is cleared.
    /// </summary>
    public bool WaitForRainbowPiece { get; set; }
    public Direction windDirection { get; set; }
    /// <summary>
    /// When true, SetWindDirection still changes the direction but raises no direction-changed
    /// event.
    /// </summary>
    public bool WindAnimationLocked { get; set; }

    /// <summary>
    /// Its length sets how long WindEffect waits before matching the pieces moved by wind.
    /// </summary>
    [SerializeField]
    private AnimationClip dropAnim;
    /// <summary>
    /// Cells filled since the last wind effect, by block placement or the multicolor booster;
    /// WindEffect passes a copy to the match step and then clears this list.
    /// </summary>
    List<BoardCell> lastPlacedCells;
    /// <summary>
    /// Only ShapeMatchScoreStrategy is assigned, in Awake.
    /// </summary>
    ScoreCalculatingStrategy scoreStrategy;
    /// <summary>
    /// Fetched in Start; MatchPieces, SetWindDirection and ScoreAnimationsDisabled dereference it,
    /// so they need Start to have run.
    /// </summary>
    ScoreFeedbackPanel scoreFeedbackPanel;

    private void Awake()
    {
        // Runs the singleton base setup before the rest of the initialisation.
        base.Awake();
        // Caps the frame rate at 30 when BatterySaveModeOn is true in saved data, otherwise at 60.
        Application.targetFrameRate = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BatterySaveModeOn ? 30 : 60;
        Input.multiTouchEnabled = false;
        lastPlacedCells = new List<BoardCell>();
        scoreStrategy = new ShapeMatchScoreStrategy();
        // Sets ZestKit's global babysitter flag off for all tweens started afterwards.
        ZestKit.enableBabysitter = false;
    }

    /// <summary>
    /// Each subscription here has a matching removal in OnDisable; keep the two lists in step, or a
    /// re-enabled instance receives events twice or a disabled one keeps receiving them.
    /// </summary>
    private void OnEnable()
    {
        SessionEventController.OnBlockPlacedOnCell += OnBlockPlacedOnCell;
        SessionEventController.OnBombPlacedOnCell += OnBombPlacedOnCell;
        SessionEventController.OnWindBlowed += OnWindBlowed;
        SessionEventController.OnPieceAnimDropped += OnPieceAnimDropped;
        SessionEventController.OnBlowWind += OnBlowWind;
        SessionEventController.OnRandomWindAction += OnRandomWindAction;
        SessionEventController.OnBigBombAction += OnBigBombAction;
        SessionEventController.OnStillWindAction += OnStillWindAction;
        SessionEventController.OnFlipAction += OnFlipAction;
        SessionEventController.OnHammerAction += OnHammerAction;
        SessionEventController.OnWindDirectionSelected += OnWindDirectionSelected;
        SessionEventController.OnMulticolorPiecePlaced += OnMulticolorPiecePlaced;
        SessionEventController.OnBoosterAction += OnBoosterAction;
        UIEventController.OnStartNewGame += OnStartNewGame;
        UIEventController.OnRestartGame += RestartLevel;
        UIEventController.OnClearGame += ClearLevel;
        UIEventController.OnGameOverAppeared += OnGameOverAppeared;
        SessionEventController.OnProgressTurn += ProgressTurn;
        SessionEventController.OnWindDirectionChangeCompleted += OnWindDirectionChangeCompleted;
    }

    /// <summary>
    /// Read-only view of the running score.
    /// </summary>
    public int CurrentScore { get { return score; } }

    private void OnDisable()
    {
        SessionEventController.OnBlockPlacedOnCell -= OnBlockPlacedOnCell;
        SessionEventController.OnBombPlacedOnCell -= OnBombPlacedOnCell;
        SessionEventController.OnWindBlowed -= OnWindBlowed; SessionEventController.OnPieceAnimDropped -= OnPieceAnimDropped;
        SessionEventController.OnBlowWind -= OnBlowWind;
        SessionEventController.OnRandomWindAction -= OnRandomWindAction;
        SessionEventController.OnBigBombAction -= OnBigBombAction;
        SessionEventController.OnStillWindAction -= OnStillWindAction;
        SessionEventController.OnFlipAction -= OnFlipAction;
        SessionEventController.OnHammerAction -= OnHammerAction;
        SessionEventController.OnWindDirectionSelected -= OnWindDirectionSelected;
        SessionEventController.OnMulticolorPiecePlaced -= OnMulticolorPiecePlaced;
        SessionEventController.OnBoosterAction -= OnBoosterAction;
        UIEventController.OnStartNewGame -= OnStartNewGame;
        UIEventController.OnRestartGame -= RestartLevel;
        UIEventController.OnClearGame -= ClearLevel;
        UIEventController.OnGameOverAppeared -= OnGameOverAppeared;
        SessionEventController.OnProgressTurn -= ProgressTurn;
        SessionEventController.OnWindDirectionChangeCompleted -= OnWindDirectionChangeCompleted;
    }

    private void Start()
    {
        // The panel is looked up by name through TutorialHolder and initialised once.
        scoreFeedbackPanel = TutorialHolder.Instance.GetUIItem<ScoreFeedbackPanel>("ScoreFeedbackPanel");
        scoreFeedbackPanel.Initialize();
    }

    /// <summary>
    /// Sets up the new game.
    /// Loads or creates a new board, and loads or creates a hand.
    /// Key concern: prevent overwriting/deletion of an existing game.
    /// </summary>
    void OnStartNewGame()
    {
        // Section points are set even when the tutorial locks game flow.
        BoosterParameters.SetSectionPoints();
        
        // With game flow locked, board, hand and wind setup are skipped and only score and high
        // score are refreshed.
        if (!TutorialManager.Instance.GameFlowLocked)
        {
            // A game counts as new when the saved board is missing or HasEmpty is false, and the
            // saved hand is missing or empty; a saved board with HasEmpty false and a non-empty
            // saved hand therefore gives false and the board is loaded.
            bool gameIsNew =
                (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoardState == null || !GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoardState.HasEmpty)
                && (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HandState == null || GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HandState.IsEmpty);

            if (gameIsNew)
            {
                // A fresh board is built even when a saved board exists; that saved board is only
                // used below to close out the finished game.
                CreateBoard();
                // A saved board with HasEmpty false marks a game that ended, so its score is
                // folded into the high score before the saved state is cleared.
                if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoardState != null && !GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoardState.HasEmpty)
                {
                    //Current game is over, update highscore and clear the saved game
                    if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HighScore < GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScorePoints)
                    {
                        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HighScore = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScorePoints;
                    }
                    // Sets ScorePoints to -1 among other resets, so the score block below starts
                    // from 0.
                    DeletePersistedGameState();
                }
            }
            else
            {
                // LoadBoard leaves Board as is when it is already set, so a running board is not
                // replaced.
                LoadBoard();
            }

            // A new game gets a fresh hand even when a saved hand exists.
            if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HandState == null || GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HandState.IsEmpty || gameIsNew)
            {
                CreateHand();
            }
            else
            {
                LoadHand();
            }

            // Direction.Empty means no saved direction, so a new one is drawn; otherwise the saved
            // one is restored and announced.
            if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.WindDirection == Direction.Empty)
            {
                SetWindDirection();
            }
            else
            {
                this.windDirection = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.WindDirection;
                SessionEventController.TriggerWindDirectionChanged(windDirection);
            }
        }

        // -1 is the value DeletePersistedGameState stores for no saved game, mapped here to a
        // score of 0.
        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScorePoints == -1)
        {
            score = 0;
        }
        else
        {
            score = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScorePoints;
        }
        UIEventController.TriggerScoreUpdated(score);
        ScoreAnimatorController.Instance.SetScore(score);
        highscore = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HighScore;
        UIEventController.TriggerHighscoreUpdated(highscore);
        // Boosters start unlocked for the new or resumed game.
        LockBoosters(false);
    }

    /// <summary>
    /// Restarts the level. Delete state and start a new game.
    /// </summary>
    public void RestartLevel()
    {
        // ClearLevel deletes saved board and hand first, so OnStartNewGame finds nothing saved
        // and, unless game flow is locked, builds a new game.
        ClearLevel();
        OnStartNewGame();
    }

    /// <summary>
    /// Clears state and destroys visuals for board, hand, and score,
    /// </summary>
    void ClearLevel()
    {
        // Board itself is not reset here; the next CreateBoard replaces it.
        SessionEventController.TriggerBoardClean(this.Board);
        RemoveHand();
        // Only the in-memory score is zeroed; the saved high score is left alone.
        score = 0;
        DeletePersistedGameState();
    }

    /// <summary>
    /// Creates the board. Triggers an event to create visuals.
    /// </summary>
    void CreateBoard()
    {
        // BoardCreator.CreateBoard is given null and its result replaces Board; the created event
        // lets listeners build visuals.
        Board = BoardCreator.CreateBoard(null);
        SessionEventController.TriggerBoardCreated(Board);
    }

    /// <summary>
    /// Loads the board from disk. Triggers an event to create visuals.
    /// </summary>
    void LoadBoard()
    {
        // Only acts while Board is null, falling back to a fresh board when nothing is saved.
        if (Board == null)
        {
            if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoardState != null)
            {
                Board = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoardState;
                SessionEventController.TriggerBoardCreated(Board);
            }
            else
            {
                CreateBoard();
            }
        }
    }

    /// <summary>
    /// Creates a hand (new game).
    /// </summary>
    void CreateHand()
    {
        // The slot array is sized by BoardParameters.Hand, the same count GetPlaceablesOnHand and
        // OnBigBombAction iterate over.
        hand = new Hand(new Placeable[BoardParameters.Hand]);
        hand.SpawnPlaceables();
        SessionEventController.TriggerHandCreated(hand);
        // The new hand is stored as the saved hand right away.
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HandState = hand;
    }

    /// <summary>
    /// Loads existing hand from disk.
    /// </summary>
    void LoadHand()
    {
        // An existing hand is kept, in the same way as LoadBoard.
        if (hand == null)
        {
            this.hand = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HandState;
            SessionEventController.TriggerHandCreated(hand);
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HandState = hand;
        }
    }

    /// <summary>
    /// Triggers the wind effect. Checks for matches after.
    /// </summary>
    private void OnWindBlowed()
    {
        // Runs on the wind-blowed session event; every board change caused by the wind is made in
        // WindEffect.
        WindEffect();
    }

    /// <summary>
    /// Checks if hand is empty. Spawns a new one if it is. Continues game flow.
    /// </summary>
    private void ProgressTurn()
    {
        // Refills the hand only when it is empty.
        SpawnPlaceablesOnHand();
        // Pause and boosters come back only when the tutorial allows pausing.
        if (TutorialManager.Instance.PauseCanPressed)
        {
            UIEventController.TriggerCanPauseGame(true);
            LockBoosters(false);
        }

        // When CheckEmptyCells returns true, touch on every hand block and the boosters are
        // locked, and after a 1.5 timer CheckGameOver runs before they are unlocked again.
        if (MatchController.CheckEmptyCells())
        {
            List<BlockController> controllers = new List<BlockController>();
            // Each block's controller is looked up through a session event and kept, so the same
            // controllers can be unlocked later.
            List<Block> blocks = this.hand.GetBlocks();
            foreach (Block block in blocks)
            {
                controllers.Add(SessionEventController.TriggerGetBlockController(block));
            }
            foreach (BlockController blockController in controllers)
            {
                blockController.LockTouch();
            }
            LockBoosters(true);


            // The lambda captures controllers, so the blocks unlocked are those locked above even
            // if the hand changes meanwhile.
            TimerUtility.Instance.RegisterTimer(1.5f, CountdownScope.Game, (param) =>
            {
                CheckGameOver();
                foreach (BlockController blockController in controllers)
                {
                    blockController.UnlockTouch();
                }
                LockBoosters(false);
            });
        }
    }

    /// <summary>
    /// If true, locks booster buttons.
    /// </summary>
    public void LockBoosters(bool value)
    {
        // true locks and false unlocks all booster buttons through the UI event.
        UIEventController.TriggerLockAllBoosters(value);
    }

    /// <summary>
    /// Heurestic algorithm that creates Match5 pieces.
    /// </summary>
    private List<BoardCell> HandleMatch5(List<List<BoardCell>> cellsToExplode, List<List<BoardCell>> allEffectedCells, ref List<List<BoardCell>> listColorList)
    {
        // listColorList is replaced, so the caller's list is discarded and the caller receives the
        // qualifying groups instead.
        listColorList = new List<List<BoardCell>>();
        //Separate cells to groups if they include match5
        foreach (List<BoardCell> item in cellsToExplode)
        {
            // The HashSet counts distinct cells, so a group listing a cell twice still needs five
            // distinct cells.
            HashSet<BoardCell> set = new HashSet<BoardCell>(item);
            if (set.Count >= 5)
            {
                int count = 0;
                // Counts how many of the top-color values 0 to 5 occur in the group; a six-cell
                // group showing exactly two of those values qualifies, while one showing three
                // does not.
                for (int i = 0; i < 6; i++)
                {
                    List<BoardCell> found = item.FindAll(it => (int)it.GetTopColor() == i);
                    if (found.Count > 0)
                        count++;
                }
                if (count <= 2)
                    listColorList.Add(item);
            }
        }
        List<BoardCell> multicolorPlaces = new List<BoardCell>();
        Dictionary<BoardCell, List<BoardCell>> dict = new Dictionary<BoardCell, List<BoardCell>>();
        // For each qualifying group one cell is chosen to host a multicolor piece.
        foreach (List<BoardCell> item in listColorList)
        {
            List<BoardCell> intersection = new List<BoardCell>();
            // Lists are searched in their order in allEffectedCells and the first one sharing a
            // cell with the group wins; cells already chosen for earlier groups are removed from
            // the candidates first, so two groups do not pick the same intersecting cell.
            foreach (List<BoardCell> allItem in allEffectedCells)
            {
                List<BoardCell> candidates = new List<BoardCell>();
                candidates.AddRange(allItem);
                candidates.RemoveAll(it => multicolorPlaces.Contains(it));
                if (DoesIntersect(item, candidates))
                {
                    intersection = GetIntersection(item, candidates);
                    break;
                }
            }
            BoardCell pieceToReplace;
            // With an intersection the cell with the largest Column plus Row sum is taken;
            // otherwise a random cell of the group is chosen.
            if (intersection.Count > 0)
                pieceToReplace = GetLeftAndUpItem(intersection);
            else
                pieceToReplace = item[UnityEngine.Random.Range(0, item.Count)];
            multicolorPlaces.Add(pieceToReplace);
            List<BoardCell> groupCells = new List<BoardCell>();
            groupCells.AddRange(item);
            // Each chosen cell maps to a new list holding its group's cells, so the removals below
            // do not alter cellsToExplode.
            dict[pieceToReplace] = groupCells;
        }
        // Every chosen cell is removed from every group's list, its own included, so no chosen
        // cell's piece is pulled toward another multicolor spot.
        foreach (KeyValuePair<BoardCell, List<BoardCell>> pair in dict)
        {
            BoardCell key = pair.Key;
            foreach (KeyValuePair<BoardCell, List<BoardCell>> innerPair in dict)
            {
                innerPair.Value.RemoveAll(it => it == key);
            }
        }
        // Starts the pull-in animation for each group toward its chosen cell.
        foreach (KeyValuePair<BoardCell, List<BoardCell>> pair in dict)
        {
            HandleMatch5Explosion(pair.Value, pair.Key);
        }
        // MatchPieces keeps these cells out of the cleared lists and later generates the
        // multicolor pieces on them.
        return multicolorPlaces;
    }

    /// <summary>
    /// Gathers the topmost pieces of the group's other cells and animates each toward the
    /// multicolor cell.
    /// </summary>
    private void HandleMatch5Explosion(List<BoardCell> pieces, BoardCell multicolorPiece)
    {
        List<BoardCell> otherCells = new List<BoardCell>();
        otherCells.AddRange(pieces);
        otherCells.RemoveAll(item => item == multicolorPiece);
        // The target point is the cell's board position raised by the upper offset when IsFull is
        // true, else by the lower offset.
        Vector3 pos = BoardManager.Instance.GetBoardCellPosition(multicolorPiece)
            + new Vector3(0f, multicolorPiece.IsFull ? OffsetParameters.upperPieceBlockOffset : OffsetParameters.lowerPieceBlockOffset, 0f);
        List<Piece> pieceList = new List<Piece>();
        // Pieces are still on the board here, since MatchPieces calls HandleMatch5 before
        // RemoveCells pops them.
        otherCells.ForEach(item => pieceList.Add(item.GetTopmostPiece()));
        List<PieceController> controllers = SessionEventController.TriggerGetPieceControllers(pieceList);
        foreach (PieceController controller in controllers)
        {
            AnimatePieces(controller, pos);
        }
    }

    /// <summary>
    /// Moves a piece slightly away from the multicolor piece, then pulls it into it.
    /// </summary>
    private void AnimatePieces(PieceController controller, Vector3 multicolorPos)
    {
        // Each piece first moves 1 unit outward along the line from the multicolor point for 0.15
        // with QuadInOut, and only on completion starts a 0.25 QuadIn move onto that point; a
        // piece already at the point gets a zero direction and only makes the second move.
        const float MOVE_DISTANCE = 1f;
        Vector3 dir = (controller.transform.position - multicolorPos).normalized * MOVE_DISTANCE;
        controller.PieceSprite.sortingOrder = LayerOrderController.Instance.GetPieceLayer(4, 1);
        controller.transform.ZKpositionTo(controller.transform.position + dir, /* Collapse duration */ 0.15f)
            .setEaseType(EaseType.QuadInOut)
            .setCompletionHandler(par => controller.transform.ZKpositionTo(multicolorPos, /* Fake movement */ 0.25f).setEaseType(EaseType.QuadIn).start())
            .start();
    }

    /// <summary>
    /// Finds the cells where Match5 pieces can be placed.
    /// </summary>
    private List<BoardCell> HandleMatch5(List<BoardCell> cellsToExplode, List<List<BoardCell>> allEffectedCells)
    {
        // Splits cellsToExplode into neighbour-connected groups, keeps same-color subsets of at
        // least five cells and returns one candidate cell per subset that touches
        // allEffectedCells; cellsToExplode must be non-empty, since the marker step indexes its
        // last element.
        List<List<BoardCell>> formattedCells = new List<List<BoardCell>>();
        //Collect cells.cell.count()-1 cells connect to eachother
        //get the cell which is not connected to others (marker cell)
        List<BoardCell> bufferCells = new List<BoardCell>();
        bufferCells.AddRange(cellsToExplode);
        BoardCell markerCell = bufferCells[(bufferCells.Count - 1)];
        bufferCells.RemoveAt(bufferCells.Count - 1);
        List<BoardCell> firstGroup = new List<BoardCell>();
        firstGroup.Add(markerCell);
        formattedCells.Add(firstGroup);
        // formattedCells and each group grow while being looped over; both bounds are re-read each
        // pass, so added cells are scanned for neighbours too and appended groups get their own
        // pass.
        for (int j = 0; j < formattedCells.Count; j++)
        {
            for (int i = 0; i < formattedCells[j].Count; i++)
            {
                BoardCell detectItem = formattedCells[j][i];

                List<BoardCell> founds = new List<BoardCell>();
                // Directions 1 to 4 are tried; for each, Find returns the first buffered cell
                // whose neighbour in that direction is the current cell, and that cell moves from
                // the buffer into the group.
                for (int k = 1; k < 5; k++)
                {
                    BoardCell found = bufferCells.Find(cell =>
                    {
                        return cell.GetNeighborCell((Direction)k) == detectItem;
                    });
                    if (found != null && !formattedCells[j].Contains(found))
                    {
                        founds.Add(found);
                        bufferCells.Remove(found);
                    }
                }
                if (founds.Count > 0)
                {
                    formattedCells[j].AddRange(founds);
                }
            }
            // Once a group stops growing, the last remaining buffered cell seeds the next group,
            // so every cell ends in exactly one group.
            if (bufferCells.Count != 0)
            {
                BoardCell unconnectedCell = bufferCells[bufferCells.Count - 1];
                bufferCells.Remove(unconnectedCell);
                List<BoardCell> newGroup = new List<BoardCell>();
                newGroup.Add(unconnectedCell);
                formattedCells.Add(newGroup);
            }
        }
        //Separete by existing piece colors to list
        List<List<BoardCell>> colorList = new List<List<BoardCell>>();
        foreach (List<BoardCell> item in formattedCells)
        {
            List<BoardCell> formattedColor = new List<BoardCell>();
            // For each color value 0 to 4 other than Multicolor, cells whose topmost piece has
            // that color or is Multicolor are collected, so a multicolor piece counts toward every
            // color and can appear in several subsets.
            for (int j = 0; j < 5; j++)
            {
                PieceColor pieceColor = (PieceColor)j;
                if (pieceColor == PieceColor.Multicolor)
                    continue;
                List<BoardCell> descendCells = item.FindAll(it => { return it.GetTopmostPiece().PieceColor == pieceColor || it.GetTopmostPiece().PieceColor == PieceColor.Multicolor; });
                if (descendCells.Count >= 5)
                    colorList.Add(descendCells);
            }
        }
        //Get crossections of chosen cells betwen allEffectedCells
        List<BoardCell> replaceableCells = new List<BoardCell>();
        foreach (List<BoardCell> item in colorList)
        {
            List<BoardCell> intersection = new List<BoardCell>();
            foreach (List<BoardCell> effectedCells in allEffectedCells)
            {
                if (DoesIntersect(item, effectedCells))
                {
                    intersection = GetIntersection(item, effectedCells);
                    break;
                }
            }
            // Subsets touching no list of allEffectedCells yield no candidate.
            if (intersection.Count > 0)
                replaceableCells.Add(GetLeftAndUpItem(intersection));
        }
        return replaceableCells;
    }

    /// <summary>
    /// Decides whether left or right intersects (has at least one ) same element.
    /// </summary>
    bool DoesIntersect(List<BoardCell> left, List<BoardCell> right)
    {
        // Uses linear List.Contains lookups, so the cost grows with the product of both sizes; it
        // stops at the first shared cell.
        foreach (BoardCell item in left)
        {
            if (right.Contains(item))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the cells of left that are also in right.
    /// </summary>
    List<BoardCell> GetIntersection(List<BoardCell> left, List<BoardCell> right)
    {
        // Keeps left's order and any duplicates it holds.
        List<BoardCell> intersection = new List<BoardCell>();
        foreach (BoardCell item in left)
        {
            if (right.Contains(item))
                intersection.Add(item);
        }
        return intersection;
    }

    /// <summary>
    /// Sorts the cells by column plus row and returns the last one.
    /// </summary>
    BoardCell GetLeftAndUpItem(List<BoardCell> cells)
    {
        // Sorts the given list in place, ascending by Column plus Row, and returns the last entry,
        // the largest sum: for cells at column 1 row 2 and column 3 row 1 the sums are 3 and 4, so
        // the second is returned. The list must be non-empty, and List.Sort does not fix which of
        // several equal sums ends last.
        cells.Sort(CompareLeftAndUp);
        return cells[cells.Count - 1];
    }

    /// <summary>
    /// Compares two cells by the sum of their column and row.
    /// </summary>
    int CompareLeftAndUp(BoardCell left, BoardCell right)
    {
        // Negative when left's sum is smaller, zero on equal sums.
        return (left.Column + left.Row) - (right.Column + right.Row);
    }

    /// <summary>
    /// This method is the core of gameplay. It is triggered when blocks are dropped or wind effect occurs.
    /// (1) Checks if there are any matches on the board.
    /// (2) Clears matched cells.
    /// (3) Triggers animations and sound effects.
    /// (4) Calculates scores.
    /// (5) Triggers cascade if needed.
    /// </summary>
    /// <param name="cascadeCount"></param>
    /// <param name="allEffectedcells">List of cells that will be checked if Match5 will be added. If null, there will be no Match5 addition.</param>
    /// <param name="fall">Indicates that the pieces that in this sweep are dropped because of wind blow. They will have a unique animation.</param>
    private void MatchPieces(int cascadeCount, List<List<BoardCell>> allEffectedcells = null, bool fall = false)
    {
        // Each sweep reads the current board, so matches found here reflect pieces popped and
        // multicolor pieces generated by the previous sweep.
        List<List<BoardCell>> allList = MatchController.GetMatches(Board);
        List<BoardCell> lastMatchedPlaces = new List<BoardCell>();
        bool matchSoundFlag = false;
        bool greenRainbowFlag = false;
        // Grows by multiMatchDelay per merged group to stagger their explosions; with three groups
        // they fire at 0, d and 2d, and the score animation is given 3d plus 0.2.
        float delay = 0f;

        if (allList.Count > 0)
        {
            matchSoundFlag = true;
            AudioManager.TriggerSfx("Match");
            List<BoardCell> multicolorPlaces = new List<BoardCell>();
            List<List<BoardCell>> colorList = new List<List<BoardCell>>();
            // Multicolor placement runs only when allEffectedcells is given; null means plain
            // matching with no new multicolor pieces.
            if (allEffectedcells != null)
                multicolorPlaces = HandleMatch5(allList, allEffectedcells, ref colorList);
            //Remove the last item(swapable items), to prevent addition of Match5 wrongly
            if (allEffectedcells != null && allEffectedcells.Count > 3)
                allEffectedcells.RemoveAt(allEffectedcells.Count - 1);
            // In a cascade sweep the panel shows cascadeCount + 1, so the first cascade shows 2;
            // an initial sweep gets multi-match feedback only with more than one merged group, and
            // a single group gets none here.
            List<MatchGroup> mergedList = MatchController.MergeGroups(allList);


            //Show score animations
            if (cascadeCount > 0)
                scoreFeedbackPanel.TriggerCascade(scoreStrategy.GetCascadeScore(mergedList, cascadeCount), cascadeCount + 1);
            else if (mergedList.Count > 1)
            {
                if (cascadeCount > 0)
                    scoreFeedbackPanel.TriggerScore(scoreStrategy.GetMultiMatchScore(mergedList));
                else
                    scoreFeedbackPanel.TriggerMultiMatch(scoreStrategy.GetMultiMatchScore(mergedList), mergedList.Count);
            }

            AnalyticsController.Instance.OnMatch(mergedList, cascadeCount);

            foreach (MatchGroup mergedListPiece in mergedList)
            {
                // scoreCells copies the group before multicolor cells are removed, so those cells
                // still count for score and score text.
                MatchGroup scoreCells = new MatchGroup();
                scoreCells.list.AddRange(mergedListPiece.list);
                List<Piece> scorePieces = new List<Piece>();
                scoreCells.list.ForEach(item => scorePieces.Add(item.GetTopmostPiece()));
                // Chosen multicolor cells are dropped from the cleared list, so their pieces are
                // not popped by RemoveCells.
                mergedListPiece.list.RemoveAll(item => multicolorPlaces.Contains(item));
                //remove pieces but do not change visibility
                List<Piece> pieces = RemoveCells(mergedListPiece.list);
                // Score is added immediately; only the explosion, score texts and camera shake
                // wait.
                score += scoreStrategy.GetGroupScore(scoreCells);
                TimerUtility.Instance.RegisterTimer(delay, CountdownScope.Game, val =>
                {
                    int pieceScore = scoreStrategy.GetPieceScore(scoreCells);
                    ExplodeCells(mergedListPiece.list, pieces);
                    AnimateScoreTexts(scoreCells.list, scorePieces, pieceScore);
                    CameraController.Instance.ShakeCamera();
                });
                // Cleared cells are collected so they can join allEffectedcells as a further list
                // for later multicolor searches.
                lastMatchedPlaces.AddRange(mergedListPiece.list);
                delay += BoardParameters.multiMatchDelay;
            }
            ScoreAnimatorController.Instance.OnScoreChanged(score, delay + 0.2f);

            //Generate multicolor pieces temporarily. These pieces will also regenerated  after gameplay.
            if (allEffectedcells != null)
            {
                // Appends this sweep's cleared cells as a new list; together with the append in
                // the cascade timer and the removal above, this decides which lists the next sweep
                // searches.
                allEffectedcells.Add(lastMatchedPlaces);
                foreach (BoardCell item in multicolorPlaces)
                {
                    // Any generated multicolor piece adds 0.3 to the timers below.
                    greenRainbowFlag = true;
                    AudioManager.TriggerSfx("Rainbow_Placed");
                    BoardManager.Instance.GenerateMulticolorPieceOnCell(item);
                }
            }
            UIEventController.TriggerScoreUpdated(score);
            if (greenRainbowFlag)
                AnalyticsController.Instance.OnRainbowCreated();

        }
        //check if pieces have match5 again
        allList = MatchController.GetMatches(Board);
        // Re-reading after removal detects cascades, including new matches formed with the
        // generated multicolor pieces.
        if (allList.Count > 0)
        {
            // The next sweep starts after the staggered explosions plus 0.8, and 0.3 more when
            // multicolor pieces were generated.
            TimerUtility.Instance.RegisterTimer(delay + 0.8f + (greenRainbowFlag ? 0.3f : 0f), CountdownScope.Game, value =>
            {
                // cascadeCount is the captured parameter, so the incremented value is what the
                // next sweep receives.
                cascadeCount++;
                if (lastMatchedPlaces.Count > 0 && allEffectedcells != null)
                    allEffectedcells.Add(lastMatchedPlaces);
                // IncludesRainbow checks the match list read when the timer was set; if
                // WaitForRainbowPiece is true and a matched cell holds a multicolor piece, the
                // sweep waits in RainbowWaitRoutine.
                if (WaitForRainbowPiece && IncludesRainbow(allList))
                    StartCoroutine(RainbowWaitRoutine(cascadeCount, allEffectedcells));
                else
                    MatchPieces(cascadeCount, allEffectedcells);
            });
        }
        else if (MatchController.CheckCanContinue(Board, hand))
        {
            // Reached when no further match exists and moves remain. A matchless sweep picks the
            // next direction at once after a wind fall, otherwise after 0.4; a sweep that matched
            // waits handSpawnDelay, plus 0.3 after multicolor pieces, and finishes the feedback
            // animations first.
            if (matchSoundFlag == false)
            {
                if (fall)
                    SetWindDirection();
                else
                {
                    TimerUtility.Instance.RegisterTimer(0.4f, CountdownScope.Game, value =>
                    {
                        SetWindDirection();
                    });
                }
            }
            else
            {
                TimerUtility.Instance.RegisterTimer(BoardParameters.handSpawnDelay + (greenRainbowFlag ? 0.3f : 0f), CountdownScope.Game, value =>
                {
                    scoreFeedbackPanel.FinishAnimations();
                    SetWindDirection();
                });
            }
            // In the immediate fall case the new direction is already set and is saved; in the
            // timed cases the direction saved here is the outgoing one.
            PersistGameState();
        }

        else
        {
            // With no moves left, CheckGameOver runs after 1.
            TimerUtility.Instance.RegisterTimer(1f, CountdownScope.Game, value =>
            {
                CheckGameOver();
            });
        }
    }

    /// <summary>
    /// Write-only and forwarded to the panel, so it needs Start to have run.
    /// </summary>
    public bool ScoreAnimationsDisabled { set { scoreFeedbackPanel.AnimationsDisabled = value; } }

    /// <summary>
    /// Adds score from outside the match flow, updates the display, animates over 0.2 and reports
    /// to analytics; saved data picks it up at the next PersistGameState.
    /// </summary>
    public void OnScoreAdded(int addedScore)
    {
        score += addedScore;
        UIEventController.TriggerScoreUpdated(score);
        ScoreAnimatorController.Instance.OnScoreChanged(score, 0.2f);
        AnalyticsController.Instance.OnScoreChanged(score);
    }

    /// <summary>
    /// Contains returns an int here; any non-zero result counts as a hit, and the search stops at
    /// the first one.
    /// </summary>
    private bool IncludesRainbow(List<List<BoardCell>> matchList)
    {
        foreach (List<BoardCell> theList in matchList)
        {
            foreach (BoardCell cell in theList)
            {
                if (cell.Contains(PieceColor.Multicolor) != 0) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Polls once per frame, then runs MatchPieces once with the values passed in; if
    /// WaitForRainbowPiece never clears, that sweep never resumes.
    /// </summary>
    private IEnumerator RainbowWaitRoutine(int cascadeCount, List<List<BoardCell>> allEffectedcells)
    {
        while (true)
        {
            if (WaitForRainbowPiece)
            {
                yield return null;
            }
            else
            {
                MatchPieces(cascadeCount, allEffectedcells);
                break;
            }
        }
    }

    /// <summary>
    /// Pops one piece from each cell and returns them in cell order; the board's data changes here,
    /// ahead of any visual.
    /// </summary>
    List<Piece> RemoveCells(List<BoardCell> list)
    {
        List<Piece> returnList = new List<Piece>();
        foreach (BoardCell item in list)
        {
            returnList.Add(item.PopPiece());
        }
        return returnList;
    }

    /// <summary>
    /// Determines the color of the floating score text and triggers an event.
    /// </summary>
    void AnimateScoreTexts(List<BoardCell> cellList, List<Piece> piecelist, int pieceScore)
    {
        // Finds the most common non-multicolor color among values 0 to 5; only a strictly larger
        // count replaces the leader, so ties go to the lowest value, and with no countable piece
        // value 0 wins with count 0.
        PieceColor maximum = PieceColor.Empty;
        int maxValue = -1;
        for (int i = 0; i < 6; i++)
        {
            int count = piecelist.FindAll(item => item != null && (int)item.PieceColor == i && (item.PieceColor != PieceColor.Multicolor)).Count;
            if (count > maxValue)
            {
                maxValue = count;
                maximum = (PieceColor)i;
            }
        }
        List<int> indexList = new List<int>();
        List<PieceColor> colorList = new List<PieceColor>();
        // cellList and piecelist must be aligned by index, as MatchPieces builds them; null pieces
        // are skipped and multicolor ones show the leading color.
        for (int i = 0; i < cellList.Count; i++)
        {
            if (piecelist[i] != null)
            {
                // Row-major flat index: with BoardParameters.Column at 8, column 2 row 3 gives 2 +
                // 8 * 3 = 26.
                indexList.Add(cellList[i].Column + BoardParameters.Column * cellList[i].Row);
                colorList.Add(piecelist[i].PieceColor == PieceColor.Multicolor ? maximum : piecelist[i].PieceColor);
            }
        }
        // Texts fire 0.4 after this call, which itself runs inside the staggered explosion timer.
        TimerUtility.Instance.RegisterTimer(0.4f, CountdownScope.Game, value =>
        {
            for (int i = 0; i < indexList.Count; i++)
            {
                UIEventController.TriggerScoreAnimation(indexList[i], pieceScore, colorList[i]);
            }

        });
    }

    /// <summary>
    /// Just triggers destruction events.
    /// </summary>
    void ExplodeCells(List<BoardCell> cellList, List<Piece> piecelist)
    {
        // All piece explosion events fire before any cell-matched event.
        foreach (Piece piece in piecelist)
        {
            SessionEventController.TriggerPieceExploded(piece);
        }
        foreach (BoardCell cell in cellList)
        {
            SessionEventController.TriggerPieceMatchedOnCell(cell);
        }
    }

    /// <summary>
    /// Triggers wind animation.
    /// Locks boosters.
    /// </summary>
    void WindBlow()
    {
        // Pausing stays off and boosters stay locked until ProgressTurn or SpawnPlaceablesOnHand
        // turn them back on.
        UIEventController.TriggerCanPauseGame(false);
        LockBoosters(true);
        AudioManager.TriggerSfxDelayed("Wind_Blow", 0f);
        // Passes the current direction; nothing on the board changes here.
        SessionEventController.TriggerWindBlow(windDirection);
    }

    /// <summary>
    /// Actually does the work on board, after the animation.
    /// (1) Rearranges upper pieces on board, collect all pieces dropped.
    /// (2) Checks for matches.
    /// </summary>
    void WindEffect()
    {
        List<List<BoardCell>> allEffectedCells = new List<List<BoardCell>>();
        // This branch runs when the wind can move pieces; otherwise matching starts here only when
        // the hand is empty.
        if (MatchController.CheckCanWindEffect(Board, windDirection))
        {
            List<BoardCell> windEffectedCells = Board.GetTilesEffectedByWind(windDirection);
            AudioManager.TriggerSfxDelayed("Upper_Stone_Flipped_And_Knocked_Over", 0.7f);

            List<BoardCell> movedToCells = new List<BoardCell>();
            foreach (BoardCell bCell in windEffectedCells)
            {
                // Each affected cell's upper piece moves to its neighbour in the wind direction.
                BoardCell toMoveCell = bCell.GetNeighborCell(windDirection);
                toMoveCell.MovePieceByWind(bCell.UpperPiece);
                movedToCells.Add(toMoveCell);
                // These events read bCell.UpperPiece, so they must stay ahead of the
                // RemoveUpperPiece call.
                SessionEventController.TriggerPieceDropped(bCell.UpperPiece, windDirection);
                SessionEventController.TriggerPieceMovedOnCell(bCell.UpperPiece, toMoveCell);
                bCell.RemoveUpperPiece();
            }
            // Lists go in as moved-to cells, the cells they left, then placed cells; HandleMatch5
            // searches in that order, so moved-to cells are tried first for multicolor placement.
            allEffectedCells.Add(movedToCells);
            allEffectedCells.Add(windEffectedCells);
            List<BoardCell> placedCells = new List<BoardCell>();
            // A copy is passed on because lastPlacedCells is cleared next and refilled by later
            // placements.
            placedCells.AddRange(lastPlacedCells);
            allEffectedCells.Add(placedCells);
            lastPlacedCells.Clear();
            // Matching waits for the drop clip's length and runs with fall set, which lets a
            // matchless sweep pick the next direction at once.
            TimerUtility.Instance.RegisterTimer(dropAnim.length, CountdownScope.Game, value =>
            {
                int cascadeCount = 0;
                MatchPieces(cascadeCount, allEffectedCells, true);
            });
        }
        else if (GetPlaceablesOnHand() == 0)
        {
            // With no wind movement but an empty hand, matching starts at once with only the
            // placed cells as candidates.
            List<BoardCell> placedCells = new List<BoardCell>();
            placedCells.AddRange(lastPlacedCells);
            allEffectedCells.Add(placedCells);
            lastPlacedCells.Clear();
            int cascadeCount = 0;
            MatchPieces(cascadeCount, allEffectedCells);
        }
        // Tiles are unlocked in every case, including when neither branch ran.
        Board.UnlockTiles();
    }

    /// <summary>
    /// Subscribed in OnEnable but has no body, so the event has no effect here.
    /// </summary>
    void OnPieceAnimDropped()
    {
    }

    private void OnBlowWind()
    {
        WindBlow();
    }

    /// <summary>
    /// Triggered when a block is dropped appropriately on board.
    /// Removes given block from the hand.
    /// If hand is empty, it triggers the wind blow.
    /// If not, it checks if it triggered game over. If so, it triggers the event.
    /// </summary>
    void OnBlockPlacedOnCell(Block block, BoardCell boardCell)
    {
        // Recorded for the next wind effect, where this cell can host a multicolor piece.
        lastPlacedCells.Add(boardCell);
        hand.RemovePlaceable(block);
        // An empty hand blows the wind unless the tutorial locks game flow; in that locked case
        // the no-moves check below still runs.
        if (GetPlaceablesOnHand() == 0 && !TutorialManager.Instance.GameFlowLocked)
        {
            WindBlow();
        }
        else if (!MatchController.CheckCanContinue(Board, hand))
        {
            // ClickEnabled is held true for 0.8 before CheckGameOver runs.
            OverlayManager.Instance.ClickEnabled = true;
            TimerUtility.Instance.RegisterTimer(0.8f, CountdownScope.Game, value =>
            {
                OverlayManager.Instance.ClickEnabled = false;
                CheckGameOver();
            });
        }
        // Saved after every placement, whichever branch ran.
        PersistGameState();
    }

    /// <summary>
    /// Triggered when a bomb is dropped appropriately on board.
    /// Removes given bomb from the hand.
    /// If hand is empty, it triggers the wind blow.
    /// If not, it checks if it triggered game over. If so, it triggers the event.
    /// </summary>
    void OnBombPlacedOnCell(Bomb bomb, BoardCell boardCell)
    {
        // Bombs are not added to lastPlacedCells, so a bombed cell is not a multicolor candidate
        // as a placed cell.
        hand.RemovePlaceable(bomb);
        // Pops a piece from the target cell and fires its explosion event.
        Piece removeableUpperPiece = boardCell.PopPiece();
        SessionEventController.TriggerPieceExploded(removeableUpperPiece);
        // The wind branch does not save here; only the branch that keeps playing saves.
        if (GetPlaceablesOnHand() == 0)
        {
            WindBlow();
        }
        else
        {
            PersistGameState();
            if (!MatchController.CheckCanContinue(Board, hand))
            {
                // CheckGameOver runs after 0.3 when no move is left.
                TimerUtility.Instance.RegisterTimer(0.3f, CountdownScope.Game, value =>
                {
                    CheckGameOver();
                });
            }
        }
    }

    /// <summary>
    /// Spawns placeables on hand.
    /// </summary>
    void SpawnPlaceablesOnHand()
    {
        // Does nothing while any placeable remains.
        if (GetPlaceablesOnHand() == 0)
        {
            hand.SpawnPlaceables();
            AudioManager.TriggerSfx("Hand_Generated");
            SessionEventController.TriggerHandSpawned(hand);
            if (TutorialManager.Instance.PauseCanPressed)
            {
                UIEventController.TriggerCanPauseGame(true);
                LockBoosters(false);
            }
            // The refilled hand is stored as the saved hand at once.
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HandState = hand;
            List<Piece> pieces = new List<Piece>();
            // The foreach casts every entry to Block and reads both of its pieces for the
            // analytics event.
            foreach (Block block in hand.Placeables)
            {
                pieces.Add(block.UpperPiece);
                pieces.Add(block.LowerPiece);
            }
            AnalyticsController.Instance.OnHandSpawned(pieces);
        }
    }

    /// <summary>
    /// Triggers an event to destroy visuals. Resets state.
    /// </summary>
    void RemoveHand()
    {
        // The event goes out first; the hand object survives with its placeables removed, which
        // lets OnBigBombAction refill it.
        SessionEventController.TriggerHandRemoved();
        if (hand != null)
        {
            hand.RemoveAllPlaceables();
        }
    }

    /// <returns>Number of placeables on hand.</returns>
    public int GetPlaceablesOnHand()
    {
        // Counts down from the hand size once per null slot: with a size of 3 and slots block,
        // null, null the result is 1. hand must be non-null with at least BoardParameters.Hand
        // slots.
        int placeablesOnHand = BoardParameters.Hand;

        for (int i = 0; i < BoardParameters.Hand; i++)
        {
            Placeable placeable = hand.Placeables[i];
            if (placeable == null)
            {
                placeablesOnHand--;
            }
        }
        return placeablesOnHand;
    }

    private void SetWindDirection()
    {
        // GetWindDirection does not return the current direction when it is one of the four values
        // drawn from.
        windDirection = GetWindDirection(windDirection);
        // OnTurnEnded fires whether or not the change is announced.
        if (OnTurnEnded != null)
        {
            OnTurnEnded();
        }

        if (WindAnimationLocked == false)
        {
            // While the score panel still animates, the announcement waits until it stops and 0.7
            // seconds more pass.
            if (scoreFeedbackPanel.AnimationIsInProgress)
            {
                StartCoroutine(DoUntil(() => !scoreFeedbackPanel.AnimationIsInProgress, () => SessionEventController.TriggerWindDirectionChanged(this.windDirection), 0.7f));
            }
            else
                SessionEventController.TriggerWindDirectionChanged(this.windDirection);
        }
    }

    /// <summary>
    /// Checks func once per frame; when it first returns true, waits delay seconds and runs act
    /// once, without re-checking func after the wait.
    /// </summary>
    private IEnumerator DoUntil(System.Func<bool> func, System.Action act, float delay = 0f)
    {
        while (true)
        {
            if (func())
            {
                yield return new WaitForSeconds(delay);
                act();
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Triggered after wind animation ends.
    /// Continues game flow.
    /// </summary>
    void OnWindDirectionChangeCompleted()
    {
        // Under a tutorial flow lock the turn does not advance.
        if (!TutorialManager.Instance.GameFlowLocked)
        {
            ProgressTurn();
        }
    }

    /// <summary>
    /// Gets the wind direction by randomly selecting a non-empty, non-invalid direction.
    /// </summary>
    /// <returns>New wind direction.</returns>
    Direction GetWindDirection(Direction dir)
    {
        // Candidates are the Direction values cast from 1 to 4; removing the current one leaves
        // three, or four when the current value is not among them.
        List<Direction> directions = new List<Direction>();
        for (int i = 1; i < 5; i++)
        {
            directions.Add((Direction)i);
        }
        directions.Remove(dir);
        // Integer Random.Range excludes the upper bound, so every remaining entry can be drawn.
        return directions[Random.Range(0, directions.Count)];
    }

    /// <summary>
    /// Checks game over. If so, it triggers appropriate events, otherwise, it persists current state to disk.
    /// </summary>
    void CheckGameOver()
    {
        //Update highscore
        if (!MatchController.CheckCanContinue(Board, hand))
        {
            // Game over happens only when CheckCanContinue reports no move for this board and
            // hand.
            AnalyticsController.Instance.OnGameOver(score);

            // XPBarAnimator receives the best score from before any update, and the final score.
            XPBarAnimator.oldBestScore = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HighScore;
            XPBarAnimator.targetScore = score;

            // The high score rises and saved data is saved only when the score beats it; otherwise
            // Save is not called here.
            if (score > GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HighScore)
            {
                GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HighScore = score;
                UIEventController.TriggerHighscoreUpdated(score);
                UIEventController.TriggerNewHighscore();
                PlayServicesManager.Instance.OnScoreChanged(score);
                XPBarAnimator.highScore = true;
                GenericSingleton<PlayerData<PlayerSavedData>>.Instance.Save();
            }
            else
            {
                XPBarAnimator.highScore = false;
            }

            FacebookHandler.Instance.LogScore(GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HighScore);


            AudioManager.TriggerSfx("Game_Over");
            // The game-over UI and idle event wait for the screenshot routine, then for an
            // interstitial when the new path is enabled and allows one, or through AdController
            // when it is not enabled; if enabled but not allowed, they fire straight away.
            StartCoroutine(ScreenshotRoutine(() =>
            {
                if (InterstitialController.Instance.IsNewVersionEnabled)
                {
                    if (InterstitialController.Instance.InterstitialAllowed)
                    {
                        InterstitialController.Instance.ShowInterstitial("Game Over", () =>
                        {
                            UIEventController.TriggerGameOver();
                            SessionEventController.TriggerGameIdle(false);
                        });
                    }
                    else
                    {
                        UIEventController.TriggerGameOver();
                        SessionEventController.TriggerGameIdle(false);
                    }
                }
                else
                {
                    AdController.Instance.ShowInterstitial("Game Over", () =>
                    {
                        UIEventController.TriggerGameOver();
                        SessionEventController.TriggerGameIdle(false);
                    });
                }
            }));
            // These run without waiting for the screenshot: the high score is reported, saved
            // state is cleared and boosters are locked.
            PlayServicesManager.Instance.OnScoreChanged(GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HighScore);
            DeletePersistedGameState();
            LockBoosters(true);
        }
        else
        {
            // With moves left the state is saved, which makes this the save point after hammer and
            // random-wind actions.
            PersistGameState();
        }
    }

    IEnumerator ScreenshotRoutine(System.Action act)
    {
        // Any old screenshot is deleted and its removal awaited, so the check below only finds the
        // new one.
        string ScreenshotName = "screenshot.png";
        string screenShotPath = Application.persistentDataPath + "/" + ScreenshotName;
        if (System.IO.File.Exists(screenShotPath))
        {
            System.IO.File.Delete(screenShotPath);
            while (System.IO.File.Exists(screenShotPath))
            {
                yield return null;
            }
        }

        // A bare file name is captured, and the code polls for it under persistentDataPath.
        ScreenCapture.CaptureScreenshot(ScreenshotName);

        float time = Time.time;

        // act runs once, when the file appears or after 1.5 seconds of Time.time, whichever comes
        // first.
        while (true)
        {
            if (System.IO.File.Exists(screenShotPath) || (Time.time - time > 1.5f))
            {
                act();
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// XP equals the final score and is added when the game-over screen appears.
    /// </summary>
    void OnGameOverAppeared()
    {
        AddXPToXPBar();
    }

    void AddXPToXPBar()
    {
        UIEventController.TriggerXPAdd(score);
    }

    /// <summary>
    /// Draws random Direction values until one is neither Empty nor the current one; unlike
    /// SetWindDirection it raises no OnTurnEnded, and CheckGameOver then saves or ends the game.
    /// </summary>
    private void OnRandomWindAction()
    {
        Direction oldDir = this.windDirection;
        System.Array arrayEnum = System.Enum.GetValues(typeof(Direction));
        windDirection = (Direction)arrayEnum.GetValue(UnityEngine.Random.Range(0, arrayEnum.Length));
        while (windDirection == Direction.Empty || windDirection == oldDir)
            windDirection = (Direction)arrayEnum.GetValue(UnityEngine.Random.Range(0, arrayEnum.Length));
        SessionEventController.TriggerWindDirectionChanged(windDirection);
        CheckGameOver();
    }

    /// <summary>
    /// Explodes the 3x3 block around the target; a corner is exploded only when both the vertical
    /// and the horizontal neighbour of the centre exist.
    /// </summary>
    private void OnBigBombAction(BoardCell boardCell)
    {
        BoardCell north = boardCell.GetNeighborCell(Direction.N);
        BoardCell south = boardCell.GetNeighborCell(Direction.S);
        BoardCell east = boardCell.GetNeighborCell(Direction.E);
        BoardCell west = boardCell.GetNeighborCell(Direction.W);
        ExplodeBigBombCell(boardCell);


        if (north != null)
        {
            ExplodeBigBombCell(north);
            if (west != null)
                ExplodeBigBombCell(north.GetNeighborCell(Direction.W));
            if (east != null)
                ExplodeBigBombCell(north.GetNeighborCell(Direction.E));
        }

        if (west != null)
            ExplodeBigBombCell(west);

        if (east != null)
            ExplodeBigBombCell(east);

        if (south != null)
        {
            ExplodeBigBombCell(south);
            if (west != null)
                ExplodeBigBombCell(south.GetNeighborCell(Direction.W));
            if (east != null)
                ExplodeBigBombCell(south.GetNeighborCell(Direction.E));
        }

        // If the one placeable left is a bomb and CheckBoardEmpty reports an empty board, the hand
        // is cleared and refilled.
        if (GetPlaceablesOnHand() == 1)
        {
            for (int i = 0; i < BoardParameters.Hand; i++)
            {
                Placeable placeable = hand.Placeables[i];
                if (placeable != null && placeable.PlaceableType == PlaceableType.Bomb && MatchController.CheckBoardEmpty(Board))
                {
                    RemoveHand();
                    hand.SpawnPlaceables();
                    SessionEventController.TriggerHandSpawned(hand);
                }
            }
        }
    }

    /// <summary>
    /// Pops two pieces from the cell, firing an explosion event for each, then fires the
    /// cell-matched event.
    /// </summary>
    private static void ExplodeBigBombCell(BoardCell boardCell)
    {
        SessionEventController.TriggerPieceExploded(boardCell.PopPiece());
        SessionEventController.TriggerPieceExploded(boardCell.PopPiece());
        SessionEventController.TriggerPieceMatchedOnCell(boardCell);
    }

    /// <summary>
    /// The cell is locked through BoardManager and the state saved.
    /// </summary>
    private void OnStillWindAction(BoardCell cell)
    {
        BoardManager.Instance.LockBoardcellForWindShield(cell);
        PersistGameState();
    }

    /// <summary>
    /// ClickEnabled stays true for 1.3, covering the flip animation.
    /// </summary>
    private void OnFlipAction(BoardCell boardCell)
    {
        OverlayManager.Instance.ClickEnabled = true;
        // Swap events fire before SwapPieces, so they receive the pieces in their pre-swap places,
        // lower flagged true and upper false.
        SessionEventController.TriggerPieceSwap(boardCell.LowerPiece, true);
        SessionEventController.TriggerPieceSwap(boardCell.UpperPiece, false);
        boardCell.SwapPieces();
        BoardManager.Instance.HideShadow(boardCell);

        // Dust and shadow both reappear after 0.9.
        TimerUtility.Instance.RegisterTimer(0.9f, CountdownScope.Game, value =>
        {
            BoardManager.Instance.CreateDropDust(boardCell);
        });
        TimerUtility.Instance.RegisterTimer(0.9f, CountdownScope.Game, value =>
        {
            BoardManager.Instance.ShowShadow(boardCell);
        });
        TimerUtility.Instance.RegisterTimer(1.3f, CountdownScope.Game, value =>
        {
            OverlayManager.Instance.ClickEnabled = false;
        });
    }

    private void OnHammerAction(BoardCell boardCell)
    {
        // Removes one piece, fires the hammer events, then CheckGameOver decides between saving
        // and ending the game.
        Piece removedPiece = boardCell.PopPiece();
        SessionEventController.TriggerPieceHammered(removedPiece);
        SessionEventController.TriggerHammerDestroy(boardCell);
        CheckGameOver();
    }

    void OnWindDirectionSelected(Direction direction)
    {
        // Only records and saves the direction; no change event is raised here.
        windDirection = direction;
        PersistGameState();
    }

    void OnMulticolorPiecePlaced()
    {
        PersistGameState();
    }

    void OnBoosterAction(Booster booster, BoardCell cell)
    {
        // Only the multicolor booster's cell joins lastPlacedCells, so the next wind effect can
        // consider it for multicolor placement.
        if (booster == Booster.MulticolorPiece)
        {
            lastPlacedCells.Add(cell);
        }
    }

    /// <summary>
    /// Sets the saved-data fields without calling Save.
    /// </summary>
    void PersistGameState()
    {
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.WindDirection = windDirection;
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoardState = Board;
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HandState = hand;
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScorePoints = score;
    }

    void DeletePersistedGameState()
    {
        // An Empty direction makes the next start draw a new one, and -1 makes it start at a score
        // of 0.
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.WindDirection = Direction.Empty;
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoardState = null;
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HandState = null;
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScorePoints = -1;
    }
}
