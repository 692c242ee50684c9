// Stand-in for Unity's UnityEngine.UI.ScrollRect: holds its direction and scroll position; moves nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        protected ScrollRect() { }

        public bool horizontal { get; set; }
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; }
    }
}
