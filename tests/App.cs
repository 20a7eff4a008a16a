using System;
using System.IO;
using System.Linq;
using StbImageWriteSharp;
using Xunit;

// The stand-in's frame loop and the managers are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The example's scene, driven by the start's commands; photos go to a temporary folder, and the
/// save folders that the test makes are removed with it.
/// </summary>
public sealed class App : IDisposable
{
    public const string SaveRoot = "/FacebookPhotoCreator";

    // Noted before the session starts: its start may make the save root.
    readonly bool rootExisted = Directory.Exists(SaveRoot);
    readonly string[] savedBefore = Directory.Exists(SaveRoot) ? Directory.GetDirectories(SaveRoot) : new string[0];
    readonly string folder = Directory.CreateTempSubdirectory("3dphoto-test").FullName;
    public readonly Session Session = new Session();

    public Scene Scene => Session.Scene;

    /// <summary>Runs the commands in turn; returns the last one's output.</summary>
    public string Run(params string[] commands)
    {
        string output = null;
        foreach (string command in commands)
            output = Session.Run(command);
        return output;
    }

    /// <summary>A photo, 60x40 unless told, its pixels a gradient.</summary>
    public string Photo(int width = 60, int height = 40)
    {
        var rgb = new byte[width * height * 3];
        for (int i = 0; i < rgb.Length; i++)
            rgb[i] = (byte)(i * 7 % 256);
        string path = Path.Combine(folder, "photo.png");
        using (var file = File.Create(path))
            new ImageWriter().WritePng(rgb, width, height, ColorComponents.RedGreenBlue, file);
        return path;
    }

    /// <summary>Picks a photo and waits out the ad wait and the layout: the Paint screen.</summary>
    public string Loaded() => Run("pick " + Photo(), "wait 4");

    public void Dispose()
    {
        Directory.Delete(folder, true);
        if (!Directory.Exists(SaveRoot)) return;
        foreach (string made in Directory.GetDirectories(SaveRoot).Except(savedBefore))
            Directory.Delete(made, true);
        if (!rootExisted)
            Directory.Delete(SaveRoot, true);
    }
}
