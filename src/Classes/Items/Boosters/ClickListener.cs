/*
 * Forwards pointer clicks on its object to OnClick subscribers, tagged with a commit or cancel
 * ButtonType. Also pairs a booster with a GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public enum ButtonType
{
    Commit,
    Cancel
}

/// <summary>
/// Reports a click on its object.
/// </summary>
public class ClickListener : MonoBehaviour, IPointerClickHandler
{
    public event Action<PointerEventData> OnClick;

    public ButtonType buttontype;

    public void OnPointerClick(PointerEventData eventData)
    {
        // With no subscriber, the click is dropped.
        if (OnClick != null)
        {
            OnClick(eventData);
        }
    }
}

[Serializable]
public class Anim
{
    public Booster booster;
    public GameObject go;
}
