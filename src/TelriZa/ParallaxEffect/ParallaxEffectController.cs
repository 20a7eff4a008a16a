/*
 * Drives a parallax shader from a point that follows either the mouse or the device tilt.
 * ResetSettings runs on Awake and on each OnEnable. It binds the image and depth textures to the
 * shared material, recentres the point and zeroes the shader offset. Each frame, Update picks the
 * input mode and keeps movablePoint within half the image bounds. ParallaxEffect then eases
 * _ParallaxPostion toward the point's normalized position. In tilt mode, FixedUpdate applies the
 * velocity computed in Update to the point's Rigidbody2D.
 */
using UnityEngine;

namespace TelriZa.ParallaxEffect
{
    public class ParallaxEffectController : MonoBehaviour
    {
        [SerializeField] [Header("Assign all valid objects")] private MeshRenderer mainImageRenderer;
        [SerializeField] private Transform movablePoint;
        [SerializeField] private Camera mainCamera;

        /// <summary>
        /// Written into all four components of _TextureTiling.
        /// </summary>
        [SerializeField] private float textureTilling = .8f;

        /// <summary>
        /// Largest shader offset on each axis, reached when the point sits on the image edge.
        /// </summary>
        [SerializeField] private float parallaxEffectX = 0.18f;
        [SerializeField] private float parallaxEffectY = 0.15f;
        /// <summary>
        /// Lerp rate: each frame covers deltaTime times this fraction of the remaining gap.
        /// </summary>
        [SerializeField] private float parallaxEffectSpeed = 2;
        [SerializeField] private float accelerometerSpeed = 2500;

        //Texture properties
        [Header("paralex Effects Settings")] [Space(10)]
        public Texture2D MainImage;
        public Texture2D DepthMap;

        /// <summary>
        /// The renderer's shared material, so these settings reach every renderer that uses it.
        /// </summary>
        private Material mainMaterial;
        private Rigidbody2D movablePointRigidbody2D;

        private bool isHandHeldDevice;
        private bool isAccelerometerSupported;

        private float X;
        private float Y;
        private float LarpX;
        private float LarpY;
        private float clampedX;
        private float clampedY;

        private Vector2 rigidbodyValocity;
        private Vector2 meshRendererBounds;
        
        private Vector3 accelerometerValue;
        private Vector3 mousePostion;

        private Vector4 shaderCurruntTiltPostion;

        private void Awake()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // Only Android is asked for 60 frames per second.
                Application.targetFrameRate = 60;
            }

            //Get device supproted properties
            isHandHeldDevice = SystemInfo.deviceType == DeviceType.Handheld;
            isAccelerometerSupported = SystemInfo.supportsAccelerometer;

