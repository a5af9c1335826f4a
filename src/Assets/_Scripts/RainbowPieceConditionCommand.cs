/*
 * Runs a tutorial step around the first rainbow piece. Execute waits for the board to report one;
 * then act runs, the turn manager is told to wait, and after a 1.5 second game timer the piece on
 * that cell is highlighted beside an info panel over a darkened overlay. The next overlay click
 * undoes the overlay, panel and highlight, raises OnCompleted, notifies the tutorial manager and
 * clears the saved rainbow tutorial flag. IsInProgress is true from creation until that click,
 * which lets other commands wait on OnCompleted.
 */
using System;

public class RainbowPieceConditionCommand : Command
{
	private Piece rainbowPiece;

	private bool isInprogress;

	private Action act;

	private IHightlightable highlightable;

	private InfoPanel textboard;

	private BoardCell cell;

	public bool IsInProgress => isInprogress;

	/// <summary>
	/// Raised from ClickCallBack after the overlay and highlight are reset; other commands
	/// subscribe to it when IsInProgress is true.
	/// </summary>
	public event Action OnCompleted;

	public RainbowPieceConditionCommand(Action act, InfoPanel textboard)
	{
		this.act = act;
		this.textboard = textboard;
	}

	public override void Execute()
	{
		GenericSingletonMonoBehaviour<BoardManager>.Instance.OnRainbowPieceCreated += OnRainbowPieceCreated;
	}

	private void OnParticlesEnded()
	{
		// The piece is read from the stored cell only now, after the delay, not when the creation
		// event fired.
		rainbowPiece = cell.GetTopmostPiece();
		PieceController pieceController = SessionEventController.TriggerGetPieceController(rainbowPiece);
		// The highlight component is added at runtime and kept in a field so ClickCallBack can
		// Reset it.
		highlightable = pieceController.gameObject.AddComponent<SpriteHighlightItem>();
		GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(highlightable);
		textboard.SafePopWithParameters(popup: true, "tutorialheader13", "tutorialtext13", new UnityEngine.Vector2(0f, 630f), new System.Collections.Generic.List<InfoPanelType> { InfoPanelType.RainbowPiece }, hideCharacter: true);
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
		// The click handler is attached only once the panel and highlight exist, so the dismissing
		// click is the first one after they appear.
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickCallBack += ClickCallBack;
	}

	private void OnRainbowPieceCreated(BoardCell cell)
	{
		act();
		isInprogress = true;
		GenericSingletonMonoBehaviour<TurnManager>.Instance.WaitForRainbowPiece = true;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
		// Unsubscribing here means only the first rainbow piece created after Execute starts the
		// step.
		GenericSingletonMonoBehaviour<BoardManager>.Instance.OnRainbowPieceCreated -= OnRainbowPieceCreated;
		this.cell = cell;
		TimerUtility.Instance.RegisterTimer(1.5f, CountdownScope.Game, delegate
		{
			OnParticlesEnded();
		});
	}

	private void ClickCallBack(UnityEngine.EventSystems.PointerEventData obj)
	{
		textboard.SafePopWithParameters(popup: false, string.Empty, string.Empty, default(UnityEngine.Vector2));
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickCallBack -= ClickCallBack;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
		isInprogress = false;
		highlightable.Reset();
		if (this.OnCompleted != null)
		{
			this.OnCompleted();
		}
		GenericSingletonMonoBehaviour<TutorialManager>.Instance.TriggerEvent(EventName.TUTORIAL_RAINBOWSTONE_COMPLETED);
		GenericSingletonMonoBehaviour<TurnManager>.Instance.WaitForRainbowPiece = false;
		// Clearing this saved flag marks the rainbow tutorial as done in the player's saved data.
		GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RainbowTutorialEnabled = false;
	}

	/// <summary>
	/// Stop only removes the wait for a rainbow piece; once OnRainbowPieceCreated has run, the
	/// pending timer and the overlay click handler are not affected.
	/// </summary>
	public void Stop()
	{
		GenericSingletonMonoBehaviour<BoardManager>.Instance.OnRainbowPieceCreated -= OnRainbowPieceCreated;
	}
}
