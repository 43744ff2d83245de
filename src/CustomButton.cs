/*
 * A selectable button that fires onPress on a click or submit, but only while interactable. It
 * fires onSelect when selected and records, in a shared static, whether the latest selection came
 * from a pointer event.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomButton : Selectable, IPointerClickHandler, ISubmitHandler
{
    public static bool lastSelectedWithMouse;

    public UnityEvent onPress;
    public UnityEvent onSelect;

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        lastSelectedWithMouse = eventData is PointerEventData;
        onSelect.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Press();
    }

    public void OnSubmit(BaseEventData eventData)
    {
        Press();
    }

    void Press()
    {
        if (interactable)
            onPress.Invoke();
    }
}
