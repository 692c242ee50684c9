// Stand-in for Unity's EventSystem, BaseInputModule and StandaloneInputModule: the current event system, its input module's switch, and a player's tap.
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        // A player's tap on the target, delivered as Unity's input module would: it lands only where a raycast
        // would hit (the object is active, has an enabled raycast-target Graphic, and no CanvasGroup above it
        // blocks raycasts); then pointer down, up and click each go to the nearest active handler in the
        // target's hierarchy. Returns whether a click handler received it.
        public static bool Tap(GameObject target)
        {
            if (target == null || !target.activeInHierarchy || !BlocksRaycast(target)) return false;
            PointerEventData data = new PointerEventData();
            IPointerDownHandler down = Handler<IPointerDownHandler>(target);
            if (down != null) down.OnPointerDown(data);
            IPointerUpHandler up = Handler<IPointerUpHandler>(target);
            if (up != null) up.OnPointerUp(data);
            IPointerClickHandler click = Handler<IPointerClickHandler>(target);
            if (click != null) click.OnPointerClick(data);
            return click != null;
        }

        static bool BlocksRaycast(GameObject target)
        {
            Graphic graphic = target.GetComponent<Graphic>();
            return graphic != null && graphic.raycastTarget && graphic.isActiveAndEnabled && CanvasGroup.allow(target.transform, g => g.blocksRaycasts);
        }

        static T Handler<T>(GameObject target) where T : class
        {
            for (Transform t = target.transform; t != null; t = t.parent)
                foreach (T handler in t.GetComponents<T>())
                {
                    Behaviour b = handler as Behaviour;
                    if (b == null || b.isActiveAndEnabled) return handler;
                }
            return null;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (current == null) current = this;
        }

        protected override void OnDisable()
        {
            if (current == this) current = null;
            base.OnDisable();
        }
    }

    public abstract class BaseInputModule : UIBehaviour { }

    public class StandaloneInputModule : BaseInputModule { }
}
