/*
 * Forwards a UI pointer click on this object to the OnClick event set in the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ClickButton : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private UnityEvent OnClick;


    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick.Invoke();
    }
}
