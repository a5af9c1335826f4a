using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaitToContinueQueueCommand : QueueCommand 
{
	System.Action act;
	float waitForSecond;

	public WaitToContinueQueueCommand(System.Action act, float watForSecond, Queue<Command> commandQueue) 
		: base(commandQueue)
	{
		this.act = act;
		waitForSecond = watForSecond;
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
