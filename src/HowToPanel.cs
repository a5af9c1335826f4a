/*
 * Slides the how-to-play panel on and off screen, and keeps its page indicators in step with the
 * snapping scroll view. Initialize must be called first: it hooks the scroll's snap event and
 * caches the RectTransform. Pop(true) snaps to a page, slides the panel in and logs that page's
 * analytics event. Pop(false) slides it out and then deactivates it. Popped becomes true only
 * after the opening slide finishes, and the close button uses it to ignore presses during that
 * slide.
 */
using Prime31.ZestKit;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pairs one page indicator image with its header text.
/// </summary>
[Serializable]
class IndicatorAndHeader
{
    public Image image;
    public Text headerText;

    /// <summary>
    /// False fades in the active page: header alpha goes from 0 to 1 and the image colour from the
    /// dark tint to white over 0.1 s. True fades the header out and tints the image dark.
    /// </summary>
    public bool Hide
    {
        set
        {
            if (!value)
            {
                headerText.color = new Color(
                    headerText.color.r,
                    headerText.color.g,
                    headerText.color.b,
                    !value ? 0f : 1f );

                image.color =
                    !value ? new Color( 21, 51, 51, 255 ) / 255f : Color.white;
            }

            headerText.ZKalphaTo( value ? 0 : 1, 0.1f ).start();
            image.ZKcolorTo( value ? new Color( 21, 51, 51, 255 ) / 255f :
                                     Color.white, 0.1f ).start();
        }
    }
    /// <summary>
    /// Shows or hides the indicator image's GameObject.
    /// </summary>
    public bool Enable
    {
        set
        {
            image.gameObject.SetActive( value );
        }
    }
}

public class HowToPanel : MonoBehaviour
{
    [SerializeField]
    private SnappableScrollRect scrollRect;

    [SerializeField]
    private List< IndicatorAndHeader > indicators =
        new List< IndicatorAndHeader > ();

    [SerializeField]
    private RectTransform Content;

    public event Action OnCloseButtonPressed;

    private readonly List< EventParameter > howToParams =
        new List< EventParameter > ( 2 )
    {
        EventParameter.LIFETIME_GAMEOVER_COUNT,
        EventParameter.HIGH_SCORE
    };

    private readonly List< EventName > eventNames =
        new List< EventName >( 5 )
    {
        EventName.UI_HOWTOPLAY_PANEL1_DISPLAYED,
        EventName.UI_HOWTOPLAY_PANEL2_DISPLAYED,
        EventName.UI_HOWTOPLAY_PANEL3_DISPLAYED,
        EventName.UI_HOWTOPLAY_PANEL4_DISPLAYED,
        EventName.UI_HOWTOPLAY_PANEL5_DISPLAYED
    };

    private Color initialcircleColor;
    
    private Color initialtextColor;

    private RectTransform rectTm;

    private bool pop;

    public void Initialize()
    {
        scrollRect.OnPanelSnapped += OnPanelSnapped;
        rectTm = GetComponent< RectTransform >();
        rectTm.anchoredPosition = Vector2.zero;
        gameObject.SetActive( false );
    }

    void OnPanelSnapped( int index, int panelCount )
    {
        HandleIndicators( index, panelCount );
    }

    /// <summary>
    /// Indicators at positions past the panel count are switched off, and only the snapped index is
    /// shown unhidden. For example, index 1 with 3 panels shows indicator 1, dims 0 and 2, and
    /// disables any from 3 onward.
    /// </summary>
    private void HandleIndicators( int index, int panelCount )
    {
        for ( int i = 0; i < indicators.Count; i++ )
        {
            indicators[ i ].Enable = ( i < panelCount );
            indicators[ i ].Hide = ( ( i == index ) ? false : true );
        }
    }

    /// <summary>
    /// Toggles only the content child at the given index; an index outside the child range changes
    /// nothing.
    /// </summary>
    public void EnableChildIndex( int index, bool active )
    {
        for( int i = 0; i < Content.childCount; i++ )
        {
            Transform item = Content.GetChild( i );
            if ( i == index )
            {
                item.gameObject.SetActive( active );
            }
        }
    }

    /// <summary>
    /// The index picks both the starting page and the analytics event name, so it must be from 0 to
    /// 4.
    /// </summary>
    public void Pop( bool value, int index = 0 )
    {
        if ( value )
        {
            this.Content.anchoredPosition =
                new Vector2( -635.1828f, 853.5771f );
            gameObject.SetActive( true );
            scrollRect.SetIndex( index, true );
            // The panel starts 2002 units to the right and slides to zero in 0.3 s. It counts as
            // popped only when the slide completes.
            rectTm.anchoredPosition = Vector2.right * 2002f;
            rectTm.ZKanchoredPositionTo( Vector2.zero, 0.3f )
                  .setCompletionHandler( p => {
                      pop = true;
                  } ).start();
            AudioManager.TriggerSfxDelayed( "Button_Tap", 0.1f );
            GenericSingletonMonoBehaviour< AnalyticsController >.Instance.
                TriggerEvent( eventNames[ index ],
                    GenericSingletonMonoBehaviour< AnalyticsController >.
                        Instance.GetParameters( howToParams ) );
        }
        else
        {
            // The popped flag clears at once, so close requests during the closing slide are
            // ignored. The panel is deactivated only when the slide ends.
            pop = false;
            AudioManager.TriggerSfx( "Panel_Closed" );
            rectTm.ZKanchoredPositionTo( -Vector2.right * 2002f, 0.3f )
                  .setCompletionHandler( p => {
                      gameObject.SetActive( false );
                  } ).start();
        }
    }

    public bool Popped
    {
        get
        {
            return pop;
        }
    }

    /// <summary>
    /// Intended as the close button target; it raises the event only when there are subscribers and
    /// the panel is fully open.
    /// </summary>
    public void CloseButtonCallback()
    {
        if ( OnCloseButtonPressed != null && pop )
            OnCloseButtonPressed();
    }
}
