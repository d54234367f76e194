// Stand-in for the Unity engine (not the engine itself). Not Unity API: the host's side of the
// stand-in, which the engine's player does there: the scene's lists, the frame loop with its
// coroutines, the input for the next frame, the data folder and the cursor that was set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// The folder that Application.dataPath names.
        /// </summary>
        public static string dataPath = "";
        public static bool running = true;
        public static int frameCount;
        public static Texture2D cursor;
        public static Vector2 cursorHotSpot;
        /// <summary>
        /// Called where the frame is drawn, before the end-of-frame coroutines: what the window shows.
        /// </summary>
        public static Action rendered;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public int frame;
            public float resumeAt;
            public bool endOfFrame;
        }

        /// <summary>
        /// Empties the scene and sets the clock, the input and the screen back, as a new start.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject o in objects)
            {
                o.DestroyTree();
            }
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            Time.time = 0;
            frameCount = 0;
            running = true;
            cursor = null;
            cursorHotSpot = Vector2.zero;
            rendered = null;
            Cursor.visible = true;
            Application.targetFrameRate = -1;
            Screen.SetResolution(1280, 720, false);
            ClearInput();
            Input.held.Clear();
            Input.mousePosition = Vector3.zero;
        }

        /// <summary>
        /// Makes an object and its children a prefab: kept out of the scene, copied by Instantiate.
        /// </summary>
        public static void Prefab(GameObject go)
        {
            go.asset = true;
            foreach (Transform child in go.transform.children)
            {
                Prefab(child.gameObject);
            }
        }

        /// <summary>
        /// The live components of a type in the scene.
        /// </summary>
        public static IEnumerable<T> Components<T>()
        {
            return objects.Where(o => !o.destroyed && !o.asset).SelectMany(o => o.components.OfType<T>());
        }

        /// <summary>
        /// One frame: Start on new behaviours, Update on the active ones, then the coroutines.
        /// </summary>
        public static void Frame()
        {
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (Live(b) && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (Live(b) && b.started)
                {
                    Send(b, "Update");
                }
            }
            Step(r => !r.endOfFrame && r.frame < frameCount && Time.time >= r.resumeAt);
            rendered?.Invoke();
            Step(r => r.endOfFrame);

            Time.time += Time.deltaTime;
            frameCount++;
            ClearInput();
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        /// <summary>
        /// Ends the loop and sends OnApplicationQuit.
        /// </summary>
        public static void Quit()
        {
            if (!running)
            {
                return;
            }
            running = false;
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (!b.destroyed)
                {
                    Send(b, "OnApplicationQuit");
                }
            }
        }

        public static void KeyDown(KeyCode key)
        {
            Input.held.Add(key);
            Input.down.Add(key);
        }

        public static void KeyUp(KeyCode key)
        {
            Input.held.Remove(key);
        }

        public static void MouseDown(int button)
        {
            Input.buttonDown[button] = true;
        }

        public static void MouseUp(int button)
        {
            Input.buttonUp[button] = true;
        }

        public static void MoveMouse(float x, float y)
        {
            Vector3 to = new Vector3(x, y, 0);
            Input.mouseDelta += to - Input.mousePosition;
            Input.mousePosition = to;
        }

        public static void Scroll(float y)
        {
            Input.mouseScrollDelta = new Vector2(0, y);
        }

        static void ClearInput()
        {
            Input.down.Clear();
            Array.Clear(Input.buttonDown);
            Array.Clear(Input.buttonUp);
            Input.mouseScrollDelta = Vector2.zero;
            Input.mouseDelta = Vector3.zero;
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.gameObject.activeInHierarchy;

        /// <summary>
        /// Calls a message by name, private ones too; an exception is logged and the frame goes on.
        /// </summary>
        internal static void Send(MonoBehaviour b, string message)
        {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                messages[(type, message)] = method;
            }
            try
            {
                method?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        public static void LogException(Exception e)
        {
            Debug.Log(e.GetType().Name + ": " + e.Message);
        }

        internal static void Resume(Routine r)
        {
            try
            {
                if (!r.steps.MoveNext())
                {
                    return;
                }
            }
            catch (Exception e)
            {
                LogException(e);
                return;
            }
            object wait = r.steps.Current;
            r.frame = frameCount;
            r.endOfFrame = wait is WaitForEndOfFrame;
            r.resumeAt = wait is WaitForSeconds w ? Time.time + w.seconds : 0f;
            routines.Add(r);
        }

        /// <summary>
        /// Resumes the routines that are due; those of a destroyed or inactive behaviour stop.
        /// </summary>
        static void Step(Func<Routine, bool> due)
        {
            foreach (Routine r in routines.ToList())
            {
                if (!Live(r.owner))
                {
                    routines.Remove(r);
                }
                else if (due(r))
                {
                    routines.Remove(r);
                    Resume(r);
                }
            }
        }
    }
}
