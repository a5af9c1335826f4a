/*
 * Lets the player choose a new wind direction. Each enable reads the current wind from TurnManager
 * and disables the arrow that would repeat it. A press records the direction, plays an arrow
 * animation and raises WindDirectionChanged. OnDarkenEnd later raises WindDirectionSelected with
 * that same direction, and OnEnd resets the rotation and hides the object so the next enable
 * refreshes the buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class DirectionButtonController : MonoBehaviour {

    private Animator animator;
    private RectTransform tm;
    [SerializeField]
    private Button leftButton;
    [SerializeField]
    private Button rightButton;
    [SerializeField]
    private Button upButton;
    [SerializeField]
    private Button downButton;

    private int upID = Animator.StringToHash("Up");
    private int downID = Animator.StringToHash("Down");
    private int rightID = Animator.StringToHash("Right");
    private int leftID = Animator.StringToHash("Left");

    private Direction direction;

    

    private void OnEnable(){
        // Components are fetched on every enable, so they are ready before any press.
        animator = GetComponent<Animator>();
        tm = GetComponent<RectTransform>();

        switch(GenericSingletonMonoBehaviour<TurnManager>.Instance.windDirection){
            // Empty leaves every button's interactable state as it was.
            case Direction.Empty:
                break;
            case Direction.N:
                leftButton.interactable = true;
                rightButton.interactable = true;
                upButton.interactable = false;
                downButton.interactable = true;
                break;
            case Direction.S:
                leftButton.interactable = true;
                rightButton.interactable = true;
                upButton.interactable = true;
                downButton.interactable = false;
                break;
            case Direction.E:
                leftButton.interactable = true;
                rightButton.interactable = false;
                upButton.interactable = true;
                downButton.interactable = true;
                break;
            case Direction.W:
                leftButton.interactable = false;
                rightButton.interactable = true;
                upButton.interactable = true;
                downButton.interactable = true;
                break;
        }
    }

    /// <summary>
    /// dir is cast to Direction without a check; a value that matches no case plays no animation
    /// but still raises WindDirectionChanged.
    /// </summary>
    public void OnButtonPressed(int dir){
        direction = (Direction) dir;
        AudioManager.TriggerSfx("Wind_Direction_Arrow_Selected");
        switch(direction){
            case Direction.Empty:
                break;
            case Direction.N:
                animator.SetTrigger(upID);
                break;
            case Direction.S:
                animator.SetTrigger(downID);
                break;
            case Direction.E:
                animator.SetTrigger(rightID);
                break;
            case Direction.W:
                animator.SetTrigger(leftID);
                break;
        }

        SessionEventController.TriggerWindDirectionChanged(direction);
    }

    private void OnEnd(){
        // Rotation is reset before hiding so the next showing starts unrotated.
        tm.localRotation = Quaternion.identity;
        gameObject.SetActive(false);
    }

    private void OnDarkenEnd(){
        SessionEventController.TriggerWindDirectionSelected(direction);
    }
}
