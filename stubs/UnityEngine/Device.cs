// Stand-in for the phone as the Unity engine sees it: touch input with the mouse simulated from the
// first touch, the accelerometer and the back key (all set by the host through Engine), an Android
// handheld with a 1080x1920 screen, frame time, in-memory PlayerPrefs, and the Java bridge, which
// throws because no Java side of the phone runs here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape = 27 }

    public enum RuntimePlatform { Android = 11 }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static int touchCount => Engine.Touches.Count;
        public static Touch GetTouch(int index) => Engine.Touches[index];
        public static Vector3 acceleration => Engine.Acceleration;
        public static bool GetKeyDown(KeyCode key) => Engine.KeysDown.Contains(key);

        /// <summary>The first touch's position; it stays where the finger last was.</summary>
        public static Vector3 mousePosition => Engine.lastMousePosition;

        public static bool GetMouseButtonDown(int button) => FirstTouchIn(button, TouchPhase.Began);
        public static bool GetMouseButtonUp(int button) => FirstTouchIn(button, TouchPhase.Ended, TouchPhase.Canceled);
        public static bool GetMouseButton(int button) =>
            FirstTouchIn(button, TouchPhase.Began, TouchPhase.Moved, TouchPhase.Stationary);

        static bool FirstTouchIn(int button, params TouchPhase[] phases) =>
            button == 0 && touchCount > 0 && phases.Contains(GetTouch(0).phase);
    }

    public static class Time
    {
        public static float deltaTime => Engine.DeltaTime;
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Application
    {
        public static bool isMobilePlatform => true;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Prints the address that the phone would open.</summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public static class SystemInfo
    {
        public static DeviceType deviceType => DeviceType.Handheld;
        public static bool supportsAccelerometer => true;
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void SetInt(string key, int value) => values[key] = value;
        public static int GetInt(string key) => values.TryGetValue(key, out int value) ? value : 0;
    }

    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) => throw NoJava(className);
        protected AndroidJavaObject() { }

        public void CallStatic(string methodName, params object[] args) => throw NoJava(methodName);
        public T CallStatic<T>(string methodName, params object[] args) => throw NoJava(methodName);
        public T GetStatic<T>(string fieldName) => throw NoJava(fieldName);

        protected static Exception NoJava(string name) =>
            new InvalidOperationException("No Java side of the phone runs here: " + name);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) => throw NoJava(className);
    }
}
