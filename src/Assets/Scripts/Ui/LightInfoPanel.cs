/*
 * Flashes a short localized message: text and background fade in over 0.3 s, hold for 0.5 s, fade
 * out over 0.3 s, and then the object deactivates itself. Each call to Pop stops and discards the
 * tweens from the previous call before starting its own.
 */
using Prime31.ZestKit;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LightInfoPanel : MonoBehaviour
{
    [SerializeField]
    private Text body;

    [SerializeField]
    private Image background;

    private DynamicLocalizedText tr;

    private List<TweenChain> twList = new List<TweenChain>();

    void Start()
    {
        // The phrase starts empty and is replaced on each Pop. The panel starts hidden.
        tr = new DynamicLocalizedText(string.Empty);
        gameObject.SetActive(false);
    }

    public void Pop(string bodyPhrase)
    {
        gameObject.SetActive(true);
        tr.Phrase = bodyPhrase;
        body.text = tr.Text;

        // Chains from an earlier Pop that are still running are stopped, so two fades never fight
        // over the same alpha.
        if (twList.Count > 0)
        {
            twList.ForEach(delegate (TweenChain item)
            {
                if (item != null && item.isRunning())
                {
                    item.stop();
                }
            });
            twList.Clear();
        }

        TweenChain firstChain = new TweenChain();
        TweenChain secondChain = new TweenChain();

        firstChain.appendTween(body.ZKalphaTo(1, .3f));
        // Only the body chain deactivates the object. The background chain has the same timing, so
        // both finish together.
        firstChain.appendTween(body.ZKalphaTo(0, .3f).setDelay(.5f).setCompletionHandler(delegate (ITween<float> tween)
        {
            gameObject.SetActive(false);
        }));

        secondChain.appendTween(background.ZKalphaTo(1, .3f));
        secondChain.appendTween(background.ZKalphaTo(0, .3f).setDelay(.5f));

        twList.Add(firstChain);
        twList.Add(secondChain);

        twList.ForEach(delegate (TweenChain item)
        {
            item.start();
        });

        
    }
}
