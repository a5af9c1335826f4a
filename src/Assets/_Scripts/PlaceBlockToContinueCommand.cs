/*
 * A queued step that runs act, then waits for a block placement on the given cell, or on any cell
 * when none was given. On that placement it runs actAfter and finishes.
 */
using System;
using System.Collections.Generic;

public class PlaceBlockToContinueCommand : QueueCommand
{
	private BoardCell cell;

	private Action act;

	private Action actAfter;

	public PlaceBlockToContinueCommand(Action act, BoardCell cell, Queue<Command> commandQueue, Action actAfter = null)
		: base(commandQueue)
	{
		this.cell = cell;
		this.act = act;
		this.actAfter = actAfter;
	}

	public override void Execute()
	{
		act();
		SessionEventController.OnBlockPlacedOnCell += OnBlockPlacedOnCell;
	}

	private void OnBlockPlacedOnCell(global::Block block, BoardCell cell)
	{
		// A null target cell accepts any placement; placements on other cells keep the handler
		// subscribed.
		if (this.cell == null || this.cell == cell)
		{
			if (actAfter != null)
			{
				actAfter();
			}
			SessionEventController.OnBlockPlacedOnCell -= OnBlockPlacedOnCell;
			Done();
		}
	}
}
