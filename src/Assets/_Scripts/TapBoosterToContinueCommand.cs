/*
 * A queued step that runs act and then finishes on the next booster-claim-started UI event. It
 * unsubscribes before calling Done so that only one claim is counted.
 */
using System;
using System.Collections.Generic;

public class TapBoosterToContinueCommand : QueueCommand
{
	private Action act;

	public TapBoosterToContinueCommand(Action act, Queue<Command> commandQueue)
		: base(commandQueue)
	{
		this.act = act;
	}

	public override void Execute()
	{
		act();
		UIEventController.OnBoosterClaimStarted += OnBoosterSessionStarted;
	}

	private void OnBoosterSessionStarted(Booster booster)
	{
		UIEventController.OnBoosterClaimStarted -= OnBoosterSessionStarted;
		Done();
	}
}
