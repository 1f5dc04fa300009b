// Stand-in for the Unity engine (UnityEngine): turns an asset file (from Resources or an asset bundle) into an asset
// object by its extension; a .prefab file is a JSON view built into an asset GameObject tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class AssetFile
    {
        internal static Object FromBytes(string fileName, byte[] bytes)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".prefab":
                    return LoadView(bytes, fileName);
                case ".png":
                case ".jpg":
                case ".tga":
                    bool png = bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
                    // Width and height come from the PNG header's big-endian fields at bytes 16
                    // and 20. A JPG, a TGA or a file too short for that header gives a 2 by 2
                    // texture, whereas Unity decodes each format's real size.
                    return new Texture2D(png ? BigEndian(bytes, 16) : 2, png ? BigEndian(bytes, 20) : 2) { name = name };
                case ".wav":
                case ".mp3":
                case ".ogg":
                    return new AudioClip { name = name };
                default:
                    // Every other extension becomes a TextAsset of the raw bytes here, whereas
                    // Unity makes TextAssets only from its text formats such as .txt, .json or
                    // .bytes.
                    return new TextAsset(bytes) { name = name };
            }
        }

        static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];

        // ---- the view (prefab) loader ----

        static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();
        static readonly string[] libraryAssemblies = { "Game", "NGUI", "iTween", "FingerGestures", "Sdk" };

        static GameObject LoadView(byte[] bytes, string fileName)
        {
            using var doc = JsonDocument.Parse(bytes);
            var paths = new Dictionary<string, GameObject>();
            var fields = new List<(Component, JsonElement)>();
            GameObject root = Build(doc.RootElement, null, "", paths, fields);
            // fields are set once the whole tree exists, so "@path" references can point anywhere in it
            foreach (var (component, values) in fields)
                foreach (JsonProperty p in values.EnumerateObject())
                    SetMember(component, p.Name, p.Value, paths, fileName);
            return root;
        }

        static GameObject Build(JsonElement e, Transform parent, string path, Dictionary<string, GameObject> paths,
            List<(Component, JsonElement)> fields)
        {
            var go = new GameObject(e.GetProperty("name").GetString(), true);
            if (parent != null)
                go.transform.SetParent(parent, false);
            if (!paths.ContainsKey(path))
                paths[path] = go;
            if (e.TryGetProperty("layer", out JsonElement v)) go.layer = v.GetInt32();
            if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
            if (e.TryGetProperty("position", out v)) go.transform.localPosition = (Vector3)Convert(v, typeof(Vector3), null);
            if (e.TryGetProperty("rotation", out v)) go.transform.localEulerAngles = (Vector3)Convert(v, typeof(Vector3), null);
            if (e.TryGetProperty("scale", out v)) go.transform.localScale = (Vector3)Convert(v, typeof(Vector3), null);
            if (e.TryGetProperty("components", out v))
                foreach (JsonElement c in v.EnumerateArray())
                {
                    Type type = FindComponentType(c.GetProperty("type").GetString());
                    Component component = type == typeof(Transform) ? go.transform : go.AddComponent(type);
                    if (c.TryGetProperty("fields", out JsonElement f))
                        fields.Add((component, f));
                }
            if (e.TryGetProperty("children", out v))
                foreach (JsonElement child in v.EnumerateArray())
                {
                    string name = child.GetProperty("name").GetString();
                    Build(child, go.transform, path.Length == 0 ? name : path + "/" + name, paths, fields);
                }
            if (e.TryGetProperty("active", out v)) go.SetActive(v.GetBoolean());
            return go;
        }

        static Type FindComponentType(string name)
        {
            if (componentTypes.TryGetValue(name, out Type found))
                return found;
            found = Search(name);
            if (found == null)
            {
                foreach (string assembly in libraryAssemblies)
                    try { Assembly.Load(assembly); } catch (IOException) { }
                // An unknown type name throws and so fails the whole view, whereas Unity still
                // loads a prefab whose script is missing and only warns.
                found = Search(name) ?? throw new InvalidDataException("view: no component type named " + name);
            }
            return componentTypes[name] = found;
        }

        static Type Search(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                    if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
                        return t;
            }
            return null;
        }

        static void SetMember(Component target, string name, JsonElement value, Dictionary<string, GameObject> paths, string file)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo field = t.GetField(name, flags);
                if (field != null)
                {
                    field.SetValue(target, Convert(value, field.FieldType, paths));
                    return;
                }
                PropertyInfo property = t.GetProperty(name, flags);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, Convert(value, property.PropertyType, paths));
                    return;
                }
            }
            // A key with no matching field or writable property throws here, whereas Unity
            // silently drops serialized data for members that no longer exist.
            throw new InvalidDataException(file + ": " + target.GetType().Name + " has no field or property " + name);
        }

        static object Convert(JsonElement v, Type t, Dictionary<string, GameObject> paths)
        {
            if (v.ValueKind == JsonValueKind.Null)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(Object).IsAssignableFrom(t))
            {
                string s = v.GetString();
                if (s == null || !s.StartsWith("@") || !paths.TryGetValue(s.Substring(1).Trim('/'), out GameObject go))
                    throw new InvalidDataException("view: " + s + " is not an \"@path\" inside the view");
                return t.IsAssignableFrom(typeof(GameObject)) ? go : go.GetComponent(t);
            }
            if (t == typeof(string))
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool))
                return v.GetBoolean();
            if (t.IsEnum)
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive)
                return System.Convert.ChangeType(v.GetDecimal(), t, CultureInfo.InvariantCulture);
            if (t.IsArray)
            {
                Array array = Array.CreateInstance(t.GetElementType(), v.GetArrayLength());
                for (int i = 0; i < array.Length; i++)
                    array.SetValue(Convert(v[i], t.GetElementType(), paths), i);
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement item in v.EnumerateArray())
                    list.Add(Convert(item, t.GetGenericArguments()[0], paths));
                return list;
            }
            if (t.IsValueType && v.ValueKind == JsonValueKind.Array)
            {
                // Vector2/3/4, Color, Quaternion, Rect …: the constructor taking as many numbers as the array holds
                int n = v.GetArrayLength();
                ConstructorInfo ctor = t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == n
                    && c.GetParameters().All(p => p.ParameterType.IsPrimitive));
                if (ctor != null)
                    return ctor.Invoke(ctor.GetParameters().Select((p, i) => Convert(v[i], p.ParameterType, paths)).ToArray());
            }
            throw new InvalidDataException("view: cannot make a " + t.Name + " from " + v.GetRawText());
        }
    }
}
