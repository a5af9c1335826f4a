using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Waits for a wind direction change, runs act, then completes once the undo button is visible.
/// </summary>
public class UndoConditionalCommand : QueueCommand 
{
	System.Action act;

	public UndoConditionalCommand(System.Action act, Queue<Command> commandQueue) : base(commandQueue) 
	{
		this.act = act;
	}

	public override void Execute ()
	{
		// act does not run here. It runs only on the next wind direction change.
		SessionEventController.OnWindDirectionChanged += OnWindDirectionChanged;
	}


	void OnWindDirectionChanged (Direction direction)
	{
		act();

        //To make sure the Undo button has a chance to appear.
        TimerUtility.Instance.RegisterTimer(0.1f, CountdownScope.Game, (obj) => {

            //Done when the Undo button appeared.
            if (UnDoController.Instance.ButtonVisible)
            {
                Done();
            }

            //Otherwise wait for a block is placed
            else
            {
                // If the button is not visible after 0.1 s, every placed block rechecks. The
                // handler stays subscribed until the button shows.
                SessionEventController.OnBlockPlacedOnCell += OnBlockPlacedOnCell;
            }
        });

		// Unsubscribing right away means only the first change counts, even though the timer has
		// not fired yet.
		SessionEventController.OnWindDirectionChanged -= OnWindDirectionChanged;
	}

	void OnBlockPlacedOnCell (Block block, BoardCell boardCell)
	{
        if (UnDoController.Instance.ButtonVisible)
        {
            Done();
            SessionEventController.OnBlockPlacedOnCell -= OnBlockPlacedOnCell;
        }
	}
}
