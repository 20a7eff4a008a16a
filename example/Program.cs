// The start: builds the scene, runs the frame loop and turns each line read on standard input into
// the user's touches and taps (the commands are in README.md), with one line of state after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public sealed class Session
{
    public readonly Scene Scene = new Scene();

    /// <summary>Builds and loads the scene and runs its first frame, where Start runs.</summary>
    public Session() => Engine.Frame();

    /// <summary>Runs one command line: an error line where it fails, then the state line.</summary>
    public string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string error;
        try
        {
            error = Execute(words[0], words.Skip(1).ToArray());
        }
        catch (Exception e)
        {
            error = $"error: {line}: {e.Message}";
        }
        return error == null ? Scene.State() : error + "\n" + Scene.State();
    }

    string Execute(string command, string[] args)
    {
        GameObject target;
        string error;
        switch (command)
        {
            case "pick":
                TextureManager.Manager.OnImagePick(Path.GetFullPath(string.Join(" ", args)));
                break;
            case "tap":
                if ((error = Reach(args[0], out target)) != null) return error;
                if (!Blocked(target))
                    foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
                        handler.OnPointerClick(new PointerEventData());
                if (target.GetComponents<BoxCollider>().Any(c => c.enabled))
                    target.SendMessage("OnMouseDown");
                break;
            case "slider":
                if ((error = Reach(args[0], out target)) != null) return error;
                var slider = target.GetComponent<Slider>();
                if (slider == null) return "error: " + args[0] + " is no slider";
                if (!Blocked(target))
                    slider.value = Number(args[1]);
                break;
            case "touch":
                Fingers(args.Select(p => new[] { Point(p) }).ToList());
                return null;
            case "pinch":
                Vector2[] at = args.Select(Point).ToArray();
                Fingers(new List<Vector2[]> { new[] { at[0], at[1] }, new[] { at[2], at[3] } });
                return null;
            case "tilt":
                Engine.Acceleration = new Vector3(Number(args[0]), Number(args[1]), Number(args[2]));
                break;
            case "back":
                Engine.KeysDown.Add(KeyCode.Escape);
                break;
            case "wait":
                for (int frames = (int)Math.Round(Number(args[0]) * 60); frames > 0; frames--)
                    Engine.Frame();
                return null;
            default:
                return "error: unknown command " + command;
        }
        Engine.Frame();
        return null;
    }

    string Reach(string name, out GameObject target)
    {
        target = Scene.Find(name);
        if (target == null) return "error: no object named " + name;
        return target.activeInHierarchy ? null : "error: " + name + " is not on screen";
    }

    /// <summary>A UI object is blocked while its canvas's graphic raycaster is off.</summary>
    static bool Blocked(GameObject target)
    {
        for (Transform t = target.transform; t != null; t = t.parent)
            if (t.GetComponent<GraphicRaycaster>() is GraphicRaycaster raycaster)
                return !raycaster.enabled;
        return false;
    }

    /// <summary>
    /// One frame a step: the fingers go down at the first step's points, move through the rest,
    /// and lift at the last in one more frame.
    /// </summary>
    static void Fingers(IList<Vector2[]> steps)
    {
        for (int i = 0; i <= steps.Count; i++)
        {
            Vector2[] now = steps[Math.Min(i, steps.Count - 1)], before = steps[Math.Max(i - 1, 0)];
            TouchPhase phase = i == 0 ? TouchPhase.Began : i == steps.Count ? TouchPhase.Ended : TouchPhase.Moved;
            for (int finger = 0; finger < now.Length; finger++)
                Engine.Touches.Add(new Touch { position = now[finger], deltaPosition = now[finger] - before[finger], phase = phase });
            Engine.Frame();
        }
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static Vector2 Point(string text)
    {
        string[] xy = text.Split(',');
        return new Vector2(Number(xy[0]), Number(xy[1]));
    }
}

public static class Program
{
    public static void Main()
    {
        var session = new Session();
        Console.WriteLine(session.Scene.State());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
            if (Console.IsInputRedirected)
                Console.WriteLine("> " + line);
            Console.WriteLine(session.Run(line));
        }
    }
}
