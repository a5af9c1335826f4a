/*
 * Base class for popups tied to a booster button. Subclasses supply CurrentBooster, opening and
 * instant closing. They may also override InitializePanel and PopUp, whose base versions do
 * nothing on set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class Panel : MonoBehaviour
{
    public bool pop;
    public RectTransform tm { get; set; }
    protected GameObject go;

    protected IHightlightable highlightable;

    public abstract BoosterBase CurrentBooster
    {
        get;
        set;
    }

    public virtual void InitializePanel()
    {
        ;
    }

    public virtual bool PopUp
    {
        get { return pop; }
        set
        {
            ;
        }
    }

    /// <summary>
    /// Matches the overlay click callback signature. Re-sending the current booster lets
    /// PopUpWithBooster treat an outside click as a toggle.
    /// </summary>
    protected void OnButtonPressed(PointerEventData eventdata)
    {
        PopUpWithBooster(CurrentBooster);
    }

    public abstract void PopUpWithBooster(BoosterBase boosterButton);
    public abstract void CloseImmediately();
}
