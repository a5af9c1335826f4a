/*
 * Shows an info box with a tail pointer above an inactive booster slot, with booster text and a UI
 * highlight. The constructor takes the box from the tutorial holder, adds a highlight component
 * and finds the tail's child RectTransform. Callers set Booster, then Section, then Enabled. Once
 * enabled, the next overlay click closes the box, clears its highlight and reports that booster
 * highlighting has ended.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InactiveBoosterBoard
{

    private IHightlightable highlightItem;

    private GameObject go;

    private Text text;

    private Booster booster;

    private RectTransform tm, tailTm;

    public InactiveBoosterBoard()
    {
        go = GenericSingletonMonoBehaviour< TutorialHolder >.Instance.GetItem( GOItems.InactiveBoosterInfoBox );
        tm = go.GetComponent< RectTransform >();
        text = go.GetComponentInChildren< Text >();
        this.highlightItem = go.AddComponent<UIHighlightItem>();

        for ( int i = 0; i < tm.childCount; i++ )
        {
            // Looks for a direct child named exactly "tail" and uses that child's first child.
            // Section needs this to have been found.
            if ( tm.GetChild( i ).name == "tail" )
                this.tailTm = tm.GetChild( i ).GetChild(0).GetComponent< RectTransform >();
        }
        go.SetActive( false );
    }

    public bool Highlight
    {
        set
        {
            if ( value )
            {
                GenericSingletonMonoBehaviour< HighlightManager >.Instance.HighlightItem( highlightItem );
            }
            else
            {
                highlightItem.Reset();
            }
        }
    }

    public Booster Booster
    {
        get
        {   
            return this.booster; 
        }
        set
        { 
            this.booster = value;
            text.text = BoosterNameParameters.GetBoosterText( value );
            // Setting the booster resets the box position, so Section must be set after Booster
            // for its offsets to stay.
            tm.anchoredPosition = Vector2.zero; 
        }
    }

    public BoosterSection Section
    {
        set
        {
            // The first and second slots only move the box horizontally. Any other section also
            // moves the tail 190 units to the right.
            if ( value == BoosterSection.FirstBooster )
            {
                tm.anchoredPosition = new Vector2( -251, 306 );
                tailTm.anchoredPosition = new Vector2( 0, -85 );
            }
            else if ( value == BoosterSection.SecondBooster )
            {
                tm.anchoredPosition = new Vector2( 143,  306 );
                tailTm.anchoredPosition = new Vector2( 0, -85 );
            }
            else
            {
                tm.anchoredPosition = new Vector2( 360, 306 );
                tailTm.anchoredPosition = new Vector2( 190, -85 );
            }
        }
    }

    public bool Enabled
    {
        get { return go.activeInHierarchy; }
        // Enabling subscribes to overlay clicks, and disabling unsubscribes and turns overlay
        // clicks off. Enabling twice without disabling would subscribe the handler twice.
        set
        {
            if ( value )
                GenericSingletonMonoBehaviour< OverlayManager >.Instance.ClickCallBack += ClickCallBack;
            else
            {
                GenericSingletonMonoBehaviour< OverlayManager >.Instance.ClickCallBack -= ClickCallBack;
                GenericSingletonMonoBehaviour< OverlayManager >.Instance.ClickEnabled = false;
            }
            go.SetActive( value );
        }
    }
    /// <summary>
    /// Any overlay click while the box is shown closes it and ends the booster highlight.
    /// </summary>
    private void ClickCallBack( PointerEventData obj )
    {
        this.Enabled = false;
        GenericSingletonMonoBehaviour< OverlayManager >.Instance.ClickEnabled = false;
        Highlight = false;
        UIEventController.TriggerBoosterHighlight( false );
    }
}
