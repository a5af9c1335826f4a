/*
 * A queued step that runs act, then waits for the next booster-unlocked UI event and runs
 * AfterAct. It finishes at once, or, while the given rainbow-piece condition command is still in
 * progress, only when that command raises OnCompleted.
 */
using System;
using System.Collections.Generic;

public class EndOfWindDirectionCommand : QueueCommand
{
	private Action act;

	private Action AfterAct;

	private RainbowPieceConditionCommand rainbowPieceConditionCommand;

	public EndOfWindDirectionCommand(Action act, Queue<Command> commandQueue, RainbowPieceConditionCommand rainbowPieceConditionCommand, Action AfterAct = null)
		: base(commandQueue)
	{
		this.act = act;
		this.AfterAct = AfterAct;
		this.rainbowPieceConditionCommand = rainbowPieceConditionCommand;
	}

	public override void Execute()
	{
		// act is called without a null check, so callers must always pass one.
		act();
		UIEventController.OnBoosterUnlocked += OnBoosterUnlocked;
	}

	private void OnBoosterUnlocked(Booster booster)
	{
		if (AfterAct != null)
		{
			AfterAct();
		}
		// A null condition command, or one that is not in progress, lets the step finish straight
		// away.
		if (rainbowPieceConditionCommand != null && rainbowPieceConditionCommand.IsInProgress)
		{
			rainbowPieceConditionCommand.OnCompleted += OnCompleted;
		}
		else
		{
			Done();
		}
		UIEventController.OnBoosterUnlocked -= OnBoosterUnlocked;
	}

	private void OnCompleted()
	{
		Done();
		rainbowPieceConditionCommand.OnCompleted -= OnCompleted;
	}
}
