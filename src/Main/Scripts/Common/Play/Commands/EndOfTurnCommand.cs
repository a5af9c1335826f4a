/*
 * Queue command that runs beforeAct and waits for the turn manager's next turn end. It then runs
 * afterAct and calls Done, optionally after afterDelayTime seconds on a game timer.
 */
using System;
using System.Collections.Generic;

class EndOfTurnCommand : QueueCommand {
	private Action beforeAct;
	private Action afterAct;
	private bool hasDelayAfter;
	private float afterDelayTime;

	public EndOfTurnCommand(Action afterAct, Action beforeAct, Queue<Command> commandQueue, bool hasDelayAfter = false, float afterDelayTime = 0.0f) : base(commandQueue) {
		this.afterAct = afterAct;
		this.beforeAct = beforeAct;
		this.hasDelayAfter = hasDelayAfter;
		this.afterDelayTime = afterDelayTime;
	}

	public override void Execute() {

		if (beforeAct != null) beforeAct();
		// Subscribing after beforeAct means a turn end raised inside beforeAct is not counted.
		TurnManager.Instance.OnTurnEnded += OnTurnEnded;
		
	}

	private void OnTurnEnded() {
		if (afterAct != null) afterAct();
		TurnManager.Instance.OnTurnEnded -= OnTurnEnded;
		if (hasDelayAfter) {
			TimerUtility.Instance.RegisterTimer(afterDelayTime, CountdownScope.Game, (string val) => Done());
		} else {
			Done();
		}
	}
}
