using UnityEngine;

/// <summary>
/// The glow around a booster button while the booster is in use.
/// </summary>
public class BoosterHighlighted : MonoBehaviour
{
    [SerializeField]
    private GameObject glow;

    [SerializeField]
    private Animator animator;

    public bool Highlight
    {
        set { glow.SetActive(value); }
    }

    public bool AnimEnabled
    {
        set { animator.SetBool("Highlighted", value); }
    }
}
