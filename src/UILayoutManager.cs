/*
 * Switches between the app's screens, runs the setup each one needs, and handles the back key.
 * ShowWindow activates the screen for the given type and deactivates the others among home, paint,
 * preview and info; the help screen is toggled on its own. The isUserPressed3dPreview flag lets a
 * return to the paint screen from preview or info keep the photo and the paint as they were.
 */
using UnityEngine;

public class UILayoutManager : MonoBehaviour
{
    private static UILayoutManager manager;
    /// <summary>
    /// Looked up in the scene on first access and cached after that.
    /// </summary>
    public static UILayoutManager Manager
    {
        get
        {
            if (manager == null)
            {
                manager = FindObjectOfType<UILayoutManager>();
            }
            return manager;
        }
    }

    [SerializeField]
    private GameObject HomeScreen, PaintScreen, PreviewScreen, InfoScreen, HelpScreen;
    private LayoutScreenType lastOpenWindow;
    /// <summary>
    /// Set when leaving paint for preview or info. The next time the paint screen opens, it skips
    /// re-initialising and clears the flag.
    /// </summary>
    private bool isUserPressed3dPreview;

    private void Start()
    {
        GoToHomeScreen();
    }

    public void GoToHomeScreen()
    {
        ShowWindow(LayoutScreenType.HomeScreen);
    }


    public void ShowWindow(LayoutScreenType windowType)
    {
        lastOpenWindow = windowType;
        // The home screen resets the paint settings, blocks painting and clears the flag.
        if (windowType == LayoutScreenType.HomeScreen) { HomeScreen.SetActive(true);
            TelriZa.Paint.PaintManager.Manager.ResetPaintSettings();
            TelriZa.Paint.PaintManager.Manager.DontAllowPaint();
            isUserPressed3dPreview = false;
        } else { HomeScreen.SetActive(false); }

        if (windowType == LayoutScreenType.PaintScreen) { PaintScreen.SetActive(true);
            // A fresh open of the paint screen lays out the photo again and resets the paint. For
            // example, going to preview and then back opens paint with the flag set, so the
            // painted depth map stays.
            if (!isUserPressed3dPreview)
            {
                ImageTransformManager.Manager.SetUserImageControlls();
                ImageTransformManager.Manager.DrawingCaptureCamera.gameObject.SetActive(false);
                TelriZa.Paint.PaintManager.Manager.ResetPaintSettings();
                TelriZa.Paint.PaintManager.Manager.AllowPaint();
            }
            isUserPressed3dPreview = false;
        } else { PaintScreen.SetActive(false); }

        if (windowType == LayoutScreenType.PreviewScreen) { PreviewScreen.SetActive(true); PaintScreen.SetActive(false);
            isUserPressed3dPreview = true;
            TelriZa.Preview.PreviewManager.Manager.Set3DPreviewMode();

        } else { PreviewScreen.SetActive(false); }

        if (windowType == LayoutScreenType.InfoScreen) { isUserPressed3dPreview = true; InfoScreen.SetActive(true); } else { InfoScreen.SetActive(false); }
    }





    /// <summary>
    /// The Escape key, which Android also sends for its back button, triggers back navigation.
    /// </summary>
    private void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackButtonClick();
        }
    }


    /// <summary>
    /// An open help screen is closed first and nothing else happens. Otherwise the message window
    /// closes, paint goes back to home, and preview or info go back to paint; from home nothing
    /// changes.
    /// </summary>
    public void OnBackButtonClick()
    {
        if (HelpScreen.activeInHierarchy)
        {
            HelpScreen.SetActive(false);
            return;
        }
        DisplayMassageManager.Manager.CloseErrorMassage();
        if (lastOpenWindow== LayoutScreenType.PaintScreen)
        {
            ShowWindow(LayoutScreenType.HomeScreen);
        }
        else if (lastOpenWindow== LayoutScreenType.PreviewScreen|| lastOpenWindow== LayoutScreenType.InfoScreen)
        {
            ShowWindow(LayoutScreenType.PaintScreen);
        }
    }


    public void OpenHelpScreen()
    {
        HelpScreen.SetActive(true);
    }




}
