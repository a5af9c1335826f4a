/*
 * Waits for the overlay's next button. Execute enables clicks and runs the action, then after 0.3
 * seconds hooks OnTap and shows the button. A tap runs afterAct and finishes the command. Cancel
 * removes the hook and hides the button without calling Done.
 */
using System;
using System.Collections.Generic;

public class ClickNextToContinueCommand : QueueCommand {
	private Action act;
	private Action afterAct;
	private InfoPanel infoPanel;
	private bool cancelled;

	public ClickNextToContinueCommand(Action act, Queue<Command> commandQueue, InfoPanel infoPanel = null, Action afterAct = null) : base(commandQueue) {
		this.act = act;
		this.afterAct = afterAct;
		this.infoPanel = infoPanel;
	}

	public override void Execute() {
		cancelled = false;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
		act();
		TimerUtility.Instance.RegisterTimer(0.3f, CountdownScope.Game, (string param) => {
			// Cancel may run before the 0.3-second delay ends; this flag stops the hook being
			// added afterwards.
			if (cancelled) return;
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.OnNextButtonPressedListeners += OnTap;
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.EnableNextButton = true;
		});
		
	}

	private void OnTap() {
		// Taps are ignored while a given info panel is closed, leaving the button and the hook in
		// place.
		if (infoPanel != null && !infoPanel.Open) return;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.OnNextButtonPressedListeners -= OnTap;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.EnableNextButton = false;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
		if (afterAct != null) afterAct();
		Done();
	}

	public void Cancel() {
		cancelled = true;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.OnNextButtonPressedListeners -= OnTap;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.EnableNextButton = false;
	}
}
