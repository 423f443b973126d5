// Stand-in of the Unity engine (not Unity): built-in components, physics, input, saved prefs and
// resources. Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        private float _volume = 1;

        public float volume
        {
            get => _volume;
            set => _volume = Math.Clamp(value, 0, 1);
        }

        /// <summary>
        /// Plays nothing in this stub, unlike Unity, which plays the clip once at the given volume
        /// scale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;

        /// <summary>
        /// Sends the trigger's name to this object, as an animation event of that name would.
        /// </summary>
        public void SetTrigger(string name) => SendMessage(name);
    }

    public class Camera : Behaviour
    {
        public static Camera main =>
            GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        /// <summary>
        /// The screen is the world here.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Collider2D : Behaviour
    {
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public static class Physics2D
    {
        public static Collider2D OverlapCircle(Vector2 point, float radius) => Overlap(point, radius, ~0).FirstOrDefault();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Overlap(point, radius, layerMask).ToArray();

        /// <summary>
        /// Only enabled CircleCollider2D components count, by centre distance within radius plus
        /// collider radius; Unity tests every 2D collider shape.
        /// </summary>
        private static IEnumerable<Collider2D> Overlap(Vector3 point, float radius, int layerMask) =>
            Host.Objects().Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0)
                .SelectMany(g => g.components.OfType<CircleCollider2D>())
                .Where(c => c.enabled && Vector3.Distance(point, c.transform.position) <= radius + c.radius);
    }

    public enum TouchPhase
    {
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
        internal static bool fire;
        internal static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        public static bool GetButtonDown(string buttonName) => fire && buttonName == "Fire1";
    }

    public static class Application
    {
        public static bool isMobilePlatform { get; internal set; }
    }

    /// <summary>
    /// Keeps strings in memory; Save writes them to playerprefs.json in the working folder.
    /// </summary>
    public static class PlayerPrefs
    {
        public const string FileName = "playerprefs.json";
        private static Dictionary<string, string> data;

        private static Dictionary<string, string> Data => data ??= File.Exists(FileName)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName))
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Data.ContainsKey(key);

        public static string GetString(string key) => Data.TryGetValue(key, out string value) ? value : "";

        public static void SetString(string key, string value) => Data[key] = value;

        public static void Save() => File.WriteAllText(FileName, JsonSerializer.Serialize(Data));

        internal static void Forget() => data = null;
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// Private [SerializeField] fields are skipped and public properties written here, the
        /// reverse of Unity's JsonUtility.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    /// <summary>
    /// Serves the prefabs that the host registers with Host.Prefab.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> items = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => items.GetValueOrDefault(path) as T;

        public static T[] LoadAll<T>(string path) where T : Object =>
            items.Where(i => i.Key.StartsWith(path.TrimEnd('/') + "/")).Select(i => i.Value).OfType<T>().ToArray();
    }
}
