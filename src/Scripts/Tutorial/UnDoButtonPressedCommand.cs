using UnityEngine;
using Prime31.ZestKit;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

/// <summary>
/// Send when player taps on UnDo button, can send us callback when last move is retracted
/// </summary>
public class UnDoButtonPressedCommand : QueueCommand 
{
	Action act;
    Action afterAction;

	public UnDoButtonPressedCommand(Action act, Queue<Command> commandQueue, Action afterAction = null)  : base(commandQueue)
	{
		this.act = act;
        this.afterAction = afterAction;
	}

	public override void Execute ()
	{
		act();
		// Subscriptions are made after act, so a retraction raised synchronously inside act is not
		// seen.
		SessionEventController.OnLastMoveRetracted += OnLastMoveRetracted;
		OverlayManager.Instance.TapCallback += OnLastMoveRetracted;
	}

	/// <summary>
	/// A retracted move or an overlay tap, whichever comes first, completes the command. Both
	/// handlers are then removed, and afterAction runs before Done.
	/// </summary>
	void OnLastMoveRetracted()
	{
        if(afterAction != null)
        {
            afterAction();
        }
		Done();
		SessionEventController.OnLastMoveRetracted -= OnLastMoveRetracted;
		OverlayManager.Instance.TapCallback -= OnLastMoveRetracted;
	}
}
