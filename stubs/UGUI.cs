// Plain stand-in for Unity's uGUI package (UnityEngine.UI, UnityEngine.EventSystems): not the package.
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class PointerEventData : BaseEventData { }
    public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISubmitHandler { void OnSubmit(BaseEventData eventData); }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        public GameObject currentSelectedGameObject { get; private set; }
        void Awake() => current = this;
        /// <summary>
        /// Sends no OnDeselect to the object losing selection and calls OnSelect on only the first
        /// handler. uGUI deselects the old object first and reaches every handler.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData eventData = null)
        {
            if (selected == currentSelectedGameObject) return;
            currentSelectedGameObject = selected;
            selected?.GetComponent<ISelectHandler>()?.OnSelect(eventData ?? new BaseEventData());
        }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour, ISelectHandler, IPointerDownHandler
    {
        public bool interactable = true;
        public void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnPointerDown(PointerEventData eventData) { if (interactable) EventSystem.current.SetSelectedGameObject(gameObject, eventData); }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content, viewport;
    }
}
