/*
 * Drives one tutorial message board taken from TutorialHolder: it fills the board's Text from a
 * DynamicLocalizedText, slides the board in from the right and out to the left with ZestKit
 * tweens, fires Animator triggers, highlights it, and passes clicks on its child "buttons" object
 * on as OnDoneButtonPressed or OnCancelButtonPressed. The enabled field records whether the board
 * is shown and picks which of four slide paths EnableWithAnimation takes. Set position before
 * showing the board, since every slide targets it.
 */
using UnityEngine;
using UnityEngine.UI;

using Prime31.ZestKit;
using System;
using UnityEngine.EventSystems;

public class TutorialTextBoard
{
	
	DynamicLocalizedText localizedText;
	
	GameObject boardGo;
	Text bodyText;
	RectTransform tm;
	IHightlightable highlightItem;
	bool enabled;
	Animator animator;
	GameObject buttons = null;

    public TutorialTextBoard(string textKey, GOItems item = GOItems.TutorialBoard)
	{
		localizedText = new DynamicLocalizedText(textKey, null);
		boardGo = TutorialHolder.Instance.GetItem(item);
		bodyText = boardGo.GetComponentInChildren<Text>(true);
		bodyText.text = localizedText.Text;
		tm = boardGo.GetComponent<RectTransform>();
		highlightItem = boardGo.GetComponent<UIHighlightItem>();
		animator = boardGo.GetComponentInChildren<Animator>();	

		// Finds the direct child named "buttons"; if several share the name the last one wins, and
		// without one the button events never fire and ButtonsEnabled reads false.
		for( int i = 0; i < transform.childCount; i++ )
		{
			if( boardGo.transform.GetChild(i).name == "buttons" )
			{
				buttons = boardGo.transform.GetChild(i).gameObject;
			}
		}

		var cl = new ClickListener[]{ };
		if( buttons != null )
		{
			cl = buttons.GetComponentsInChildren<ClickListener>();

			if( cl != null )
			{
				foreach( var c in cl )
				{
					// Commit buttons raise OnDoneButtonPressed and Cancel buttons raise
					// OnCancelButtonPressed; buttons of any other type get no handler.
					if( c.buttontype == ButtonType.Commit )
					{
						c.OnClick += this.OnDoneButtonAction;
					}
					else if( c.buttontype == ButtonType.Cancel )
					{
						c.OnClick += this.OnCancelButtonAction;
					}
				}
			}
		}
	}

    public event Action OnDoneButtonPressed;
    public event Action OnCancelButtonPressed;

	/// <summary>
	/// Write-only: stores the phrase, then copies the resolved localized string into the body text.
	/// </summary>
	public string Text 
	{
		set
		{
			localizedText.Phrase = value;
			bodyText.text = localizedText.Text;
		}

	}

	public RectTransform transform
	{
		get
		{
			return tm;
		}
	}

	public bool ButtonsEnabled 
	{
		get
		{
			if( buttons != null ) { return buttons.activeInHierarchy; }
			return false;
		}
		set
		{
			if( buttons != null ) { buttons.SetActive( value ); }
		}
	}

	public Vector2 position { get; set; }

	/// <summary>
	/// Only false does anything, sliding the board out or hiding it; true is ignored, so boards are
	/// shown through EnableWithAnimation.
	/// </summary>
	public bool Enabled 
	{
		set
		{
			if(!value)
			{
				EnableWithAnimation(Vector2.zero, string.Empty, false);
			}
		}
	}

	/// <summary>
	/// Toggles the GameObject directly with no tween and without updating enabled, so a later
	/// EnableWithAnimation still chooses its path from the earlier state.
	/// </summary>
	public bool PopUp
	{
		set
		{
			boardGo.SetActive(value);
		}
	}

	public void EnableWithAnimation(Vector2 pos, string text, bool active, TutorialAnimations anim = TutorialAnimations.None)
	{
		// Shown and staying shown: slide 1000 units left of position in 0.3 s, jump to 1000 units
		// right, swap the text and play the clip, then slide back into position.
		if(enabled && active)
		{
			transform.ZKanchoredPositionTo(this.position + Vector2.right * -1000, 0.3f)
				.setEaseType( EaseType.CubicIn )
				.setCompletionHandler((val)=>{

					transform.anchoredPosition = this.position + Vector2.right * 1000;
					this.Text = text;
					TriggerAnimation(anim);
					transform.ZKanchoredPositionTo(this.position, 0.3f)
						.setEaseType( EaseType.CubicOut )
						.setCompletionHandler((val2)=>{
					}).start();

			}).start();
		}
		else if(!enabled && active)
		{
			// Hidden to shown: activate, start 1000 units right of position, set text and clip,
			// and slide in.
			boardGo.SetActive(active);
			transform.anchoredPosition = this.position + Vector2.right * 1000;
			this.Text = text;
			TriggerAnimation(anim);
			transform.ZKanchoredPositionTo(this.position, 0.3f)
				.setEaseType( EaseType.CubicOut )
				.setCompletionHandler((val2)=>{
			}).start();
		}
		else if(enabled && !active)
		{
			// Shown to hidden: slide left, then trigger the clip and deactivate only once the
			// tween ends.
			transform.ZKanchoredPositionTo(this.position + Vector2.right * -1000, 0.3f)
				.setEaseType( EaseType.CubicIn )
				.setCompletionHandler((val)=>{
					TriggerAnimation(anim);
					boardGo.SetActive(active);
			}).start();
		}
		else
		{
			// Already hidden and staying hidden: no tween, the change applies at once.
			TriggerAnimation(anim);
			boardGo.SetActive(active);
		}
		// Updated at once, before any tween finishes, so a second call made during a slide picks
		// its path from the new state.
		enabled = active;
	}

	public TutorialAnimations NextTutorialClip { get; set; }

	public void TriggerAnimation(TutorialAnimations anim)
	{
		// Drop, Match and Reset set the Animator trigger of the same name; any other value, such
		// as None, does nothing.
		switch(anim)
		{
			case TutorialAnimations.Drop:
			{
				animator.SetTrigger("Drop");
			}
			break;
			case TutorialAnimations.Match:
			{
				animator.SetTrigger("Match");
			}
			break;
			case TutorialAnimations.Reset:
			{
				animator.SetTrigger("Reset");
			}
			break;
		}
	}

	public bool Highlight
	{
		set
		{
			// True hands the item to HighlightManager; false resets it directly.
			if(value)
				HighlightManager.Instance.HighlightItem(highlightItem);
			else
				highlightItem.Reset();
		}
	}

	/// <summary>
	/// Subscribed in the constructor; the pointer data is dropped and the matching event is raised
	/// only if it has listeners.
	/// </summary>
	public void OnCancelButtonAction(PointerEventData eventData)
	{
		if( OnCancelButtonPressed != null ) OnCancelButtonPressed();
	}

	public void OnDoneButtonAction(PointerEventData eventData)
	{
		if( OnDoneButtonPressed != null ) OnDoneButtonPressed();
	}
}
