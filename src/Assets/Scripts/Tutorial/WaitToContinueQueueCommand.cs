/*
 * A queue step that runs an action, then waits a set number of game-scope seconds before calling
 * Done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaitToContinueQueueCommand : QueueCommand 
{
	System.Action act;
	float waitForSecond;

	public WaitToContinueQueueCommand(System.Action act, float waitForSecond, Queue<Command> commandQueue) 
		: base(commandQueue)
	{
		this.act = act;
		this.waitForSecond = waitForSecond;
	}

	public override void Execute ()
	{
		act();
		TimerUtility.Instance.RegisterTimer(waitForSecond, CountdownScope.Game, (val)=> 
		{
			Done();

		}, null);
	}
}
