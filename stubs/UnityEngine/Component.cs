// Stand-in for the Unity engine (UnityEngine): Component, the base of everything attached to a GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject attachedTo;

        public GameObject gameObject { get => attachedTo; internal set => attachedTo = value; }
        public Transform transform => attachedTo?.transform;

        /// <summary>
        /// With no GameObject the component keeps a name of its own; in Unity a component's name is
        /// always its GameObject's.
        /// </summary>
        internal override string GetName() => attachedTo is null ? base.GetName() : attachedTo.name;
        internal override void SetName(string value) { if (attachedTo is null) base.SetName(value); else attachedTo.name = value; }

        public T GetComponent<T>() => attachedTo.GetComponent<T>();
        public T[] GetComponents<T>() => attachedTo.GetComponents<T>();
        public T GetComponentInChildren<T>() => attachedTo.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => attachedTo.GetComponentsInChildren<T>();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => attachedTo.GetComponentsInChildren(type, includeInactive);

        public void SendMessage(string methodName) => attachedTo.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => attachedTo.SendMessage(methodName, value);
    }
}
