// Stand-in for UnityEngine's Resources and JsonUtility (Unity is not here).
// Resources.Load finds, in order: an object the host registered by name; a ScriptableObject asset file
// <DataPath>/Resources/<path>.asset holding {"script":"<class>","data":{...}}; for AudioClip (or no type),
// any other file <DataPath>/Resources/<path>.* as a silent clip named by the file. Missing -> null.
// JsonUtility walks public and [SerializeField] fields (not properties, not [NonSerialized]) with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // 무음 클립의 길이(초)
        const float ClipLength = 0.5f;

        /// <summary>호스트가 만든 프리팹 등을 이름으로 등록한다.</summary>
        public static void Register(string name, Object asset) { registered[name] = asset; }

        internal static void Reset()
        {
            registered.Clear();
            loaded.Clear();
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (registered.TryGetValue(path, out var reg) && systemTypeInstance.IsInstanceOfType(reg)) return reg;
            if (loaded.TryGetValue(path, out var old) && old && systemTypeInstance.IsInstanceOfType(old)) return old;

            string baseName = Path.Combine(Host.DataPath, "Resources", path);
            Object result = null;
            if (File.Exists(baseName + ".asset") && (systemTypeInstance == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance)))
                result = LoadAsset(baseName + ".asset");
            else if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(AudioClip))
            {
                string dir = Path.GetDirectoryName(baseName);
                if (Directory.Exists(dir))
                {
                    foreach (var f in Directory.GetFiles(dir, Path.GetFileName(baseName) + ".*"))
                    {
                        if (f.EndsWith(".meta") || f.EndsWith(".asset")) continue;
                        result = new AudioClip(Path.GetFileNameWithoutExtension(f), ClipLength);
                        break;
                    }
                }
            }
            if (result != null && systemTypeInstance.IsInstanceOfType(result))
            {
                loaded[path] = result;
                return result;
            }
            return null;
        }

        static Object LoadAsset(string file)
        {
            var root = JsonNode.Parse(File.ReadAllText(file));
            string script = (string)root["script"];
            Type type = typeof(Object).Assembly.GetType(script);
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Resources.Load: unknown script class '" + script + "' in " + file);
                return null;
            }
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = Path.GetFileNameWithoutExtension(file);
            var data = root["data"];
            if (data != null) JsonUtility.FromJsonOverwrite(data.ToJsonString(), so);
            so.Loaded();
            return so;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return Write(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }

        public static T FromJson<T>(string json)
        {
            object obj = Activator.CreateInstance(typeof(T), true);
            obj = Fill(JsonNode.Parse(json), obj);
            return (T)obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            Fill(JsonNode.Parse(json), objectToOverwrite);
        }

        // 직렬화 대상 필드: public 또는 [SerializeField], [NonSerialized]/static/readonly 아님. 기반 클래스 필드도 포함.
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    yield return f;
                }
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

        static JsonNode Write(object value, Type type)
        {
            if (type == typeof(string)) return JsonValue.Create((string)value ?? "");
            if (type.IsEnum) return JsonValue.Create(Convert.ToInt64(value));
            if (type == typeof(bool)) return JsonValue.Create((bool)value);
            if (type == typeof(float)) return JsonValue.Create((float)value);
            if (type == typeof(double)) return JsonValue.Create((double)value);
            if (type.IsPrimitive) return JsonValue.Create(Convert.ToInt64(value));
            if (type.IsArray || IsList(type))
            {
                var arr = new JsonArray();
                if (value != null)
                    foreach (var e in (IEnumerable)value) arr.Add(Write(e, ElementType(type)));
                return arr;
            }
            // Unity's JsonUtility writes such a reference as an object holding its instanceID;
            // here it is always an empty object, and reading it back keeps the field's current
            // value.
            if (typeof(Object).IsAssignableFrom(type)) return new JsonObject();   // 엔진 오브젝트 참조는 적지 않는다
            if (value == null) value = Activator.CreateInstance(type, true);
            // Nested classes and structs are written and read whatever their attributes, while
            // Unity's JsonUtility leaves out fields whose type lacks [Serializable].
            var o = new JsonObject();
            foreach (var f in Fields(type)) o[f.Name] = Write(f.GetValue(value), f.FieldType);
            return o;
        }

        // node 값을 target(같은 타입의 기존 값, 없으면 null)에 채워 돌려준다.
        static object Read(JsonNode node, Type type, object target)
        {
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return node.GetValueKind() == JsonValueKind.String ? (string)node : node.ToJsonString();
            if (type.IsEnum) return Enum.ToObject(type, node.GetValue<JsonElement>().GetInt64());
            if (type == typeof(bool)) return node.GetValue<JsonElement>().GetBoolean();
            if (type.IsPrimitive) return Convert.ChangeType(node.GetValue<JsonElement>().GetDouble(), type, CultureInfo.InvariantCulture);
            if (type.IsArray || IsList(type))
            {
                var et = ElementType(type);
                var items = new List<object>();
                foreach (var e in node.AsArray()) items.Add(Read(e, et, null));
                if (type.IsArray)
                {
                    var arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var it in items) list.Add(it);
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type)) return target;
            return Fill(node, target ?? Activator.CreateInstance(type, true));
        }

        static object Fill(JsonNode node, object target)
        {
            if (!(node is JsonObject obj)) return target;
            foreach (var f in Fields(target.GetType()))
            {
                if (!obj.TryGetPropertyValue(f.Name, out var child)) continue;
                f.SetValue(target, Read(child, f.FieldType, f.GetValue(target)));
            }
            return target;
        }
    }
}
