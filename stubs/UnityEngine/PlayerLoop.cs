// Stand-in for the Unity engine (UnityEngine): the player loop and the host's entry — runs frames (Start, Update,
// coroutines, Invoke, physics, LateUpdate, end of frame, Destroy, scene loads), the lifecycle messages,
// Instantiate's deep copy, and Reset between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Runs simulated frames for a host. Each RunFrame advances time, then runs pending Start
    /// calls, Update, coroutines, Invoke timers, a physics step, LateUpdate, end-of-frame
    /// coroutines, queued destroys and scene loads, in that order. Lifecycle messages are found by
    /// reflection and cached per type and name. Refresh keeps a behaviour's Awake, OnEnable and
    /// OnDisable state in line with its object. Reset clears every shared list, resets the Time,
    /// Screen, PlayerPrefs and Application stubs, and raises Resetting so tests start from an empty
    /// world.
    /// </summary>
    public static class PlayerLoop
    {
        public static string ResourcesPath, DataPath, PersistentDataPath, StreamingAssetsPath;
        public static event Action Resetting;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly List<SceneLoad> sceneLoads = new List<SceneLoad>();
        static readonly Dictionary<(Type, string), MethodInfo> lifecycle = new Dictionary<(Type, string), MethodInfo>();
        internal static string sceneName = "";

        sealed class InvokeEntry { public MonoBehaviour owner; public string method; public float due; public int frame; }

        sealed class SceneLoad : AsyncOperation
        {
            public string name;
            public bool sync;
            public int seenFrame = -1;
            /// <summary>
            /// Progress reads 0.9 from the start until the load completes, whereas Unity's progress
            /// rises from 0 and holds at 0.9 only while activation is held back.
            /// </summary>
            public override float progress => done ? 1f : 0.9f;
        }

        // ---- the host's entry ----

        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Runs(mb) && !mb.started)
                {
                    mb.started = true;
                    MethodInfo start = Lifecycle(mb.GetType(), "Start");
                    if (start != null && Invoke(mb, start, null) is IEnumerator routine)
                        StartCoroutine(mb, routine);
                }
            CallAll("Update");
            StepCoroutines(false);
            RunInvokes();
            Physics.Step();
            CallAll("LateUpdate");
            StepCoroutines(true);
            RunDestroyQueue();
            RunSceneLoads();
        }

        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            sceneLoads.Clear();
            sceneName = "";
            Time.Reset();
            Screen.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
            Resetting?.Invoke();
        }

        internal static string MapPath(string path)
        {
            if (path == null || DataPath == null)
                return path;
            foreach (string prefix in new[] { DataPath + "!/assets/", DataPath + "!assets/" })
                if (path.StartsWith(prefix, StringComparison.Ordinal))
                    return StreamingAssetsPath + "/" + path.Substring(prefix.Length);
            return path;
        }

        // ---- objects ----

        internal static IEnumerable<GameObject> LiveRoots() =>
            objects.Where(g => !g.destroyed && g.transform.parentTransform == null).ToList();

        internal static IEnumerable<GameObject> LiveObjects() => LiveRoots().SelectMany(r => r.Tree(true));

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabledState;

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Runs(mb) && mb.started && Lifecycle(mb.GetType(), message) is MethodInfo m)
                    Invoke(mb, m, null);
        }

        // brings a behaviour's state in line with its object: Awake once active in the scene, OnEnable/OnDisable
        internal static void Refresh(MonoBehaviour mb)
        {
            GameObject go = mb.attachedTo;
            if (mb.destroyed || go == null || go.destroyed)
                return;
            bool active = go.activeInHierarchy && go.InScene;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.destroyed || go.destroyed)
                    return;
                active = go.activeInHierarchy && go.InScene;
            }
            bool want = active && mb.enabledFlag && mb.awoken;
            if (want != mb.enabledState)
            {
                mb.enabledState = want;
                Call(mb, want ? "OnEnable" : "OnDisable");
            }
            if (!active)
                StopCoroutines(mb, c => true);
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (GameObject g in go.Tree(true).ToList())
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb)
                        Refresh(mb);
        }

        static void Call(MonoBehaviour mb, string message)
        {
            if (Lifecycle(mb.GetType(), message) is MethodInfo m)
                Invoke(mb, m, null);
        }

        static MethodInfo Lifecycle(Type type, string name)
        {
            lock (lifecycle)
            {
                if (!lifecycle.TryGetValue((type, name), out MethodInfo m))
                    lifecycle[(type, name)] = m = FindMessage(type, name, null, true);
                return m;
            }
        }

        // an instance method by name, public or not, declared on the type or a base; with 0 or 1 parameters
        internal static MethodInfo FindMessage(Type type, string name, object value, bool noArgs = false)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            MethodInfo zero = null, one = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0)
                        zero ??= m;
                    else if (ps.Length == 1 && !noArgs && (value == null ? !ps[0].ParameterType.IsByRef : ps[0].ParameterType.IsInstanceOfType(value)))
                        one ??= m;
                }
            return value == null ? zero ?? one : one ?? zero;
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (owner.destroyed || owner.attachedTo == null || !owner.attachedTo.activeInHierarchy || !owner.attachedTo.InScene)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        // runs the routine until it waits on something or ends
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done)
                    return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        // a routine waiting on this one goes on at once
                        foreach (Coroutine waiting in coroutines.ToArray())
                            if (waiting.waitFor == co && !waiting.done && !Stopped(waiting))
                                Advance(waiting);
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitFor = y;
                co.waitFrame = Time.frameCount;
                if (y is WaitForSeconds w)
                    co.waitUntil = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitFor;
            if (w is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame)
                return false;
            if (w is Coroutine other)
                return other.done;
            if (Time.frameCount <= co.waitFrame)
                return false;
            return w switch
            {
                WaitForSeconds _ => Time.time >= co.waitUntil,
                AsyncOperation op => op.isDone,
                CustomYieldInstruction c => !c.keepWaiting,
                _ => true,
            };
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                    continue;
                if (Stopped(co))
                    Finish(co);
                else if (Ready(co, endOfFrame))
                    Advance(co);
            }
        }

        static bool Stopped(Coroutine co)
        {
            GameObject go = co.owner.attachedTo;
            return co.owner.destroyed || go == null || go.destroyed || !go.activeInHierarchy;
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (co.owner == (object)owner && which(co))
                    Finish(co);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time) =>
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, frame = Time.frameCount });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e))
                    continue;
                if (e.owner.destroyed)
                {
                    invokes.Remove(e);
                    continue;
                }
                if (Time.frameCount <= e.frame || Time.time < e.due)
                    continue;
                invokes.Remove(e);
                MethodInfo m = FindMessage(e.owner.GetType(), e.method, null, true);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else
                    Invoke(e.owner, m, null);
            }
        }

        // ---- Destroy ----

        internal static void DestroyLater(Object obj, float t)
        {
            if (!Object.Alive(obj))
                return;
            if (obj is GameObject go && !go.InScene)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            destroyQueue.Add((obj, Time.time + t));
        }

        static void RunDestroyQueue()
        {
            var due = destroyQueue.Where(e => Time.time >= e.due).ToList();
            destroyQueue.RemoveAll(e => Time.time >= e.due);
            foreach (var entry in due)
                DestroyNow(entry.obj, false);
        }

        internal static void DestroyNow(Object obj, bool allowAssets)
        {
            if (!Object.Alive(obj))
                return;
            switch (obj)
            {
                case GameObject go:
                    if (!go.InScene && !allowAssets)
                    {
                        Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                        return;
                    }
                    List<GameObject> tree = go.Tree(true).ToList();
                    List<MonoBehaviour> mbs = tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
                    foreach (MonoBehaviour mb in mbs)
                        if (mb.enabledState && !mb.destroyed)
                        {
                            mb.enabledState = false;
                            Call(mb, "OnDisable");
                        }
                    foreach (MonoBehaviour mb in mbs)
                        if (mb.awoken && !mb.destroyed)
                            Call(mb, "OnDestroy");
                    go.transform.parentTransform?.children.Remove(go.transform);
                    go.transform.parentTransform = null;
                    foreach (GameObject g in tree)
                    {
                        g.destroyed = true;
                        foreach (Component c in g.components)
                            Gone(c);
                    }
                    objects.RemoveAll(g => g.destroyed);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour b)
                    {
                        if (b.enabledState)
                        {
                            b.enabledState = false;
                            Call(b, "OnDisable");
                        }
                        if (b.awoken)
                            Call(b, "OnDestroy");
                    }
                    c.attachedTo?.components.Remove(c);
                    Gone(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void Gone(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.RemoveAll(b => ReferenceEquals(b, mb));
                StopCoroutines(mb, co => true);
                CancelInvoke(mb, null);
            }
        }

        // ---- scenes ----

        internal static AsyncOperation LoadScene(string name, bool sync)
        {
            var op = new SceneLoad { name = name, sync = sync };
            sceneLoads.Add(op);
            return op;
        }

        // a load completes at the end of the frame (async: of a frame after the one in which it was first seen
        // allowed to activate)
        static void RunSceneLoads()
        {
            foreach (SceneLoad op in sceneLoads.ToArray())
            {
                if (!op.allowSceneActivation)
                    continue;
                if (op.seenFrame < 0 && !op.sync)
                {
                    op.seenFrame = Time.frameCount;
                    continue;
                }
                sceneLoads.Remove(op);
                foreach (GameObject root in LiveRoots())
                    if (!root.keepOnLoad && root.InScene)
                        DestroyNow(root, false);
                // A load here only destroys the current roots and records the name; no objects of
                // the new scene are created, unlike Unity, which builds the loaded scene's
                // content.
                sceneName = op.name;
                op.done = true;
            }
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original)
        {
            if (!Object.Alive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
                return original.CloneSelf();
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            Transform t = copy.transform, st = source.transform;
            t.localPosition = st.position;
            t.localRotation = st.rotation;
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform))
                {
                    if (from is Behaviour b)
                        ((Behaviour)pair.Value).enabledFlag = b.enabledFlag;
                    CopyFields(from, pair.Value, map);
                }
            RefreshTree(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { active = source.active, layer = source.layer, tag = source.tag };
            Transform st = source.transform, t = copy.transform;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            map[source] = copy;
            map[st] = t;
            foreach (Component c in source.components)
                if (!(c is Transform) && !c.destroyed)
                    map[c] = copy.AddRaw(c.GetType());
            foreach (Transform child in st.children)
            {
                Transform ct = CloneTree(child.gameObject, map).transform;
                ct.parentTransform = t;
                t.children.Add(ct);
            }
            return copy;
        }

        // the fields the engine serializes: public or [SerializeField], not [NonSerialized] or readonly, of a
        // serializable type; for the engine's own components every instance field
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType)))
                        continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                }
            }
        }

        static bool Serializable(Type t)
        {
            // Any value type passes here, whereas Unity serializes a custom struct only when it is
            // marked [Serializable].
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            // A list of lists, or a list or array of arrays, passes here, but Unity does not
            // serialize nested collections without a wrapper type.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        /// <summary>
        /// A null reference stays null, and a copied object keeps its runtime type. Unity's
        /// serializer, without [SerializeReference], instead gives a null serializable-class field
        /// a new instance of the declared type, and it does not keep subclasses.
        /// </summary>
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null)
                return null;
            if (v is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate)
                return v;
            if (v is Array a && t.GetArrayRank() == 1)
            {
                Array b = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    b.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return b;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                object n = Activator.CreateInstance(t);
                if (v is IDictionary d)
                    foreach (DictionaryEntry e in d)
                        ((IDictionary)n)[e.Key] = CopyValue(e.Value, map, depth);
                else
                    foreach (object e in (IList)v)
                        ((IList)n).Add(CopyValue(e, map, depth));
                return n;
            }
            if (depth < 10 && t.IsDefined(typeof(SerializableAttribute), false) && t.IsClass && !t.IsGenericType)
            {
                object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return v;
        }
    }
}
