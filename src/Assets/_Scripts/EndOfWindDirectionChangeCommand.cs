/*
 * A queued step that runs an optional action, then waits for the session's wind-direction-change
 * completion event. When that event arrives it runs a second optional action and signals
 * completion through Done, either at once or after a game-scoped timer delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class EndOfWindDirectionChangeCommand : QueueCommand
{
	private Action beforeAction;

	private Action afterAction;

	private bool hasDelayAfter;

	private float afterDelayTime;

	public EndOfWindDirectionChangeCommand(Action beforeAction, Action afterAction, Queue<Command> commandQueue, bool hasDelayAfter = false, float afterDelayTime = 0f)
		: base(commandQueue)
	{
		this.beforeAction = beforeAction;
		this.afterAction = afterAction;
		this.hasDelayAfter = hasDelayAfter;
		this.afterDelayTime = afterDelayTime;
	}

	public override void Execute()
	{
		if (beforeAction != null)
		{
			beforeAction();
		}
		// Subscribing only after beforeAction has run means a completion raised synchronously
		// inside beforeAction is not seen by this step.
		SessionEventController.OnWindDirectionChangeCompleted += OnWindDirectionChangeCompleted;
	}

	private void OnWindDirectionChangeCompleted()
	{
		if (afterAction != null)
		{
			afterAction();
		}
		// Unsubscribing here stops a later wind change from running afterAction or Done a second
		// time.
		SessionEventController.OnWindDirectionChangeCompleted -= OnWindDirectionChangeCompleted;
		if (hasDelayAfter)
		{
			TimerUtility.Instance.RegisterTimer(afterDelayTime, CountdownScope.Game, delegate
			{
				Done();
			});
		}
		else
		{
			Done();
		}
	}
}
