/*
 * Runs a slide-in info dialog: localized title and body, optional character images, and a chosen
 * set of element groups, with yes/no results raised through OnButtonPressed. Initialize must run
 * first. Pop slides the panel in from 2200 units right of TargetPosition, or out 2200 units to the
 * left, over 0.15 s. The pop, opening and closing flags track this. SafePopWithParameters handles
 * requests that arrive while a slide is running by swapping the current tween's completion
 * handler.
 */
using Prime31.ZestKit;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InfoPanel : MonoBehaviour {

    public event Action<bool> OnButtonPressed;

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text bodyText;

    [SerializeField]
    private Image raccoonImage;

    [SerializeField]
    private List<InfoPanelElements> panelItems = new List<InfoPanelElements>();

    [SerializeField]
    private List<GameObject> characters = new List<GameObject>();

    /// <summary>
    /// The most recent open or close tween; SafePopWithParameters changes its completion handler.
    /// </summary>
    private ITween<Vector2> currentTween;

    private RectTransform tm;

    private bool pop;

    private bool openingIsInProcess;

    private bool closingIsInProcess;

    private IHightlightable highlightable;
    
    private bool hideCharacter;

    public void Initialize()
    {
        this.tm = GetComponent<RectTransform>();
        this.highlightable = GetComponent<UIHighlightItem>();
        tm.anchoredPosition = Vector3.zero;
        gameObject.SetActive(false);
    }

    public Sprite RaccoonSprite
    {
        set
        {
            this.raccoonImage.sprite = value;
        }
    }

    public string Title
    {
        set
        {
            // The setter treats the value as a key for DynamicLocalizedText and shows the
            // resulting text.
            DynamicLocalizedText loc = new DynamicLocalizedText(value);
            this.titleText.text = loc.Text;
        }
    }

    /// <summary>
    /// True only when the panel is shown and no opening or closing slide is running.
    /// </summary>
    public bool Open
    {
        get { return this.pop && !this.openingIsInProcess && !this.closingIsInProcess; }
    }

    public string Body
    {
        set
        {
            DynamicLocalizedText loc = new DynamicLocalizedText(value);
            this.bodyText.text = loc.Text;
        }
    }

    public Vector2 TargetPosition { get; set; }

    public bool Pop
    {
        set
        {
            if(value)
            {
                gameObject.SetActive(true);
                // The panel is highlighted when opening starts and the highlight is reset only
                // when the closing slide completes.
                GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(highlightable);
                openingIsInProcess = true;
                tm.anchoredPosition = TargetPosition + Vector2.right * 2200;
                currentTween = tm.ZKanchoredPositionTo(TargetPosition, 0.15f).setEaseType(EaseType.QuadOut).setCompletionHandler(delegate (ITween<Vector2> param)
                {
                    openingIsInProcess = false;
                    // Pop becomes true only when the opening slide completes.
                    pop = value;
                });
                currentTween.start();
                // Characters are shown unless hideCharacter was set, for example by the last
                // SafePopWithParameters call.
                characters.ForEach((item) => { item.SetActive(!this.hideCharacter); });
            }
            else
            {
                closingIsInProcess = true;
                // Closing always starts from TargetPosition, even if an opening slide was still
                // running.
                tm.anchoredPosition = TargetPosition;

                currentTween = tm.ZKanchoredPositionTo(TargetPosition - Vector2.right * 2200, 0.15f).setEaseType(EaseType.QuadIn).setCompletionHandler(
                    delegate (ITween<Vector2> param)
                    {
                        gameObject.SetActive(false);
                        closingIsInProcess = false;
                        pop = false;
                        highlightable.Reset();
                    });
                currentTween.start();
            }
        }
    }

    public void SafePopWithParameters(bool popup, string titleKey = "", string BodyKey = "", Vector2 targetPosition = new Vector2(), List<InfoPanelType> panelType = null, bool hideCharacter = false)
    {
        // A close request during opening waits: when the opening slide ends, the panel is marked
        // open and then closed.
        if (this.openingIsInProcess && !popup)
        {
            currentTween.setCompletionHandler(delegate (ITween<Vector2> value)
            {
                openingIsInProcess = false;
                pop = true;
                this.Pop = false;
            });
        }
        else if(this.closingIsInProcess && popup)
        {
            // An open request during closing waits until the panel is fully closed, then applies
            // the new content and slides in again.
            currentTween.setCompletionHandler(delegate (ITween<Vector2> value)
            {
                closingIsInProcess = false;
                pop = false;
                Title = titleKey;
                Body = BodyKey;
                TargetPosition = targetPosition;
                PanelType = panelType;
                this.hideCharacter = hideCharacter;
                Pop = true;
            });
        }
        else if (popup && pop)
        {
            // An open request while already open closes the panel first. The new content is
            // applied and the panel reopens when the closing slide finishes.
            this.Pop = false;
            currentTween.setCompletionHandler(delegate (ITween<Vector2> param)
            {
                closingIsInProcess = false;
                Title = titleKey;
                Body = BodyKey;
                TargetPosition = targetPosition;
                PanelType = panelType;
                this.hideCharacter = hideCharacter;
                Pop = true;
            });
        }
        else if(pop && !popup)
        {
            Pop = popup;
        }
        else
        {
            this.Title = titleKey;
            this.Body = BodyKey;
            this.TargetPosition = targetPosition;
            this.PanelType = panelType;
            this.hideCharacter = hideCharacter;
            Pop = popup;
        }
    }

    public List<InfoPanelType> PanelType
    {
        set
        {
            // A null list means only the LastItem group is shown.
            if (value == null)
            {
                value = new List<InfoPanelType>() { InfoPanelType.LastItem };
            }
            panelItems.ForEach((InfoPanelElements item) =>
            {
                // Each element group is active only if its type is in the list.
                item.go.SetActive(value.Contains(item.Type));
            });
        }
    }


    #region Messages

    /// <summary>
    /// Raises OnButtonPressed with true for yes and false for no.
    /// </summary>
    public void OnYesButtonPressed()
    {
        OnButtonPressed(true);
    }

    public void OnNoButtonPressed()
    {
        OnButtonPressed(false);
    }

    #endregion
}
