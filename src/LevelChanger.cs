/*
 * Drives the level-up screen: plays prize sounds, with the appear sound limited to once per
 * activation, and fills in the next booster reward.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelChanger : MonoBehaviour {

    [SerializeField]
    private XPBarAnimator animator;

    [SerializeField]
    private Text levelText;

    [SerializeField]
    private Image newLevelReward;

    [SerializeField]
    private Text newBoosterNameText;

    [SerializeField]
    private Text newBoosterText;

    /// <summary>
    /// Reset on each enable, so the prize-appear sound plays at most once per showing.
    /// </summary>
    private bool prizeAppeared = false;

    private void OnEnable()
    {
        this.prizeAppeared = false;
    }

    #region Methods
    #region MessageFromSpecificBehaviors
    public void OnPrizeAppear()
    {
        if (!prizeAppeared)
        {
            AudioManager.TriggerSfx("Prize_Appear");
        }
        prizeAppeared = true;
    }

    public void OnTapPRize()
    {
        AudioManager.TriggerSfx("Tap_Prize");
    }
    #endregion

    /// <summary>
    /// Past the multicolor-bomb unlock level, it shows that level's booster with a blank
    /// description. Otherwise it shows the booster unlocked at nextLevel, with its name and
    /// description.
    /// </summary>
    private void ChangeNewLevelRewards( int nextLevel )
    {
        if(nextLevel> BoosterUnlockParameters.multicolorBombUnlockLevel)
        {
            newLevelReward.sprite = GenericSingletonMonoBehaviour<BoosterHandler>.Instance.GetBigActiveSprite(BoosterUnlockParameters.GetBoosterOnLevel(BoosterUnlockParameters.multicolorBombUnlockLevel));
            newBoosterNameText.text = BoosterNameParameters.GetBoosterName(BoosterUnlockParameters.GetBoosterOnLevel(BoosterUnlockParameters.multicolorBombUnlockLevel));
            // A single space clears the description.
            newBoosterText.text = " ";
        }
        else
        {
            newLevelReward.sprite = GenericSingletonMonoBehaviour<BoosterHandler>.Instance.GetBigActiveSprite(BoosterUnlockParameters.GetBoosterOnLevel(nextLevel));
            newBoosterNameText.text = BoosterNameParameters.GetBoosterName(BoosterUnlockParameters.GetBoosterOnLevel(nextLevel));
            newBoosterText.text = BoosterNameParameters.GetBoosterText(BoosterUnlockParameters.GetBoosterOnLevel(nextLevel));
        }
    }
    #endregion
}
