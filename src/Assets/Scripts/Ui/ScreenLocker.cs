/*
 * Overlay that blocks pointer input and shows its first child while locked, and can be darkened to
 * half alpha. Initialize must run before Lock or Darken, since it caches the image, the transform
 * and that child.
 */
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

public class ScreenLocker : MonoBehaviour
{
    Image image;
    RectTransform rectTm;
    RectTransform rotator;

    bool locked;

    public void Initialize()
    {
        image = GetComponent<Image>();
        rectTm = GetComponent<RectTransform>();
        gameObject.SetActive(false);
        rectTm.anchoredPosition = Vector2.zero;

        rotator = rectTm.GetChild(0).GetComponent<RectTransform>();
    }

    public bool Lock
    {
        get
        {
            return locked;
        }

        set
        {
            gameObject.SetActive(value);
            image.raycastTarget = value;
            // Moved to last sibling on every set, so it draws over the other siblings and receives
            // raycasts ahead of them.
            rectTm.SetAsLastSibling();
            rotator.gameObject.SetActive(value);
            locked = value;
        }
    }

    public bool Darken
    {
        set
        {
            // Fades to half alpha when true and to zero when false, over 0.3 s.
            image.ZKalphaTo(value ? .5f : 0, .3f).start();
        }
    }
}
