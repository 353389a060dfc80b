// Stand-in for UnityEngine's Resources: loads assets from the Resources folder next to the running
// assembly. NAME.txt is a TextAsset; NAME.json is an asset (a ScriptableObject, a GameObject
// prefab or another Object type) described in JSON:
//   { "$type": "TypeName", "Field": value, ... }
// Values by the field's type: numbers, booleans, strings; enums by name (or number); structs
// (Vector3, Color with a = 1 when missing, Keyframe...) as objects of their fields; AnimationCurve
// {"keys":[...]}; Gradient {"mode":..,"colorKeys":[..],"alphaKeys":[..]}; arrays, List<T> and
// ReorderableArray<T> as arrays; [Serializable] classes as objects; a UnityEngine.Object field as
// null, a Resources path string, or an inline object (with "$type", or of the field's type); a
// GameObject as {"name":..,"components":[{"$type":..,..}]},
// built under one hidden inactive holder. Errors are logged with the file and field, and reading
// goes on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        // Cached assets by file path relative to the Resources folder, extension included.
        private static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>(StringComparer.Ordinal);
        private static GameObject _prefabHolder;

        private static string RootFolder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            string key = Normalize(path);
            foreach (string extension in new[] { ".json", ".txt" })
            {
                if (Cache.TryGetValue(key + extension, out Object cached) && cached != null)
                {
                    return cached;
                }
                if (File.Exists(Path.Combine(RootFolder, key + extension)))
                {
                    return LoadFile(key + extension);
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            // Unity's Load<T> looks only for an asset of type T at the path; here the .json file
            // is tried before the .txt one and the result is then cast, so Load<TextAsset>("a")
            // gives null when both a.json and a.txt exist.
            return Load(path) as T;
        }

        // Every asset of type T in the folder and its subfolders, in file path order.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(RootFolder, Normalize(path));
            // Unity's LoadAll also accepts a path to a single asset and returns that asset; here a
            // path that is not a folder gives an empty array.
            if (!Directory.Exists(folder))
            {
                return new T[0];
            }
            bool wantText = typeof(T).IsAssignableFrom(typeof(TextAsset));
            bool wantJson = typeof(T) != typeof(TextAsset);
            List<string> files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(RootFolder, f).Replace('\\', '/'))
                .Where(f => (wantText && f.EndsWith(".txt", StringComparison.Ordinal)) || (wantJson && f.EndsWith(".json", StringComparison.Ordinal)))
                .OrderBy(f => f, StringComparer.Ordinal)
                .ToList();
            var result = new List<T>();
            foreach (string file in files)
            {
                if (LoadFile(file) is T asset)
                {
                    result.Add(asset);
                }
            }
            return result.ToArray();
        }

        // Forgets the asset: the next Load reads its file again.
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (string key in Cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList())
            {
                Cache.Remove(key);
            }
        }

        // Stand-in: forgets every cached asset (tests call it between scenes).
        public static void UnloadUnusedAssets()
        {
            // Unity's UnloadUnusedAssets returns an AsyncOperation and frees only assets nothing
            // references; this returns nothing and forgets every cached asset, so a later Load
            // builds a new object even for one still in use, and prefabs built earlier stay under
            // the holder.
            Cache.Clear();
        }

        private static string Normalize(string path)
        {
            return (path ?? string.Empty).Replace('\\', '/').Trim('/');
        }

        private static Object LoadFile(string relativeFile)
        {
            if (Cache.TryGetValue(relativeFile, out Object cached) && cached != null)
            {
                return cached;
            }
            string fullPath = Path.Combine(RootFolder, relativeFile);
            string name = Path.GetFileNameWithoutExtension(relativeFile);
            if (relativeFile.EndsWith(".txt", StringComparison.Ordinal))
            {
                var textAsset = new TextAsset(File.ReadAllText(fullPath)) { name = name };
                Cache[relativeFile] = textAsset;
                return textAsset;
            }
            return new JsonAssetReader(relativeFile).ReadFile(fullPath, name, asset => Cache[relativeFile] = asset);
        }

        internal static Transform PrefabHolder
        {
            get
            {
                if (_prefabHolder == null)
                {
                    // A prefab loaded in Unity belongs to no scene and has no parent; here every
                    // JSON prefab is a child of this inactive object, so its transform.parent is
                    // the holder rather than null.
                    _prefabHolder = new GameObject("Resources prefabs");
                    _prefabHolder.SetActive(false);
                }
                return _prefabHolder.transform;
            }
        }
    }

    // Builds one JSON asset file; see the format at the top of Resources.
    internal sealed class JsonAssetReader
    {
        private sealed class AssetFormatException : Exception
        {
            public AssetFormatException(string message) : base(message)
            {
            }
        }

        private static readonly Assembly StandInAssembly = typeof(Resources).Assembly;
        private static readonly Dictionary<(Type, string), MemberInfo> Members = new Dictionary<(Type, string), MemberInfo>();
        private static readonly Dictionary<(string, Type), Type> ResolvedTypes = new Dictionary<(string, Type), Type>();
        private static bool _referencesLoaded;

        private readonly string _file;

        public JsonAssetReader(string file)
        {
            _file = file;
        }

        public Object ReadFile(string fullPath, string name, Action<Object> created)
        {
            JsonDocument document;
            try
            {
                var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
                document = JsonDocument.Parse(File.ReadAllText(fullPath), options);
            }
            catch (JsonException e)
            {
                Error("", "invalid JSON: " + e.Message);
                return null;
            }
            using (document)
            {
                JsonElement root = document.RootElement;
                try
                {
                    if (root.ValueKind != JsonValueKind.Object)
                    {
                        throw new AssetFormatException("the file must hold a JSON object");
                    }
                    if (!root.TryGetProperty("$type", out JsonElement typeName) || typeName.ValueKind != JsonValueKind.String)
                    {
                        throw new AssetFormatException("missing \"$type\" (the asset's type name)");
                    }
                    Type type = ResolveType(typeName.GetString(), typeof(Object));
                    return CreateObject(root, type, "", name, created);
                }
                catch (AssetFormatException e)
                {
                    Error("", e.Message);
                    return null;
                }
            }
        }

        private void Error(string where, string message)
        {
            Debug.LogError("Resources: " + _file + (where.Length > 0 ? ": " + where : "") + ": " + message);
        }

        private static string Join(string where, string member)
        {
            return where.Length == 0 ? member : where + "." + member;
        }

        // A new Object of `type` from a JSON object: an asset, or a GameObject built as a prefab.
        private Object CreateObject(JsonElement json, Type type, string where, string name, Action<Object> created)
        {
            if (type == typeof(GameObject))
            {
                GameObject go = BuildGameObject(json, where, Resources.PrefabHolder, name);
                created?.Invoke(go);
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                throw new AssetFormatException(type.Name + " is a component: put it in a GameObject's \"components\"");
            }
            if (type.IsAbstract)
            {
                throw new AssetFormatException(type.Name + " is abstract: give \"$type\"");
            }
            Object asset = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.CreateInstance(type)
                : (Object)Activator.CreateInstance(type, true);
            if (name != null)
            {
                asset.name = name;
            }
            // Known before its fields are read, so that assets referring to each other end.
            created?.Invoke(asset);
            Populate(asset, json, where);
            return asset;
        }

        private GameObject BuildGameObject(JsonElement json, string where, Transform parent, string defaultName)
        {
            string name = defaultName ?? "GameObject";
            if (json.TryGetProperty("name", out JsonElement nameValue) && nameValue.ValueKind == JsonValueKind.String)
            {
                name = nameValue.GetString();
            }
            bool rect = false;
            if (json.TryGetProperty("components", out JsonElement components) && components.ValueKind == JsonValueKind.Array)
            {
                rect = components.EnumerateArray().Any(c => c.ValueKind == JsonValueKind.Object
                    && c.TryGetProperty("$type", out JsonElement t) && t.ValueKind == JsonValueKind.String
                    && (t.GetString() == "RectTransform" || t.GetString() == "UnityEngine.RectTransform"));
            }
            GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            // Parented under the inactive holder first, so no component wakes up here.
            go.transform.SetParent(parent, false);
            string here = Join(where, name);

            foreach (JsonProperty property in json.EnumerateObject())
            {
                try
                {
                    switch (property.Name)
                    {
                        case "$type":
                        case "name":
                            break;
                        case "components":
                            AddComponents(go, property.Value, here);
                            break;
                        default:
                            throw new AssetFormatException("unknown GameObject property \"" + property.Name + "\" (name, components)");
                    }
                }
                catch (AssetFormatException e)
                {
                    Error(here, e.Message);
                }
            }
            return go;
        }

        private void AddComponents(GameObject go, JsonElement components, string where)
        {
            RequireKind(components, JsonValueKind.Array, "an array of components");
            int index = 0;
            foreach (JsonElement entry in components.EnumerateArray())
            {
                string here = where + ".components[" + index++ + "]";
                try
                {
                    RequireKind(entry, JsonValueKind.Object, "a component object");
                    if (!entry.TryGetProperty("$type", out JsonElement typeName) || typeName.ValueKind != JsonValueKind.String)
                    {
                        throw new AssetFormatException("a component needs \"$type\"");
                    }
                    Type type = ResolveType(typeName.GetString(), typeof(Component));
                    Component component = go.AddComponent(type);
                    Populate(component, entry, here + "(" + type.Name + ")");
                }
                catch (AssetFormatException e)
                {
                    Error(here, e.Message);
                }
            }
        }

        // Sets each member named in the JSON object; a bad one is reported and skipped.
        private void Populate(object target, JsonElement json, string where)
        {
            Type type = target.GetType();
            foreach (JsonProperty property in json.EnumerateObject())
            {
                if (property.Name.StartsWith("$", StringComparison.Ordinal))
                {
                    continue;
                }
                string here = Join(where, property.Name);
                try
                {
                    MemberInfo member = FindMember(type, property.Name);
                    if (member is FieldInfo field)
                    {
                        field.SetValue(target, ReadValue(property.Value, field.FieldType, here));
                    }
                    else if (member is PropertyInfo prop)
                    {
                        prop.SetValue(target, ReadValue(property.Value, prop.PropertyType, here));
                    }
                    else
                    {
                        throw new AssetFormatException("unknown field \"" + property.Name + "\" on " + type.Name);
                    }
                }
                catch (AssetFormatException e)
                {
                    Error(here, e.Message);
                }
                catch (TargetInvocationException e)
                {
                    Error(here, "setting it failed: " + e.InnerException?.Message);
                }
            }
        }

        // A serialized field (public or [SerializeField], not [NonSerialized], readonly or const),
        // else, on types of this stand-in, a public settable property.
        private static MemberInfo FindMember(Type type, string name)
        {
            if (Members.TryGetValue((type, name), out MemberInfo found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, flags);
                if (field != null && !field.IsInitOnly && !field.IsLiteral && !field.IsDefined(typeof(NonSerializedAttribute), false)
                    && !typeof(Delegate).IsAssignableFrom(field.FieldType)
                    && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
                {
                    found = field;
                    break;
                }
                if (t.Assembly == StandInAssembly)
                {
                    PropertyInfo property = t.GetProperty(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
                    if (property != null && property.SetMethod != null && property.SetMethod.IsPublic && property.GetIndexParameters().Length == 0)
                    {
                        found = property;
                        break;
                    }
                }
            }
            Members[(type, name)] = found;
            return found;
        }

        private object ReadValue(JsonElement json, Type type, string where)
        {
            if (json.ValueKind == JsonValueKind.Null)
            {
                if (type.IsValueType)
                {
                    throw new AssetFormatException("null is not a " + type.Name);
                }
                // JSON null stays null for arrays, lists and [Serializable] class fields, whereas
                // Unity's serializer gives an empty array or list or a new instance for such
                // fields.
                return null;
            }
            if (type == typeof(string))
            {
                RequireKind(json, JsonValueKind.String, "a string");
                return json.GetString();
            }
            if (type == typeof(bool))
            {
                if (json.ValueKind != JsonValueKind.True && json.ValueKind != JsonValueKind.False)
                {
                    throw new AssetFormatException("expected true or false, found " + Describe(json));
                }
                return json.GetBoolean();
            }
            if (type.IsEnum)
            {
                return ReadEnum(json, type);
            }
            if (type == typeof(char))
            {
                if (json.ValueKind == JsonValueKind.String && json.GetString().Length == 1)
                {
                    return json.GetString()[0];
                }
                throw new AssetFormatException("expected a one-character string, found " + Describe(json));
            }
            if (type.IsPrimitive)
            {
                return ReadNumber(json, type);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return ReadObjectReference(json, type, where);
            }
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                RequireKind(json, JsonValueKind.Array, "an array");
                Array array = Array.CreateInstance(elementType, json.GetArrayLength());
                int i = 0;
                foreach (JsonElement element in json.EnumerateArray())
                {
                    array.SetValue(ReadValue(element, elementType, where + "[" + i + "]"), i);
                    i++;
                }
                return array;
            }
            if (type.IsValueType)
            {
                RequireKind(json, JsonValueKind.Object, "an object of " + type.Name + "'s fields");
                // A colour without "a" is opaque.
                object boxed = type == typeof(Color) ? new Color(0f, 0f, 0f, 1f) : Activator.CreateInstance(type);
                Populate(boxed, json, where);
                return boxed;
            }
            if (json.ValueKind == JsonValueKind.Array)
            {
                // List<T>, ReorderableArray<T> and other lists with Add(T).
                Type elementType = ListElementType(type);
                if (elementType == null)
                {
                    throw new AssetFormatException(type.Name + " cannot be read from an array");
                }
                object list = Activator.CreateInstance(type, true);
                MethodInfo add = type.GetMethod("Add", new[] { elementType });
                int i = 0;
                foreach (JsonElement element in json.EnumerateArray())
                {
                    add.Invoke(list, new[] { ReadValue(element, elementType, where + "[" + i + "]") });
                    i++;
                }
                return list;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.IsAbstract)
            {
                throw new AssetFormatException(type.Name + " is not a [Serializable] class");
            }
            RequireKind(json, JsonValueKind.Object, "an object of " + type.Name + "'s fields");
            object instance = Activator.CreateInstance(type, true);
            Populate(instance, json, where);
            return instance;
        }

        /// <summary>
        /// Any type with IEnumerable&lt;T&gt;, a public Add(T) and a parameterless constructor
        /// qualifies, so a HashSet&lt;T&gt; field is read from an array here although Unity's
        /// serializer does not store a HashSet.
        /// </summary>
        private static Type ListElementType(Type type)
        {
            foreach (Type i in type.GetInterfaces())
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                    && type.GetMethod("Add", new[] { i.GetGenericArguments()[0] }) != null
                    && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    return i.GetGenericArguments()[0];
                }
            }
            return null;
        }

        private static object ReadEnum(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.String)
            {
                if (Enum.TryParse(type, json.GetString(), false, out object value) && Enum.IsDefined(type, value))
                {
                    return value;
                }
                throw new AssetFormatException("\"" + json.GetString() + "\" is not a " + type.Name + " (" + string.Join(", ", Enum.GetNames(type)) + ")");
            }
            if (json.ValueKind == JsonValueKind.Number && json.TryGetInt64(out long number))
            {
                return Enum.ToObject(type, number);
            }
            throw new AssetFormatException("expected a " + type.Name + " name, found " + Describe(json));
        }

        private static object ReadNumber(JsonElement json, Type type)
        {
            if (json.ValueKind != JsonValueKind.Number)
            {
                throw new AssetFormatException("expected a number, found " + Describe(json));
            }
            try
            {
                // Only float and int fields are read; a double, long, byte or other numeric field
                // ends in the error below, though Unity serializes those types. A value an int
                // cannot hold, such as 1.5 or 3000000000, makes GetInt32 throw FormatException and
                // gets the same error.
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.Single:
                        return json.GetSingle();
                    case TypeCode.Int32:
                        return json.GetInt32();
                }
            }
            catch (FormatException)
            {
            }
            throw new AssetFormatException(json.GetRawText() + " is not a valid " + type.Name);
        }

        // null, a Resources path, or an inline asset / prefab object.
        private object ReadObjectReference(JsonElement json, Type type, string where)
        {
            if (json.ValueKind == JsonValueKind.String)
            {
                string path = json.GetString();
                Object asset = Resources.Load(path);
                if (asset == null)
                {
                    throw new AssetFormatException("no asset at Resources path \"" + path + "\"");
                }
                // A component field may point at a prefab's component.
                if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(type))
                {
                    asset = prefab.GetComponent(type);
                }
                if (asset == null || !type.IsInstanceOfType(asset))
                {
                    throw new AssetFormatException("\"" + path + "\" is not a " + type.Name);
                }
                return asset;
            }
            RequireKind(json, JsonValueKind.Object, "null, a Resources path or an object");
            Type assetType = type;
            if (json.TryGetProperty("$type", out JsonElement typeName))
            {
                RequireKind(typeName, JsonValueKind.String, "a type name");
                assetType = ResolveType(typeName.GetString(), type);
            }
            return CreateObject(json, assetType, where, null, null);
        }

        private static void RequireKind(JsonElement json, JsonValueKind kind, string expected)
        {
            if (json.ValueKind != kind)
            {
                throw new AssetFormatException("expected " + expected + ", found " + Describe(json));
            }
        }

        private static string Describe(JsonElement json)
        {
            string text = json.GetRawText();
            return text.Length > 40 ? text.Substring(0, 40) + "..." : text;
        }

        // A type by Name or FullName in the loaded assemblies, deriving from baseType.
        private static Type ResolveType(string name, Type baseType)
        {
            if (ResolvedTypes.TryGetValue((name, baseType), out Type type))
            {
                return type;
            }
            type = FindType(name, baseType);
            if (type == null && !_referencesLoaded)
            {
                // The game assembly may not be loaded yet when a test asks for an asset first.
                _referencesLoaded = true;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().ToList())
                {
                    foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                    {
                        try
                        {
                            Assembly.Load(reference);
                        }
                        catch (Exception e) when (e is FileNotFoundException || e is FileLoadException || e is BadImageFormatException)
                        {
                        }
                    }
                }
                type = FindType(name, baseType);
            }
            if (type == null)
            {
                throw new AssetFormatException("unknown type \"" + name + "\" (or it is not a " + baseType.Name + ")");
            }
            ResolvedTypes[(name, baseType)] = type;
            return type;
        }

        private static Type FindType(string name, Type baseType)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type t in types)
                {
                    if ((t.Name == name || t.FullName == name) && baseType.IsAssignableFrom(t))
                    {
                        return t;
                    }
                }
            }
            return null;
        }
    }
}
