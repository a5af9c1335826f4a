/*
 * A queued step that enables overlay clicks, runs act, and finishes on the next overlay tap,
 * running afterAct first. When an info panel is given, taps are ignored while that panel is
 * closed. Cancel removes the tap handler and disables clicks without calling Done.
 */
using System;
using System.Collections.Generic;

public class TapToContinueCommand : QueueCommand
{
	private Action act;

	private Action afterAct;

	private InfoPanel infoPanel;

	public TapToContinueCommand(Action act, Queue<Command> commandQueue, InfoPanel infoPanel = null, Action afterAct = null)
		: base(commandQueue)
	{
		this.act = act;
		this.afterAct = afterAct;
		this.infoPanel = infoPanel;
	}

	public override void Execute()
	{
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
		act();
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.TapCallback += OnTap;
	}

	private void OnTap()
	{
		// Returning here keeps the handler subscribed, so a later tap made while the panel is open
		// still completes the step.
		if (infoPanel != null && !infoPanel.Open)
		{
			return;
		}
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.TapCallback -= OnTap;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
		if (afterAct != null)
		{
			afterAct();
		}
		Done();
	}

	/// <summary>
	/// Done is not called here, so the queue does not advance past a cancelled step.
	/// </summary>
	public void Cancel()
	{
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.TapCallback -= OnTap;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
	}
}
