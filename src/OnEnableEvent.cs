/*
 * Invokes the event set in the inspector every time this component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnEnableEvent : MonoBehaviour
{
    [SerializeField]
    private UnityEvent OnEnableEvet;


    private void OnEnable()
    {
        OnEnableEvet.Invoke();
    }
}
