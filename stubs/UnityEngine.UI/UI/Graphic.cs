// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: colour and raycast state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        protected Graphic() { }

        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }
}
