// Stand-in for Unity's GameObject: components, activation, layer, tag, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal bool keepOnLoad;
        [NonSerialized] private Transform ownTransform;

        public int layer;
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
            Engine.objects.Add(this);
        }

        // An object that is not (yet) in the scene: a prefab asset, or a copy being built.
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            ownTransform = new Transform();
            ownTransform.gameObject = this;
            components.Add(ownTransform);
        }

        public Transform transform
        {
            get { return ownTransform; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || destroyed)
                {
                    return false;
                }
                Transform parent = ownTransform.parent;
                return activeSelf && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            activeSelf = value;
            if (!before && activeInHierarchy)
            {
                Engine.Activate(this);
            }
            else if (before && !activeInHierarchy)
            {
                Engine.Deactivate(this, true);
            }
        }

        // A UI graphic turns the object's Transform into a RectTransform, as in Unity.
        internal void UseRectTransform()
        {
            if (ownTransform is RectTransform)
            {
                return;
            }
            var rect = new RectTransform();
            rect.gameObject = this;
            ownTransform.MoveTo(rect);
            components[components.IndexOf(ownTransform)] = rect;
            ownTransform.destroyed = true;
            ownTransform = rect;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(UI.Graphic).IsAssignableFrom(type))
            {
                UseRectTransform();
            }
            var c = (Component)Activator.CreateInstance(type, true);
            JsonUtility.SerializedDefaults(c);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy && c is MonoBehaviour mb)
            {
                Engine.Wake(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(transform, list);
            return list.ToArray();
        }

        private static void Collect<T>(Transform t, List<T> list)
        {
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            list.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t)
            {
                Collect(child, list);
            }
        }

        /// <summary>Finds an active object by name, or by a path from a root object.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split(new[] { '/' }, 2);
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.activeInHierarchy && go.name == parts[0] && (parts.Length == 1 || go.transform.parent == null))
                {
                    if (parts.Length == 1)
                    {
                        return go;
                    }
                    Transform t = go.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>Calls the method, public or private, on every MonoBehaviour of an active object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            // When no behaviour has the method, nothing happens here, while Unity's SendMessage by
            // default logs an error that the message had no receiver.
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    MethodInfo m = Engine.FindMethod(mb.GetType(), methodName);
                    if (m != null)
                    {
                        m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value });
                    }
                }
            }
        }
    }
}
