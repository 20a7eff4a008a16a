// The host's part: builds the scene that the Unity editor would have saved, from the project's own
// components, with their [SerializeField] fields set by name and the buttons wired to the managers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TelriZa.Ads;
using TelriZa.FileSaver;
using TelriZa.Paint;
using TelriZa.ParallaxEffect;
using TelriZa.Preview;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public sealed class Scene
{
    /// <summary>Canvas units are screen pixels: the main camera sees 10 units over 1920 pixels.</summary>
    const float CanvasScale = 10f / 1920f;

    /// <summary>
    /// Public, so it can be read outside this class; the home screen's OpenLink gets it as its URL
    /// field.
    /// </summary>
    public const string LinkAddress = "https://example.com/3d-photo/help";

    /// <summary>
    /// Holds every object made through Node, under its name and in creation order. Names can repeat
    /// (there are two Save buttons), so Find picks among them. The brush prefab is made without
    /// Node and is absent.
    /// </summary>
    readonly Dictionary<string, List<GameObject>> byName = new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// State reports the first of the four main screens that is active. The help screen is an
    /// overlay that starts inactive.
    /// </summary>
    public readonly GameObject HomeScreen, PaintScreen, PreviewScreen, InfoScreen, HelpScreen;
    public readonly Animator PopupAnimator;
    public readonly Text PopupHeader, PopupText, SavedPath;
    public readonly Image Photo, Swatch;
    public readonly RectTransform Pivot, Close;
    public readonly Transform Brushes;
    /// <summary>
    /// This is the preview quad's shared material, and State reads its _ParallaxPostion vector.
    /// </summary>
    public readonly Material Parallax;
    /// <summary>
    /// This is the main canvas's raycaster. The message manager also gets it as the one entry of
    /// its GraphicRaycasters array.
    /// </summary>
    public readonly GraphicRaycaster Raycaster;

    /// <summary>Ends any running scene, builds this one and loads it (Awake and OnEnable).</summary>
    public Scene()
    {
        // Resets the engine first, so a second Scene starts without the objects, coroutines,
        // input, time or PlayerPrefs of the previous one.
        Engine.Reset();
        // Both cameras sit at z = -10, in front of the canvas plane at z = 0.
        var camera = Node("Main Camera", null, 0, 0, typeof(Camera)).GetComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        var capture = Node("CaptureCamera", null, 0, 0, typeof(Camera)).GetComponent<Camera>();
        capture.transform.position = new Vector3(0, 0, -10);
        // Engine.Frame moves this root by its Rigidbody2D velocity each frame, and the parallax
        // controller gets its transform as movablePoint.
        GameObject point = Node("MovablePoint", null, 0, 0, typeof(Rigidbody2D));
        // All eight managers share one root object, and the locals below keep the five that this
        // constructor wires to buttons and fields.
        GameObject managers = Node("Managers", null, 0, 0, typeof(UILayoutManager), typeof(DisplayMassageManager),
            typeof(TextureManager), typeof(ImageTransformManager), typeof(PaintManager), typeof(PreviewManager),
            typeof(OutputManager), typeof(AdsManager));
        var layout = managers.GetComponent<UILayoutManager>();
        var paint = managers.GetComponent<PaintManager>();
        var images = managers.GetComponent<ImageTransformManager>();
        var preview = managers.GetComponent<PreviewManager>();
        var output = managers.GetComponent<OutputManager>();

        // The canvas is 1080x1920 units, the same as the stub Screen. Scaling by CanvasScale turns
        // its 1920-unit height into 10 world units.
        RectTransform canvas = Ui("Canvas", null, 1080, 1920, 0, 0, typeof(GraphicRaycaster));
        canvas.localScale = Vector3.one * CanvasScale;
        Raycaster = canvas.GetComponent<GraphicRaycaster>();
        RectTransform bar = Ui("TopBar", canvas, 1080, 120, 0, 900);
        Button("Back", bar, -440, 0, layout.OnBackButtonClick);
        Button("Help", bar, 0, 0, layout.OpenHelpScreen);
        Button("Home", bar, 440, 0, layout.GoToHomeScreen);

        // Home, paint, preview and info screens are all active when built. State then shows the
        // first active one in that order.
        HomeScreen = Ui("HomeScreen", canvas, 1080, 1920, 0, 0).gameObject;
        Button("Load", HomeScreen.transform, 0, 0, managers.GetComponent<TextureManager>().LoadImage);
        RectTransform link = Ui("Link", HomeScreen.transform, 400, 100, 0, -600, typeof(OpenLink));
        Set(link.GetComponent<OpenLink>(), "URL", LinkAddress);

        // The component's field is spelt OnEnableEvet, and Set needs that exact name or throws
        // MissingFieldException.
        PaintScreen = Ui("PaintScreen", canvas, 1080, 1920, 0, 0, typeof(OnEnableEvent)).gameObject;
        Set(PaintScreen.GetComponent<OnEnableEvent>(), "OnEnableEvet", Event(paint.ChangeBrushColor));
        RectTransform area = Ui("PhotoArea", PaintScreen.transform, 1080, 1440, 0, 0);
        // Pivot is a zero-sized child of the photo area, and State reports its x scale as zoom.
        Pivot = Ui("Pivot", area, 0, 0, 0, 0);
        // The photo has a BoxCollider, so the tap command, which sends OnMouseDown wherever an
        // enabled BoxCollider is present, reaches it even while the canvas raycaster is off.
        RectTransform photo = Ui("UserPhotoTexture", area, 1080, 1440, 0, 0,
            typeof(Image), typeof(AspectRatioFitter), typeof(BoxCollider));
        Photo = photo.GetComponent<Image>();
        // Brushes is made with Node rather than Ui, so it has a plain Transform. State counts its
        // children as strokes.
        Brushes = Node("Brushes", photo, 0, 0).transform;
        // Public manager fields are assigned directly. Private serialized ones, such as
        // userPhotoTransform below, go through Set by name.
        images.userPhotoImageComponent = Photo;
        images.dummyObjectForCalculation = Pivot;
        images.mainParentTransform = area;
        images.mainCamera = camera;
        images.DrawingCaptureCamera = capture;
        images.BoxColliderForPaint = photo.GetComponent<BoxCollider>();
        images.aspectRatioFitter = photo.GetComponent<AspectRatioFitter>();
        images.TopImageForMask = Ui("TopMask", photo, 0, 0, 0, 0, typeof(Image));
        images.BottomImageForMask = Ui("BottomMask", photo, 0, 0, 0, 0, typeof(Image));
        images.LeftImageForMask = Ui("LeftMask", photo, 0, 0, 0, 0, typeof(Image));
        images.RightImageForMask = Ui("RightMask", photo, 0, 0, 0, 0, typeof(Image));
        images.DummyObjectForCameraPostion = Node("CameraMarker", area, 0, 0).transform;
        Set(images, "userPhotoTransform", photo);
        Button("Preview", PaintScreen.transform, -400, -760, preview.Show3dPreview);
        Button("Save", PaintScreen.transform, 400, -760, output.SaveImage);
        Button("Undo", PaintScreen.transform, -400, -880, paint.Undo);
        Button("Reset", PaintScreen.transform, 400, -880, paint.ResetPaintSettings);
        Swatch = Ui("Swatch", PaintScreen.transform, 80, 80, -480, -820, typeof(Image)).GetComponent<Image>();

        // The brush is built with new GameObject, not Node, so it is neither in byName nor among
        // the roots given to Engine.Load. It stays a prefab asset that receives no Awake or Start.
        var brush = new GameObject("Brush", typeof(LineRenderer), typeof(LineRendereSetting));
        Set(brush.GetComponent<LineRendereSetting>(), "m_LineRenderer", brush.GetComponent<LineRenderer>());
        paint.BrushSize = 10;
        Set(paint, "mainCamera", camera);
        Set(paint, "brushPrefeb", brush);
        Set(paint, "brushParent", Brushes);
        // The Color and Alpha sliders both call ChangeBrushColor whenever their value changes,
        // through AddSlider's listener.
        Set(paint, "ColorPickerSlider", AddSlider("Color", -820, paint.ChangeBrushColor));
        Set(paint, "ColorPickerShowImage", Swatch);
        Set(paint, "TransparncySlider", AddSlider("Alpha", -860, paint.ChangeBrushColor));
        Set(paint, "TransparncyText", Ui("AlphaText", PaintScreen.transform, 80, 40, 480, -860, typeof(Text)).GetComponent<Text>());
        Set(paint, "brushSizeSlider", AddSlider("Size", -900, paint.ChangeBrushSize));
        Set(paint, "brushSizeText", Ui("SizeText", PaintScreen.transform, 80, 40, 480, -900, typeof(Text)).GetComponent<Text>());
        Set(paint, "DummyCheck", Node("DebugPoint", photo, 0, 0).transform);
        Set(paint, "paintScreenHolder", PaintScreen);
        // Gives an empty list, as loading a saved scene gives a serialized list field.
        Set(paint, "totalLinerRenderPrefebs", new List<GameObject>());

        PreviewScreen = Ui("PreviewScreen", canvas, 1080, 1920, 0, 0).gameObject;
        RectTransform previewArea = Ui("PreviewArea", PreviewScreen.transform, 1080, 1600, 0, -100);
        RectTransform previewImage = Ui("PreviewImage", previewArea, 1080, 1600, 0, 0, typeof(Image), typeof(AspectRatioFitter));
        // PreviewHolder holds the parallax controller and its quad. It is a plain Node under the
        // preview screen.
        GameObject holder = Node("PreviewHolder", PreviewScreen.transform, 0, 0, typeof(ParallaxEffectController));
        var quad = Node("Quad", holder.transform, 0, 0, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        Parallax = quad.sharedMaterial;
        var parallax = holder.GetComponent<ParallaxEffectController>();
        Set(parallax, "mainImageRenderer", quad);
        Set(parallax, "movablePoint", point.transform);
        Set(parallax, "mainCamera", camera);
        Set(preview, "dummyImageForSizeCalculation", previewImage.GetComponent<Image>());
        Set(preview, "dummyImageParent", previewArea);
        Set(preview, "previewHolder", holder);
        Set(preview, "aspectRatioFitter", previewImage.GetComponent<AspectRatioFitter>());
        Set(preview, "ParallaxEffectController", parallax);
        // This is a second object named Save. Find returns the first active one, so when both
        // screens are active the paint screen's button wins because it was made first.
        Button("Save", PreviewScreen.transform, 0, -880, output.SaveImage);

        InfoScreen = Ui("InfoScreen", canvas, 1080, 1920, 0, 0).gameObject;
        SavedPath = Ui("SavedPath", InfoScreen.transform, 1000, 200, 0, 0, typeof(Text)).GetComponent<Text>();
        // The text of SavedPath is what State prints as saved.
        Set(output, "SaveImagePathText", SavedPath);
        Set(output, "InfoScreenScrollbar",
            Ui("Scrollbar", InfoScreen.transform, 20, 1600, 520, 0, typeof(Scrollbar)).GetComponent<Scrollbar>());

        HelpScreen = Ui("HelpScreen", canvas, 1080, 1800, 0, -60).gameObject;
        // The help screen is made inactive before Engine.Load, so Refresh sends no Awake or
        // OnEnable to it at load.
        HelpScreen.SetActive(false);
        Set(layout, "HomeScreen", HomeScreen);
        Set(layout, "PaintScreen", PaintScreen);
        Set(layout, "PreviewScreen", PreviewScreen);
        Set(layout, "InfoScreen", InfoScreen);
        Set(layout, "HelpScreen", HelpScreen);

        // The popup has no graphic raycaster of its own: its Close button is a collider, so it
        // still answers while the popup turns the canvas's raycaster off.
        RectTransform popupCanvas = Ui("PopupCanvas", null, 1080, 1920, 0, 0);
        // The popup canvas gets the same scale but is a separate root with no raycaster, so
        // turning off Raycaster leaves it alone.
        popupCanvas.localScale = Vector3.one * CanvasScale;
        GameObject popup = Ui("Popup", popupCanvas, 1080, 300, 0, 780, typeof(Animator)).gameObject;
        // The popup and its children start inactive, so their behaviours get no Awake until the
        // popup is activated.
        popup.SetActive(false);
        PopupAnimator = popup.GetComponent<Animator>();
        PopupHeader = Ui("Header", popup.transform, 600, 80, 0, 100, typeof(Text)).GetComponent<Text>();
        PopupText = Ui("Message", popup.transform, 1000, 120, 0, 0, typeof(Text)).GetComponent<Text>();
        // Close is reached by tap through its BoxCollider and OnMouseDown. ColliderSize gets the
        // collider and rect transform below, and OnMouseClickButton's OnClick calls
        // CloseErrorMassage.
        Close = Ui("Close", popup.transform, 300, 100, 0, -100,
            typeof(BoxCollider), typeof(ColliderSize), typeof(OnMouseClickButton));
        var messages = managers.GetComponent<DisplayMassageManager>();
        Set(Close.GetComponent<ColliderSize>(), "collider", Close.GetComponent<BoxCollider>());
        Set(Close.GetComponent<ColliderSize>(), "rectTransform", Close);
        Set(Close.GetComponent<OnMouseClickButton>(), "OnClick", Event(messages.CloseErrorMassage));
        Set(messages, "ErrorWindowHolder", popup);
        Set(messages, "AnimatorComponent", PopupAnimator);
        Set(messages, "ErrorHederText", PopupHeader);
        Set(messages, "ErrorText", PopupText);
        // Only the main canvas's raycaster is listed, because the popup canvas has none.
        Set(messages, "GraphicRaycasters", new[] { Raycaster });

        // Loading comes after all wiring, so every Awake and OnEnable sees its fields set. The six
        // roots listed here are all that is loaded.
        Engine.Load(camera.gameObject, capture.gameObject, point, managers, canvas.gameObject, popupCanvas.gameObject);
    }

    /// <summary>The active object of that name, else the first; null when no object has it.</summary>
    public GameObject Find(string name) =>
        byName.TryGetValue(name, out List<GameObject> all) ? all.FirstOrDefault(o => o.activeInHierarchy) ?? all[0] : null;

    /// <summary>
    /// Returns one line of space-separated key=value pairs. The screen name has Screen removed, so
    /// PaintScreen gives screen=Paint, or none when all four are off. Line breaks in the popup text
    /// become spaces. Zoom and parallax use invariant formatting, so a scale of 1.5 prints
    /// zoom=1.50 and a tilt of 0.25 prints 0.250.
    /// </summary>
    public string State()
    {
        GameObject screen = new[] { HomeScreen, PaintScreen, PreviewScreen, InfoScreen }.FirstOrDefault(s => s.activeInHierarchy);
        Texture photo = Photo.mainTexture;
        Vector4 tilt = Parallax.GetVector("_ParallaxPostion");
        // The popup counts as open only while animator layer 0's current state is named
        // WindowOpen.
        bool open = PopupAnimator.GetCurrentAnimatorStateInfo(0).IsName("WindowOpen");
        return string.Join(" ", "screen=" + (screen?.name.Replace("Screen", "") ?? "none"),
            "help=" + (HelpScreen.activeInHierarchy ? "open" : "closed"), "popup=" + (open ? "open" : "closed"),
            "header=" + PopupHeader.text, $"text=\"{PopupText.text.Replace("\n", " ")}\"",
            "photo=" + (photo == null ? "none" : photo.width + "x" + photo.height), "strokes=" + Brushes.childCount,
            FormattableString.Invariant($"zoom={Pivot.localScale.x:F2} parallax={tilt.x:F3},{tilt.y:F3}"),
            $"saved=\"{SavedPath.text}\"");
    }

    /// <summary>
    /// Creates the object with the given components and, when there is a parent, attaches it and
    /// resets its local scale to one. It then sets a local position with z = 0 and records the
    /// object under its name.
    /// </summary>
    GameObject Node(string name, Transform parent, float x, float y, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null)
        {
            go.transform.parent = parent;
            go.transform.localScale = Vector3.one;
        }
        go.transform.localPosition = new Vector3(x, y, 0);
        if (!byName.TryGetValue(name, out List<GameObject> all))
            byName[name] = all = new List<GameObject>();
        all.Add(go);
        return go;
    }

    RectTransform Ui(string name, Transform parent, float width, float height, float x, float y, params Type[] components)
    {
        // Appending RectTransform to the components makes the object's transform a RectTransform,
        // so the cast holds. Width and height become sizeDelta.
        var rect = (RectTransform)Node(name, parent, x, y, components.Append(typeof(RectTransform)).ToArray()).transform;
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    /// <summary>
    /// Each button is a 200x100 ClickButton whose OnClick event calls the given handler.
    /// </summary>
    void Button(string name, Transform parent, float x, float y, UnityAction onClick) =>
        Set(Ui(name, parent, 200, 100, x, y, typeof(ClickButton)).GetComponent<ClickButton>(), "OnClick", Event(onClick));

    Slider AddSlider(string name, float y, UnityAction onChange)
    {
        var slider = Ui(name, PaintScreen.transform, 600, 40, 0, y, typeof(Slider)).GetComponent<Slider>();
        // The new slider value is discarded, and onChange is called with no argument.
        slider.onValueChanged.AddListener(_ => onChange());
        return slider;
    }

    /// <summary>
    /// Wraps one call in a UnityEvent for each serialized event field set by name.
    /// </summary>
    static UnityEvent Event(UnityAction call)
    {
        var e = new UnityEvent();
        e.AddListener(call);
        return e;
    }

    /// <summary>Sets a serialized field by name, as loading the scene does.</summary>
    static void Set(object target, string field, object value)
    {
        // Walks up from the runtime type, because DeclaredOnly excludes inherited fields. The most
        // derived class that declares the name wins.
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public |
                                                  BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }
        // A misspelt field name throws here and stops the whole build instead of leaving the field
        // unset.
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
