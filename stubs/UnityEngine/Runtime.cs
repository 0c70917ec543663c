// Stand-in for the engine's runtime services: application, logging, time, screen, input, camera, JSON, resources, assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public enum RuntimePlatform
    {
        IPhonePlayer,
        Android
    }

    public enum OperatingSystemFamily
    {
        Other
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        private static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "player-data");

        /// <summary>
        /// Fixed answers: never the editor, always Android, always version 1.0, unlike Unity, which
        /// reports the running build.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string version { get { return "1.0"; } }

        /// <summary>The folder for saves; the Player and each test point it at their own folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set { _persistentDataPath = value; }
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void ClearLogHandlers()
        {
            logMessageReceived = null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(message?.ToString(), "", LogType.Log); }
        public static void LogWarning(object message) { Application.Log(message?.ToString(), Environment.StackTrace, LogType.Warning); }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = Engine.FrameTime;
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Always zero, unlike Unity, which reads the device's accelerometer.
        /// </summary>
        public static Vector3 acceleration { get { return Vector3.zero; } }
    }

    public static class SystemInfo
    {
        public static OperatingSystemFamily operatingSystemFamily { get { return OperatingSystemFamily.Other; } }
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
    }

    /// <summary>An orthographic camera looking along +z.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        public static Camera main
        {
            // Does not check enabled, unlike Unity, which returns only an enabled camera tagged
            // MainCamera.
            get { return Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Camera>()).FirstOrDefault(c => c.tag == "MainCamera"); }
        }

        private Vector2 HalfSize
        {
            get { return new Vector2(orthographicSize * Screen.width / Screen.height, orthographicSize); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var half = HalfSize;
            // Always projects orthographically, even when orthographic is false, unlike Unity,
            // which uses a perspective projection then.
            var local = new Vector3((position.x / Screen.width * 2 - 1) * half.x, (position.y / Screen.height * 2 - 1) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var half = HalfSize;
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / half.x + 1) / 2 * Screen.width, (local.y / half.y + 1) / 2 * Screen.height, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }
    }

    /// <summary>Serializes public fields and [SerializeField] private ones, never properties, as the engine's JSON does.</summary>
    public static class JsonUtility
    {
        private class FieldsResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = new List<JsonProperty>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsDefined(typeof(NonSerializedAttribute)) || typeof(Object).IsAssignableFrom(field.FieldType)
                            || !(field.IsPublic || field.IsDefined(typeof(SerializeField))))
                        {
                            continue;
                        }
                        var property = CreateProperty(field, memberSerialization);
                        property.Readable = property.Writable = true;
                        properties.Add(property);
                    }
                }
                return properties;
            }
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver() };

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, Settings);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    /// <summary>Loads the files of the Resources folder that is copied next to the program.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            var file = Directory.Exists(folder)
                ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault()
                : null;
            if (file == null)
            {
                return null;
            }
            // Only text assets load; asking for any other type gives null, unlike Unity, which
            // loads any asset type.
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
        }
    }

    public class Material : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        public Material material;
        public Material sharedMaterial;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which starts emitting particles.
        /// </summary>
        public void Play()
        {
        }
    }

    public static class LayerMask
    {
        private static readonly List<string> _layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        /// <summary>The built-in layers keep their numbers; a project layer gets the next free one from 8.</summary>
        public static int NameToLayer(string layerName)
        {
            // An unknown name is added and gets a new number, unlike Unity, which returns -1 for a
            // layer that is not defined.
            if (!_layers.Contains(layerName))
            {
                _layers.Add(layerName);
            }
            return _layers.IndexOf(layerName);
        }
    }

    public enum EventType
    {
        MouseDown,
        MouseUp,
        MouseEnterWindow,
        MouseLeaveWindow
    }

    public class Event
    {
        public static Event current { get; set; }

        public EventType type;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }
}
