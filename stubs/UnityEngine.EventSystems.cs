// Stand-in for Unity's EventSystem: the pointer handler interfaces, PointerEventData, and RaycastAll, which
// finds the active objects under a screen point (UI graphics by their rect in their canvas, world objects by
// their 2D collider through Camera.main), topmost first. Press/Move/Release deliver a finger to the handlers
// of what the raycast finds there, as Unity's input module does; the host calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }

    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// Ignores the event system argument, which Unity's BaseEventData keeps for its
        /// currentInputModule and selectedObject properties.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position;
        public Vector2 delta;
        public GameObject pointerPress;
        public GameObject pointerDrag;
        public bool dragging;
        public bool eligibleForClick;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem
    {
        private static EventSystem current_;
        private PointerEventData pointer;

        /// <summary>
        /// Creates an event system on first use and never gives null, whereas Unity's
        /// EventSystem.current is null until an enabled EventSystem component exists in the scene.
        /// </summary>
        public static EventSystem current { get { return current_ ?? (current_ = new EventSystem()); } }

        internal static void Reset() { current_ = null; }

        /// <summary>The objects under the event's screen position, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<(GameObject go, (int, int, int, int) key)>();
            var camera = Camera.main;
            // Every active scene object is tested directly; Unity only reports hits found by
            // raycaster components such as GraphicRaycaster and Physics2DRaycaster, so an object
            // with no raycaster covering it is never hit there.
            foreach (var go in Engine.SceneObjects().ToList())
            {
                var graphic = go.GetComponent<Graphic>();
                if (graphic != null && graphic.enabled && graphic.raycastTarget && go.transform is RectTransform rt && HitsRect(rt, eventData.position))
                    hits.Add((go, UIKey(go)));
                else if (camera != null && go.GetComponents<Collider2D>().Any(c => c.enabled && HitsCollider(c, camera, eventData.position)))
                    hits.Add((go, WorldKey(go)));
            }
            foreach (var hit in hits.OrderByDescending(h => h.key)) raycastResults.Add(new RaycastResult { gameObject = hit.go });
        }

        /// <summary>Stand-in only: the screen point where an object is shown.</summary>
        public static Vector2 ScreenPointOf(GameObject go)
        {
            var root = RootCanvas(go);
            if (root == null)
            {
                var camera = Camera.main;
                return camera != null ? (Vector2)camera.WorldToScreenPoint(go.transform.position) : Vector2.zero;
            }
            var p = go.transform.position - root.transform.position;
            return new Vector2(p.x + Screen.width / 2f, p.y + Screen.height / 2f);
        }

        private static Canvas RootCanvas(GameObject go)
        {
            Canvas found = null;
            for (var t = go.transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<Canvas>();
                if (c != null) found = c;
            }
            return found;
        }

        private static bool HitsRect(RectTransform rt, Vector2 screen)
        {
            if (RootCanvas(rt.gameObject) == null) return false;
            var center = ScreenPointOf(rt.gameObject);
            var s = rt.lossyScale;
            var r = rt.rect;
            var local = screen - center;
            // The rect test is axis-aligned and ignores the RectTransform's rotation, which
            // Unity's GraphicRaycaster takes into account.
            return local.x >= r.x * s.x && local.x <= (r.x + r.width) * s.x && local.y >= r.y * s.y && local.y <= (r.y + r.height) * s.y;
        }

        private static bool HitsCollider(Collider2D collider, Camera camera, Vector2 screen)
        {
            if (RootCanvas(collider.gameObject) != null) return false;
            var world = camera.ScreenToWorldPoint(screen);
            var t = collider.transform;
            var s = t.lossyScale;
            var d = Quaternion.Inverse(t.rotation) * (world - t.position);
            return collider.Contains(new Vector2(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y));
        }

        private static int LayerRank(string layer) { return Math.Max(0, Renderer.SortingLayers.IndexOf(layer)); }

        private static (int, int, int, int) UIKey(GameObject go)
        {
            var canvas = go.GetComponentInParent<Canvas>();
            var root = RootCanvas(go);
            var order = new List<Transform>();
            Flatten(root.transform, order);
            return (LayerRank(canvas.sortingLayerName), canvas.sortingOrder, 1, order.IndexOf(go.transform));
        }

        private static void Flatten(Transform t, List<Transform> order)
        {
            order.Add(t);
            foreach (var child in t.children) Flatten(child, order);
        }

        private static (int, int, int, int) WorldKey(GameObject go)
        {
            var renderer = go.GetComponent<Renderer>() ?? go.GetComponentInChildren<SpriteRenderer>();
            return renderer == null ? (0, int.MinValue, 0, 0) : (LayerRank(renderer.sortingLayerName), renderer.sortingOrder, 0, 0);
        }

        private static GameObject Handler<T>(GameObject go) where T : IEventSystemHandler
        {
            for (var t = go == null ? null : go.transform; t != null; t = t.parent)
                if (t.gameObject.GetComponents<T>().Any(c => !(c is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }

        private static void Execute<T>(GameObject go, Action<T> call) where T : IEventSystemHandler
        {
            if (go == null) return;
            foreach (var h in go.GetComponents<T>().ToList())
                if (!(h is Behaviour b) || b.isActiveAndEnabled) Engine.Call(() => call(h));
        }

        private GameObject Topmost(Vector2 screen)
        {
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = screen }, results);
            return results.Count > 0 ? results[0].gameObject : null;
        }

        /// <summary>Stand-in only: a finger goes down at a screen point.</summary>
        public GameObject Press(Vector2 screen)
        {
            var hit = Topmost(screen);
            pointer = new PointerEventData(this) { position = screen, eligibleForClick = true };
            var down = Handler<IPointerDownHandler>(hit);
            Execute<IPointerDownHandler>(down, h => h.OnPointerDown(pointer));
            pointer.pointerPress = down ?? Handler<IPointerClickHandler>(hit);
            pointer.pointerDrag = Handler<IDragHandler>(hit);
            return hit;
        }

        /// <summary>Stand-in only: the pressed finger moves to a screen point.</summary>
        public void Move(Vector2 screen)
        {
            if (pointer == null) return;
            pointer.delta = screen - pointer.position;
            pointer.position = screen;
            if (pointer.pointerDrag == null) return;
            // The drag begins on the first move of any length; Unity's input module by default
            // waits until the pointer has moved past EventSystem.pixelDragThreshold.
            if (!pointer.dragging)
            {
                pointer.dragging = true;
                Execute<IBeginDragHandler>(Handler<IBeginDragHandler>(pointer.pointerDrag), h => h.OnBeginDrag(pointer));
                if (pointer.pointerPress != (object)pointer.pointerDrag)
                {
                    Execute<IPointerUpHandler>(pointer.pointerPress, h => h.OnPointerUp(pointer));
                    pointer.eligibleForClick = false;
                    pointer.pointerPress = null;
                }
            }
            Execute<IDragHandler>(pointer.pointerDrag, h => h.OnDrag(pointer));
        }

        /// <summary>Stand-in only: the finger is lifted.</summary>
        public void Release()
        {
            if (pointer == null) return;
            var data = pointer;
            pointer = null;
            data.delta = Vector2.zero;
            var hit = Topmost(data.position);
            var press = data.pointerPress;
            Execute<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            if (press != null && data.eligibleForClick && Handler<IPointerClickHandler>(hit) == (object)press)
                Execute<IPointerClickHandler>(press, h => h.OnPointerClick(data));
            // No OnDrop is sent before OnEndDrag, unlike Unity's input module, which delivers
            // IDropHandler to the object under the pointer on release.
            if (data.dragging) Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
        }
    }
}
