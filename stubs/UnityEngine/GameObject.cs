// Stand-in for the Unity engine (UnityEngine): GameObject — active flags, layer, tag, components, messages, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool isAsset;
        internal bool active = true;
        internal bool keepOnLoad;
        string objTag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        // an asset (prefab) node: outside the scene, no lifecycle messages, not found by Find
        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            this.isAsset = isAsset;
            components.Add(new Transform { gameObject = this });
            if (!isAsset)
                PlayerLoop.objects.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        /// <summary>
        /// Any value is kept here; Unity accepts only layers 0 to 31 and logs an error for any
        /// other.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here and null becomes Untagged; Unity throws when the tag is not
        /// one defined in the project.
        /// </summary>
        public string tag { get => objTag; set => objTag = value ?? "Untagged"; }
        public bool CompareTag(string tag) => objTag == tag;

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy);

        // in the scene: its root is not an asset
        internal bool InScene => !transform.root.gameObject.isAsset;

        public void SetActive(bool value)
        {
            if (active == value || destroyed)
                return;
            active = value;
            PlayerLoop.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (destroyed)
                throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null)
                    AddComponent(r.m_Type0);
            Component c = AddRaw(type);
            if (c is MonoBehaviour mb)
                PlayerLoop.Refresh(mb);
            return c;
        }

        internal Component AddRaw(Type type)
        {
            // Asking for a Transform gives back the existing one; Unity refuses to add a second
            // Transform and returns null.
            if (type == typeof(Transform))
                return transform;
            var c = (Component)Activator.CreateInstance(type, nonPublic: true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
                PlayerLoop.behaviours.Add(mb);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive) =>
            Tree(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            Tree(includeInactive).SelectMany(g => g.components.Where(type.IsInstanceOfType)).ToArray();

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.parentTransform)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(type) is Component c)
                    return c;
            return null;
        }

        // this object and its descendants, depth first (only active ones unless includeInactive)
        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                yield break;
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (GameObject g in child.gameObject.Tree(includeInactive))
                    yield return g;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (GameObject g in Tree(false).ToList())
                any |= g.Deliver(methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // calls methodName on every MonoBehaviour (enabled or not) of this active object
        internal bool Deliver(string methodName, object value)
        {
            if (destroyed || !activeInHierarchy)
                return false;
            bool any = false;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed)
                    continue;
                MethodInfo m = PlayerLoop.FindMessage(c.GetType(), methodName, value);
                if (m == null)
                    continue;
                any = true;
                ParameterInfo[] ps = m.GetParameters();
                object arg = value;
                if (ps.Length == 1 && arg == null && ps[0].ParameterType.IsValueType)
                    arg = Activator.CreateInstance(ps[0].ParameterType);
                PlayerLoop.Invoke(c, m, ps.Length == 0 ? null : new[] { arg });
            }
            return any;
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return null;
            foreach (GameObject root in PlayerLoop.LiveRoots())
                foreach (GameObject g in root.Tree(false))
                    if (PathMatches(g.transform, parts, fromRoot))
                        return g;
            return null;
        }

        static bool PathMatches(Transform t, string[] parts, bool fromRoot)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parentTransform)
                if (t == null || t.gameObject.name != parts[i])
                    return false;
            return !fromRoot || t == null;
        }
    }
}
