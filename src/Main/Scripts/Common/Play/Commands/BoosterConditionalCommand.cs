/*
 * Queue command that runs an action and finishes only once a booster is unlocked. If one already
 * is, Done follows after a one-second game timer. Otherwise it listens for a claimable booster or
 * a wind direction change and rechecks on each. Once a booster is unlocked it drops both
 * listeners; if the linked rainbow piece command is still running, it waits for that to complete
 * before running afterAct and calling Done. Stop removes the listeners without finishing.
 */
using System;
using System.Collections.Generic;

public class BoosterConditionalCommand : QueueCommand {

	private Action act;
	private Action afterAct;
	private RainbowPieceConditionCommand rainbowPieceConditionCommand;
	/// <summary>
	/// Set when Execute starts and cleared right after Done; read through InProgress.
	/// </summary>
	private bool inProgress;

	public BoosterConditionalCommand(Action act, Queue<Command> commandQueue, RainbowPieceConditionCommand rainbowPieceConditionCommand, Action afterAct = null) : base(commandQueue) {
		this.act = act;
		this.afterAct = afterAct;
		this.rainbowPieceConditionCommand = rainbowPieceConditionCommand;
	}

	public override void Execute() {
		act();
		inProgress = true;
		if (UIEventController.TriggerHasUnlockedBooster()) {
			TimerUtility.Instance.RegisterTimer(1.0f, CountdownScope.Game, (string p) => {
				Done();
				inProgress = false;
			});
		} else {
			UIEventController.OnBoosterAvailableToClaim += OnFirstBoosterAvailable;
			SessionEventController.OnWindDirectionChanged += OnWindDirectionChanged;
		}
	}

	private void OnWindDirectionChanged(Direction direction) {
		if (UIEventController.TriggerHasUnlockedBooster()) {
			SessionEventController.OnWindDirectionChanged -= OnWindDirectionChanged;
			UIEventController.OnBoosterAvailableToClaim -= OnFirstBoosterAvailable;
			if (rainbowPieceConditionCommand != null && rainbowPieceConditionCommand.IsInProgress) {
				rainbowPieceConditionCommand.OnCompleted += OnCompleted;
			} else {
				if (afterAct != null) afterAct();
				TimerUtility.Instance.RegisterTimer(1.0f, CountdownScope.Game, (string value) => {
					Done();
					inProgress = false;
				});
			}
		}
		
	}

	private void OnCompleted() {
		if (afterAct != null) afterAct();
		rainbowPieceConditionCommand.OnCompleted -= OnCompleted;
		Done();
		inProgress = false;
	}

	/// <summary>
	/// Forwards to the wind handler so both events share one recheck; that handler ignores its
	/// direction, so Direction.Empty is passed.
	/// </summary>
	private void OnFirstBoosterAvailable(Booster booster) {
		OnWindDirectionChanged(Direction.Empty);
	}

	public bool InProgress { get { return inProgress; } }

	public void Stop() {
		UIEventController.OnBoosterAvailableToClaim -= OnFirstBoosterAvailable;
		SessionEventController.OnWindDirectionChanged -= OnWindDirectionChanged;
	}
}
