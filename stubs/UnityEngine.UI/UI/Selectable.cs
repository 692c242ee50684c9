// Stand-in for Unity's UnityEngine.UI.Selectable and Navigation: interactable state (with the parent CanvasGroups' say), transition, navigation and target graphic.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Only None exists here, while Unity also has ColorTint (its default), SpriteSwap and
        /// Animation, and likewise more Navigation modes.
        /// </summary>
        public enum Transition { None = 0 }

        protected Selectable() { }

        public bool interactable { get; set; } = true;
        public Transition transition { get; set; }
        public Navigation navigation { get; set; }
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

        public virtual bool IsInteractable() { return interactable && CanvasGroup.allow(transform, g => g.interactable); }

        public virtual void OnPointerDown(PointerEventData eventData) { }

        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public struct Navigation
    {
        public enum Mode { None = 0 }

        public Mode mode { get; set; }
    }
}
