// Stand-in for UnityEngine.EventSystems: UIBehaviour (base of the UI components), the event system's
// selection, the event data passed to select handlers, and the select / deselect handler interfaces.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    // Keeps the selected GameObject; when it changes, the old one's deselect handlers run, then the
    // new one's select handlers. The last one enabled is current.
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        private void OnEnable()
        {
            current = this;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject)
            {
                return;
            }
            var eventData = new BaseEventData();
            if (currentSelectedGameObject != null)
            {
                foreach (IDeselectHandler handler in currentSelectedGameObject.GetComponents<IDeselectHandler>())
                {
                    handler.OnDeselect(eventData);
                }
            }
            currentSelectedGameObject = selected;
            if (selected != null)
            {
                foreach (ISelectHandler handler in selected.GetComponents<ISelectHandler>())
                {
                    handler.OnSelect(eventData);
                }
            }
        }
    }

    public class BaseEventData
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }
}
