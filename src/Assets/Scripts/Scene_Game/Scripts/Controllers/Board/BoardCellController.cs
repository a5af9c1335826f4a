/*
 * Visual controller for one board cell. It holds the cell's BoardCell model and toggles its
 * highlight, shadow and dust animation when asked. The highlight sprite switches between the
 * default and red sprites from SpriteHandler. Each show, hide and sprite change first checks the
 * current state, so repeated calls do no extra work.
 */
using Prime31.ZestKit;
using UnityEngine;

public class BoardCellController : MonoBehaviour
{
    private BoardCell boardCell;
    [SerializeField] private GameObject highlight;
    [SerializeField] private SpriteRenderer highlightRenderer;
    [SerializeField] private GameObject shadow;
    [SerializeField] private Animator animator;
    /// <summary>
    /// The trigger name is hashed once per instance, so TriggerBlockDustAnim avoids a string lookup
    /// on every call.
    /// </summary>
    private int dropDustHash = Animator.StringToHash("DropDust");
    public BoardCell BoardCell
    {
        get { return boardCell; }
    }

    /// <summary>
    /// Write-only. Each set looks up a BoxCollider2D on this object, which must be present.
    /// </summary>
    public bool CollisionEnabled
    {
        set { this.GetComponent<BoxCollider2D>().enabled = value; }
    }

    public void CreateBoardCell(BoardCell boardCell)
    {
        this.boardCell = boardCell;
    }

    public void ShowHighlight()
    {
        if (!highlight.activeInHierarchy)
        {
            highlight.SetActive(true);
        }
    }

    public void HideHighlight()
    {
        if (highlight.activeInHierarchy)
        {
            highlight.SetActive(false);
        }
    }

    public void TurnHighlightRed()
    {
        if (highlightRenderer.sprite != GenericSingletonMonoBehaviour<SpriteHandler>.Instance.highlightRed)
        {
            highlightRenderer.sprite = GenericSingletonMonoBehaviour<SpriteHandler>.Instance.highlightRed;
        }
    }

    public void TurnHighlightDefault()
    {
        if (highlightRenderer.sprite != GenericSingletonMonoBehaviour<SpriteHandler>.Instance.highlightDefault)
        {
            highlightRenderer.sprite = GenericSingletonMonoBehaviour<SpriteHandler>.Instance.highlightDefault;
        }
    }

    /// <summary>
    /// With smooth set, the shadow scales from 0.9 to 1 over 0.2 s. This happens only when the
    /// shadow was hidden, so a visible shadow is never re-animated.
    /// </summary>
    public void ShowShadow(bool smooth = false)
    {
        if (!shadow.activeInHierarchy)
        {
            shadow.SetActive(true);
            if (smooth)
            {
                shadow.transform.localScale = Vector3.one * 0.9f;
                var chain = new TweenChain();
                chain.appendTween(shadow.transform.ZKlocalScaleTo(Vector3.one, 0.2f).setEaseType(EaseType.QuintIn)).start();
            }
        }
    }

    public void HideShadow()
    {
        if (shadow.activeInHierarchy)
        {
            shadow.SetActive(false);
        }
    }

    public void TriggerBlockDustAnim()
    {
        animator.SetTrigger(dropDustHash);
    }
}
