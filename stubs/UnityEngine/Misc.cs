// Stands in for the engine's PlayerPrefs, Input, Debug, Screen, SystemInfo, Camera, audio, animation, particles and render settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // Kept in a text file, one "kind TAB key TAB value" line each; the path comes from UNITY_PLAYERPREFS.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath
        {
            // Without UNITY_PLAYERPREFS the file is playerprefs.txt in the working directory.
            get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "playerprefs.txt"; }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null)
                    return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length != 3)
                            continue;
                        string key = Unescape(parts[1]), value = Unescape(parts[2]);
                        if (parts[0] == "i") values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                        else if (parts[0] == "f") values[key] = float.Parse(value, CultureInfo.InvariantCulture);
                        else values[key] = value;
                    }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : 0; }
        public static float GetFloat(string key) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : 0f; }
        public static string GetString(string key) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : ""; }

        /// <summary>
        /// The setters change only the in-memory dictionary, and only Save writes the file; Unity
        /// also writes preferences when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static void Save()
        {
            var text = new StringBuilder();
            foreach (var pair in Values)
            {
                string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                text.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            File.WriteAllText(FilePath, text.ToString());
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length)
                {
                    sb.Append(s[i]);
                    continue;
                }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }

    public enum KeyCode
    {
        A = 97,
        D = 100,
        RightArrow = 275,
        LeftArrow = 276
    }

    // Reads the keys and the touch count that the host sets.
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) held.Add(key);
            else held.Remove(key);
        }

        public static int touchCount { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 960 by 640, whereas Unity reports the display's current mode.
        /// </summary>
        static readonly Resolution native = new Resolution { width = 960, height = 640 };

        public static int width { get; private set; } = native.width;
        public static int height { get; private set; } = native.height;
        public static Resolution currentResolution { get { return native; } }

        /// <summary>
        /// The fullscreen argument is ignored, and the size changes at once; Unity applies both
        /// when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class SystemInfo
    {
        static string id;

        // This machine's id.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id == null)
                    id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                return id;
            }
        }
    }

    public static class RenderSettings
    {
        public static float fogDensity { get; set; }
    }

    public static class Gizmos
    {
        /// <summary>
        /// Draws nothing; Unity draws the icon in the Scene view.
        /// </summary>
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public class Camera : Behaviour
    {
        internal float fieldOfView = 60;

        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float orthographicSize { get; set; } = 5;
        public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
        int pixelHeight { get { return (int)(Screen.height * rect.height); } }

        // The enabled camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Player.objects)
                    if (go.tag == "MainCamera" && go.inScene && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled)
                            return c;
                    }
                return null;
            }
        }

        public static Camera mainCamera { get { return main; } }

        // A plain perspective projection: pixels from the camera rect's corner, z the distance along the view.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float w = pixelWidth, h = pixelHeight;
            float t = (float)Math.Tan(fieldOfView * Math.PI / 360);
            float sx = p.z == 0 || h == 0 ? 0 : p.x / (p.z * t * w / h);
            float sy = p.z == 0 ? 0 : p.y / (p.z * t);
            return new Vector3(rect.x * Screen.width + (sx + 1) / 2 * w, rect.y * Screen.height + (sy + 1) / 2 * h, p.z);
        }
    }

    public class AudioClip : Object { }

    // Keeps what plays; there is no sound device.
    public class AudioSource : Behaviour
    {
        internal AudioClip lastOneShot;

        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, because nothing is played; in Unity it turns false when
        /// a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
    }

    // Keeps the name of the clip it plays.
    public class Animation : Behaviour
    {
        internal string playing;

        /// <summary>
        /// Always returns true; Unity returns false when there is no clip to play.
        /// </summary>
        public bool Play() { playing = playing ?? "default"; return true; }
        public bool Play(string animation) { playing = animation; return true; }
        /// <summary>
        /// The clip switches at once with no fade, whereas Unity blends over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { playing = animation; }
    }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;
    }

    public class Texture2D : Object { }
}
