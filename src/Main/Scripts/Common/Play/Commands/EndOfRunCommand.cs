/*
 * Queue command that runs an action and finishes at the next wind direction change. It subscribes
 * before running the action, so a change raised during act is caught, and it also records whether
 * a match occurred meanwhile. If the linked rainbow piece command is still in progress, AfterAct
 * and Done wait for its completion.
 */
using System;
using System.Collections.Generic;

public class EndOfRunCommand : QueueCommand {
	private Action act;
	private Action AfterAct;
	private bool matchOccured;
	private RainbowPieceConditionCommand rainbowPieceConditionCommand;

	public EndOfRunCommand(Action act, Queue<Command> commandQueue, Action AfterAct = null, RainbowPieceConditionCommand rainbowPieceConditionCommand = null) : base(commandQueue) {
		this.act = act;
		this.AfterAct = AfterAct;
		this.rainbowPieceConditionCommand = rainbowPieceConditionCommand;
		
	}

	public override void Execute() {
		SessionEventController.OnWindDirectionChanged += OnWindDirectionChanged;
		SessionEventController.OnMatchOccured += OnMatchOccured;
		act();
	}

	private void OnMatchOccured(List<BoardCell> boardCellList, int number) {
		matchOccured = true;
	}

	private void OnWindDirectionChanged(Direction dir) {
		// Both listeners are removed on the first change, so later changes and matches are not
		// seen.
		SessionEventController.OnWindDirectionChanged -= OnWindDirectionChanged;
		SessionEventController.OnMatchOccured -= OnMatchOccured;
		if (rainbowPieceConditionCommand != null && rainbowPieceConditionCommand.IsInProgress) {
			rainbowPieceConditionCommand.OnCompleted += OnCompleted;
		} else {
			if (AfterAct != null) AfterAct();
			Done();
		}
	}

	private void OnCompleted() {
		rainbowPieceConditionCommand.OnCompleted -= OnCompleted;
		if (AfterAct != null) AfterAct();
		Done();
	}
}
