// Stand-in for the Unity engine, not Unity's code: a GameObject holds a Transform and components,
// belongs to the scene that was active when it was made, and is active unless switched off.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        internal bool persistent;
        bool active = true;

        /// <summary>
        /// Any string can be assigned here; Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Transform t = new Transform();
            t.Attach(this);
            ComponentList.Add(t);
            Engine.Register(this);
        }

        public Transform transform
        {
            get { return (Transform)ComponentList[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !active)
                    return false;
                Transform parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            List<GameObject> before = Engine.ActiveSubtree(this);
            active = value;
            Engine.ActivationChanged(this, before);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
                return transform.ToRectTransform();
            // RequireComponent attributes on the type are not read, so no required component is
            // added; Unity adds them along with this component.
            Component c = (Component)Activator.CreateInstance(type);
            c.Attach(this);
            Cloner.InitSerializedDefaults(c);
            ComponentList.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        internal Component GetComponentAt(int index)
        {
            return ComponentList[index];
        }

        internal int IndexOfComponent(Component c)
        {
            return ComponentList.IndexOf(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in ComponentList)
                if (c is T t && !c.destroyed)
                    return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in ComponentList)
                if (c is T t && !c.destroyed)
                    found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(transform, includeInactive, found);
            return found.ToArray();
        }

        static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
                return;
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.Children())
                CollectInChildren(child, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Messages.Send(this, methodName, null, false, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Messages.Send(this, methodName, value, true, options);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            foreach (GameObject go in Engine.AllObjects())
                if (go.tag == tag && go.activeInHierarchy)
                    return go;
            return null;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
