// Stand-in for UnityEngine (the engine is not rebuilt): Resources, giving placeholder prefabs from Resources/prefabs.txt and blank assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        const int MaxPlaceholderDepth = 4;

        static string s_strRootPath;
        static Dictionary<string, List<string>> s_dictLines;
        static readonly Dictionary<string, GameObject> s_dictPrefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(string, Type), Object> s_dictAssets = new Dictionary<(string, Type), Object>();
        static readonly Stack<Type> s_stackFilling = new Stack<Type>();
        static Dictionary<string, Type> s_dictTypes;

        /// <summary>The folder holding prefabs.txt; the host may set it (default: the first folder named Resources holding prefabs.txt, searching upward from the program's folder).</summary>
        public static string rootPath
        {
            get
            {
                if (s_strRootPath == null)
                {
                    for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    {
                        string candidate = Path.Combine(d.FullName, "Resources");
                        if (File.Exists(Path.Combine(candidate, "prefabs.txt")))
                        {
                            s_strRootPath = candidate;
                            break;
                        }
                    }
                }
                return s_strRootPath;
            }
            set
            {
                s_strRootPath = value;
                ClearCache();
            }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        // A listed path gives its placeholder prefab (or a component of it); a text file Resources/PATH.* gives
        // a TextAsset; otherwise a blank asset of a requested asset or component type, and null for GameObject or no type.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            Type type = systemTypeInstance ?? typeof(Object);
            path = path.Replace('\\', '/');
            // A line naming only an asset type (`PATH Texture2D`) is art the code loads untyped: its blank asset of that type.
            Type art = ArtLine(path);
            if (art != null && type.IsAssignableFrom(art))
                type = art;
            GameObject prefab = art == null ? Prefab(path) : null;
            if (prefab != null)
            {
                if (type.IsInstanceOfType(prefab))
                    return prefab;
                if (typeof(Component).IsAssignableFrom(type))
                    return prefab.GetComponent(type);
            }
            Object asset;
            if (s_dictAssets.TryGetValue((path, type), out asset))
                return asset;
            string file = type.IsAssignableFrom(typeof(TextAsset)) ? TextFile(path) : null;
            if (file != null)
            {
                asset = new TextAsset(File.ReadAllText(file));
                asset.name = Path.GetFileNameWithoutExtension(file);
                s_dictAssets[(path, type)] = asset;
                return asset;
            }
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                Debug.LogWarning("Resources.Load: no line for \"" + path + "\" in prefabs.txt");
                return null;
            }
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (!CanAddToPlaceholder(type))
                    return null;
                GameObject holder = GameObject.CreateDetached(name);
                holder.m_bPrefab = true;
                holder.m_bPlaceholder = true;
                asset = holder.AddComponent(type);
            }
            else
            {
                asset = Blank(type);
                if (asset == null)
                    return null;
                asset.name = name;
            }
            s_dictAssets[(path, type)] = asset;
            return asset;
        }

        // A text file kept under Resources/ for this path (any extension).
        static string TextFile(string path)
        {
            if (rootPath == null)
                return null;
            string dir = Path.GetDirectoryName(Path.Combine(rootPath, path));
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir))
                return null;
            foreach (string f in Directory.GetFiles(dir, name + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(f) == name)
                    return f;
            }
            return null;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest();
            EngineLoop.Post(() =>
            {
                request.asset = Load(path, typeof(T));
                request.SetDone();
            });
            return request;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.SetDone();
            return op;
        }

        internal static void ClearCache()
        {
            foreach (GameObject go in s_dictPrefabs.Values)
                Object.DestroyNow(go);
            foreach (Object o in s_dictAssets.Values)
                Object.DestroyNow(o is Component c ? c.gameObject : o);
            s_dictPrefabs.Clear();
            s_dictAssets.Clear();
            s_dictLines = null;
        }

        // ---- prefabs.txt ----

        static void ReadLines()
        {
            s_dictLines = new Dictionary<string, List<string>>();
            string file = rootPath == null ? null : Path.Combine(rootPath, "prefabs.txt");
            if (file == null || !File.Exists(file))
            {
                Debug.LogWarning("Resources: prefabs.txt not found (Resources.rootPath = " + rootPath + ")");
                return;
            }
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                // A token in double quotes may hold spaces (a child named "Portal 1").
                string[] parts = Regex.Matches(line, "\"([^\"]*)\"|\\S+").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
                List<string> tokens;
                if (!s_dictLines.TryGetValue(parts[0], out tokens))
                    s_dictLines[parts[0]] = tokens = new List<string>();
                for (int i = 1; i < parts.Length; i++)
                    tokens.Add(parts[i]);
            }
        }

        static Type ArtLine(string path)
        {
            if (s_dictLines == null)
                ReadLines();
            List<string> tokens;
            if (!s_dictLines.TryGetValue(path, out tokens) || tokens.Count != 1)
                return null;
            Type t = FindType(tokens[0]);
            return t != null && typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && !typeof(GameObject).IsAssignableFrom(t) ? t : null;
        }

        static GameObject Prefab(string path)
        {
            if (s_dictLines == null)
                ReadLines();
            List<string> tokens;
            if (!s_dictLines.TryGetValue(path, out tokens))
                return null;
            GameObject go;
            if (s_dictPrefabs.TryGetValue(path, out go) && go != null)
                return go;
            go = GameObject.CreateDetached(path.Substring(path.LastIndexOf('/') + 1));
            go.m_bPrefab = true;
            go.m_bPlaceholder = true;
            s_dictPrefabs[path] = go;
            Type message = FindType("UIButtonMessage");
            Type collider = FindType("BoxCollider");
            foreach (string token in tokens)
            {
                int eq = token.IndexOf('=');
                if (eq < 0)
                    continue;
                GameObject button = go.transform.Find(token.Substring(0, eq)).gameObject;
                string method = token.Substring(eq + 1);
                // `child=target/Method` sends to the root's child at that path (a button of a sub-panel's component).
                int slash = method.LastIndexOf('/');
                GameObject to = slash < 0 ? go : go.transform.Find(method.Substring(0, slash)).gameObject;
                method = method.Substring(slash + 1);
                // `child=Method@OnPress` (or @OnRelease): sent on that trigger of the button's message in place of the click.
                string trigger = method.IndexOf('@') < 0 ? null : method.Substring(method.IndexOf('@') + 1);
                method = trigger == null ? method : method.Substring(0, method.IndexOf('@'));
                if (collider != null && button.FindComponent(collider) == null)
                    button.AddComponent(collider);
                if (message != null)
                {
                    button.AddComponent(message, c =>
                    {
                        message.GetField("target")?.SetValue(c, to);
                        message.GetField("functionName")?.SetValue(c, method);
                        if (trigger != null)
                            message.GetField("trigger")?.SetValue(c, Enum.Parse(message.GetField("trigger").FieldType, trigger));
                    });
                }
            }
            foreach (string token in tokens)
            {
                // `!child`: the child starts inactive, as a prefab's hidden panel does.
                if (token.StartsWith("!"))
                    go.transform.Find(token.Substring(1)).gameObject.SetActive(false);
            }
            foreach (string token in tokens)
            {
                if (token.IndexOf('=') >= 0 || token.IndexOf('[') >= 0 || token.IndexOf(':') >= 0 || token.StartsWith("!") || token.StartsWith("-"))
                    continue;
                // `child+Component`: the component sits on that child (a label's own script).
                int plus = token.IndexOf('+');
                GameObject holder = plus < 0 ? go : go.transform.Find(token.Substring(0, plus)).gameObject;
                // `child+-Component`: the prefab's child has no such component (a script the code only looks for).
                bool absent = token.Substring(plus + 1).StartsWith("-");
                Type t = FindType(token.Substring(plus + 1).TrimStart('-'));
                if (t == null || !typeof(Component).IsAssignableFrom(t))
                    Debug.LogWarning("prefabs.txt: unknown component " + token + " on " + path);
                else if (absent)
                    (holder.m_listAbsent ?? (holder.m_listAbsent = new List<Type>())).Add(t);
                else if (holder.FindComponent(t) == null)
                    holder.AddComponent(t);
            }
            foreach (string token in tokens)
            {
                int open = token.IndexOf('[');
                int close = token.IndexOf(']');
                if (open > 0 && token.IndexOf('=') < 0)
                    FillArrayField(go, token.Substring(0, open), int.Parse(token.Substring(open + 1, close - open - 1)), token.Substring(close + 1).TrimStart('/'));
                int colon = token.IndexOf(':');
                if (colon > 0 && token.IndexOf('=') < 0 && open < 0)
                    LinkField(go, token.Substring(0, colon), token.Substring(colon + 1));
                // `-field`: the root's field stays null, as a prefab leaves it empty for the code to set.
                if (token.StartsWith("-"))
                    ClearField(go, token.Substring(1));
            }
            return go;
        }

        // `field[N]` on a prefab line: the root's (or `child/field[N]`: that child's) array or list field gets N placeholder children (field0, field1, ...; an object of that name that another token made below it, the nearest first, is reused);
        // `field[N]/inner`: the elements are each such child's own child `inner` (a sprite inside its own button);
        // `field[N]:other/inner`: the elements are the child `inner` of the same-numbered children of another array field (other0, other1, ...; a row's own mark).
        // `field[N]:path/#`: the elements are the objects at that path, # the number (`m_starSizerItem[6]:m_starSizer/#`: m_starSizer/0 ... m_starSizer/5).
        // `field[N]:a,b,...`: the elements are the objects at those paths, in that order (`m_page[4]:m_fullServiceBonusPage,m_bonusPage,m_taskPage,m_shopPage`).
        static void FillArrayField(GameObject go, string name, int count, string inner)
        {
            go = FieldOwner(go, ref name);
            string[] listed = inner.StartsWith(":") && inner.Contains(",") ? inner.Substring(1).Split(',') : null;
            string rows = inner.StartsWith(":") ? inner.Substring(1).Split('/')[0] : name;
            inner = inner.StartsWith(":") ? inner.Substring(rows.Length + 1).TrimStart('/') : inner;
            string numbered = inner.Contains("#") ? rows + "/" + inner : null;
            inner = numbered != null || listed != null ? "" : inner;
            foreach (Component c in go.GetComponents<Component>())
            {
                FieldInfo f = c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null)
                    continue;
                Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
                Array values = Array.CreateInstance(element, count);
                for (int i = 0; i < count; i++)
                {
                    // An object of that name that another token of the line made (`field0=Method`, `a/field1+UILabel`) is that element.
                    Transform child = listed != null ? go.transform.Find(listed[i]) : numbered != null ? go.transform.Find(numbered.Replace("#", i.ToString())) : FindMade(go.transform, rows + i) ?? MakePlaceholderChild(go.transform, rows + i, true);
                    if (inner.Length > 0)
                        child = child.Find(inner);
                    values.SetValue(element == typeof(GameObject) ? child.gameObject : child.gameObject.GetComponent(element), i);
                }
                f.SetValue(c, f.FieldType.IsArray ? values : Activator.CreateInstance(f.FieldType, values));
            }
        }

        // The nearest object of this name below t that a token already made, or null.
        static Transform FindMade(Transform t, string name)
        {
            Queue<Transform> queue = new Queue<Transform>();
            queue.Enqueue(t);
            while (queue.Count > 0)
            {
                Transform next = queue.Dequeue();
                Transform found = next.FindDirect(name);
                if (found != null)
                    return found;
                for (int i = 0; i < next.childCount; i++)
                    queue.Enqueue(next.GetChild(i));
            }
            return null;
        }

        // `child/field`: the child at that path holds the field (the root for a plain field name).
        static GameObject FieldOwner(GameObject go, ref string name)
        {
            int slash = name.LastIndexOf('/');
            if (slash <= 0)
                return go;
            GameObject owner = go.transform.Find(name.Substring(0, slash)).gameObject;
            name = name.Substring(slash + 1);
            return owner;
        }

        // `field:path` on a prefab line: the root's field takes the object at path (e.g. an input's own label) in place of its blank child
        // (`child/field:path`: that child's field or property, e.g. a tween's eventReceiver; an empty path is the root);
        // a plain (bool, number, string, enum) field takes the value itself, as a prefab's inspector value;
        // an asset field (a texture, an atlas) takes the blank asset of that path, named as the prefab's art is.
        static void LinkField(GameObject go, string name, string path)
        {
            GameObject root = go;
            go = FieldOwner(go, ref name);
            foreach (Component c in go.GetComponents<Component>())
            {
                FieldInfo f = c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                PropertyInfo p = f == null ? c.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public) : null;
                Type type = f != null ? f.FieldType : p?.PropertyType;
                if (type == null)
                    continue;
                object value;
                if (type.IsPrimitive || type == typeof(string) || type.IsEnum)
                {
                    value = type.IsEnum ? Enum.Parse(type, path) : Convert.ChangeType(path, type, System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (type == typeof(Vector3) || type == typeof(List<Vector3>))
                {
                    // A position or scale as the prefab holds it: `x,y,z` (a child's `localPosition:400,0,0`); a list of them joined by `;`.
                    List<Vector3> list = path.Split(';').Select(v => v.Split(',').Select(n => float.Parse(n, System.Globalization.CultureInfo.InvariantCulture)).ToArray()).Select(n => new Vector3(n[0], n[1], n[2])).ToList();
                    value = type == typeof(Vector3) ? list[0] : list;
                }
                else if (type == typeof(AnimationCurve))
                {
                    // A curve as the prefab holds it: its keys `time,value` joined by `;` (a card loop's `m_cardScaleCurve:0,0;1,1`).
                    value = new AnimationCurve(path.Split(';').Select(k => k.Split(',')).Select(k => new Keyframe(float.Parse(k[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(k[1], System.Globalization.CultureInfo.InvariantCulture))).ToArray());
                }
                else if (typeof(Object).IsAssignableFrom(type) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
                {
                    value = Load(path, type);
                }
                else
                {
                    GameObject target = root.transform.Find(path).gameObject;
                    value = type == typeof(GameObject) ? target : target.GetComponent(type);
                    Transform blank = go.transform.FindDirect(name);
                    if (blank != null && blank.gameObject != target)
                        Object.DestroyNow(blank.gameObject);
                }
                if (f != null)
                    f.SetValue(c, value);
                else
                    p.SetValue(c, value);
            }
        }

        static void ClearField(GameObject go, string name)
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                FieldInfo f = c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null)
                    continue;
                f.SetValue(c, null);
                Transform blank = go.transform.FindDirect(name);
                if (blank != null)
                    Object.DestroyNow(blank.gameObject);
            }
        }

        static Type FindType(string name)
        {
            if (s_dictTypes == null)
            {
                s_dictTypes = new Dictionary<string, Type>();
                foreach (Type t in typeof(Resources).Assembly.GetTypes())
                {
                    if (t.FullName != null)
                        s_dictTypes[t.FullName] = t;
                }
                foreach (Type t in typeof(Resources).Assembly.GetTypes())
                {
                    if (!s_dictTypes.ContainsKey(t.Name) && typeof(Component).IsAssignableFrom(t))
                        s_dictTypes[t.Name] = t;
                }
            }
            Type found;
            s_dictTypes.TryGetValue(name, out found);
            return found;
        }

        // A blank instance of an asset type (a concrete subclass for an abstract one).
        static Object Blank(Type type)
        {
            if (type.IsAbstract)
            {
                Type best = null;
                foreach (Type t in typeof(Resources).Assembly.GetTypes())
                {
                    if (!t.IsAbstract && type.IsAssignableFrom(t) && t.Name.StartsWith(type.Name) && (best == null || t.Name.Length < best.Name.Length))
                        best = t;
                }
                if (best == null)
                    return null;
                type = best;
            }
            ConstructorInfo ctor = null;
            foreach (ConstructorInfo c in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (ctor == null || c.GetParameters().Length < ctor.GetParameters().Length)
                    ctor = c;
            }
            if (ctor == null)
                return null;
            ParameterInfo[] ps = ctor.GetParameters();
            var args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
            try
            {
                return (Object)ctor.Invoke(args);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Resources: cannot make a blank " + type.Name + ": " + e.Message);
                return null;
            }
        }

        // ---- placeholders ----

        internal static bool CanAddToPlaceholder(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters
                && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour) && type != typeof(Transform);
        }

        internal static Transform MakePlaceholderChild(Transform parent, string name, bool forField)
        {
            GameObject go = GameObject.CreateDetached(name);
            go.m_bPlaceholder = true;
            go.m_nPlaceholderDepth = parent.gameObject.m_nPlaceholderDepth + (forField ? 1 : 0);
            go.layer = parent.gameObject.layer;
            go.transform.AttachTo(parent, false);
            return go.transform;
        }

        // Fills a new placeholder component's null GameObject/Component fields (public or [SerializeField])
        // with blank placeholder children named after the fields.
        internal static void FillPlaceholderFields(Component c)
        {
            GameObject go = c.gameObject;
            if (go.m_nPlaceholderDepth >= MaxPlaceholderDepth || c is Transform)
                return;
            s_stackFilling.Push(c.GetType());
            try
            {
                foreach (FieldInfo f in Object.UserFields(c.GetType()))
                {
                    Type ft = f.FieldType;
                    if ((ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))) && !f.IsInitOnly && f.GetValue(c) == null
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), true))
                    {
                        // A prefab's serialized array or list is empty, never null.
                        f.SetValue(c, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
                        continue;
                    }
                    if (ft == typeof(AnimationCurve) && !f.IsInitOnly && f.GetValue(c) == null && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                    {
                        // A prefab's serialized curve is never null (an empty curve evaluates to 0).
                        f.SetValue(c, new AnimationCurve());
                        continue;
                    }
                    bool component = typeof(Component).IsAssignableFrom(ft);
                    if (f.IsInitOnly || (!component && ft != typeof(GameObject)) || (component && ft != typeof(Transform) && !CanAddToPlaceholder(ft)))
                        continue;
                    if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) || f.IsDefined(typeof(NonSerializedAttribute), true))
                        continue;
                    if (f.GetValue(c) != null || Filling(ft))
                        continue;
                    Transform child = go.transform.FindDirect(f.Name) ?? MakePlaceholderChild(go.transform, f.Name, true);
                    object value = ft == typeof(GameObject) ? child.gameObject : child.gameObject.GetComponent(ft);
                    f.SetValue(c, value);
                }
            }
            finally
            {
                s_stackFilling.Pop();
            }
        }

        // True when a component of this type is already being filled further up (no endless chains).
        static bool Filling(Type ft)
        {
            foreach (Type t in s_stackFilling)
            {
                if (ft.IsAssignableFrom(t))
                    return true;
            }
            return false;
        }
    }
}
