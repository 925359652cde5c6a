// Stand-in for Unity's Resources, ScriptableObject, TextAsset, Sprite, AudioClip and JsonUtility.
// Resources.Load(path) reads Resources/<path>.json beside the game in its plainest form: a prefab
// {"name", "components": [{"type", ..fields}], "children"}, a ScriptableObject {"type", ..fields}, or,
// asked for as a TextAsset, the file's text. Art (Sprite, AudioClip) is a blank placeholder named
// after its path. A field that holds a Unity object holds that asset's resource path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        private static readonly string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>
        /// LoadAsync loads synchronously in this stub, so the request comes back with its asset set
        /// and isDone already true, whereas in Unity the load completes on later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path)
        {
            return new ResourceRequest { asset = Load(path) };
        }

        /// <summary>
        /// Nothing is unloaded here and the loaded cache keeps every asset; in Unity this frees
        /// assets no longer referenced, and the returned operation finishes later.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }

        internal static Object Load(string path, Type type)
        {
            string key = type == typeof(TextAsset) ? "text:" + path : path;
            if (loaded.TryGetValue(key, out Object cached))
            {
                return type.IsInstanceOfType(cached) ? cached : null;
            }
            Object asset = null;
            string file = Path.Combine(folder, path + ".json");
            string assetName = Path.GetFileName(path);
            // A Sprite or AudioClip is created even when no file exists for the path, so it never
            // comes back null here, while Unity returns null for a path with no asset.
            if (type == typeof(Sprite) || type == typeof(AudioClip))
            {
                asset = (Object)Activator.CreateInstance(type);
            }
            else if (File.Exists(file))
            {
                string text = File.ReadAllText(file);
                JsonElement json = JsonDocument.Parse(text).RootElement;
                if (type == typeof(TextAsset) || json.ValueKind != JsonValueKind.Object)
                {
                    asset = new TextAsset { text = text };
                }
                else if (json.TryGetProperty("components", out _))
                {
                    asset = BuildPrefab(json, null);
                }
                else if (json.TryGetProperty("type", out JsonElement typeName))
                {
                    asset = (Object)Activator.CreateInstance(FindType(typeName.GetString()));
                    JsonUtility.SerializedDefaults(asset);
                    JsonUtility.Populate(asset, json);
                }
            }
            if (asset == null)
            {
                return null;
            }
            asset.name = assetName;
            loaded[key] = asset;
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        private static GameObject BuildPrefab(JsonElement json, Transform parent)
        {
            var go = new GameObject(json.GetProperty("name").GetString(), true);
            go.transform.SetParent(parent, false);
            if (json.TryGetProperty("active", out JsonElement active))
            {
                go.activeSelf = active.GetBoolean();
            }
            foreach (JsonElement c in json.GetProperty("components").EnumerateArray())
            {
                Component component = go.AddComponent(FindType(c.GetProperty("type").GetString()));
                JsonUtility.Populate(component, c);
            }
            if (json.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray())
                {
                    BuildPrefab(child, go.transform);
                }
            }
            return go;
        }

        internal static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.FullName == name || t.FullName == "UnityEngine." + name || t.FullName == "UnityEngine.UI." + name);
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            object result = Activator.CreateInstance(typeof(T), true);
            Populate(result, JsonDocument.Parse(json).RootElement);
            return (T)result;
        }

        /// <summary>Sets the object's public and [SerializeField] fields from the JSON's properties of the same names.</summary>
        internal static void Populate(object target, JsonElement json)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && json.TryGetProperty(f.Name, out JsonElement value))
                    {
                        f.SetValue(target, Read(value, f.FieldType));
                    }
                }
            }
        }

        /// <summary>
        /// As Unity's serializer does for a new component or asset: null serialized strings, lists,
        /// arrays and [Serializable] classes of the game become empty ones.
        /// </summary>
        internal static void SerializedDefaults(object target, int depth = 0)
        {
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly && depth < 5; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type type = f.FieldType;
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || f.GetValue(target) != null)
                    {
                        continue;
                    }
                    if (type == typeof(string))
                    {
                        f.SetValue(target, "");
                    }
                    else if (type.IsArray)
                    {
                        f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                    }
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
                        || type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type))
                    {
                        object value = Activator.CreateInstance(type, true);
                        SerializedDefaults(value, depth + 1);
                        f.SetValue(target, value);
                    }
                }
            }
        }

        private static object Read(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Resources.Load(json.GetString(), type == typeof(Object) ? typeof(Object) : type);
            }
            if (type.IsEnum)
            {
                return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt32());
            }
            if (type == typeof(string) || type.IsPrimitive)
            {
                return JsonSerializer.Deserialize(json.GetRawText(), type);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                object[] items = json.EnumerateArray().Select(e => Read(e, element)).ToArray();
                Array array = Array.CreateInstance(element, items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement e in json.EnumerateArray())
                {
                    list.Add(Read(e, type.GetGenericArguments()[0]));
                }
                return list;
            }
            object result = Activator.CreateInstance(type, true);
            Populate(result, json);
            return result;
        }
    }
}
