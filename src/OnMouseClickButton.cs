/*
 * Invokes the event set in the inspector when this object's collider gets a mouse press.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnMouseClickButton : MonoBehaviour
{
    [SerializeField]
    private UnityEvent OnClick;
    public void OnMouseDown()
    {
        OnClick.Invoke();
    }
}
