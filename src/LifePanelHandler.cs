/*
 * Shows the player's life count and info text from LifeSystemManager updates. A plus icon appears
 * below the maximum. The button opens the life panel, or plays a full-lives sound at the maximum.
 */
using UnityEngine;
using UnityEngine.UI;

public class LifePanelHandler : MonoBehaviour, IListener<LifeItem>
{
    [SerializeField]
    private Text info;

    [SerializeField]
    private Text lifeCount;

    [SerializeField]
    private GameObject AddIcon;

    private LifeItem lifeItem;

    private void OnEnable()
    {
        // A fresh default item is used until the manager sends a value, so the button check has
        // something to compare.
        lifeItem = new LifeItem();
        GenericSingletonMonoBehaviour<LifeSystemManager>.Instance.RegisterListener(this);
    }

    private void OnDisable()
    {
        GenericSingletonMonoBehaviour<LifeSystemManager>.Instance.UnRegisterListener(this);
    }

    private void Start()
    {
        GenericSingletonMonoBehaviour<LifeSystemManager>.Instance.RegisterListener(this);
    }

    public void OnValueChanged( LifeItem value )
    {
        lifeItem = value;
        info.text = value.Info;
        lifeCount.text = value.LifeCount.ToString();
        // The add icon is shown only while lives are below the maximum.
        AddIcon.SetActive( value.LifeCount < LifeSystemManager.MaxLifeCount );
    }

    public void OnButtonPressed()
    {
        // Uses the last received count to choose between opening the life panel and the full-lives
        // sound.
        if ( lifeItem.LifeCount < LifeSystemManager.MaxLifeCount )
        {
            GenericSingletonMonoBehaviour<LifeSystemManager>.Instance.PopLifePanel();
            AudioManager.TriggerSfx( "Button_Tap" );
        }
        else
        {
            AudioManager.TriggerSfx( "Life_Full_Button_Tap" );
        }
    }
}
