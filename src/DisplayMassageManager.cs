/*
 * Shows and hides one message window that the other managers use for both errors and progress
 * notices. ShowError fills in the header and text and plays the open clip. It also switches off
 * the listed raycasters, so the UI behind the window can't be clicked. CloseErrorMassage plays the
 * close clip and switches those raycasters back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayMassageManager : MonoBehaviour
{
    private static DisplayMassageManager manager;
    /// <summary>
    /// Looked up in the scene on first access and cached after that.
    /// </summary>
    public static DisplayMassageManager Manager
    {
        get
        {
            if (manager==null)
            {
                manager = FindObjectOfType<DisplayMassageManager>();
            }
            return manager;
        }
    }

    [SerializeField]
    private GameObject ErrorWindowHolder;
    [SerializeField]
    private Animator AnimatorComponent;
    [SerializeField]
    private Text ErrorHederText;
    [SerializeField]
    private Text ErrorText;
    private bool isWindowOpen = true;

    [Header("Graphic raycasters for user not click")]
    [SerializeField]
    private GraphicRaycaster[] GraphicRaycasters;
    private WaitForSeconds wait = new WaitForSeconds(2f);
    private WaitForSeconds waitHalfSecond = new WaitForSeconds(0.5f);
    private void Awake()
    {
        // The holder is activated on Awake, so the animator's open and close clips have an active
        // object to drive.
        ErrorWindowHolder.SetActive(true);
    }
    public void ShowError(string error,bool isError)
    {
        ErrorHederText.text= isError ? "ERROR" : "INFO";
        ErrorText.text = error;
        AnimatorComponent.Play("WindowOpen");
        for (int i = 0; i < GraphicRaycasters.Length; i++)
        {
            GraphicRaycasters[i].enabled = false;
        }
    }
    public void CloseErrorMassage()
    {
        AnimatorComponent.Play("WindowClose");
        // Switches every listed raycaster back on, undoing ShowError, so input reaches the UI
        // again.
        for (int i = 0; i < GraphicRaycasters.Length; i++)
        {
            GraphicRaycasters[i].enabled = true;
        }
    }





}
