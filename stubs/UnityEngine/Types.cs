// Stand-in for the Unity engine API, written from this project's calls (not from Unity's sources):
// values, time, input, screen, application, logging and the animator and audio components.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }

        public override string ToString()
        {
            // Trailing zeros are dropped, giving (1, 2.5), while Unity prints a fixed number of
            // decimals.
            return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", x, y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
        public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        /// <summary>
        /// The name of a named colour, else its four channels.
        /// </summary>
        public override string ToString()
        {
            // Unity never names a colour here; it prints RGBA with fixed decimals.
            string[] names = { "white", "yellow", "green", "gray", "red", "black", "cyan", "blue", "magenta", "clear" };
            Color[] colors = { white, yellow, green, gray, red, black, cyan, blue, magenta, clear };
            for (int i = 0; i < names.Length; i++)
            {
                if (colors[i].r == r && colors[i].g == g && colors[i].b == b && colors[i].a == a)
                {
                    return names[i];
                }
            }
            return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", r, g, b, a);
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Mathf
    {
        public static float Pow(float f, float p)
        {
            return (float)Math.Pow(f, p);
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }
    }

    /// <summary>
    /// Seeded from the RANDOM_SEED setting where it is set, so that a run can be repeated.
    /// </summary>
    public static class Random
    {
        static readonly System.Random generator = int.TryParse(Environment.GetEnvironmentVariable("RANDOM_SEED"), out int seed) ? new System.Random(seed) : new System.Random();

        /// <summary>
        /// The upper bound is excluded.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            return generator.Next(minInclusive, maxExclusive);
        }

        /// <summary>
        /// Both bounds are included.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            double unit = generator.Next() / (double)(int.MaxValue - 1);
            return (float)(minInclusive + (maxInclusive - minInclusive) * unit);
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
    }

    public static class Time
    {
        /// <summary>
        /// The host's fixed frame step.
        /// </summary>
        public static float deltaTime
        {
            get { return EngineHost.FrameStep; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(EngineHost.GameTime - EngineHost.LevelLoadTime); }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes that nothing outside this assembly can change, where Unity reports the real
        /// screen.
        /// </summary>
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
    }

    public static class Input
    {
        internal static bool mouseHeld;
        internal static bool mouseDown;
        internal static bool mouseUp;

        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButton(int button)
        {
            // Only the left button (0) is tracked; other buttons always give false here, unlike
            // Unity.
            return button == 0 && mouseHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android
    }

    public static class Application
    {
        /// <summary>
        /// The PERSISTENT_DATA_PATH setting, else a folder in the user's home.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tapteamtroika");
                }
                return path;
            }
        }

        public static RuntimePlatform platform
        {
            // Always LinuxPlayer, whatever the system.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static void OpenURL(string url)
        {
            // Only prints the address; nothing is opened, unlike Unity.
            Console.WriteLine("Open URL: " + url);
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

    public class Coroutine
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// Records the state last played and the triggers that are set.
    /// </summary>
    public class Animator : Behaviour
    {
        public string state = "";
        internal List<string> triggers = new List<string>();

        public void Play(string stateName)
        {
            state = stateName;
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            // The layer and normalizedTime are ignored.
            state = stateName;
        }

        public void SetTrigger(string trigger)
        {
            if (!triggers.Contains(trigger))
            {
                triggers.Add(trigger);
            }
        }

        public void ResetTrigger(string trigger)
        {
            triggers.Remove(trigger);
        }

        public override string ToString()
        {
            return "Animator" + (state == "" ? "" : " " + state) + (triggers.Count > 0 ? " triggers: " + string.Join(",", triggers) : "");
        }
    }

    /// <summary>
    /// Records its volume and clip, what was played last and how many sounds were played.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        internal string lastPlayed = "";
        internal float lastPlayedVolume;
        internal int plays;

        public void Play()
        {
            lastPlayed = clip == null ? "" : clip.name;
            lastPlayedVolume = volume;
            plays++;
        }

        public void PlayOneShot(AudioClip sound, float volumeScale)
        {
            lastPlayed = sound == null ? "" : sound.name;
            lastPlayedVolume = volumeScale;
            plays++;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "AudioSource volume={0:0.##} clip={1} last={2} at {3:0.##} plays={4}",
                volume, clip == null ? "none" : clip.name, lastPlayed, lastPlayedVolume, plays);
        }
    }
}
