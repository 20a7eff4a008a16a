/*
 * Turns pointer drags over the photo into LineRenderer strokes and manages their colour, width,
 * undo and reset. While painting is allowed, Update starts a stroke on a press that hits the
 * collider named UserPhotoTexture and ends it on release. StartPaint creates one brush object per
 * stroke under brushParent and appends points converted into that parent's local space.
 * totalLinerRenderPrefebs tracks strokes in creation order next to brushParent's children. Other
 * code reads isUserPaintedDepthMap before saving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TelriZa.Paint
{
    public class PaintManager : MonoBehaviour
    {
        [Header("Paint Settings")] public float BrushSize = 0.1f;
        public Color PaintColor = Color.white;
        /// <summary>
        /// Minimum distance, in brushParent's local space, that a new point must be from the last
        /// one before it is added.
        /// </summary>
        public float DistanceBetweenToSegment = 0.005f;

        [SerializeField] private Camera mainCamera;
        [SerializeField] private GameObject brushPrefeb;
        [SerializeField] private Transform brushParent;
        [SerializeField] private Slider ColorPickerSlider;
        [SerializeField] private Image ColorPickerShowImage;
        [SerializeField] public Slider TransparncySlider;
        [SerializeField] private Text TransparncyText;

        [SerializeField] private Text brushSizeText;
        [SerializeField] private Slider brushSizeSlider;

        [SerializeField] private Transform DummyCheck;

        [SerializeField] private GameObject paintScreenHolder;

        private Vector3 clickPosition = Vector3.zero;

        /// <summary>
        /// Count used for the next point of the current stroke; after each added point it is one
        /// ahead of lineRenderer.positionCount.
        /// </summary>
        private int totalPoint = 0;

        private GameObject curruntBrushPrefeb;

        private bool isPainting = false;
        private bool creatNewLineObject = false;

        LineRenderer lineRenderer;

        private float curruntDistanceBitweenSegments;

        /// <summary>
        /// Strokes in creation order. DoUndo removes entries by child index, so this list must stay
        /// aligned with brushParent's children.
        /// </summary>
        [SerializeField] private List<GameObject> totalLinerRenderPrefebs;

        private static PaintManager manager;

        private bool isAllowToPaint = false;

        private Coroutine undoCoroutine;

        public static PaintManager Manager
        {
            get
            {
                if (manager == null)
                {
                    manager = FindObjectOfType<PaintManager>();
                }

                return manager;
            }
        }

        //Call when user select image call only one time
        public void AllowPaint()
        {
            isAllowToPaint = true;
        }

        public void DontAllowPaint()
        {
            isAllowToPaint = false;
        }

        private void Update()
        {
            if (isAllowToPaint)
            {
                // A stroke starts only if the press lands on the photo; releasing the button
                // always stops it, even off the photo.
                if (Input.GetMouseButtonDown(0) && isValidObjectForPaint())
                {
                    isPainting = true;
                    creatNewLineObject = true;
                }

                if (Input.GetMouseButtonUp(0))
                {
                    isPainting = false;
                }

                if (isPainting)
                {
                    StartPaint();
                }
            }
        }

        private void StartPaint()
        {
            if (Application.isMobilePlatform)
            {
                // On mobile, a frame with anything other than exactly one touch adds no point.
                if (Input.touchCount != 1)
                {
                    return;
                }
            }

            // The brush object is created on the first frame of a stroke and given identity local
            // placement under brushParent, so local points from GetCurruntMousePosition can be
            // used directly.
            if (creatNewLineObject)
            {
                totalPoint = 1;
                creatNewLineObject = false;

                curruntBrushPrefeb = Instantiate(brushPrefeb, Vector3.zero, Quaternion.identity);
                totalLinerRenderPrefebs.Add(curruntBrushPrefeb);

                curruntBrushPrefeb.transform.parent = brushParent;
                curruntBrushPrefeb.transform.localScale = Vector3.one;
                curruntBrushPrefeb.transform.localPosition = Vector3.zero;
                lineRenderer = curruntBrushPrefeb.GetComponent<LineRenderer>();
            }

            if (!isValidObjectForPaint())
            {
                return;
            }

            // Skips points too close to the last one. With totalPoint 1 there is no point yet, so
            // the first one is always taken. Example: the last point is at distance 0.003 from the
            // cursor and the threshold is 0.005, so the point is dropped.
            if (totalPoint > 1 &&
                Vector3.Distance(lineRenderer.GetPosition(lineRenderer.positionCount - 1),
                    GetCurruntMousePosition()) < DistanceBetweenToSegment)
            {
                return;
            }

            //In de build mode it is not showing postion
            //this code is for debug purpse
            DummyCheck.localPosition = GetCurruntMousePosition();

            // Grows the line by one and writes the new point at the end: totalPoint 3 sets
            // positionCount to 3 and writes index 2.
            lineRenderer.positionCount = totalPoint;
            lineRenderer.SetPosition(totalPoint - 1, GetCurruntMousePosition());
            totalPoint++;
        }

        private bool isValidObjectForPaint()
        {
            bool isPaint = false;

            if (paintScreenHolder.activeSelf)
            {
                // Casts from the pointer's world position along +Z for up to 50 units. Only a hit
                // on the object named UserPhotoTexture counts, and nothing counts while the paint
                // screen is hidden.
                if (Physics
                    .Raycast(mainCamera.ScreenToWorldPoint(Input.mousePosition), Vector3.forward, out RaycastHit hit,
                        50))
                {
                    if (hit.collider != null)
                    {
                        if (hit.collider.name == "UserPhotoTexture")
                        {
                            isPaint = true;
                        }
                    }
                }
            }

            return isPaint;
        }
        
        //Get lin order
        public int GetLineSortOder
        {
            // One more than the number of strokes listed, so each new stroke gets a higher sorting
            // order than the earlier ones.
            get { return totalLinerRenderPrefebs.Count + 1; }
        }

        //Convert mouse postion to local postion
        private Vector3 GetCurruntMousePosition()
        {
            clickPosition = Vector3.zero;

            if (Application.isMobilePlatform)
            {
                if (Input.touchCount > 0)
                {
                    Touch touch = Input.GetTouch(0);
                    clickPosition = touch.position;
                }
            }
            else
            {
                clickPosition = Input.mousePosition;
            }

            // The screen point goes to world space through the camera, then into brushParent's
            // local space, and z is replaced by brushParent's local z. On mobile with no touch,
            // the screen origin is used.
            clickPosition = mainCamera.ScreenToWorldPoint(clickPosition);
            clickPosition = brushParent.InverseTransformPoint(clickPosition);
            clickPosition.z = brushParent.localPosition.z;

            return clickPosition;
        }

        /// <summary>
        /// Reset paint setting it will call on the refres pressed and reset paintScreen settings
        /// This function will remove all line render in the brush parent
        /// brush prefeb will destroyed on this function called
        /// </summary>
        public void ResetPaintSettings()
        {
            // Destroy is deferred to the end of the frame, so childCount and child indexes do not
            // shift while this loop runs forward.
            totalLinerRenderPrefebs = new List<GameObject>();

            totalPoint = 0;
            creatNewLineObject = false;

            for (int i = 0; i < brushParent.childCount; i++)
            {
                Destroy(brushParent.GetChild(i).gameObject);
            }

            // Sliders return to white, fully opaque and the smallest size (0 maps to a BrushSize
            // of 10 in ChangeBrushSize).
            ColorPickerSlider.value = 1;
            TransparncySlider.value = 1;
            brushSizeSlider.value = 0;
        }

        public void Undo()
        {
            // Restarting cancels an undo still waiting, so presses within 0.1 s of each other
            // remove only one stroke.
            if (undoCoroutine != null)
            {
                StopCoroutine(undoCoroutine);
            }
            undoCoroutine = StartCoroutine(DoUndo());
        }

        private IEnumerator DoUndo()
        {
            yield return new WaitForSeconds(.1f);
            int totalChilds = brushParent.childCount;

            if (totalChilds > 0)
            {
                // The newest child and the list entry at the same index are removed together,
                // which keeps both in step.
                Destroy(brushParent.transform.GetChild(totalChilds - 1).gameObject);
                totalLinerRenderPrefebs.RemoveAt(totalChilds - 1);
            }
        }
        
        //Change slider value on the slider changes
        public void ChangeBrushColor()
        {
            float colorSliderValue = ColorPickerSlider.value;
            float alphaSliderValue = TransparncySlider.value;

            // One slider sets a grey level: 0.5 gives (0.5, 0.5, 0.5), with the transparency
            // slider as alpha.
            PaintColor = new Color(colorSliderValue, colorSliderValue, colorSliderValue, alphaSliderValue);
            ColorPickerShowImage.color = PaintColor;

            TransparncyText.text = alphaSliderValue.ToString("F1");

            // Existing strokes take only the new alpha and keep their own RGB.
            for (int i = 0, n = brushParent.transform.childCount; i < n; i++)
            {
                LineRenderer lineRenderer = brushParent.transform.GetChild(i).GetComponent<LineRenderer>();

                if (lineRenderer != null)
                {
                    lineRenderer.material.color = new Color(lineRenderer.material.color.r,
                        lineRenderer.material.color.g, lineRenderer.material.color.b, alphaSliderValue);
                }
            }
        }

        public void ChangeBrushSize()
        {
            // Slider 0 gives 10, 0.5 gives 55 and 1 gives 100. Only strokes styled after this call
            // use the new width.
            BrushSize = brushSizeSlider.value * 90 + 10;
            brushSizeText.text = brushSizeSlider.value.ToString("F1");
        }

        public bool isUserPaintedDepthMap
        {
            get
            {
                // A stroke counts as painting as soon as its brush object exists under
                // brushParent.
                if (brushParent.transform.childCount <= 0)
                {
                    return false;
                }

                return true;
            }
        }
    }
}
