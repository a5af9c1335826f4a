using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The undo booster: its button shows beside the last placed block while the hand still holds a placeable;
/// a tap takes the move back while undos are left, else opens the undo panel, whose video refills them.
/// </summary>
public class UnDoController : GenericSingletonMonoBehaviour<UnDoController>
{
    [SerializeField]
    private Vector3 buttonOffset = new Vector3(1.2f, 1.2f, 0f);

    private UnDoButtonController button;
    private UnDoPanelController panel;
    private bool locked;

    private void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        button = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetItem(GOItems.UnDoButton).GetComponent<UnDoButtonController>();
        button.Init();
        button.booster = Booster.Undo;
        Dictionary<Booster, BoosterData> boostersData = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoostersData;
        if (!boostersData.ContainsKey(Booster.Undo))
        {
            boostersData[Booster.Undo] = new BoosterData(true, UndoCount);
        }
        button.thisBoosterData = boostersData[Booster.Undo];
        button.OnRequestButtonAction += OnRequestButtonAction;
        button.OnValueChanged(UndoCount);
        button.HideButtonImmediately = true;

        panel = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetItem(GOItems.UnDoPanel).GetComponent<UnDoPanelController>();
        panel.OnWatchVideoPressed += OnWatchVideoPressed;
        panel.EnablePanel = false;

        SessionEventController.OnBlockPlacedOnCell += OnBlockPlacedOnCell;
        SessionEventController.OnWindBlow += OnWindBlow;
        SessionEventController.OnBoosterAction += OnBoosterAction;
        SessionEventController.OnHandRemove += OnHandRemove;
        UIEventController.OnBoosterRewarded += OnBoosterRewarded;
        UIEventController.OnStartNewGame += OnStartNewGame;
    }

    public int MaxUnDoCount
    {
        get { return GenericSingletonMonoBehaviour<BoosterParameterController>.Instance.GetBoosterToken(Booster.Undo); }
    }

    private int UndoCount
    {
        get { return GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.UndoCount; }
        set
        {
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.UndoCount = value;
            button.thisBoosterData.token = value;
        }
    }

    public bool Locked
    {
        get { return locked; }
        set
        {
            locked = value;
            if (value && ButtonVisible)
            {
                button.ShowButton = false;
            }
        }
    }

    public bool HighlightButton
    {
        set { button.HighlightButton = value; }
    }

    public bool ButtonVisible
    {
        get { return button != null && button.EnableButton; }
    }

    public bool IsPanelOpen
    {
        get { return panel != null && panel.Pop; }
    }

    /// <summary>
    /// Remembers the last placement: the button shows beside it while the hand still holds a placeable.
    /// Called with nulls once the move was taken back.
    /// </summary>
    public void OnBlockPlacedOnCell(Block block, BoardCell cell)
    {
        if (block == null || cell == null)
        {
            if (ButtonVisible)
            {
                button.ShowButton = false;
            }
            return;
        }
        if (locked || GenericSingletonMonoBehaviour<TurnManager>.Instance.GetPlaceablesOnHand() == 0)
        {
            return;
        }
        button.position = GenericSingletonMonoBehaviour<BoardManager>.Instance.GetBoardCellPosition(cell) + buttonOffset;
        button.OnValueChanged(UndoCount);
        if (!ButtonVisible)
        {
            button.ShowButton = true;
        }
    }

    private void OnWindBlow(Direction direction)
    {
        OnBlockPlacedOnCell(null, null);
    }

    private void OnBoosterAction(Booster booster, BoardCell cell)
    {
        OnBlockPlacedOnCell(null, null);
    }

    private void OnHandRemove()
    {
        OnBlockPlacedOnCell(null, null);
    }

    private void OnStartNewGame()
    {
        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoardState == null)
        {
            UndoCount = MaxUnDoCount;
            button.thisBoosterData.purchasedOnce = false;
        }
        button.OnValueChanged(UndoCount);
    }

    private void OnRequestButtonAction()
    {
        if (UndoCount > 0 || !GenericSingletonMonoBehaviour<TutorialManager>.Instance.IsUndoChargeable)
        {
            if (GenericSingletonMonoBehaviour<TutorialManager>.Instance.IsUndoChargeable)
            {
                UndoCount--;
            }
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RunUndoCount++;
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.NumberOfUndos++;
            GenericSingletonMonoBehaviour<AnalyticsController>.Instance.OnBoosterUsed(button);
            SessionEventController.TriggerRetractLastMove();
            button.OnValueChanged(UndoCount);
        }
        else if (!button.thisBoosterData.PurchasedOnce(button))
        {
            panel.Pop = true;
        }
    }

    private void OnWatchVideoPressed()
    {
        panel.Pop = false;
        GenericSingletonMonoBehaviour<BoosterPanelManager>.Instance.TriggerWatchVideoPanel(button);
        if (!GenericSingletonMonoBehaviour<AdController>.Instance.ShowRewardedVideo())
        {
            GenericSingletonMonoBehaviour<BoosterPanelManager>.Instance.CloseAllPanels();
        }
    }

    private void OnBoosterRewarded(Booster booster)
    {
        if (booster != Booster.Undo)
        {
            return;
        }
        UndoCount = GenericSingletonMonoBehaviour<BoosterParameterController>.Instance.GetBoosterToken(Booster.Undo);
        button.thisBoosterData.purchasedOnce = true;
        button.AnimateTo(UndoCount);
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.OnBoosterRefilled(button);
    }
}
