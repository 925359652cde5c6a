// Stand-in for Unity's UnityEngine.Object: names, Unity's null for destroyed objects,
// Instantiate (a whole hierarchy with its serialized fields) and Destroy, plus the inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj != null)
            {
                Engine.destroyQueue.Add((obj, Time.timeD + t));
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // Here a child object marks its root to be kept; Unity's DontDestroyOnLoad only
                // works on root objects and logs a warning for others.
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, true);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, false);
        }

        private static T Clone<T>(T original, Transform parent, bool worldFromOriginal) where T : Object
        {
            // Only a GameObject or Component can be cloned here: any other Object makes the cast
            // null and the call throws, whereas Unity's Instantiate also copies other Object types
            // such as ScriptableObject assets.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                }
            }
            copy.name = source.name + "(Clone)";
            Transform t = copy.transform;
            if (worldFromOriginal)
            {
                t.localPosition = source.transform.position;
                t.localRotation = source.transform.rotation;
            }
            if (parent != null)
            {
                t.SetParent(parent, false);
            }
            foreach (var o in map.Values)
            {
                if (o is GameObject g)
                {
                    g.isAsset = false;
                    Engine.objects.Add(g);
                }
            }
            Engine.Activate(copy);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, true);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.activeSelf = source.activeSelf;
            map[source] = copy;
            if (source.transform is RectTransform)
            {
                copy.UseRectTransform();
            }
            Transform t = copy.transform;
            map[source.transform] = t;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = copy;
                copy.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in source.transform)
            {
                CopyTree(child.gameObject, map).transform.SetParent(t, false);
            }
            return copy;
        }

        // Copies what Unity serializes: the engine's own state, and the game's public or [SerializeField] fields.
        internal static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type ty = type; ty != null && ty != typeof(Object); ty = ty.BaseType)
            {
                foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly)
                    {
                        continue;
                    }
                    bool engineField = ty.Assembly == typeof(Object).Assembly;
                    if (engineField || f.IsPublic || f.IsDefined(typeof(SerializeField)))
                    {
                        object value = DeepCopy(f.GetValue(from), f.FieldType, map, out bool copied);
                        if (copied)
                        {
                            f.SetValue(to, value);
                        }
                    }
                }
            }
        }

        private static object DeepCopy(object value, Type type, Dictionary<Object, Object> map, out bool copied)
        {
            copied = true;
            if (value == null || value is string || type.IsPrimitive || type.IsEnum || type.IsValueType)
            {
                // A null field of a serializable class type stays null here; Unity's serializer
                // replaces it with a new instance of the field's type.
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                Type element = type.GetElementType();
                Array result = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(DeepCopy(array.GetValue(i), element, map, out _), i);
                }
                return result;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                var result = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    result.Add(DeepCopy(item, element, map, out _));
                }
                return result;
            }
            Type own = value.GetType();
            if (own.IsDefined(typeof(SerializableAttribute), false) && !own.FullName.StartsWith("System.") && !(value is Delegate))
            {
                object result = Activator.CreateInstance(own, true);
                CopyFields(value, result, own, map);
                return result;
            }
            copied = false;
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}
