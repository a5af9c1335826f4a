/*
 * Swaps the fire and flag sprites for each new wind direction and fires the matching animator
 * trigger, then waits out a CountdownScope.Game timer as long as the animation clip before raising
 * the follow-up session event. Handlers attach to SessionEventController's static events in
 * OnEnable and detach in OnDisable, so only an enabled controller reacts. Sprites are read from
 * the WindSpritesHandler singleton at call time, so it must exist whenever the direction changes.
 */
using UnityEngine;

/// <summary>
/// Shows the wind: the fire and the flag point the way it blows (WindSpritesHandler's sprites).
/// When the direction-change animation has played it raises TriggerWindDirectionChangeAnim;
/// when the blow animation has played, TriggerWindBlowed.
/// </summary>
public class WindController : MonoBehaviour
{
    /// <summary>
    /// Hashed once so each SetTrigger skips string hashing; the strings must equal the Animator's
    /// trigger parameter names.
    /// </summary>
    private static readonly int directionChangeID = Animator.StringToHash("DirectionChange");
    private static readonly int blowID = Animator.StringToHash("Blow");

    [SerializeField]
    private SpriteRenderer fire;

    [SerializeField]
    private SpriteRenderer flag;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private AnimationClip directionChangeAnim;

    [SerializeField]
    private AnimationClip blowAnim;

    private void OnEnable()
    {
        SessionEventController.OnWindDirectionChanged += OnWindDirectionChanged;
        SessionEventController.OnWindBlow += OnWindBlow;
    }

    private void OnDisable()
    {
        SessionEventController.OnWindDirectionChanged -= OnWindDirectionChanged;
        SessionEventController.OnWindBlow -= OnWindBlow;
    }

    private void OnWindDirectionChanged(Direction direction)
    {
        WindSpritesHandler sprites = GenericSingletonMonoBehaviour<WindSpritesHandler>.Instance;
        switch (direction)
        {
            case Direction.N:
                fire.sprite = sprites.fireWindUp;
                flag.sprite = sprites.flagWindUp;
                break;
            case Direction.S:
                fire.sprite = sprites.fireWindDown;
                flag.sprite = sprites.flagWindDown;
                break;
            case Direction.E:
                fire.sprite = sprites.fireWindRight;
                flag.sprite = sprites.flagWindRight;
                break;
            case Direction.W:
                fire.sprite = sprites.fireWindLeft;
                flag.sprite = sprites.flagWindLeft;
                break;
            // Any value other than N, S, E and W gets the empty sprites.
            default:
                fire.sprite = sprites.fireWindEmpty;
                flag.sprite = sprites.flagWindEmpty;
                break;
        }
        animator.SetTrigger(directionChangeID);
        // The wait equals the clip's length, so the event fires about when the clip ends; if the
        // clip asset differs from the state the trigger plays, the timing drifts.
        TimerUtility.Instance.RegisterTimer(directionChangeAnim.length, CountdownScope.Game, param =>
        {
            SessionEventController.TriggerWindDirectionChangeAnim();
        });
    }

    private void OnWindBlow(Direction direction)
    {
        animator.SetTrigger(blowID);
        TimerUtility.Instance.RegisterTimer(blowAnim.length, CountdownScope.Game, param =>
        {
            SessionEventController.TriggerWindBlowed();
        });
    }
}
