/*
 * A queue step that runs an optional action, then plays a tween and calls Done when the tween
 * completes.
 */
using UnityEngine;

using Prime31.ZestKit;
using System.Collections;
using System.Collections.Generic;
using System;

public class TweenQueueCommand<T> : QueueCommand where T : struct
{
	ITween<T> tween;
	Action act;

	public TweenQueueCommand(ITween<T> tween, Queue<Command> commandQueue, Action act = null) : base(commandQueue)
	{
		this.tween = tween;
		this.act = act;

		tween.setCompletionHandler((val)=>{
			Done();
		});
	}

	public override void Execute ()
	{
		if(act != null)
		{
			act();
		}

		// Done fires from the completion handler set in the constructor.
		tween.start();
	}

}
