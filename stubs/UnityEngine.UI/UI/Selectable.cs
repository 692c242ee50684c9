// Stand-in for Unity's UnityEngine.UI.Selectable and Navigation: interactable state (with the parent CanvasGroups' say), transition, navigation and target graphic.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

        bool isPointerDown;
        bool isPointerInside;

        protected Selectable() { }

        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public Graphic targetGraphic { get; set; }
        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            if (targetGraphic == null) targetGraphic = GetComponent<Graphic>();
        }

        protected override void OnDisable()
        {
            isPointerDown = false;
            isPointerInside = false;
            base.OnDisable();
        }

        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled) continue;
                    if (!group.interactable) return false;
                    if (group.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }

        protected bool IsPressed() { return IsActive() && isPointerDown && isPointerInside; }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // A null event counts as a left press in this stub, unlike Unity, which reads the
            // button and throws on null.
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject);
            isPointerDown = true;
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
        }

        /// <summary>
        /// Entering and leaving only set flags here, while Unity also reevaluates the selection
        /// state and runs the colour or sprite transition.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
    }

    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }

        public static Navigation defaultNavigation
        {
            get { Navigation n = new Navigation(); n.mode = Mode.Automatic; return n; }
        }
    }
}
