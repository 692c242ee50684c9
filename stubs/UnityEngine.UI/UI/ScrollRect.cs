// Stand-in for Unity's UnityEngine.UI.ScrollRect: holds its content, directions, scroll position and velocity; moves nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        protected ScrollRect() { }

        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public Vector2 velocity { get; set; }
        /// <summary>
        /// These setters only store the numbers, unlike Unity, where setting them moves the
        /// content.
        /// </summary>
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; }
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }

    }
}
