/*
 * Opens the URL set in the inspector through Application.OpenURL when a UI pointer click lands on
 * this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OpenLink : MonoBehaviour , IPointerClickHandler
{

    [SerializeField]
    private string URL;


    public void OnPointerClick(PointerEventData eventData)
    {
        OpenUrl();
    }

    private void OpenUrl()
    {
        Application.OpenURL(URL);
    }





}
