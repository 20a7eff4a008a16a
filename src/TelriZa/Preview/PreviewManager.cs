/*
 * Builds the 3D preview in two steps. First it starts the depth capture on ImageTransformManager.
 * When the preview screen opens, it sizes a holder to the photo and gives the photo and the
 * captured depth map to the parallax controller. The capture writes depthMap before
 * Set3DPreviewMode reads it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelriZa.Preview
{
    public class PreviewManager : MonoBehaviour
    {
        private static PreviewManager manager;
        /// <summary>
        /// Looked up in the scene on first access and cached after that.
        /// </summary>
        public static PreviewManager Manager
        {
            get
            {
                if (manager == null)
                {
                    manager = FindObjectOfType<PreviewManager>();
                }
                return manager;
            }
        }

        [SerializeField]
        private Image dummyImageForSizeCalculation;
        [SerializeField]
        private RectTransform dummyImageParent;
        [SerializeField]
        private GameObject previewHolder;
        [SerializeField]
        private AspectRatioFitter aspectRatioFitter;
        [SerializeField]
        private TelriZa.ParallaxEffect.ParallaxEffectController ParallaxEffectController;
        /// <summary>
        /// Filled by ImageTransformManager.SetDepthMapPreview; Set3DPreviewMode passes it on
        /// unchanged.
        /// </summary>
        [HideInInspector]
        public Texture2D depthMap;
        /// <summary>
        /// Handle to the capture coroutine. The coroutine runs on ImageTransformManager, so it has
        /// to be stopped through that component.
        /// </summary>
        private Coroutine depthMapCoroutine;


        /// <summary>
        /// Captures only after the user has painted a depth map; otherwise it shows an info notice.
        /// </summary>
        public void Show3dPreview()
        {
            if (TelriZa.Paint.PaintManager.Manager.isUserPaintedDepthMap)
            {
                // Stops an earlier capture still running, so two never run at once.
                if (depthMapCoroutine != null)
                {
                    ImageTransformManager.Manager.StopCoroutine(depthMapCoroutine);
                }
                depthMapCoroutine = ImageTransformManager.Manager.StartCoroutine(ImageTransformManager.Manager.SetDepthMapPreview());
            }
            else
            {
                DisplayMassageManager.Manager.ShowError("First paint depth map and try again.", false);
            }
        }




        /// <summary>
        /// UILayoutManager calls this when the preview screen opens.
        /// </summary>
        public void Set3DPreviewMode()
        {
            dummyImageForSizeCalculation.gameObject.SetActive(false);
            previewHolder.SetActive(false);
            // The previous preview sprite is destroyed first so repeated previews do not pile up
            // sprite objects.
            if (dummyImageForSizeCalculation.sprite != null)
            {
                Destroy(dummyImageForSizeCalculation.sprite);
            }
            // Passes false so TextureManager doesn't destroy the sprite it last handed out, which
            // the paint image may still be showing.
            dummyImageForSizeCalculation.sprite = TextureManager.Manager.GetUserSelectedPhotoSprite(false);

            float ImageRatio = dummyImageForSizeCalculation.mainTexture.width * 1f /
                          dummyImageForSizeCalculation.mainTexture.height;
            dummyImageForSizeCalculation.gameObject.SetActive(true);
            aspectRatioFitter.aspectRatio = ImageRatio;
            // The holder is scaled on x and y to the image rect's width and height, so its size
            // follows the ratio-fitted image.
            previewHolder.transform.localScale = new Vector3(dummyImageForSizeCalculation.rectTransform.rect.width,
                dummyImageForSizeCalculation.rectTransform.rect.height, 1);
            ParallaxEffectController.MainImage = dummyImageForSizeCalculation.sprite.texture;
            ParallaxEffectController.DepthMap = depthMap;
            // The holder is raised by half of the parent's top offset; for example, an offsetMax.y
            // of 200 places it at y 100.
            float yPos = dummyImageParent.offsetMax.y / 2f;
            previewHolder.transform.localPosition = new Vector3(0, yPos, 0);
            previewHolder.SetActive(true);
        }



    }
}
