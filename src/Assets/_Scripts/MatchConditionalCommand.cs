/*
 * A queued step that runs act, then counts blocks placed on cells. At each hand spawn after two or
 * more placements it runs afterAct and registers a one-second game timer. When the timer fires,
 * the timer removes all three event subscriptions and starts the next command taken from
 * otherCommandQueue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MatchConditionalCommand : QueueCommand
{
	private Queue<Command> otherCommandQueue;

	private Action act;

	private Action afterAct;

	private int placedBlockCount;

	public MatchConditionalCommand(Action act, Queue<Command> otherCommandQueue, Queue<Command> commandQueue, Action afterAct)
		: base(commandQueue)
	{
		this.otherCommandQueue = otherCommandQueue;
		this.act = act;
		this.afterAct = afterAct;
	}

	public override void Execute()
	{
		act();
		SessionEventController.OnBlockPlacedOnCell += OnBlockPlacedOnCell;
		SessionEventController.OnMatchOccured += OnMatchOccured;
		SessionEventController.OnHandSpawned += OnHandSpawned;
	}

	private void OnHandSpawned(Hand hand)
	{
		// Example: after one placement a hand spawn is ignored; after the second placement the
		// next spawn runs afterAct and starts the one-second timer.
		if (placedBlockCount >= 2)
		{
			TimerUtility.Instance.RegisterTimer(1f, CountdownScope.Game, delegate
			{
				UnregisterCallbacks(condition: false);
			});
			if (afterAct != null)
			{
				afterAct();
			}
		}
	}

	private void OnMatchOccured(List<BoardCell> boardCellList, int number)
	{
	}

	private void OnBlockPlacedOnCell(global::Block block, BoardCell boardCell)
	{
		placedBlockCount++;
	}

	/// <summary>
	/// condition picks how the step exits: true finishes through Done, while false hands control to
	/// the head of otherCommandQueue and does nothing if that queue is empty.
	/// </summary>
	private void UnregisterCallbacks(bool condition)
	{
		SessionEventController.OnBlockPlacedOnCell -= OnBlockPlacedOnCell;
		SessionEventController.OnMatchOccured -= OnMatchOccured;
		SessionEventController.OnHandSpawned -= OnHandSpawned;
		if (condition)
		{
			Done();
		}
		else if (otherCommandQueue.Count > 0)
		{
			otherCommandQueue.Dequeue().Execute();
		}
	}
}
