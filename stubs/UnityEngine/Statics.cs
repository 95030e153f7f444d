// Stand-in for the game engine (Unity's legacy API): time, input, saved preferences, the
// application, the log, the screen and the device, in their plainest working form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale = 1f;

        internal static void Advance(float step)
        {
            deltaTime = step * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = 0;
            deltaTime = 0;
            timeScale = 1;
        }
    }

    public enum KeyCode { None, Backspace, Return, Escape, Space, Menu }

    /// <summary>The device's input, set by the start and the tests as a device would.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static bool mouseHeld, mouseDown, mouseUp;

        public static Vector3 acceleration;
        public static Vector3 mousePosition;
        /// <summary>The device has no joystick axes.</summary>
        public static float GetAxis(string axisName) { return 0; }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        /// <summary>
        /// Only the left button (0) is tracked, so other buttons always read false, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed && held.Remove(key)) up.Add(key);
        }

        public static void SetMouseButton(bool pressed)
        {
            if (pressed != mouseHeld)
            {
                if (pressed) mouseDown = true; else mouseUp = true;
            }
            mouseHeld = pressed;
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            mouseDown = mouseUp = false;
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
            mouseHeld = false;
            acceleration = Vector3.zero;
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>Saved preferences, in memory; a file keeps them between launches when the start asks.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string file;

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }

        public static void Save()
        {
            // Nothing is written until UseFile has set a file. Unity saves to the platform's
            // store, and also on quit.
            if (file == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(values.ToDictionary(p => p.Key, p => p.Value is int i ? "i:" + i : "s:" + p.Value)));
        }

        /// <summary>Keeps the preferences in this file: loads it now and saves to it on Save.</summary>
        public static void UseFile(string path)
        {
            file = path;
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (var p in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)))
                values[p.Key] = p.Value.StartsWith("i:") ? int.Parse(p.Value.Substring(2)) : (object)p.Value.Substring(2);
        }
    }

    public enum RuntimePlatform { Android, IPhonePlayer, LinuxPlayer }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; }
        /// <summary>
        /// The value is fixed, unlike Unity, which reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static void LoadLevel(string name) { Engine.RequestLoad(Engine.SceneIndex(name)); }
        public static void LoadLevel(int index) { Engine.RequestLoad(index); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(Engine.SceneIndex(name)); }

        public static void Quit()
        {
            // Only a line is printed and a flag set here, whereas Unity closes the player.
            Engine.Write("Application.Quit");
            Engine.QuitRequested = true;
        }

        /// <summary>The device's browser and store are not rebuilt: the address is printed.</summary>
        public static void OpenURL(string url) { Engine.Write("OpenURL " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Write(message == null ? "Null" : message.ToString()); }

        public static void LogError(object message)
        {
            // A null message throws here, while Unity logs it as "Null".
            Engine.Errors.Add(message.ToString());
            Engine.Write("Error: " + message);
        }

        public static void LogException(Exception exception) { LogError(exception.ToString()); }
    }

    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "device-0001"; } }
    }

    public static class RenderSettings
    {
        public static float fogEndDistance = 300f;
    }

    public static class Physics
    {
        /// <summary>The nearest enabled collider box that the ray (along +z) meets within the distance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance)
        {
            hit = default(RaycastHit);
            float best = float.MaxValue;
            foreach (Collider c in Engine.SceneComponents<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy))
            {
                Bounds b = c.WorldBounds();
                float dz = b.min.z - ray.origin.z;
                bool inside = ray.origin.x >= b.min.x && ray.origin.x <= b.max.x && ray.origin.y >= b.min.y && ray.origin.y <= b.max.y;
                // The ray's direction is ignored, and a box the origin is already inside is hit at
                // distance 0. Unity casts along the direction and misses colliders the ray starts
                // inside.
                if (!inside || b.max.z < ray.origin.z || dz > distance || dz >= best) continue;
                best = dz;
                hit = new RaycastHit { transform = c.transform, distance = Math.Max(0, dz) };
            }
            return hit.transform != null;
        }
    }
}
