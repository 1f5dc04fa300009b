// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object (name, id, destroyed == null,
// Instantiate, Destroy, DontDestroyOnLoad, FindObjectsOfType).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int id = ++lastId;
        string ownName = "";
        internal bool destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => ownName;
        internal virtual void SetName(string value) => ownName = value ?? "";

        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static implicit operator bool(Object o) => Alive(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aGone = !Alive(a), bGone = !Alive(b);
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        internal Object CloneSelf()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = ++lastId;
            copy.ownName = ownName + "(Clone)";
            return copy;
        }

        public static Object Instantiate(Object original) => PlayerLoop.Instantiate(original);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => PlayerLoop.DestroyLater(obj, t);
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => PlayerLoop.DestroyNow(obj, allowDestroyingAssets);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Any live object is marked, whether child or root; Unity applies this only to root
            // GameObjects and warns for others.
            if (Alive(go))
                go.keepOnLoad = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindLive(typeof(T)).Cast<T>().ToArray();
        public static T FindObjectOfType<T>() where T : Object => (T)FindLive(typeof(T)).FirstOrDefault();

        // objects and components on active objects in the scene (not assets), roots in creation order, depth first
        static IEnumerable<Object> FindLive(Type type)
        {
            foreach (GameObject go in PlayerLoop.LiveObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.components.ToArray())
                    if (type.IsInstanceOfType(c) && Alive(c))
                        yield return c;
            }
        }
    }
}
