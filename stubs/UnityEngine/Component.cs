// Stand-in for the Unity engine (UnityEngine): Component, the base of everything attached to a GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject attachedTo;

        public GameObject gameObject { get => attachedTo; internal set => attachedTo = value; }
        public Transform transform => attachedTo?.transform;
        public string tag { get => attachedTo.tag; set => attachedTo.tag = value; }
        public bool CompareTag(string tag) => attachedTo.CompareTag(tag);

        internal override string GetName() => attachedTo is null ? base.GetName() : attachedTo.name;
        internal override void SetName(string value) { if (attachedTo is null) base.SetName(value); else attachedTo.name = value; }

        public T GetComponent<T>() => attachedTo.GetComponent<T>();
        public Component GetComponent(Type type) => attachedTo.GetComponent(type);
        public T[] GetComponents<T>() => attachedTo.GetComponents<T>();
        public Component[] GetComponents(Type type) => attachedTo.GetComponents(type);
        public T GetComponentInChildren<T>() => attachedTo.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => attachedTo.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => attachedTo.GetComponentInChildren(type);
        public T[] GetComponentsInChildren<T>() => attachedTo.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => attachedTo.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => attachedTo.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => attachedTo.GetComponentInParent<T>();
        public Component GetComponentInParent(Type type) => attachedTo.GetComponentInParent(type);

        public void SendMessage(string methodName) => attachedTo.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => attachedTo.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => attachedTo.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => attachedTo.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName) => attachedTo.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object value) => attachedTo.BroadcastMessage(methodName, value);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => attachedTo.BroadcastMessage(methodName, options);
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => attachedTo.BroadcastMessage(methodName, value, options);
    }
}
