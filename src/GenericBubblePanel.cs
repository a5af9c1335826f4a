/*
 * Shows and hides a speech bubble by scaling its RectTransform with ZestKit tweens; Initialize
 * must run before Pop, since Pop uses the transform and localized text that Initialize sets up.
 */
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A speech bubble with a localized phrase, popped at a position.
/// </summary>
public class GenericBubblePanel : MonoBehaviour
{
    [SerializeField]
    private Text text;

    private RectTransform tm;
    private DynamicLocalizedText localizedText;
    private bool popped;

    public void Initialize()
    {
        tm = GetComponent<RectTransform>();
        localizedText = new DynamicLocalizedText(string.Empty);
        tm.localScale = Vector3.zero;
        gameObject.SetActive(false);
    }

    public void Pop(bool pop, Vector2 position = default(Vector2), string phraseKey = "")
    {
        if (pop)
        {
            popped = true;
            gameObject.SetActive(true);
            // Moves the bubble to the last sibling, so it is drawn on top of its siblings.
            tm.SetAsLastSibling();
            tm.anchoredPosition = position;
            localizedText.Phrase = phraseKey;
            text.text = localizedText.Text;
            // The scale resets to zero so that a repeated pop grows again from nothing.
            tm.localScale = Vector3.zero;
            tm.ZKlocalScaleTo(Vector3.one, 0.3f).setEaseType(EaseType.BackOut).start();
        }
        else if (popped)
        {
            popped = false;
            tm.ZKlocalScaleTo(Vector3.zero, 0.2f).setEaseType(EaseType.QuadIn).setCompletionHandler(tween =>
            {
                // A Pop(true) during the shrink sets popped again, so the bubble stays active.
                if (!popped)
                {
                    gameObject.SetActive(false);
                }
            }).start();
        }
    }
}
