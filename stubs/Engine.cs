// Stand-in for the Unity engine's core: objects, the hierarchy, components and their life cycle,
// coroutines, Invoke, the clock, scenes and Resources. The host (example/) drives it frame by frame.
// Written from the calls that src/ and the start make; it is not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World, Self }

    public class Object
    {
        internal bool destroyed;
        string objectName;
        public virtual string name { get { return objectName; } set { objectName = value; } }
        internal Object Copy() { Object o = (Object)MemberwiseClone(); o.destroyed = false; return o; }

        /// <summary>A destroyed object equals null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object u && this == u;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object o) { if (o) Engine.destroyQueue.Add(o); }
        public static void DontDestroyOnLoad(Object o) => ((o as Component)?.gameObject ?? (GameObject)o).transform.root.gameObject.keep = true;
        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original);
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.SceneComponents().OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, asset;
        bool active = true;
        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            asset = Engine.buildingAsset;
            transform = new RectTransform();
            transform.Attach(this);
            components.Add(transform);
            if (!asset) Engine.roots.Add(this);
        }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            active = value;
            // Only Awake runs when an object becomes active. This stub never calls OnEnable or
            // OnDisable, which Unity calls on every enable and disable.
            if (value && activeInHierarchy) Engine.AwakeTree(this);
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            if (activeInHierarchy) Engine.Awake(c);
            return c;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Engine.Tree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        public T[] GetComponentsInParent<T>()
        {
            var list = new List<T>();
            // Components on inactive parents are included here, while Unity's
            // GetComponentsInParent skips components on inactive objects unless includeInactive is
            // passed.
            for (Transform t = transform; t != null; t = t.parent) list.AddRange(t.gameObject.components.OfType<T>());
            return list.ToArray();
        }
        /// <summary>
        /// options is ignored. With RequireReceiver, Unity logs an error when no component has the
        /// method; here nothing is reported.
        /// </summary>
        public void SendMessage(string method, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.OfType<MonoBehaviour>().ToList()) Engine.Call(c, method, value, true);
        }
        public void BroadcastMessage(string method, object value, SendMessageOptions options)
        {
            foreach (var g in Engine.Tree(this).ToList()) g.SendMessage(method, value, options);
        }
        /// <summary>An active object by name, or by the end of its path ("Parent/Child").</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (var g in Engine.roots.ToList().SelectMany(Engine.Tree))
            {
                Transform t = g.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.name == parts[i]) { t = t.parent; i--; }
                if (i < 0 && g.activeInHierarchy) return g;
            }
            return null;
        }
    }

    public class Component : Object
    {
        GameObject owner;
        internal bool awoken, started;
        internal void Attach(GameObject go) => owner = go;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T[] GetComponentsInParent<T>() => owner.GetComponentsInParent<T>();
        public void SendMessage(string method, object value, SendMessageOptions options) => owner.SendMessage(method, value, options);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.coroutines.RemoveAll(c => c.owner == this);
        public void Invoke(string method, float time) => Engine.invokes.Add(new Engine.Invocation { owner = this, method = method, at = Time.time + time });
        public void InvokeRepeating(string method, float time, float rate) =>
            Engine.invokes.Add(new Engine.Invocation { owner = this, method = method, at = Time.time + time, repeat = rate });
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>Setting the parent keeps the local position, rotation and scale.</summary>
        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        /// <summary>
        /// The local values stay and the world ones change. Unity does the opposite: setting
        /// parent, or calling SetParent(p), keeps the world position, rotation and scale.
        /// </summary>
        public void SetParent(Transform p)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.asset) Engine.roots.Add(gameObject);
            if (p != null && gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
        }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t;
        }
        public Transform FindChild(string path) => Find(path);
        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition); }
            set
            {
                if (parentTransform == null) { localPosition = value; return; }
                Vector3 s = parentTransform.lossyScale, p = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
            }
        }
        public Vector3 forward => rotation * Vector3.forward;
        public void Rotate(Vector3 eulers, Space space)
        {
            if (space == Space.World) rotation = Quaternion.Euler(eulers) * rotation;
            else localRotation = localRotation * Quaternion.Euler(eulers);
        }
        public void Translate(float x, float y, float z, Space space) =>
            position = position + (space == Space.Self ? rotation * new Vector3(x, y, z) : new Vector3(x, y, z));
    }

    /// <summary>Every transform is a RectTransform, so UI code can size any object.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public class AsyncOperation : YieldInstruction { public bool isDone { get; internal set; } }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal bool done;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Engine.resources.TryGetValue(path, out var o) ? o as T : null;
        /// <summary>
        /// The unload is finished at once here; in Unity it runs over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }

    /// <summary>The engine's frame loop, as the host drives it.</summary>
    public static class Engine
    {
        public class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }
        /// <summary>Seconds of game time per frame: the clock moves by this fixed step, so a run repeats exactly.</summary>
        public const float Step = 0.05f;
        public static int frameCount { get; private set; }
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static bool buildingAsset;
        static string pendingScene;
        static AsyncOperation pendingLoad;
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>Builds an asset, such as a prefab: its objects stay out of the scene until instantiated.</summary>
        public static T BuildAsset<T>(Func<T> build)
        {
            buildingAsset = true;
            try { return build(); }
            finally { buildingAsset = false; }
        }

        public static IEnumerable<GameObject> Roots => roots.ToList();
        internal static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));
        internal static List<Component> SceneComponents() =>
            roots.ToList().SelectMany(Tree).Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList()).ToList();

        /// <summary>Destroys every object, kept ones too, and clears the clock's queues: a fresh engine.</summary>
        public static void Reset()
        {
            foreach (var r in roots.ToList()) DestroyNow(r);
            destroyQueue.Clear(); coroutines.Clear(); invokes.Clear(); scenes.Clear(); resources.Clear();
            pendingScene = null;
            frameCount = 0;
            Application.quitting = false;
            Time.time = 0;
            Input.touches = new Touch[0];
            GUI.clicked = null;
            EventSystems.EventSystem.current.currentSelectedGameObject = null;
        }

        internal static void LoadScene(string name, AsyncOperation op) { pendingScene = name; pendingLoad = op; }

        /// <summary>Builds a scene at once, as the first scene is built when the program starts.</summary>
        public static void BuildScene(string name)
        {
            foreach (var r in roots.ToList()) if (!r.keep) DestroyNow(r);
            if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
            build();
        }

        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / Step); i < n && !Application.quitting; i++) Frame();
        }

        public static void Frame()
        {
            frameCount++;
            Time.deltaTime = Step;
            Time.time = frameCount * Step;
            var all = SceneComponents().OfType<MonoBehaviour>().ToList();
            foreach (var b in all)
                if (!b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) { b.started = true; Call(b, "Start"); }
            foreach (var b in all)
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "Update");
            StepCoroutines(false);
            foreach (var inv in invokes.ToList())
            {
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (inv.at > Time.time + 1e-4f) continue;
                if (inv.repeat > 0) inv.at += inv.repeat; else invokes.Remove(inv);
                Call(inv.owner, inv.method);
            }
            GUI.BeginFrame();
            foreach (var b in SceneComponents().OfType<MonoBehaviour>())
                if (b.enabled && b.started) Call(b, "OnGUI");
            StepCoroutines(true);
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                BuildScene(name);
                pendingLoad.isDone = true;
            }
        }

        internal static void Awake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            if (c is MonoBehaviour) Call(c, "Awake");
        }
        internal static void AwakeTree(GameObject g)
        {
            foreach (var o in Tree(g).Where(o => o.activeInHierarchy).ToList())
                foreach (var c in o.components.ToList()) Awake(c);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var child in g.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in g.components.ToList()) if (!(c is Transform)) DestroyNow(c);
                g.transform.SetParent(null);
                roots.Remove(g);
                g.transform.destroyed = g.destroyed = true;
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        internal static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = (original as Component)?.gameObject ?? (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (var c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(c);
                        if (v is Object u && map.TryGetValue(u, out var mapped)) f.SetValue(c, mapped);
                        else if (v is Events.UnityEventBase) f.SetValue(c, Activator.CreateInstance(v.GetType()));
                    }
            copy.name = source.name + "(Clone)";
            if (copy.activeInHierarchy) AwakeTree(copy);
            return original is Component ? (T)map[original] : (T)(Object)copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            copy.SetActive(source.activeSelf);
            var from = (RectTransform)source.transform; var to = (RectTransform)copy.transform;
            to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta; to.pivot = from.pivot;
            map[source] = copy; map[from] = to;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone copies every field shallowly, so lists and other reference
                // fields stay shared with the original, and non-serialized fields carry over.
                // Unity's Instantiate copies only serialized fields, and it duplicates serialized
                // lists and classes rather than sharing them.
                var c2 = (Component)c.Copy();
                c2.awoken = c2.started = false;
                c2.Attach(copy);
                copy.components.Add(c2);
                map[c] = c2;
            }
            foreach (var child in source.transform.children) CopyTree(child.gameObject, map).transform.SetParent(to);
            return copy;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
                if (co.frame == frameCount || (co.wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (co.wait is AsyncOperation op && !op.isDone || co.wait is Coroutine inner && !inner.done) continue;
                Advance(co);
            }
        }

        static void Advance(Coroutine co)
        {
            co.frame = frameCount;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; co.stack.Clear(); break; }
                if (!more) { co.stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = top.Current;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        /// <summary>Calls a method by name, whatever its access, as the engine calls its messages.</summary>
        internal static void Call(object target, string method, object arg = null, bool withArg = false)
        {
            var key = (target.GetType(), method);
            if (!methods.TryGetValue(key, out var found))
            {
                var list = new List<MethodInfo>();
                for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == method && m.GetParameters().Length <= 1));
                methods[key] = found = list.ToArray();
            }
            MethodInfo mi = found.FirstOrDefault(m => withArg && m.GetParameters().Length == 1 && (arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
                ?? found.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (mi == null) return;
            try { mi.Invoke(target, mi.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }
}
