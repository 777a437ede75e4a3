// Stand-in for UnityEngine statics (Unity 4): Application, Time, Screen, Input, KeyCode, Debug,
// PlayerPrefs, TextAsset. Driven by the host through StandIn. Written for this project; it is not Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static int s_LoadedLevel;
        public static int loadedLevel { get { return s_LoadedLevel; } }
        public static void LoadLevel(int index) { StandIn.PendingLevel = index; }
        public static void Quit() { StandIn.QuitRequested = true; }
    }

    public static class Time
    {
        internal static float s_TimeScale = 1f, s_FixedDeltaTime = 0.02f;
        public static float time { get { return (float)Runtime.time; } }
        public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value; } }
        internal static float unscaledDeltaTime { get { return Runtime.unscaledDeltaTime; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }
    }

    public static class Screen
    {
        public static int width { get { return StandIn.ScreenWidth; } }
        public static int height { get { return StandIn.ScreenHeight; } }
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        A = 97,
        D = 100,
        RightArrow = 275,
        LeftArrow = 276,
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> tapped = new HashSet<KeyCode>();
        internal static readonly bool[] held = new bool[8], down = new bool[8], up = new bool[8];

        /// <summary>
        /// In this stub GetKey reports the same taps as GetKeyDown, so it is true only in the frame
        /// a key went down, unlike Unity, where GetKey stays true for every frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return tapped.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return tapped.Contains(key); }
        public static bool GetMouseButton(int button) { return button >= 0 && button < 8 && held[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 8 && down[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 8 && up[button]; }
        public static Vector3 mousePosition { get { return StandIn.MousePosition; } }

        internal static void EndFrame()
        {
            tapped.Clear();
            Array.Clear(down, 0, down.Length);
            Array.Clear(up, 0, up.Length);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message == null ? "Null" : message.ToString()); }
        /// <summary>
        /// The body is empty, so nothing is drawn, unlike Unity, which draws the line in the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, float> s_Values;
        static string s_LoadedPath;

        static Dictionary<string, float> Values()
        {
            if (s_Values != null && s_LoadedPath == StandIn.PlayerPrefsPath) return s_Values;
            s_LoadedPath = StandIn.PlayerPrefsPath;
            s_Values = new Dictionary<string, float>();
            if (File.Exists(s_LoadedPath))
            {
                foreach (string line in File.ReadAllLines(s_LoadedPath))
                {
                    int tab = line.LastIndexOf('\t');
                    if (tab > 0 && float.TryParse(line.Substring(tab + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
                        s_Values[line.Substring(0, tab)] = v;
                }
            }
            return s_Values;
        }

        public static float GetFloat(string key) { return Values().TryGetValue(key, out float v) ? v : 0f; }
        public static bool HasKey(string key) { return Values().ContainsKey(key); }
        public static void SetFloat(string key, float value)
        {
            var values = Values();
            values[key] = value;
            var lines = new List<string>();
            foreach (var kv in values) lines.Add(kv.Key + "\t" + kv.Value.ToString("R", CultureInfo.InvariantCulture));
            // Every SetFloat rewrites the whole file at once in this stub, unlike Unity, which
            // keeps changes in memory until PlayerPrefs.Save or quit.
            File.WriteAllLines(s_LoadedPath, lines);
        }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset(string text) { m_Text = text ?? ""; }
        public string text { get { return m_Text; } }
        public override string ToString() { return m_Text; }
    }
}
