/*
 * Drives the example's scene through App's text commands (tap, touch, pinch, slider, tilt, pick,
 * wait, back). Each test checks the state line a command returns, and also reads the scene's
 * components and the managers' static Manager fields directly. Each test makes its own App in a
 * using statement, so its temporary photo and any save folders it made are removed when it ends.
 * The assertions put screen point 400,960 at -140,0 and 500,1000 at -40,40, which is one unit per
 * pixel about 540,960. With that mapping, the fitted photo spans screen x 0 to 1080 and y 600 to
 * 1320.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using StbImageSharp;
using TelriZa.Paint;
using TelriZa.Preview;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job of the design, through the example's scene and commands, then the rules and
/// error paths the jobs rest on. The default photo is 60x40 and fits the paint area as 1080x720.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Index 0 is the first stroke drawn; the Undo and sorting-order checks below rely on that
    /// order.
    /// </summary>
    static LineRenderer Stroke(App app, int index) => app.Scene.Brushes.GetChild(index).GetComponent<LineRenderer>();

    static string TextOf(App app, string name) => app.Scene.Find(name).GetComponent<Text>().text;

    /// <summary>
    /// Compares by distance under 0.01, so float error in the transforms does not fail a test; the
    /// message shows both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected}, got {actual}");

    [Fact]
    public void Start_ShowsHomeAloneWithTheStoragePathErrorAndPaintingOff()
    {
        using var app = new App();
        // The storage error is showing before any command. The touch on Home adds no stroke,
        // because painting needs a picked photo.
        Assert.StartsWith("screen=Home help=closed popup=open header=ERROR " +
                          "text=\"Internal Storage path not accessible for save image.", app.Scene.State());
        Assert.False(app.Scene.PaintScreen.activeSelf || app.Scene.PreviewScreen.activeSelf || app.Scene.InfoScreen.activeSelf);
        Assert.Contains("strokes=0", app.Run("touch 400,960 500,960"));
    }

    [Fact]
    public void OpenGallery_WithNoJavaSide_ShowsTheGalleryError()
    {
        using var app = new App();
        // Close dismisses the start's storage error first, so Load's own gallery error is what
        // shows.
        Assert.Contains("popup=open header=ERROR text=\"Please select a valid image or Can't access gallery on this device.\"",
            app.Run("tap Close", "tap Load"));
    }

    [Fact]
    public void Pick_OpensPaintWithThePhotoFittedAndThePaintColliderAndMasksSizedToIt()
    {
        using var app = new App();
        // Loaded waits 4 seconds; the loading text stays in the state line though the popup is
        // closed.
        Assert.StartsWith("screen=Paint help=closed popup=closed header=INFO text=\"Loading Please wait...\" photo=60x40",
            app.Loaded());
        var images = ImageTransformManager.Manager;
        // The sprite keeps the file's 60x40 pixels, while its rect is 1080x720: the 3:2 photo
        // fills the 1080 width.
        Near(new Vector2(60, 40), app.Scene.Photo.sprite.rect.size);
        Near(new Vector2(1080, 720), app.Scene.Photo.rectTransform.sizeDelta);
        // The collider matches the fitted photo with a 0.01 depth, and each mask is photo-sized
        // and moved one photo height or width off centre, framing it.
        Near(new Vector3(1080, 720, 0.01f), images.BoxColliderForPaint.size);
        Near(new Vector2(1080, 720), images.TopImageForMask.sizeDelta);
        Near(new Vector3(0, 720, 0), images.TopImageForMask.localPosition);
        Near(new Vector3(0, -720, 0), images.BottomImageForMask.localPosition);
        Near(new Vector3(1080, 0, 0), images.LeftImageForMask.localPosition);
        Near(new Vector3(-1080, 0, 0), images.RightImageForMask.localPosition);
    }

    [Fact]
    public void Pick_OfAMissingPathOrAFileThatIsNoImage_ShowsEachItsError()
    {
        using var app = new App();
        // A missing file fails at once, with no wait.
        Assert.Contains("screen=Home help=closed popup=open header=ERROR text=\"Please select a valid image",
            app.Run("pick /no/such/photo.jpg"));
        string notes = app.Photo() + ".txt";
        File.WriteAllText(notes, "no image");
        Assert.Contains($"screen=Home help=closed popup=open header=ERROR text=\"Can’t access gallery or image on this device.file://{notes}\"",
            app.Run("pick " + notes, "wait 4"));
    }

    [Fact]
    public void Paint_ADragOverThePhotoMakesOneStrokeOfItsPointsWithTheBrush()
    {
        using var app = new App();
        app.Loaded();
        // Points 400,960, 450,960 and 500,1000 become -140,0, -90,0 and -40,40: each is the screen
        // point less 540,960.
        Assert.Contains("strokes=1", app.Run("touch 400,960 450,960 500,1000"));
        LineRenderer line = Stroke(app, 0);
        Assert.Equal(3, line.positionCount);
        Near(new Vector3(-140, 0, 0), line.GetPosition(0));
        Near(new Vector3(-90, 0, 0), line.GetPosition(1));
        Near(new Vector3(-40, 40, 0), line.GetPosition(2));
        // The first stroke takes the default white brush, width 10 and sorting order 1; the next
        // stroke gets order 2 and draws over it.
        Assert.Equal(Color.white, line.material.color);
        Assert.Equal(10, line.startWidth);
        Assert.Equal(1, line.sortingOrder);
        app.Run("touch 400,1100 500,1100");
        Assert.Equal(2, Stroke(app, 1).sortingOrder);
    }

    [Fact]
    public void Paint_ADragFromOffThePhotoAndPointsCloserThanTheSegmentDistanceAddNothing()
    {
        using var app = new App();
        app.Loaded();
        // 540,300 lies below the photo's y span of 600 to 1320, so a drag starting there makes no
        // stroke, even after it crosses onto the photo.
        Assert.Contains("strokes=0", app.Run("touch 540,300 540,960 600,960"));
        // The repeated 400,960 is closer than the segment distance, so it is dropped, leaving 2
        // positions.
        app.Run("touch 400,960 400,960 500,960");
        Assert.Equal(2, Stroke(app, 0).positionCount);
    }

    [Fact]
    public void BrushColourAndTransparency_SetTheSwatchAndNextStroke_TransparencyReachesOldStrokes()
    {
        using var app = new App();
        app.Loaded();
        // Colour 0.5 gives grey 0.5,0.5,0.5 and Alpha 0.4 gives its alpha. The alpha also reaches
        // the first stroke, which keeps its white.
        app.Run("touch 400,960 500,960", "slider Color 0.5", "slider Alpha 0.4", "touch 400,1100 500,1100");
        var grey = new Color(0.5f, 0.5f, 0.5f, 0.4f);
        Assert.Equal(grey, app.Scene.Swatch.color);
        Assert.Equal(grey, Stroke(app, 1).material.color);
        Assert.Equal(new Color(1, 1, 1, 0.4f), Stroke(app, 0).material.color);
        Assert.Equal("0.4", TextOf(app, "AlphaText"));
    }

    [Fact]
    public void BrushSize_SetsTheWidthOfTheNextStroke()
    {
        using var app = new App();
        app.Loaded();
        app.Run("slider Size 0.5", "touch 400,960 500,960");
        // Size 0.5 gives width 55, against the default 10.
        Assert.Equal(55, Stroke(app, 0).startWidth);
        Assert.Equal("0.5", TextOf(app, "SizeText"));
    }

    [Fact]
    public void Undo_RemovesTheLastStrokeAfterItsDelay()
    {
        using var app = new App();
        app.Loaded();
        app.Run("touch 400,960 500,960", "touch 400,1100 500,1100");
        // Undo removes after a delay: the count is still 2 right after the tap and 1 after 0.2
        // seconds. The stroke left is the first one, starting at -140,0.
        Assert.Contains("strokes=2", app.Run("tap Undo"));
        Assert.Contains("strokes=1", app.Run("wait 0.2"));
        Near(new Vector3(-140, 0, 0), Stroke(app, 0).GetPosition(0));
    }

    [Fact]
    public void Reset_RemovesEveryStrokeAndPutsTheBrushBack()
    {
        using var app = new App();
        app.Loaded();
        app.Run("touch 400,960 500,960", "touch 400,1100 500,1100", "slider Color 0.2", "slider Alpha 0.3", "slider Size 0.7");
        // Reset puts the colour back to white and the size to 10, whatever the sliders were set
        // to.
        Assert.Contains("strokes=0", app.Run("tap Reset"));
        Assert.Equal(Color.white, PaintManager.Manager.PaintColor);
        Assert.Equal(10, PaintManager.Manager.BrushSize);
    }

    [Fact]
    public void Zoom_ASpreadPinchScalesThePivotAndThePhotoKeepsItAndDrawsNothing()
    {
        using var app = new App();
        app.Loaded();
        // Spreading the fingers from 200 to 400 pixels apart gives zoom 3. The photo's world scale
        // divided by 10/1920 is 3 on each axis, and the two-finger drag draws no stroke.
        Assert.Contains("strokes=0 zoom=3.00", app.Run("pinch 440,960 640,960 340,960 740,960"));
        Near(Vector3.one * 3, app.Scene.Photo.transform.lossyScale / (10f / 1920f));
    }

    [Fact]
    public void Zoom_IsCappedAtTheLimitAndNeverBelowOne()
    {
        using var app = new App();
        app.Loaded();
        // Spreading from 80 to 1000 pixels apart stops at 5; pinching from 1000 to 10 apart stops
        // at 1.
        Assert.Contains("zoom=5.00", app.Run("pinch 500,960 580,960 40,960 1040,960"));
        Assert.Contains("zoom=1.00", app.Run("pinch 40,960 1040,960 500,960 510,960"));
    }

    [Fact]
    public void Preview_PutsThePhotoAndADepthMapOfItsSizeIntoTheParallaxMaterial()
    {
        using var app = new App();
        app.Loaded();
        app.Run("touch 400,960 500,960", "slider Alpha 0.4");
        // The depth map has the photo's 60x40 size, not the fitted 1080x720, and the material
        // holds the very same texture objects.
        Assert.Contains("screen=Preview", app.Run("tap Preview", "wait 1"));
        Texture2D depth = PreviewManager.Manager.depthMap;
        Assert.Equal((60, 40), (depth.width, depth.height));
        Assert.Same(app.Scene.Photo.sprite.texture, app.Scene.Parallax.GetTexture("_MainTexture"));
        Assert.Same(depth, app.Scene.Parallax.GetTexture("_DepthMap"));
        Assert.Equal(0.4f, PaintManager.Manager.TransparncySlider.value);
    }

    [Fact]
    public void PreviewAndSave_WithoutStrokes_OnlyAskToPaintFirst()
    {
        using var app = new App();
        app.Loaded();
        const string askToPaint = "screen=Paint help=closed popup=open header=INFO text=\"First paint depth map and try again.\"";
        // With no strokes, both buttons only open the info popup. Close dismisses it before Save,
        // and saved stays empty.
        Assert.Contains(askToPaint, app.Run("tap Preview", "wait 1"));
        string state = app.Run("tap Close", "tap Save", "wait 4");
        Assert.Contains(askToPaint, state);
        Assert.EndsWith("saved=\"\"", state);
    }

    [Fact]
    public void Parallax_TiltAndFingerMoveTheOffsetTowardThePointsPlace()
    {
        using var app = new App();
        app.Loaded();
        // A tilt of 1,0,1 moves the offset's x and y above 0.1. With the tilt back at 0, a finger
        // at 100,400, left of and below 540,960, moves both below -0.1.
        app.Run("touch 400,960 500,960", "tap Preview", "wait 1", "tilt 1 0 1", "wait 1");
        Vector4 tilted = app.Scene.Parallax.GetVector("_ParallaxPostion");
        Assert.True(tilted.x > 0.1f && tilted.y > 0.1f, $"{tilted.x}, {tilted.y}");
        app.Run("tilt 0 0 0", "touch 100,400 100,400 100,400", "wait 2");
        Vector4 pointed = app.Scene.Parallax.GetVector("_ParallaxPostion");
        Assert.True(pointed.x < -0.1f && pointed.y < -0.1f, $"{pointed.x}, {pointed.y}");
    }

    [Fact]
    public void Save_WritesThePhotoAndItsDepthMapIntoANumberedFolderAndShowsIt()
    {
        using var app = new App();
        app.Loaded();
        string state = app.Run("touch 400,960 500,960", "tap Save", "wait 4");
        // The state must start with screen=Info and end with the folder: the save root, 3DPhoto_
        // and three digits.
        Match saved = Regex.Match(state, "^screen=Info .* saved=\"(/FacebookPhotoCreator/3DPhoto_\\d{3})\"$");
        Assert.True(saved.Success, state);
        foreach (string name in new[] { "main.jpg", "main_depth.jpg" })
        {
            // Both JPGs are written at the photo's own 60x40, not its on-screen size.
            byte[] jpg = File.ReadAllBytes(Path.Combine(saved.Groups[1].Value, name));
            ImageResult image = ImageResult.FromMemory(jpg, ColorComponents.RedGreenBlue);
            Assert.Equal((60, 40), (image.Width, image.Height));
        }
    }

    [Fact]
    public void Save_OfAPhotoTallerThanThePaintAreaFramesItAsThePreviewDoes()
    {
        using var app = new App();
        // For the 40x60 photo, the capture camera's size set for Preview must be the same one Save
        // uses after back.
        app.Run("pick " + app.Photo(40, 60), "wait 4", "touch 400,960 500,960", "tap Preview", "wait 1");
        Camera capture = app.Scene.Find("CaptureCamera").GetComponent<Camera>();
        float previewSize = capture.orthographicSize;
        Assert.Contains("screen=Info", app.Run("back", "tap Save", "wait 4"));
        Assert.Equal(previewSize, capture.orthographicSize);
    }

    [Fact]
    public void Save_TakesTheNextFreeFolderWhenOneExists()
    {
        using var app = new App();
        // Made after App noted the existing folders, so Dispose removes 3DPhoto_000 along with the
        // 001 the save takes.
        Directory.CreateDirectory(App.SaveRoot + "/3DPhoto_000");
        app.Loaded();
        Assert.Contains("saved=\"/FacebookPhotoCreator/3DPhoto_001\"", app.Run("touch 400,960 500,960", "tap Save", "wait 4"));
    }

    [Fact]
    public void BackKey_ClosesHelpFirst_PreviewAndInfoReturnToPaintWithTheStrokes_PaintGoesHome_HomeStays()
    {
        using var app = new App();
        app.Loaded();
        app.Run("touch 400,960 500,960");
        // Back closes Help first. From Preview and Info it returns to Paint with the stroke kept;
        // from Paint it clears the strokes and goes Home, where it stays.
        Assert.Contains("screen=Paint help=open", app.Run("tap Help"));
        Assert.Contains("screen=Paint help=closed", app.Run("back"));
        Assert.Contains("screen=Preview", app.Run("tap Preview", "wait 1"));
        Assert.Contains("screen=Paint help=closed popup=closed", app.Run("back"));
        Assert.Contains("screen=Info", app.Run("tap Save", "wait 4"));
        Assert.Contains("strokes=1", app.Run("back"));
        Assert.Contains("screen=Paint", app.Scene.State());
        Assert.Contains("strokes=0", app.Run("back"));
        Assert.Contains("screen=Home", app.Run("back"));
    }

    [Fact]
    public void Popup_BlocksTheScreensWhileOpenAndFreesThemOnClose()
    {
        using var app = new App();
        // The start's popup is open, so the raycaster is off, and after the Load tap the state
        // still shows the storage error.
        Assert.False(app.Scene.Raycaster.enabled);
        Assert.Contains("header=ERROR text=\"Internal Storage path", app.Run("tap Load"));
        Assert.Contains("popup=closed", app.Run("tap Close"));
        Assert.True(app.Scene.Raycaster.enabled);
        // The loading popup turns the raycaster off again.
        Assert.Contains("popup=open header=INFO text=\"Loading Please wait...\"", app.Run("pick " + app.Photo()));
        Assert.False(app.Scene.Raycaster.enabled);
    }

    [Fact]
    public void Link_OpensItsAddress()
    {
        using var app = new App();
        var printed = new StringWriter();
        TextWriter console = Console.Out;
        // Restored in finally, so a failing tap does not leave the console redirected for later
        // tests.
        Console.SetOut(printed);
        try
        {
            app.Run("tap Close", "tap Link");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal("OpenURL " + Scene.LinkAddress, printed.ToString().Trim());
    }

    [Fact]
    public void SmallComponents_ColliderSizeMouseButtonClickButtonAndEnableEvent()
    {
        using var app = new App();
        Near(new Vector3(300, 100, 1), app.Scene.Close.GetComponent<BoxCollider>().size);
        Assert.Contains("popup=closed", app.Run("tap Close"));
        Assert.Contains("help=open", app.Run("tap Help"));
        app.Run("back");
        app.Loaded();
        app.Run("touch 400,960 500,960", "tap Preview", "wait 1");
        // Set by hand to red, so the check below shows that leaving Preview resets the swatch to
        // the brush colour when Paint is enabled again.
        app.Scene.Swatch.color = new Color(1, 0, 0, 1);
        app.Run("back");
        Assert.Equal(PaintManager.Manager.PaintColor, app.Scene.Swatch.color);
    }

    [Fact]
    public void Ads_AReadyAdIsShownAndItsResultPassedOnAtOnce()
    {
        using var app = new App();
        Advertisement.Ready = true;
        Assert.Contains("screen=Paint", app.Run("pick " + app.Photo()));
    }

    [Fact]
    public void Ads_NoneReadyReportsFailedAfterTheWaits()
    {
        using var app = new App();
        app.Run("pick " + app.Photo());
        // With no ad ready, Paint comes only once the waits add up to between 2.9 and 3.1 seconds.
        Assert.Contains("screen=Home", app.Run("wait 2.9"));
        Assert.Contains("screen=Paint", app.Run("wait 0.2"));
    }
}
