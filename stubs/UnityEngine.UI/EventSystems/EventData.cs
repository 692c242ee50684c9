// Stand-in for Unity's BaseEventData and PointerEventData: what a pointer event carries to its handlers.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }

        public EventSystem eventSystem { get; private set; }
        public bool used { get; private set; }
        public void Use() { used = true; }
        public void Reset() { used = false; }
        /// <summary>
        /// A null event system gives null here and ignores sets; Unity's would throw.
        /// </summary>
        public GameObject selectedObject
        {
            get { return eventSystem == null ? null : eventSystem.currentSelectedGameObject; }
            set { if (eventSystem != null) eventSystem.SetSelectedGameObject(value); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
    }
}
