/*
 * A queued step that runs its action and then finishes at once, so the queue advances without
 * waiting for any event.
 */
using System;
using System.Collections.Generic;

public class SimpleQueueCommand : QueueCommand
{
	private Action act;

	public SimpleQueueCommand(Action act, Queue<Command> commandQueue)
		: base(commandQueue)
	{
		this.act = act;
	}

	public override void Execute()
	{
		act();
		Done();
	}
}
