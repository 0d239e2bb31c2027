// A stand-in for the Unity engine: time, touches, screen, camera, application and PlayerPrefs.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        // Set by the host, which plays the device's part.
        public static Touch[] touches = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed here, whereas Unity reports the real display's size in pixels.
        /// </summary>
        public static int width = 1080, height = 1920;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
    }

    // Orthographic only.
    public class Camera : Component
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.cameras.FirstOrDefault(c => c.gameObject.activeInHierarchy && c.tag == "MainCamera");

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float halfWidth = orthographicSize * Screen.width / Screen.height;
            return new Vector3(c.x + (position.x / Screen.width * 2 - 1) * halfWidth,
                c.y + (position.y / Screen.height * 2 - 1) * orthographicSize, c.z + position.z);
        }
    }

    // Kept in a plain file in the working folder, so the values survive a restart.
    public static class PlayerPrefs
    {
        const string Path = "PlayerPrefs.txt";
        static Dictionary<string, int> _values;

        static Dictionary<string, int> Values => _values ??= File.Exists(Path)
            ? File.ReadAllLines(Path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key) => Values.TryGetValue(key, out int v) ? v : 0;

        /// <summary>
        /// Each call rewrites the whole file at once, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save or quitting.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        static void Save() => File.WriteAllLines(Path, Values.Select(p => p.Key + "=" + p.Value));
    }
}
