// Stand-in for the Unity player loop: frames, lifecycle messages, coroutines, invokes, scene loading,
// Instantiate and the blank placeholders the editor's scenes would have held.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float time, repeat; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool creatingAsset, building;
        static string pendingScene;
        public static string sceneName { get; private set; }
        public static int frameCount { get; private set; }
        /// <summary>Exceptions thrown by game code during messages, coroutines and invokes.</summary>
        public static int exceptionCount;

        public static void RegisterScene(string name, Action builder) { builders[name] = builder; }

        /// <summary>Forgets every object, scene, invoke and coroutine, as a new player process would.</summary>
        public static void Reset()
        {
            objects.Clear(); invokes.Clear(); coroutines.Clear(); destroyQueue.Clear(); nextFrame.Clear(); builders.Clear();
            pendingScene = sceneName = null; frameCount = 0; exceptionCount = 0; Time.time = 0;
            Input.Clear(); Resources.Clear(); PlayerPrefs.Load(); WWW.pending.Clear();
            Prime31.Chartboost.Reset(); Advertisements.Advertisement.Reset(); Facebook.Unity.FB.Reset(); PhotonNetwork.Reset();
            Assets.SimpleAndroidNotifications.NotificationManager.scheduled.Clear();
            Screen.width = 1080; Screen.height = 1920;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Screen.orientation = ScreenOrientation.Portrait;
        }

        public static void LoadScene(string name) { pendingScene = name; }

        /// <summary>Turns a scene object into a prefab asset, as one saved from the editor.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) FillBlanks(c);
            foreach (Transform child in go.transform.children.ToArray()) MakePrefab(child.gameObject);
            go.isAsset = true;
            objects.Remove(go);
            return go;
        }

        public static Type FindType(string name) { return Resources.ComponentType(name); }

        public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }
        public static void RunNextFrame(Action action) { nextFrame.Add(action); }

        /// <summary>Runs one frame: Start, Update, invokes, coroutines, LateUpdate, end of frame.</summary>
        public static void Frame()
        {
            frameCount++;
            Time.time += Time.deltaTime;
            Action[] actions = nextFrame.ToArray(); nextFrame.Clear();
            foreach (Action a in actions) Guard(a);

            List<MonoBehaviour> live = Behaviours();
            foreach (MonoBehaviour mb in live)
                if (!mb.started && Alive(mb) && mb.isActiveAndEnabled) { mb.started = true; Call(mb, "Start"); }
            foreach (MonoBehaviour mb in live) if (mb.started && Alive(mb) && mb.isActiveAndEnabled) Call(mb, "Update");

            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || inv.time > Time.time + 0.0001f) continue;
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (inv.repeat > 0) inv.time += inv.repeat; else invokes.Remove(inv);
                Call(inv.owner, inv.method);
            }

            WWW.WaitPending();
            foreach (Coroutine co in coroutines.ToArray()) if (co.Ready(false)) Step(co);
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Alive(mb) && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            foreach (Coroutine co in coroutines.ToArray()) if (co.Ready(true)) Step(co);

            foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
            if (pendingScene != null) DoLoadScene();
        }

        static bool Alive(Component c) { return !c.destroyed && !c.gameObject.destroyed; }
        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray()) foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        public static void Quit()
        {
            foreach (MonoBehaviour mb in Behaviours()) if (Alive(mb)) Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        static void DoLoadScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null && !go.keep) DestroyNow(go);
            if (!builders.TryGetValue(name, out Action builder)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
            sceneName = name;
            int first = objects.Count;
            building = true;
            try { builder(); } finally { building = false; }
            List<GameObject> created = objects.Skip(first).ToList();
            foreach (GameObject go in created) foreach (Component c in go.components.ToArray()) FillBlanks(c);
            foreach (GameObject go in created) if (go.transform.parent == null && go.active) Propagate(go, true);
        }

        // ---- lifecycle ----

        internal static void Added(Component c)
        {
            if (!building) FillBlanks(c);
            if (building || c.gameObject.isAsset || !(c is MonoBehaviour mb) || !c.gameObject.activeInHierarchy) return;
            Enable(mb);
        }

        internal static void Propagate(GameObject go, bool now)
        {
            if (building || go.isAsset) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) { if (now) Enable(mb); else Disable(mb); }
            foreach (Transform child in go.transform.children.ToArray()) if (child.gameObject.active) Propagate(child.gameObject, now);
        }

        static void Enable(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.onEnabled && Alive(mb)) { mb.onEnabled = true; Call(mb, "OnEnable"); }
        }

        static void Disable(MonoBehaviour mb)
        {
            StopCoroutines(mb, c => true);
            if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.enabled) Enable(mb);
            else if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
        }

        internal static void Destroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
                go.destroyed = true;
                go.transform._parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnabled && c.gameObject.activeInHierarchy) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                    StopCoroutines(mb, x => true);
                    invokes.RemoveAll(i => i.owner == (object)mb);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        // ---- messages ----

        static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name + args), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args)
                    ?? (args == 1 ? null : t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().All(p => p.IsOptional)));
            methods[(type, name + args)] = m;
            return m;
        }

        /// <summary>Calls a method by name, private ones too, as the engine's messages do.</summary>
        public static object Call(object target, string name, params object[] args)
        {
            if (args != null && args.Length == 1 && args[0] == null) args = new object[0];
            MethodInfo m = FindMethod(target.GetType(), name, args?.Length ?? 0);
            if (m == null) return null;
            return Invoke(target, m, m.GetParameters().Select((p, i) => i < args.Length ? args[i] : p.DefaultValue).ToArray());
        }

        public static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
        }

        public static bool HasMethod(object target, string name, int args) { return FindMethod(target.GetType(), name, args) != null; }

        static void Guard(Action a) { try { a(); } catch (Exception e) { LogException(e); } }
        static void LogException(Exception e)
        {
            exceptionCount++;
            Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in coroutines.ToArray()) if (co.owner == (object)owner && match(co)) { co.done = true; coroutines.Remove(co); }
        }

        static void Step(Coroutine co)
        {
            co.wait = null; co.endOfFrame = false; co.until = 0;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); moved = false; co.stack.Clear(); }
                if (!moved)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.frame = frameCount;
                if (y is WaitForSeconds s) co.until = Time.time + s.seconds;
                else if (y is WaitForEndOfFrame) co.endOfFrame = true;
                else if (y is Coroutine || y is WWW || y is AsyncOperation) co.wait = y;
                return;
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original)
        {
            if (original is Component comp)
            {
                GameObject copy = (GameObject)Clone(comp.gameObject);
                return copy.components[comp.gameObject.components.IndexOf(comp)];
            }
            // Any other Object is returned as it is rather than copied, unlike Unity, whose
            // Instantiate also copies assets such as ScriptableObjects.
            if (!(original is GameObject go)) return original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(go, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map, 0);
            root.name = go.name + "(Clone)";
            // Only the local position carries over, so a clone of a parented object lands at its
            // local offset from the origin, where Unity keeps the original's world position and
            // rotation.
            root.transform.localPosition = go.transform.localPosition;
            if (!building) foreach (Component c in map.Values.OfType<Component>()) FillBlanks(c);
            if (!building && root.active) Propagate(root, true);
            return root;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            bool wasAsset = creatingAsset;
            creatingAsset = false;
            GameObject copy = new GameObject(src.name);
            creatingAsset = wasAsset;
            copy.active = src.active;
            map[src] = copy;
            map[src.transform] = copy.transform;
            copy.transform._parent = parent;
            parent?.children.Add(copy.transform);
            copy.transform.localPosition = src.transform.localPosition;
            copy.transform.localRotation = src.transform.localRotation;
            copy.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children) CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly) yield return f;
        }

        /// <summary>
        /// Copies every non-readonly field, private and unserialized ones included, so a clone
        /// keeps runtime state that Unity's Instantiate, which copies only serialized data, would
        /// reset to defaults.
        /// </summary>
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                if (f.DeclaringType != typeof(Object) && f.DeclaringType != typeof(Component) && f.DeclaringType != typeof(MonoBehaviour))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Array a && depth < 8)
            {
                Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v != null && depth < 8 && IsGameSerializable(v.GetType()))
            {
                object copy = Activator.CreateInstance(v.GetType(), true);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return v;
        }

        // ---- blank placeholders ----

        /// <summary>What the engine's serializer keeps: public instance fields.</summary>
        internal static bool Serialized(FieldInfo f)
        {
            // Only public fields count here, whereas Unity also serializes private fields marked
            // SerializeField.
            return !f.IsStatic && !f.IsInitOnly && f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), true);
        }

        /// <summary>Gives null serialized fields of engine types a blank object, as a saved scene would.</summary>
        internal static void FillBlanks(Component c)
        {
            if (c.GetType().Assembly == typeof(Engine).Assembly) return;
            bool wasAsset = creatingAsset;
            creatingAsset = c.gameObject.isAsset;
            try { FillObject(c, c.gameObject, 0); } finally { creatingAsset = wasAsset; }
        }

        static void FillObject(object target, GameObject host, int depth)
        {
            Assembly stubs = typeof(Engine).Assembly;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == stubs || !Serialized(f)) continue;
                Type ft = f.FieldType;
                object v = f.GetValue(target);
                if (ft == typeof(string)) { if (v == null) f.SetValue(target, ""); }
                else if (ft.IsArray)
                {
                    if (v == null) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (depth < 7) foreach (object e in (Array)v) if (e != null && IsGameSerializable(e.GetType())) FillObject(e, host, depth + 1);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { if (v == null) f.SetValue(target, Activator.CreateInstance(ft)); }
                else if (typeof(Object).IsAssignableFrom(ft))
                {
                    // An unassigned engine-type reference gets a new blank object named after the
                    // field, and a component or GameObject becomes a fresh child of the host,
                    // whereas Unity leaves an unassigned reference null.
                    if (v is null && ft.Assembly == stubs) f.SetValue(target, Blank(ft, f.Name, host));
                }
                else if (IsGameSerializable(ft) && depth < 7)
                {
                    if (v == null) { v = Activator.CreateInstance(ft, true); f.SetValue(target, v); }
                    FillObject(v, host, depth + 1);
                }
            }
        }

        static bool IsGameSerializable(Type t) { return t.IsClass && t.IsSerializable && t.Assembly != typeof(Engine).Assembly && t.Assembly != typeof(object).Assembly; }

        static Object Blank(Type type, string name, GameObject host)
        {
            if (!typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
            {
                Object asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            GameObject child = new GameObject(name);
            child.transform._parent = host.transform;
            host.transform.children.Add(child.transform);
            if (type == typeof(GameObject)) return child;
            if (typeof(Transform).IsAssignableFrom(type)) return child.transform;
            return child.AddComponent(type);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal object wait;
        internal float until;
        internal int frame;

        internal bool Ready(bool endPhase)
        {
            if (done) return false;
            if (endOfFrame) return endPhase;
            if (endPhase || frame >= Engine.frameCount) return false;
            if (until > 0) return Time.time + 0.0001f >= until;
            if (wait is Coroutine c) return c.done;
            if (wait is WWW w) return w.isDone;
            if (wait is AsyncOperation a) return a.isDone;
            return true;
        }
    }

    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Starts out done, unlike Unity's, so yielding a fresh one resumes the coroutine on the next
    /// frame.
    /// </summary>
    public class AsyncOperation : YieldInstruction { public bool isDone { get; internal set; } = true; }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame, as the engine does.</summary>
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
    }
}
