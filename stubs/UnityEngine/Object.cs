// Stand-in for UnityEngine (Unity can't run here): Object's lifetime and null check, and
// Instantiate, which copies a hierarchy the way Unity's serialization does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        /// <summary>Every object not destroyed yet, prefabs and inactive objects included.</summary>
        internal static readonly HashSet<Object> Live = new HashSet<Object>();
        static readonly Dictionary<Type, FieldInfo[]> SerializedFields = new Dictionary<Type, FieldInfo[]>();

        internal bool m_destroyed;
        public HideFlags hideFlags;

        public Object() => Live.Add(this);

        public virtual string name { get; set; } = "";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => this == other as Object;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>Keeps the object's root through the next world's start (GameScene.Boot).</summary>
        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).transform.root.gameObject.m_dontDestroyOnLoad = true;

        public static void Destroy(Object obj)
        {
            // Destroy takes effect at once here, so the object compares equal to null right after
            // the call. Unity waits until the current frame's update loop ends. A Transform is
            // silently ignored here, while Unity refuses to destroy one with an error.
            if (obj == null || obj is Transform) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.DestroyComponent();
            else obj.MarkDestroyed();
        }

        internal void MarkDestroyed()
        {
            m_destroyed = true;
            Live.Remove(this);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Copy(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Copy(original, parent);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            T copy = (T)Copy(original, parent);
            if (worldPositionStays && copy is GameObject go) go.transform.position = ((GameObject)(Object)original).transform.position;
            return copy;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = (T)Copy(original, null);
            if (copy is GameObject go)
            {
                go.transform.position = position;
                go.transform.localRotation = rotation;
            }
            return copy;
        }

        static Object Copy(Object original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            Object copy;
            if (original is GameObject go)
            {
                GameObject root = CopyTree(go, parent, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                }
                root.Wake();
                copy = root;
            }
            else
            {
                // A component given alone is copied on its own, with no GameObject of its own.
                // Unity instead clones the component's whole GameObject and returns the matching
                // component of the copy.
                copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map);
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { m_activeSelf = source.m_activeSelf };
            copy.transform.SetParent(parent, false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.m_components.Where(c => !(c is Transform)))
            {
                map[c] = copy.AddRaw(c.GetType());
            }
            foreach (Transform child in source.transform)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        /// <summary>
        /// Copies what Unity serializes: public or [SerializeField] fields. Unity objects in the
        /// copied hierarchy are pointed at their copies, others stay; [Serializable] classes, arrays
        /// and lists are copied; anything else keeps the value its new owner was created with.
        /// </summary>
        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in FieldsOf(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map));
            }
        }

        static FieldInfo[] FieldsOf(Type type)
        {
            if (SerializedFields.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && IsSerializable(f.FieldType)));
            }
            return SerializedFields[type] = list.ToArray();
        }

        static bool IsSerializable(Type type)
        {
            if (type.IsArray) return IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (!type.IsGenericType && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                case string _:
                case ValueType _:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list) listCopy.Add(CopyValue(item, map));
                    return listCopy;
                default:
                    object copy = Activator.CreateInstance(value.GetType(), true);
                    CopyFields(value, copy, map);
                    return copy;
            }
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here. Unity also sends Awake and OnEnable to a
        /// ScriptableObject made by CreateInstance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live.OfType<T>().ToArray();
    }
}
