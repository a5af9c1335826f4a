/*
 * Shows the raccoon with a dialog box in two modes: a timed pop that shows and hides by itself,
 * and a held pop that stays until asked to hide. The private pop flag tracks only the held mode;
 * the timed PopWithText(string) never touches it. The raccoon and the box scale on separate tween
 * chains so they animate side by side.
 */
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

public class RacoonDialogBox : MonoBehaviour
{
	#region INSPECTOR

	[SerializeField]
	private RectTransform racoonTm;
	[SerializeField]
	private RectTransform dialogBoxTm;
	[SerializeField]
	private Text dialogText;

	#endregion

	#region PRIVATE_MEMEBERS

	/// <summary>
	/// True from the moment a held pop starts until its hide tween completes.
	/// </summary>
	private bool pop;
	private DynamicLocalizedText localizedText = new DynamicLocalizedText(string.Empty);

	#endregion

	#region PUBLIC_METHODS

	public void Initialize()
	{
		racoonTm.localScale = Vector3.zero;
		dialogBoxTm.localScale = Vector3.zero;
		racoonTm.gameObject.SetActive(false);
	}

	public void PopWithText(string phrase)
	{
		racoonTm.gameObject.SetActive(true);
		localizedText.Phrase = phrase;
		dialogText.text = localizedText.Text;

		// Timed pops use font size 80; held pops use 60.
		dialogText.fontSize = 80;

		TweenChain tweenChain = new TweenChain();

		tweenChain.appendTween(
			racoonTm.ZKlocalScaleTo(Vector3.one, 0.3f).setEaseType(EaseType.QuadOut).setDelay(0)
		);

		// The raccoon shrinks after its 0.3s grow plus a 0.6s hold. The box chain below starts
		// 0.05s later and holds for only 0.5s, so the box grows just after the raccoon and shrinks
		// just before it.
		tweenChain.appendTween(
			racoonTm.ZKlocalScaleTo(Vector3.zero, 0.3f).setEaseType(EaseType.QuadIn).setDelay(.6f).setCompletionHandler((val) =>
			{
				dialogBoxTm.localScale = Vector3.zero;
				racoonTm.gameObject.SetActive(false);
			})
		);

		TweenChain newTween = new TweenChain();

		newTween.appendTween(
			dialogBoxTm.ZKlocalScaleTo(Vector3.one, 0.3f).setEaseType(EaseType.QuadOut).setDelay(.05f)
		);

		newTween.appendTween(
			dialogBoxTm.ZKlocalScaleTo(Vector3.zero, 0.3f).setEaseType(EaseType.QuadIn).setDelay(.5f)
		);

		tweenChain.start();
		newTween.start();
	}

	public void PopWithText(bool pop, string phrase)
	{
		// Already held open: only the text changes, and no new animation runs.
		if (pop && this.pop)
		{
			localizedText.Phrase = phrase;
			dialogText.text = localizedText.Text;
		}
		else if (pop)
		{
			dialogText.fontSize = 60;
			racoonTm.gameObject.SetActive(true);

			localizedText.Phrase = phrase;
			dialogText.text = localizedText.Text;

			TweenChain tweenChain = new TweenChain();
			tweenChain.appendTween(
				racoonTm.ZKlocalScaleTo(Vector3.one, 0.3f).setEaseType(EaseType.QuadOut).setDelay(0)
			);
			dialogBoxTm.ZKlocalScaleTo(Vector3.one, 0.3f).setEaseType(EaseType.QuadOut).setDelay(.05f).start();
			tweenChain.start();
			this.pop = true;
		}
		else
		{
			// Hide: only the raccoon is tweened. The box is snapped to zero and the flag cleared
			// when that tween completes, so a new held pop during those 0.3s still takes the
			// text-only branch.
			racoonTm.ZKlocalScaleTo(Vector3.zero, 0.3f).setEaseType(EaseType.QuadIn).setCompletionHandler((val) =>
			{
				dialogBoxTm.localScale = Vector3.zero;
				racoonTm.gameObject.SetActive(false);
				this.pop = false;
			}).start();
		}
	}

	#endregion
}
