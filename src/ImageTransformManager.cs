/*
 * Fits the user's photo into the paint area and lets the user pinch to zoom and pan it. It also
 * renders the painted result through DrawingCaptureCamera into a texture for preview or saving.
 * SetImageRetio resets the photo and sizes the paint collider and the masks from it. It must run
 * before either capture, because the capture texture takes its width and height from it. During a
 * two-finger gesture the photo is parented under a helper transform placed at the touch midpoint,
 * so moving and scaling the helper pans and zooms around the fingers. Both captures set the
 * transparency slider to 1 and put back the stored value once they succeed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageTransformManager : MonoBehaviour
{
    private static ImageTransformManager manager;
    public static ImageTransformManager Manager
    {
        get
        {
            if (manager == null)
            {
                manager = FindObjectOfType<ImageTransformManager>();
            }
            return manager;
        }
    }


    /// <summary>
    /// Gates ZoomAndPanLogic in Update. SetImageRetio clears it while it resets the layout and sets
    /// it again when done.
    /// </summary>
    public bool isGiveUserControl;

    [SerializeField]
    private RectTransform userPhotoTransform;
    public Image userPhotoImageComponent;
    /// <summary>
    /// Pivot for gestures: the photo is parented to it during a pinch, so its position pans the
    /// photo and its uniform scale zooms it. ZoomImage keeps that scale between 1 and
    /// MaximumZoomLimit.
    /// </summary>
    public RectTransform dummyObjectForCalculation;
    public RectTransform mainParentTransform;
    public Camera mainCamera;
    public Camera DrawingCaptureCamera;
    public BoxCollider BoxColliderForPaint;
    public AspectRatioFitter aspectRatioFitter;
    public RectTransform TopImageForMask,BottomImageForMask,LeftImageForMask,RightImageForMask;
    public Transform DummyObjectForCameraPostion;
    /// <summary>
    /// Upper bound for the helper's scale; the lower bound is fixed at 1 in ZoomImage.
    /// </summary>
    public float MaximumZoomLimit = 5;
    /// <summary>
    /// Turns the change in pinch distance, in pixels, into a change in scale. At 0.01, fingers
    /// spreading by 20 px add 0.2.
    /// </summary>
    public float ZoomSpeed = 0.01f;


    private Touch touch_Id_1, touch_Id_2;
    private Vector3 touchMidelPostion;
    private Vector2 touch_01_previusPostion,touch_02_previusPostion;
    private float previusMagnitue, curruntMagnitue;


    /// <summary>
    /// True while no two-finger gesture is in progress. A Began phase clears it, and an Ended or
    /// Canceled phase sets it back.
    /// </summary>
    private bool GetInitialPostion = true;
    private Vector3 panBiggingPostion;
    private Vector2 coliderSize;
    /// <summary>
    /// Pixel size of the photo texture, set by SetImageRetio and reused as the size of the capture
    /// render texture.
    /// </summary>
    private int width, height;
    private float ImageRatio;
    /// <summary>
    /// A 0.15 s delay, used before measuring the photo and before making a capture texture.
    /// </summary>
    private WaitForSeconds wait=new WaitForSeconds(0.15f);
    /// <summary>
    /// Slider value saved before a capture forces the slider to 1; it is restored when the capture
    /// succeeds.
    /// </summary>
    private float transparncySliderValueStore;


    /// <summary>
    /// Replaces the photo sprite with a fresh one from TextureManager and restarts the layout
    /// coroutine. StopAllCoroutines also cancels any capture this component is running.
    /// </summary>
    public void SetUserImageControlls()
    {
        try
        {
            if (userPhotoImageComponent.sprite!=null)
            {
                // Destroys the old sprite object; any exception from this is swallowed.
                Destroy(userPhotoImageComponent.sprite);
            }
        }
        catch
        {

        }
        userPhotoImageComponent.sprite = TextureManager.Manager.GetUserSelectedPhotoSprite(true);
        if (userPhotoImageComponent.sprite.texture!=null)
        {
            StopAllCoroutines();
            StartCoroutine(SetImageRetio());
        }
    }

    /// <summary>
    /// Resets the photo to an unzoomed, centred state and sizes everything else from it. The aspect
    /// ratio is texture width over height, so a 1920×1080 photo gives the AspectRatioFitter about
    /// 1.78.
    /// </summary>
    public IEnumerator SetImageRetio()
    {
        yield return wait;
        DrawingCaptureCamera.gameObject.SetActive(false);
        // User control is off while transforms are reset, so a pinch can't move the photo partway
        // through.
        isGiveUserControl = false;
        mainParentTransform.transform.localScale = Vector3.one;
        // Setting parent keeps the world transform, so local scale, size and position are reset
        // after reparenting. As first sibling the photo is drawn behind the parent's other
        // children.
        userPhotoTransform.parent = mainParentTransform;
        userPhotoTransform.SetAsFirstSibling();
        userPhotoTransform.localScale = Vector3.one;
        userPhotoTransform.sizeDelta = mainParentTransform.sizeDelta;
        userPhotoTransform.transform.localPosition = Vector3.zero;
        userPhotoImageComponent.preserveAspect = true;
        userPhotoImageComponent.SetNativeSize();
        dummyObjectForCalculation.localPosition = Vector3.zero;
        dummyObjectForCalculation.localScale = Vector3.one;
        width = userPhotoImageComponent.mainTexture.width;
        height = userPhotoImageComponent.mainTexture.height;
        ImageRatio = width * 1f / height;
        aspectRatioFitter.aspectRatio = ImageRatio;
        // The paint collider takes the photo rect's width and height, with a thin depth of 0.01.
        coliderSize.x = userPhotoTransform.rect.width;
        coliderSize.y = userPhotoTransform.rect.height;
        BoxColliderForPaint.size = new Vector3(coliderSize.x, coliderSize.y, 0.01f);

        // Each mask image is photo-sized and offset by one full photo height or width, so the four
        // sit edge to edge around the photo: above and below on y, and on the positive and
        // negative x sides.
        TopImageForMask.sizeDelta = new Vector2(coliderSize.x, coliderSize.y);
        TopImageForMask.transform.localPosition = new Vector3(0, coliderSize.y, 0);
        BottomImageForMask.sizeDelta = new Vector2(coliderSize.x, coliderSize.y);
        BottomImageForMask.transform.localPosition = new Vector3(0, -coliderSize.y, 0);
        LeftImageForMask.sizeDelta = new Vector2(coliderSize.x, coliderSize.y);
        LeftImageForMask.transform.localPosition = new Vector3(coliderSize.x, 0, 0);
        RightImageForMask.sizeDelta = new Vector2(coliderSize.x, coliderSize.y);
        RightImageForMask.transform.localPosition = new Vector3(-coliderSize.x, 0, 0);

        // Only the capture camera's y changes, moving to the marker object's y; its x and z stay
        // as they are.
        DrawingCaptureCamera.transform.position = new Vector3(DrawingCaptureCamera.transform.position.x, DummyObjectForCameraPostion.transform.position.y,
            DrawingCaptureCamera.transform.position.z);
        isGiveUserControl = true;
        // After half a second the message window is closed, including the loading notice that
        // TextureManager shows.
        yield return new WaitForSeconds(0.5f);
        DisplayMassageManager.Manager.CloseErrorMassage();
    }


    /// <summary>
    /// Renders what DrawingCaptureCamera sees into a texture the size of the photo. It hands the
    /// result to PreviewManager as the depth map, then switches to the preview screen, which builds
    /// the preview from it. PreviewManager.Show3dPreview starts it on this component.
    /// </summary>
    public IEnumerator SetDepthMapPreview()
    {
        transparncySliderValueStore = TelriZa.Paint.PaintManager.Manager.TransparncySlider.value;
        // The slider is forced to 1 for the capture and the stored value is put back after a
        // successful read.
        TelriZa.Paint.PaintManager.Manager.TransparncySlider.value = 1;
        DrawingCaptureCamera.gameObject.SetActive(true);
        try
        {
            // The previous render texture is destroyed and unused assets are unloaded before a new
            // texture is made, so old capture textures are released.
            if (DrawingCaptureCamera.targetTexture!=null)
            {
                Destroy(DrawingCaptureCamera.targetTexture);
            }
        }
        catch
        {

        }

        Resources.UnloadUnusedAssets();
        yield return wait;
        RenderTextureDescriptor rtd = new RenderTextureDescriptor(width, height, RenderTextureFormat.Default, 0);
        RenderTexture ScreenRendredTexture = new RenderTexture(rtd);
        ScreenRendredTexture.Create();
        DrawingCaptureCamera.targetTexture = ScreenRendredTexture;
        // Both values are height over width times 2.5, and the smaller one wins. For example, a
        // 1080×1920 rect gives 4.44 and a 1920×1080 photo gives 1.41, so the camera uses 1.41.
        float rectOrthographicSize = mainParentTransform.rect.height / mainParentTransform.rect.width *2.5f;
        float textureOrthographicSize = ScreenRendredTexture.height * 1f / ScreenRendredTexture.width *2.5f;

        if (textureOrthographicSize>rectOrthographicSize)
        {
            DrawingCaptureCamera.orthographicSize = rectOrthographicSize;
        }
        else
        {
            DrawingCaptureCamera.orthographicSize = textureOrthographicSize;
        }
        dummyObjectForCalculation.localScale = Vector3.one;
        // Waits for the end of the frame so the camera has rendered into the render texture before
        // it is read.
        yield return new WaitForEndOfFrame();

        try
        {
            // ReadPixels copies from the active render texture, so the texture is made active
            // first and cleared afterwards. Apply uploads the read pixels.
            RenderTexture.active = ScreenRendredTexture;
            Texture2D ScreenShotTexture = new Texture2D(ScreenRendredTexture.width, ScreenRendredTexture.height);
            ScreenShotTexture.ReadPixels(new Rect(0, 0, ScreenRendredTexture.width, ScreenRendredTexture.height), 0, 0);
            ScreenShotTexture.Apply();
            TelriZa.Preview.PreviewManager.Manager.depthMap = ScreenShotTexture;
            RenderTexture.active = null;
            // Opening the preview screen calls PreviewManager.Set3DPreviewMode, which reads the
            // depthMap set just above.
            UILayoutManager.Manager.ShowWindow(LayoutScreenType.PreviewScreen);
            TelriZa.Paint.PaintManager.Manager.TransparncySlider.value = transparncySliderValueStore;
        }
        catch (System.Exception e)
        {
            // On an exception the error is shown and the current screen stays open.
            DisplayMassageManager.Manager.ShowError("Preview mode not working \n " + e.Message, true);
        }

    }

  
    




   

    /// <summary>
    /// Writes the photo as main.jpg and the captured view as main_depth.jpg into folderPath,
    /// creating the folder if needed, then reports the folder to OutputManager. It uses the same
    /// capture setup as SetDepthMapPreview but skips the first delay.
    /// </summary>
    public IEnumerator Save3DImage(string folderPath)
    {
        DrawingCaptureCamera.gameObject.SetActive(true);
        transparncySliderValueStore = TelriZa.Paint.PaintManager.Manager.TransparncySlider.value;
        TelriZa.Paint.PaintManager.Manager.TransparncySlider.value = 1;
        try
        {
            if (DrawingCaptureCamera.targetTexture != null)
            {
                Destroy(DrawingCaptureCamera.targetTexture);
            }
        }
        catch
        {

        }
        Resources.UnloadUnusedAssets();
        RenderTextureDescriptor rtd = new RenderTextureDescriptor(width, height, RenderTextureFormat.Default, 0);
        RenderTexture ScreenRendredTexture = new RenderTexture(rtd);
        ScreenRendredTexture.Create();
        DrawingCaptureCamera.targetTexture = ScreenRendredTexture;
        // The orthographic size follows the image ratio, clamped to the screen rect as in the
        // preview.
        DrawingCaptureCamera.orthographicSize = Mathf.Min(ScreenRendredTexture.height * 1f / ScreenRendredTexture.width *2.5f,
            mainParentTransform.rect.height / mainParentTransform.rect.width *2.5f);
        dummyObjectForCalculation.localScale = Vector3.one;
        if (!System.IO.Directory.Exists(folderPath))
        {
            System.IO.Directory.CreateDirectory(folderPath);
        } 
        try
        {
            // The photo is encoded from the sprite's source texture, not from the render. A
            // failure here stops the coroutine before the depth capture.
            byte[] main = userPhotoImageComponent.sprite.texture.EncodeToJPG();
            System.IO.File.WriteAllBytes(folderPath + "/main.jpg", main);
        }
        catch(System.Exception e)
        {
            DisplayMassageManager.Manager.ShowError("Failed to save main image in storage. \n"+e.Message, true);
            yield break;
        }
        // The frame must finish rendering into the render texture before the depth image is read
        // from it.
        yield return new WaitForEndOfFrame();
        try
        {
            RenderTexture.active = ScreenRendredTexture;
            Texture2D ScreenShotTexture = new Texture2D(ScreenRendredTexture.width, ScreenRendredTexture.height);
            ScreenShotTexture.ReadPixels(new Rect(0, 0, ScreenRendredTexture.width, ScreenRendredTexture.height), 0, 0);
            ScreenShotTexture.Apply();

            byte[] depth = ScreenShotTexture.EncodeToJPG();
            System.IO.File.WriteAllBytes(folderPath + "/main_depth.jpg", depth);
            RenderTexture.active = null;
           
        }
        catch (System.Exception e)
        {
            DisplayMassageManager.Manager.ShowError("Failed to save depth map in storage. \n" + e.Message, true);
            yield break;
        }
        // Reached only when both files were written.
        TelriZa.FileSaver.OutputManager.Manager.ImageSaveSuccsesfully(folderPath);
        TelriZa.Paint.PaintManager.Manager.TransparncySlider.value = transparncySliderValueStore;
    }




   


    /// <summary>
    /// Gestures are handled only while isGiveUserControl is set.
    /// </summary>
    public void Update()
    {
        if (isGiveUserControl)
        {
            ZoomAndPanLogic();
        }
    }


    /// <summary>
    /// Handles a pinch only when exactly two fingers are down. The touch midpoint is converted to
    /// world space with mainCamera and given the helper's z, so moving the helper never changes its
    /// depth.
    /// </summary>
    public void ZoomAndPanLogic()
    {
        if (Input.touchCount == 2)
        {
            touch_Id_1 = Input.GetTouch(0);
            touch_Id_2 = Input.GetTouch(1);
            touchMidelPostion = mainCamera.ScreenToWorldPoint((touch_Id_1.position + touch_Id_2.position) / 2);
            touchMidelPostion.z = dummyObjectForCalculation.position.z;


            // When a gesture starts, the photo goes back under the main parent, and its scale is
            // reset to 1 if it isn't zoomed. The helper then jumps to the midpoint and becomes the
            // photo's parent. Reparenting keeps the world transform, so the photo doesn't jump.
            if (GetInitialPostion && touch_Id_1.phase == TouchPhase.Began || touch_Id_2.phase == TouchPhase.Began)
            {
                GetInitialPostion = false;
                userPhotoTransform.parent = mainParentTransform;
                userPhotoTransform.SetAsFirstSibling();
                if (dummyObjectForCalculation.localScale==Vector3.one)
                {
                    userPhotoTransform.localScale = Vector3.one;
                }
                if (userPhotoTransform.localScale.x <= 1)
                {
                    userPhotoTransform.localScale = Vector3.one;
                }
                dummyObjectForCalculation.position = touchMidelPostion;
                userPhotoTransform.parent = dummyObjectForCalculation;
            }
            // Following the midpoint every frame pans the photo with the fingers.
            dummyObjectForCalculation.position = touchMidelPostion;



            // When a finger lifts or a touch is canceled, the photo returns to the main parent
            // with its on-screen size and place kept, and the next Began starts a new gesture.
            if (GetInitialPostion && touch_Id_1.phase == TouchPhase.Canceled || touch_Id_2.phase == TouchPhase.Canceled
                               ||touch_Id_1.phase==TouchPhase.Ended||touch_Id_2.phase==TouchPhase.Ended)
            {
                GetInitialPostion = true;
                userPhotoTransform.parent = mainParentTransform;
                userPhotoTransform.SetAsFirstSibling();
                if (userPhotoTransform.localScale.x <= 1)
                {
                    userPhotoTransform.localScale = Vector3.one;
                }
            }


            // Previous positions come from subtracting this frame's delta, so the zoom step is the
            // change in finger distance over one frame. For example, 200 px last frame and 220 px
            // now gives +20 × ZoomSpeed.
            touch_01_previusPostion = touch_Id_1.position - (touch_Id_1.deltaPosition);
            touch_02_previusPostion = touch_Id_2.position - (touch_Id_2.deltaPosition);

            previusMagnitue = (touch_01_previusPostion - touch_02_previusPostion).magnitude;
            curruntMagnitue = (touch_Id_1.position - touch_Id_2.position).magnitude;

            ZoomImage((curruntMagnitue - previusMagnitue) * ZoomSpeed);
        }
    }




    /// <summary>
    /// Adds the step to the helper's scale on all axes, then clamps by x: 0.8 becomes 1, and with
    /// the default limit 5.1 becomes 5.
    /// </summary>
    private void ZoomImage(float _zoom)
    {
        var scale = dummyObjectForCalculation.localScale + new Vector3(_zoom, _zoom, _zoom);
        if (scale.x<=1)
        {
            scale = Vector3.one;
        }
        else if (scale.x > MaximumZoomLimit)
        {
            scale = Vector3.one * MaximumZoomLimit;
        }
        dummyObjectForCalculation.localScale = scale;
    }




}