            //Reset shader settings
            ResetSettings();
        }

        public void ResetSettings()
        {
            if (mainMaterial == null)
            {
                // Cached after the first lookup, because ResetSettings can run twice at start,
                // from Awake and from OnEnable.
                mainMaterial = mainImageRenderer.sharedMaterial;
            }

            if (movablePointRigidbody2D == null)
            {
                movablePointRigidbody2D = movablePoint.GetComponent<Rigidbody2D>();
            }

            //Set Textures
            mainMaterial.SetTexture("_MainTexture", MainImage);
            mainMaterial.SetTexture("_DepthMap", DepthMap);

            movablePoint.localPosition = Vector3.zero;

            mainMaterial.SetVector("_TextureTiling",
                new Vector4(textureTilling, textureTilling, textureTilling, textureTilling));
            mainMaterial.SetVector("_TextureOffset", new Vector4(0.1f, 0.1f, 0, 0));
            mainMaterial.SetVector("_ParallaxPostion", new Vector4(0, 0, 0, 0));

            //Get Bounds of images
            meshRendererBounds = mainImageRenderer.bounds.size;
        }

        // Update is called once per frame
        private void Update()
        {
            // Holding mouse button 0 switches to pointer mode. Without a press, tilt mode resumes
            // only when an accelerometer exists; otherwise the previous mode is kept.
            if (Input.GetMouseButton(0))
            {
                isHandHeldDevice = false;
            }
            else if (isAccelerometerSupported)
            {
                isHandHeldDevice = true;
            }

            if (isHandHeldDevice)
            {
                SetObjectPostionDevice();
            }
            else
            {
                SetObjectPostionStandalone();
            }
        }

        private void FixedUpdate()
        {
            if (isHandHeldDevice)
            {
                // Velocity is applied in the physics step. SetObjectPostionDevice then clamps the
                // point back inside the bounds.
                movablePointRigidbody2D.velocity = rigidbodyValocity;
            }
        }

        //Set postion by mouse
        private void SetObjectPostionStandalone()
        {
            mousePostion = mainCamera.ScreenToWorldPoint(Input.mousePosition);

            // The clamp range is plus or minus half the bounds around zero, e.g. a 10-wide image
            // limits x to -5..5.
            mousePostion.x = Mathf.Clamp(mousePostion.x, -meshRendererBounds.x / 2, meshRendererBounds.x / 2);
            mousePostion.y = Mathf.Clamp(mousePostion.y, -meshRendererBounds.y / 2, meshRendererBounds.y / 2);
            mousePostion.z = movablePoint.transform.position.z;

            movablePoint.transform.position = mousePostion;

            ParallaxEffect();
        }

        //Set postion by accelerometer
        private void SetObjectPostionDevice()
        {
            accelerometerValue = Input.acceleration;

            // x comes from the accelerometer's x and y from its z; the third component is dropped
            // when the value becomes a Vector2. Example: x 0.1 at deltaTime 0.016 gives 0.1 *
            // 0.016 * 2500 = 4 units per second.
            rigidbodyValocity = new Vector3(accelerometerValue.x, accelerometerValue.z, accelerometerValue.z) *
                                Time.deltaTime * accelerometerSpeed;

            clampedX = Mathf.Clamp(movablePoint.transform.position.x, -meshRendererBounds.x / 2,
                meshRendererBounds.x / 2);
            clampedY = Mathf.Clamp(movablePoint.transform.position.y, -meshRendererBounds.y / 2,
                meshRendererBounds.y / 2);

            movablePoint.transform.position =
                new Vector3(clampedX, clampedY, movablePoint.transform.position.z);

            ParallaxEffect();
        }

        //Set parallax effcts
        private void ParallaxEffect()
        {
            // Normalizes the position against half the bounds and scales it by the strength: x 2.5
            // on a 10-wide image gives 2.5 / 5 * 0.18 = 0.09.
            X = (movablePoint.position.x * parallaxEffectX) / (meshRendererBounds.x / 2);
            Y = (movablePoint.position.y * parallaxEffectY) / (meshRendererBounds.y / 2);

            if (movablePoint.localPosition.x < 0)
            {
                X *= 1;
            }

            if (movablePoint.localPosition.y < 0)
            {
                Y *= 1;
            }

            // Easing continues from the current shader value; because ResetSettings zeroes it, the
            // effect eases in from the centre after a reset.
            shaderCurruntTiltPostion = mainMaterial.GetVector("_ParallaxPostion");

            // Example: current 0, target 0.09, deltaTime 0.016 and speed 2 move 3.2% of the gap,
            // to about 0.0029.
            LarpX = Mathf.Lerp(shaderCurruntTiltPostion.x, X, Time.deltaTime * parallaxEffectSpeed);
            LarpY = Mathf.Lerp(shaderCurruntTiltPostion.y, Y, Time.deltaTime * parallaxEffectSpeed);

            mainMaterial.SetVector("_ParallaxPostion", new Vector4(LarpX, LarpY, 0, 0));
        }

        private void OnEnable()
        {
            ResetSettings();
        }
    }
}
