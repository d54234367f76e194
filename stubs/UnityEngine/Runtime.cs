// Stand-in for the Unity engine (not the engine itself): application, time, input and the cursor.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate = -1;

        public static string dataPath => Host.dataPath;

        /// <summary>
        /// This stub returns a fixed value; Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0";

        /// <summary>
        /// No browser here: the address is printed.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("[url] " + url);
        }

        public static void Quit()
        {
            Host.Quit();
        }
    }

    public static class Time
    {
        /// <summary>
        /// One frame at the target frame rate (60 when none is set): simulated time.
        /// </summary>
        public static float deltaTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);

        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        None, Escape, Alpha0, Alpha1, Alpha2, Alpha3, A, D, E, Q, S, W, LeftShift
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly bool[] buttonDown = new bool[3];
        internal static readonly bool[] buttonUp = new bool[3];
        internal static Vector3 mouseDelta;

        public static Vector3 mousePosition { get; internal set; }

        public static Vector2 mouseScrollDelta { get; internal set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static bool GetMouseButtonDown(int button) => buttonDown[button];

        public static bool GetMouseButtonUp(int button) => buttonUp[button];

        /// <summary>
        /// "Mouse X" and "Mouse Y" are the mouse's movement in this frame.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            // Any other axis name gives 0 in this stub; Unity reads the named axis from the input
            // settings and throws for a name that is not set up.
            return axisName == "Mouse X" ? mouseDelta.x : axisName == "Mouse Y" ? mouseDelta.y : 0f;
        }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible = true;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Host.cursor = texture;
            Host.cursorHotSpot = hotspot;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine("[log] " + message);
        }
    }
}
