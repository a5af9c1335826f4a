// Stand-in for Unity's UI (UnityEngine.UI) and UnityEvent (UnityEngine.Events): graphics keep their state
// (nothing is drawn), a Button invokes its onClick on a pointer click while interactable, a Toggle flips and
// reports isOn, a ScrollRect moves its content with a drag. Persistent listeners are the scene's wiring:
// a target component, a method name and an argument, copied along by Instantiate.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    /// <summary>A listener the scene sets: calls a method by name on a component, with its fixed argument if it has one.</summary>
    [Serializable]
    public sealed class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>Stand-in only: what the scene's inspector sets on this event.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        protected void InvokePersistent()
        {
            foreach (var call in m_PersistentCalls.ToList())
            {
                if (call.target == null) continue;
                object arg = call.argument;
                bool hasArg = arg != null;
                var method = call.target.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == call.methodName && m.GetParameters().Length == (hasArg ? 1 : 0));
                if (method == null) throw new MissingMethodException(call.target.GetType().Name, call.methodName);
                Engine.Call(() => method.Invoke(call.target, hasArg ? new[] { arg } : null));
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void Invoke() { InvokePersistent(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) { InvokePersistent(); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public abstract class UIBehaviour : MonoBehaviour { }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
        public Font font;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Setting a new value reports it through onValueChanged, as Unity's Toggle does.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled) isOn = !isOn;
        }
    }

    public class Slider : Selectable { }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content != null) content.anchoredPosition += new Vector2(eventData.delta.x, 0f);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class HorizontalLayoutGroup : UIBehaviour { }

    public class VerticalLayoutGroup : UIBehaviour { }

    public class ContentSizeFitter : UIBehaviour { }

    public class CanvasScaler : UIBehaviour { }
}
