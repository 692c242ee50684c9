// Stand-in for Unity's EventSystem, BaseInputModule and StandaloneInputModule: the current event system and its input module's switch.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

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

    public abstract class BaseInputModule : UIBehaviour
    {
        public EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }
    }

    public class StandaloneInputModule : BaseInputModule
    {
    }
}
