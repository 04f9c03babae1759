// Stand-in for Unity's runtime services: Time, Debug (to standard error), Application, Screen,
// PlayerPrefs (a JSON file under persistentDataPath), JsonUtility (fields as Unity serializes them,
// enums as numbers), Random, ColorUtility, the script attributes, Coroutine, AsyncOperation and
// SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Time moves only when the host calls Advance, so deltaTime and time step once per frame,
    /// while realtimeSinceStartup reads a wall-clock stopwatch. PlayerPrefs reads its file once and
    /// reads it again whenever persistentDataPath points elsewhere. JsonUtility maps fields through
    /// Newtonsoft.Json with its own contract resolver, and SceneManager hands every load to Engine.
    /// </summary>
    public static class Time
    {
        private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        public static float deltaTime { get; private set; }

        /// <summary>
        /// Always equal to deltaTime, since the stub has no timeScale, while Unity's unscaled value
        /// differs from deltaTime whenever Time.timeScale is not 1.
        /// </summary>
        public static float unscaledDeltaTime { get { return deltaTime; } }

        public static float time { get; private set; }

        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
        }
    }

    public static class Debug
    {
        private static readonly object gate = new object();

        private static void Write(string level, object message)
        {
            string line = "[" + level + "] " + message;
            lock (gate)
            {
                Console.Error.WriteLine(line);
            }
        }

        public static void Log(object message) { Write("log", message); }

        public static void LogError(object message) { Write("error", message); }

        internal static void LogException(Exception exception) { Write("exception", exception); }
    }

    public static class Application
    {
        private static string persistentPath;

        /// <summary>Set by the host: the folder that stands for the player's data folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (persistentPath == null)
                {
                    persistentPath = Path.Combine(Path.GetTempPath(), "game-data");
                }
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
            set { persistentPath = value; }
        }

        /// <summary>The game's data folder: the Assets folder beside the program.</summary>
        public static string dataPath { get; } = Path.Combine(AppContext.BaseDirectory, "Assets");

        public static bool isPlaying { get { return true; } }

        public static int targetFrameRate { get; set; } = -1;

        internal static event Action quitting;

        /// <summary>The stand-in opens no browser: it logs the URL.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }

        /// <summary>
        /// Logs and raises quitting but does not end the process, unlike a Unity player, which
        /// closes.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitting?.Invoke();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable, with a fixed 1920 by 1080 default, while Unity's Screen.width and height are
        /// read-only and report the real window.
        /// </summary>
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;

        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JToken> values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        private static Dictionary<string, JToken> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, JToken>();
                }
                return values;
            }
        }

        /// <summary>
        /// Each set rewrites the whole file at once, while Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        private static void Set(string key, JToken value)
        {
            Values[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JToken v) && v.Type == JTokenType.Integer ? v.Value<int>() : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            return Values.TryGetValue(key, out JToken v) && v.Type == JTokenType.Float ? v.Value<float>() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JToken v) && v.Type == JTokenType.String ? v.Value<string>() : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, new JValue(value)); }

        public static void SetFloat(string key, float value) { Set(key, new JValue((double)value)); }

        public static void SetString(string key, string value) { Set(key, new JValue(value)); }
    }

    public static class JsonUtility
    {
        private class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                foreach (FieldInfo f in Serialization.SerializedFields(objectType))
                {
                    // Fields holding a UnityEngine.Object are left out, where Unity's JsonUtility
                    // writes them as an instance ID.
                    if (!typeof(Object).IsAssignableFrom(f.FieldType)) members.Add(f);
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                Type t = property.PropertyType;
                if (t == typeof(string)) property.ValueProvider = new NullAsFresh(property.ValueProvider, "");
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                // A class without a parameterless constructor is made without running one, as Unity does.
                bool plain = objectType.IsValueType || objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
                contract.DefaultCreator = () => plain ? Activator.CreateInstance(objectType, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                contract.DefaultCreatorNonPublic = false;
                return contract;
            }
        }

        private class NullAsFresh : IValueProvider
        {
            private readonly IValueProvider inner;
            private readonly object fresh;

            public NullAsFresh(IValueProvider inner, object fresh) { this.inner = inner; this.fresh = fresh; }

            public void SetValue(object target, object value) { inner.SetValue(target, value); }

            public object GetValue(object target) { return inner.GetValue(target) ?? fresh; }
        }

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            MissingMemberHandling = MissingMemberHandling.Ignore,
            Culture = System.Globalization.CultureInfo.InvariantCulture,
        };

        public static string ToJson(object obj) { return obj == null ? "" : JsonConvert.SerializeObject(obj, settings); }

        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            // maxInclusive itself is never returned, since NextDouble stays below 1, though
            // Unity's float Range can return it.
            return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
        }

        public static Color ColorHSV()
        {
            return HSVToRGB((float)random.NextDouble(), (float)random.NextDouble(), (float)random.NextDouble());
        }

        private static Color HSVToRGB(float h, float s, float v)
        {
            float c = v * s, hp = h * 6f, x = c * (1 - Math.Abs(hp % 2 - 1)), m = v - c;
            float r = 0, g = 0, b = 0;
            if (hp < 1) { r = c; g = x; }
            else if (hp < 2) { r = x; g = c; }
            else if (hp < 3) { g = c; b = x; }
            else if (hp < 4) { g = x; b = c; }
            else if (hp < 5) { r = x; b = c; }
            else { r = c; b = x; }
            return new Color(r + m, g + m, b + m, 1);
        }
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ColorUsageAttribute : Attribute
    {
        public ColorUsageAttribute(bool showAlpha, bool hdr) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public abstract class PropertyAttribute : Attribute { }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal int resumeFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public class AsyncOperation
    {
        public virtual bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            int index = Engine.ActiveSceneIndex;
            return new Scene { name = index < Engine.SceneNames.Count ? Engine.SceneNames[index] : "" };
        }

        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }

        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
    }
}
