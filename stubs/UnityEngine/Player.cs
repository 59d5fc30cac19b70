// Stand-in for Unity's player services: Time on the simulated clock, Debug and GUI printing to
// the console, Screen, Application, Input from keys the host holds, PlayerPrefs kept in the file
// that PLAYERPREFS_FILE names, Handheld, Gizmos, Resources, coroutine yields, Scene and
// SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// The fixed step inside FixedUpdate, the frame's time elsewhere.
        /// </summary>
        public static float deltaTime
        {
            get { return (float)(Engine.s_InFixedStep ? Engine.FixedTime : Engine.FrameTime); }
        }

        public static float unscaledDeltaTime
        {
            get { return (float)Engine.FrameTime; }
        }

        public static float unscaledTime
        {
            get { return (float)Engine.s_Time; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        internal static void LogException(Exception exception)
        {
            exception = Engine.Unwrap(exception);
            Console.WriteLine(exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 pixels here, whereas Unity reports the current screen or window
        /// size.
        /// </summary>
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static bool isPlaying { get; internal set; }
    }

    public enum KeyCode
    {
        UpArrow = 273,
        DownArrow = 274
    }

    public static class Input
    {
        public static bool multiTouchEnabled = true;

        public static bool GetKey(KeyCode key)
        {
            return Engine.s_Keys.Contains(key);
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            // Only prints a line here; Unity's vibrates the device.
            Debug.Log("Handheld: vibrate");
        }
    }

    /// <summary>
    /// Values live in the file PLAYERPREFS_FILE names (playerprefs.txt when unset), one
    /// "key, type, value" line each, written at every change.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> s_Values;

        static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt"; }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (var line in File.ReadAllLines(FilePath).Select(l => l.Split('\t')))
                            s_Values[line[0]] = line[1] + "\t" + line[2];
                    }
                }
                return s_Values;
            }
        }

        static string Get(string key, string type)
        {
            string value;
            return Values.TryGetValue(key, out value) && value.StartsWith(type + "\t") ? value.Substring(type.Length + 1) : null;
        }

        static void Set(string key, string type, string value)
        {
            Values[key] = type + "\t" + value.Replace("\t", " ").Replace("\n", " ");
            // The whole file is rewritten on each Set, whereas Unity keeps changes in memory until
            // PlayerPrefs.Save is called or the application quits.
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            var value = Get(key, "int");
            return value != null ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "int", value.ToString());
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, "string") ?? defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, "string", value);
        }

        /// <summary>
        /// Every value, for the host to print.
        /// </summary>
        public static IEnumerable<string> All()
        {
            return Values.OrderBy(p => p.Key).Select(p => p.Key + " = " + p.Value.Split('\t')[1]);
        }
    }

    public enum TextAnchor
    {
        UpperLeft
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>
    /// A label drawn each frame is printed when its text changes.
    /// </summary>
    public static class GUI
    {
        static string s_LastLabel;

        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (text != s_LastLabel)
                Debug.Log("GUI: " + text);
            s_LastLabel = text;
        }
    }

    public static class Gizmos
    {
        public static Color color;

        /// <summary>
        /// Both draw methods have empty bodies and show nothing, unlike Unity, which draws them in
        /// the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Inactive objects and prefabs too.
        /// </summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            // Only components are gathered, so asking for GameObject, ScriptableObject or any
            // other non-component type gives an empty array here, while Unity returns every loaded
            // object of the type, assets included.
            return Engine.s_Objects.SelectMany(o => o.m_Components).Where(type.IsInstanceOfType).ToArray();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>
    /// A running routine with its nested ones on a stack. Yielding null waits a frame,
    /// WaitForSeconds its time, a Coroutine its end; a nested IEnumerator runs to its end first,
    /// and its caller goes on at the next frame.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        Coroutine m_WaitFor;
        int m_ResumeFrame;
        double m_ResumeTime;

        internal bool Ready()
        {
            return !m_Owner ? Stop() : Engine.s_Frame >= m_ResumeFrame && Engine.s_Time + 1e-6 >= m_ResumeTime && (m_WaitFor == null || m_WaitFor.m_Done);
        }

        bool Stop()
        {
            m_Done = true;
            return false;
        }

        internal void Step()
        {
            while (!m_Done)
            {
                bool moved = false;
                var routine = m_Stack.Peek();
                Engine.Guard(() => moved = routine.MoveNext());
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                        m_Done = true;
                    Wait(null);
                    return;
                }
                if (m_Done)
                    return;

                var nested = routine.Current as IEnumerator;
                if (nested == null)
                {
                    Wait(routine.Current);
                    return;
                }
                m_Stack.Push(nested);
            }
        }

        void Wait(object instruction)
        {
            var seconds = instruction as WaitForSeconds;
            m_WaitFor = instruction as Coroutine;
            m_ResumeFrame = Engine.s_Frame + 1;
            m_ResumeTime = seconds != null ? Engine.s_Time + seconds.m_Seconds : 0;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly bool m_Valid;

        internal Scene(bool valid)
        {
            m_Valid = valid;
        }

        public bool IsValid()
        {
            return m_Valid;
        }
    }

    public static class SceneManager
    {
        /// <summary>
        /// The scene loads over a few frames; then every object not kept is destroyed and the
        /// scene built.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return Engine.LoadSceneAsync(sceneBuildIndex);
        }
    }
}
