/*
 * Queue command whose stored delegate has ListenerFunc appended; invoking that delegate calls
 * Done, while Execute itself does nothing.
 */
using System;
using System.Collections.Generic;

public class CallbackQueueCommand : QueueCommand {
	private Action act;

	public CallbackQueueCommand(Action act,Queue<Command> commandQueue) : base(commandQueue) {
		this.act = act;
		this.act += ListenerFunc;
		
	}

	public override void Execute() {
		
	}

	private void ListenerFunc() {
		Done();
		act -= ListenerFunc;
	}
}
