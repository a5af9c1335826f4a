/*
 * Runs a life-status popup that listens for LifeItem updates, slides on and off screen relative to
 * the main camera, and swaps its art and localized text by life count. Start builds the six
 * localized texts, registers the panel with LifeSystemManager as a listener and as the life-ended
 * popup, then hides it. Setting PanelEnabled drives Slide. Slide refreshes the sprites, activates
 * the children before sliding in or deactivates them after sliding out, and keeps OverlayManager
 * clicks enabled while the tween runs. The done and video buttons close the panel or ask
 * AdController for a rewarded video, with a tap-to-dismiss board shown when no video can be
 * served.
 */
using Prime31.ZestKit;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LifePanelPopUpHandler : MonoBehaviour, IListener<LifeItem>
{

    [SerializeField]
    private Image heartIcon;

    [SerializeField]
    private Image buttonIcon;

    [SerializeField]
    private Image character;

    [SerializeField]
    private Text headline;

    [SerializeField]
    private Text info;

    [SerializeField]
    private GameObject countText;

    /// <summary>
    /// Last LifeItem received. HandleSprites and both button handlers read its LifeCount.
    /// </summary>
    private LifeItem lifeItem;

    /// <summary>
    /// Backing field for PanelEnabled. It is written only after Slide has run.
    /// </summary>
    private bool panelEnabled;

    private DynamicLocalizedText fullLivesTrHeaderText;

    private DynamicLocalizedText fullLivesTrInfoText;

    private DynamicLocalizedText missingLivesTrHeaderText;

    private DynamicLocalizedText missingLivesTrInfoText;

    private DynamicLocalizedText noLivesTrHeaderText;

    private DynamicLocalizedText noLivesTrInfoText;

    void Start()
    {
        fullLivesTrHeaderText = new DynamicLocalizedText("fulllivesheader");
        fullLivesTrInfoText = new DynamicLocalizedText("fulllivesinfo");
        missingLivesTrHeaderText = new DynamicLocalizedText("missinglivesheader");
        missingLivesTrInfoText = new DynamicLocalizedText("missinglivesinfo");
        noLivesTrHeaderText = new DynamicLocalizedText("nolivesheader");
        noLivesTrInfoText = new DynamicLocalizedText("nolivesinfo");

        // Registration comes before the initial hide. PanelEnabled = false then slides the panel
        // to its off-screen offset and deactivates its children once that tween ends.
        LifeSystemManager.Instance.RegisterListener(this);
        LifeSystemManager.Instance.RegisterLifeEndedPopUp(this);
        PanelEnabled = false;
    }

    public void OnValueChanged(LifeItem value)
    {
        // Only a change in LifeCount redraws the art. lifeItem is assigned before HandleSprites so
        // that the redraw reads the new count. The redraw runs even while the panel is hidden, but
        // it only swaps sprites and text.
        if (lifeItem.LifeCount != value.LifeCount)
        {
            lifeItem = value;
            HandleSprites(true);
        }
        lifeItem = value;
    }

    public bool PanelEnabled
    {
        get
        {
            return panelEnabled;
        }

        set
        {
            // Slide does not read panelEnabled, so updating the field after the slide starts is
            // harmless.
            Slide(value);
            panelEnabled = value;
        }
    }

    private void Slide(bool value)
    {
        HandleSprites(value);
        // The target is an offset from the camera position. With the camera at (5, 2, -10), the
        // shown position is (5, 2, -9) and the hidden one is (-25, 2, -9).
        Vector3 itemTargetPos = value ? new Vector3(0, 0, 1) : new Vector3(-30, 0, 1);
        Vector3 playFieldPos = Camera.main.transform.position;
        itemTargetPos += playFieldPos;
        // Clicks through the overlay are enabled for the length of the 0.2 s tween. Each
        // completion handler turns them back off.
        OverlayManager.Instance.ClickEnabled = true;
        if (value)
        {
            // Children are switched on before sliding in so the panel is visible while it moves.
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(value);
            }
            transform.ZKpositionTo(itemTargetPos, .2f).setEaseType(EaseType.QuintInOut).setCompletionHandler(delegate
            {
            OverlayManager.Instance.ClickEnabled = false;
            }).start();
        }
        else
        {
            // Children are switched off only after the slide-out finishes, so the panel stays
            // visible while it leaves.
            transform.ZKpositionTo(itemTargetPos, .2f).setEaseType(EaseType.QuintInOut).setCompletionHandler(delegate (ITween<Vector3> item)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    transform.GetChild(i).gameObject.SetActive(value);
                }
                OverlayManager.Instance.ClickEnabled = false;
            }).start();
        }
        
    }

    public void OnDoneButtonPressed()
    {
        AudioManager.TriggerSfx("Button_Tap");

        // Either branch hides the panel and reports the close to LifeSystemManager with
        // OnPanelChanged(false).
        if (lifeItem.LifeCount == LifeSystemManager.MaxLifeCount || lifeItem.LifeCount != 0)
        {
            PanelEnabled = false;
            LifeSystemManager.Instance.OnPanelChanged(false);
            return;
        }
        PanelEnabled = false;
        LifeSystemManager.Instance.OnPanelChanged(false);
    }

    public void OnVideoRequested()
    {
        AudioManager.TriggerSfx("Button_Tap");

        // At full lives HandleSprites shows the done icon on this button, so the tap is handled as
        // a done press.
        if (lifeItem.LifeCount == LifeSystemManager.MaxLifeCount)
        {
            OnDoneButtonPressed();
            return;
        }
        if (lifeItem.LifeCount == 0 || lifeItem.LifeCount != 0)
        {
            // A false return means no rewarded video was shown, so a "cannotserveads" tutorial
            // board is shown instead.
            if (!AdController.Instance.ShowRewardedVideo())
            {
                Queue<Command> textCommands = new Queue<Command>();
                TutorialTextBoard textboard = new TutorialTextBoard("cannotserveads", GOItems.TutorialBoard);
                textboard.transform.localPosition = Vector3.zero;
                textboard.Enabled = true;
                TapToContinueCommand tapCommand = new TapToContinueCommand(delegate
                {
                    OverlayManager.Instance.DarkAmount = .85f;
                    OverlayManager.Instance.DarkeningEnabled = true;
                    textboard.Highlight = true;
                }, textCommands);
                SimpleQueueCommand closeCommand = new SimpleQueueCommand(delegate
                {
                    OverlayManager.Instance.DarkeningEnabled = false;
                    textboard.Enabled = false;
                    textboard.Highlight = false;
                }, textCommands);
                // The tap command darkens the overlay to 0.85 and highlights the board. The close
                // command, which clears the darkening and hides the board, goes into the queue the
                // tap command was built with.
                tapCommand.Execute();
                textCommands.Enqueue(closeCommand);
            }
        }
        
    }

    /// <summary>
    /// Passing false changes nothing. With a MaxLifeCount of 5, a count of 5 shows the happy
    /// character, the done icon and the count text. A count of 3 shows the watch icon without the
    /// count text. A count of 0 or below shows the broken heart.
    /// </summary>
    public void HandleSprites(bool value)
    {
        if(value)
        {
            if (lifeItem.LifeCount == LifeSystemManager.MaxLifeCount)
            {
                heartIcon.sprite = SpriteHandler.Instance.heart;
                character.sprite = SpriteHandler.Instance.characterWithHappiness;
                buttonIcon.sprite = SpriteHandler.Instance.doneIcon;
                headline.text = fullLivesTrHeaderText.Text;
                info.text = fullLivesTrInfoText.Text;
                countText.SetActive(true);
            }
            else if(lifeItem.LifeCount > 0)
            {
                heartIcon.sprite = SpriteHandler.Instance.heart;
                character.sprite = SpriteHandler.Instance.characterWithHeart;
                buttonIcon.sprite = SpriteHandler.Instance.watchIcon;
                headline.text = missingLivesTrHeaderText.Text;
                info.text = missingLivesTrInfoText.Text;
                countText.SetActive(false);
            }
            else
            {
                heartIcon.sprite = SpriteHandler.Instance.brokenHeart;
                character.sprite = SpriteHandler.Instance.characterWithSaddness;
                buttonIcon.sprite = SpriteHandler.Instance.watchIcon;
                headline.text = noLivesTrHeaderText.Text;
                info.text = noLivesTrInfoText.Text;
                countText.SetActive(false);
            }
        }
    }
}
