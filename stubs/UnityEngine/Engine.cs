// Stand-in for the rest of the Unity engine that the scripts call: camera, screen, log, renderers,
// particles, audio, canvas groups, the application and PlayerPrefs. Nothing is drawn or heard: where
// the engine would show or play something, one line is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get { return FindObjectOfType<Camera>(); }
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public string sortingLayerName = "Default";
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
            Console.WriteLine("[particles] " + gameObject.name + " play");
        }

        public void Stop()
        {
            Console.WriteLine("[particles] " + gameObject.name + " stop");
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public AudioClip clip;

        public void Play()
        {
            Console.WriteLine("[audio] " + clip.name + " plays at volume " + volume);
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        IPhonePlayer,
        LinuxPlayer,
        tvOS
    }

    public static class Application
    {
        // The save folder: the setting BLOCKSLIDE_DATA when it is set, else where the Unity player keeps it on Linux.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("BLOCKSLIDE_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "JaltaNix", "BlockSlide");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string identifier
        {
            get { return "com.JaltaNix.BlockSlide"; }
        }

        // The machine this runs on; a test may name another to take a platform's branch.
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints = new Dictionary<string, int>();

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
        }

        public static bool HasKey(string key)
        {
            return ints.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            ints.Clear();
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public class SerializeField : Attribute
    {
    }
}
