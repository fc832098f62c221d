// Stand-in for the Unity engine's event system: pointer handler interfaces, EventTrigger, and Pointer,
// which delivers a press, drag, release or click to an object as the input module would.
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 delta;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>
    /// Every handler below has an empty body, whereas Unity's EventTrigger runs the callbacks
    /// registered in its triggers list for the matching event type.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler,
        IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerClick(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    // One pointer, driven by the host's down, drag, up and click commands.
    public static class Pointer
    {
        static GameObject press, hover;
        static bool dragging;
        static Vector2 position;

        static bool Reachable(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && !g.blocksRaycasts) return false;
            return go.activeInHierarchy;
        }

        // The first object from go up its parents that handles T.
        static GameObject Handler<T>(GameObject go)
        {
            for (var t = go?.transform; t != null; t = t.parent)
                if (t.gameObject.GetComponents<T>().Any(h => !(h is Behaviour b) || b.enabled)) return t.gameObject;
            return null;
        }

        static void Send<T>(GameObject go, System.Action<T, PointerEventData> call, Vector2 delta = default)
        {
            var target = Handler<T>(go);
            if (target == null) return;
            var data = new PointerEventData { position = position, delta = delta };
            // Every component of T on the target is called, disabled ones included, whereas
            // Unity's ExecuteEvents skips behaviours that are not active and enabled.
            foreach (var h in target.GetComponents<T>()) call(h, data);
        }

        static void MoveTo(GameObject go, Vector2 offset)
        {
            position = (Vector2)go.transform.position + offset;
            if (hover == go) return;
            if (hover != null) Send<IPointerExitHandler>(hover, (h, d) => h.OnPointerExit(d));
            hover = go;
            Send<IPointerEnterHandler>(go, (h, d) => h.OnPointerEnter(d));
        }

        public static void Down(GameObject go)
        {
            if (!Reachable(go)) return;
            // A new touch enters with its press already down.
            Input.pressed = true;
            MoveTo(go, Vector2.zero);
            dragging = false;
            press = Handler<IPointerDownHandler>(go) ?? Handler<IPointerClickHandler>(go) ?? go;
            Send<IPointerDownHandler>(go, (h, d) => h.OnPointerDown(d));
        }

        public static void Drag(GameObject go, Vector2 delta)
        {
            if (!Reachable(go)) return;
            var target = press ?? go;
            if (!dragging)
            {
                dragging = true;
                Send<IBeginDragHandler>(target, (h, d) => h.OnBeginDrag(d));
            }
            MoveTo(go, delta);
            Send<IDragHandler>(target, (h, d) => h.OnDrag(d), delta);
        }

        public static void Up(GameObject go)
        {
            var target = press ?? go;
            if (dragging) Send<IEndDragHandler>(target, (h, d) => h.OnEndDrag(d));
            Send<IPointerUpHandler>(target, (h, d) => h.OnPointerUp(d));
            if (!dragging && Reachable(go) && Handler<IPointerClickHandler>(go) == Handler<IPointerClickHandler>(target))
                Send<IPointerClickHandler>(go, (h, d) => h.OnPointerClick(d));
            Input.pressed = false;
            dragging = false;
            press = null;
        }

        public static void Click(GameObject go)
        {
            Down(go);
            Up(go);
        }
    }
}
