/*
 * Loads the photo the user picks. A gallery plugin is opened through Android Java calls,
 * OnImagePick receives the file path, and a coroutine loads the file as a texture with
 * UnityWebRequest. After a successful load a video ad is requested. Its result callback opens the
 * paint screen, which then asks this class for a sprite of the loaded texture.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class TextureManager : MonoBehaviour
{

    private static TextureManager manager;
    /// <summary>
    /// Looked up in the scene on first access and cached after that.
    /// </summary>
    public static TextureManager Manager
    {
        get
        {
            if (manager == null)
            {
                manager = FindObjectOfType<TextureManager>();
            }
            return manager;
        }
    }

    /// <summary>
    /// The loaded photo texture; each new load destroys and replaces it.
    /// </summary>
    private Texture2D UserSelectedPhoto;
    private Sprite UserSelectedPhotoSprite;
    /// <summary>
    /// The current load request, kept so that a new pick can dispose of it.
    /// </summary>
    private UnityWebRequest WebRequest;




    /// <summary>
    /// If the Java calls throw, it falls back to OnImagePick with the text "null". The file check
    /// there then shows the gallery error unless a file by that name exists.
    /// </summary>
    public void LoadImage()
    {
        try
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject binder = new AndroidJavaObject("com.telrizaindia.plugins.UnityBinder");
            binder.CallStatic("OpenGallery", unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"));
        }
        catch
        {
            OnImagePick("null");
        }
       
    }




    public void OnImagePick(string imageAccessUrl)
    {
        if (System.IO.File.Exists(imageAccessUrl))
        {
            TelriZa.FileSaver.OutputManager.UserSelectedNewPhoto = true;
            // Stops any earlier load so only the latest pick fills the texture, and releases its
            // request.
            StopAllCoroutines();
            if (WebRequest != null)
            {
                WebRequest.Dispose();
            }
            StartCoroutine(DownlodeImage(imageAccessUrl));
        }
        else
        {
            DisplayMassageManager.Manager.ShowError("Please select a valid image or Can't access gallery on this device.", true);
        }
    }


    IEnumerator DownlodeImage(string uri)
    {
        uri = "file://" + uri.Replace("\\", "/");
        WebRequest = UnityWebRequestTexture.GetTexture(uri);
        yield return WebRequest.SendWebRequest();
        // Success needs a finished request with no error text and no HTTP or network error.
        if (WebRequest.isDone && string.IsNullOrEmpty(WebRequest.error) && !WebRequest.isHttpError && (!WebRequest.isNetworkError))
        {
            // The old texture is destroyed and a frame passes before the new one takes its place.
            if (UserSelectedPhoto!=null)
            {
                Destroy(UserSelectedPhoto);
                yield return new WaitForEndOfFrame();
            }
            UserSelectedPhoto = DownloadHandlerTexture.GetContent(WebRequest);
            // This notice stays open until ImageTransformManager.SetImageRetio closes it once the
            // photo is laid out.
            DisplayMassageManager.Manager.ShowError("Loading Please wait...", false);
            // Any ad coroutines already running are stopped before the video ad starts, and
            // OnImageLoadResult is called with its result.
            TelriZa.Ads.AdsManager.Manager.StopAllCoroutines();
            TelriZa.Ads.AdsManager.Manager.StartCoroutine(TelriZa.Ads.AdsManager.Manager.PlayRagulerAds(OnImageLoadResult,TelriZa.Ads.AdsType.Video));
        }
        else
        {
            DisplayMassageManager.Manager.ShowError("Can’t access gallery or image on this device." +uri, true);
        }
        WebRequest.Dispose();
    }


    /// <summary>
    /// The ad result is ignored: the paint screen opens whatever the result was.
    /// </summary>
    public void OnImageLoadResult(UnityEngine.Advertisements.ShowResult result)
    {
        UILayoutManager.Manager.ShowWindow(LayoutScreenType.PaintScreen);
    }


   





    /// <summary>
    /// Wraps the whole loaded texture in a sprite with its pivot at the centre. If
    /// deletePreviousSprite is true, the sprite from the previous call is destroyed first. If no
    /// texture is loaded or creation throws, an error is shown and null is returned.
    /// </summary>
    public Sprite GetUserSelectedPhotoSprite(bool deletePreviousSprite)
    {
        if (deletePreviousSprite)
        {
            try
            {
                if (UserSelectedPhotoSprite!=null)
                {
                    Destroy(UserSelectedPhotoSprite);
                }
              
            }
            catch
            {

            }
        }
        try
        {
            var spriteRect = new Rect(0f, 0f, UserSelectedPhoto.width, UserSelectedPhoto.height);
            UserSelectedPhotoSprite = Sprite.Create(UserSelectedPhoto, spriteRect, new Vector2(0.5f, 0.5f));
        }
        catch
        {
            DisplayMassageManager.Manager.ShowError("There is problem to convert selected image.", true);
            UserSelectedPhotoSprite = null;
        }
        
        return UserSelectedPhotoSprite;
    }





}
