/*
 * Shows a raccoon with a dialog line, fades both out and slides the panel upward, then hides the
 * panel and may show a run interstitial. Initialize caches the components and hides everything, so
 * it must run before PopWithText. PopWithText starts two tween chains together: one for the
 * raccoon, its fades and the slide, and one for the dialog box scale-in. The Pop flag stays true
 * from the start of a sequence until the slide completes.
 */
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RaccoonFeedback : MonoBehaviour
{
	#region INSPECTOR

	[SerializeField]
	private Vector2 initialPosition = new Vector2(-438, 721);
	[SerializeField]
	private RectTransform racoonTm;
	[SerializeField]
	private RectTransform dialogBoxTm;
	[SerializeField]
	private TextMeshProUGUI dialogText;
	[SerializeField]
	private float textHoldDuration = .2f;
	[SerializeField]
	private EaseType raccoonPopTween;
	[SerializeField]
	private EaseType upTranslateTween;
	[SerializeField]
	private EaseType fadingTween;
	[SerializeField]
	private Vector2 upTranslatePosition;

	#endregion

	#region PRIVATE_MEMEBERS

	private RectTransform thisRect;
	private Image raccoonImage;
	/// <summary>
	/// Reused for each phrase: PopWithText sets its Phrase and then reads back the localized Text.
	/// </summary>
	private DynamicLocalizedText localizedText = new DynamicLocalizedText(string.Empty);

	#endregion

	#region PUBLIC_METHODS

	public void Initialize()
	{
		thisRect = gameObject.GetComponent<RectTransform>();
		raccoonImage = racoonTm.gameObject.GetComponent<Image>();
		thisRect.anchoredPosition = initialPosition;
		racoonTm.localScale = Vector3.zero;
		dialogBoxTm.localScale = Vector3.zero;
		gameObject.SetActive(false);
	}

	public void PopWithText(string phrase)
	{
		gameObject.SetActive(true);
		localizedText.Phrase = phrase;
		dialogText.text = localizedText.Text;
		// Position, scales and alphas are reset on every call, so a sequence that ended faded out
		// and moved up starts again from the hidden, fully opaque state.
		thisRect.anchoredPosition = initialPosition;
		racoonTm.localScale = Vector3.zero;
		dialogBoxTm.localScale = Vector3.zero;
		raccoonImage.color = Color.white;
		Color textColor = dialogText.color;
		textColor.a = 1;
		dialogText.color = textColor;

		TweenChain tweenChain = new TweenChain();
		Pop = true;

		// The raccoon scales in over 0.4s. When it lands, the text and the raccoon image each wait
		// textHoldDuration and then fade to zero over 0.5s, running alongside the rest of the
		// chain.
		tweenChain.appendTween(racoonTm.ZKlocalScaleTo(Vector3.one, 0.4f).setEaseType(raccoonPopTween).setCompletionHandler((val) =>
		{
			dialogText.ZKAlphaTo(0, .5f).setDelay(textHoldDuration).setEaseType(fadingTween).start();
			raccoonImage.ZKalphaTo(0, .5f).setDelay(textHoldDuration).setEaseType(fadingTween).start();
		}));

		// This is the second step of the chain: after textHoldDuration the whole panel slides by
		// upTranslatePosition over 0.5s. Its completion hides the panel and clears Pop, then
		// requests a run interstitial only when all three interstitial flags allow it.
		tweenChain.appendTween(thisRect.ZKanchoredPositionTo(initialPosition + upTranslatePosition, 0.5f)
			.setEaseType(upTranslateTween).setDelay(textHoldDuration).setCompletionHandler((val) =>
			{
				gameObject.SetActive(false);
				Pop = false;
				if (GenericSingletonMonoBehaviour<InterstitialController>.Instance.IsNewVersionEnabled &&
					GenericSingletonMonoBehaviour<InterstitialController>.Instance.ShowAdInRunEnabled &&
					GenericSingletonMonoBehaviour<InterstitialController>.Instance.RunInterstitialAllowed)
				{
					GenericSingletonMonoBehaviour<InterstitialController>.Instance.ShowRunInterstitial("Score Feedback");
				}
			}));

		TweenChain newTween = new TweenChain();

		// The dialog box gets its own chain so it grows at the same time as the raccoon rather
		// than after it.
		newTween.appendTween(dialogBoxTm.ZKlocalScaleTo(Vector3.one, 0.4f).setEaseType(raccoonPopTween));
		tweenChain.start();
		newTween.start();
	}

	public bool Pop { get; set; }

	#endregion
}
