// Stand-in for UnityEngine (Unity can't run here): GameObject, its components and hierarchy, and
// MonoBehaviour's messages (Awake, Update, OnDestroy) and invokes by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dontDestroyOnLoad;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)AddRaw(typeof(Transform));
        }

        public Transform transform { get; }
        public bool activeInHierarchy => m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            m_activeSelf = value;
            // Activating sends only Awake, and deactivating sends nothing. Unity also sends
            // OnEnable and OnDisable, which this stub never calls.
            Wake();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            Component component = AddRaw(componentType);
            if (activeInHierarchy) component.Wake();
            return component;
        }

        internal Component AddRaw(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.m_gameObject = this;
            m_components.Add(component);
            return component;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.m_components.OfType<T>());
            foreach (Transform child in go.transform) Collect(child.gameObject, includeInactive, found);
        }

        /// <summary>Runs Awake on every component that is now active in the hierarchy and has not woken yet.</summary>
        internal void Wake()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in m_components.ToList())
            {
                if (!c.m_awoken) c.Wake();
            }
            foreach (Transform child in transform) child.gameObject.Wake();
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform) child.gameObject.DestroyTree();
            foreach (Component c in m_components.ToList()) c.DestroyComponent();
            transform.SetParent(null, false);
            transform.MarkDestroyed();
            MarkDestroyed();
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);

        internal virtual void Wake() => m_awoken = true;

        internal virtual void DestroyComponent()
        {
            if (this is Transform) return;
            m_gameObject.m_components.Remove(this);
            MarkDestroyed();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> m_children = new List<Transform>();
        Transform m_parent;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => m_parent;
        public Transform root => m_parent == null ? this : m_parent.root;
        public int childCount => m_children.Count;

        /// <summary>World position; the stand-in leaves the parents' rotation and scale out.</summary>
        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.position + localPosition;
            set => localPosition = m_parent == null ? value : value - m_parent.position;
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            m_parent?.m_children.Remove(this);
            m_parent = parent;
            parent?.m_children.Add(this);
            if (worldPositionStays) position = world;
            gameObject.Wake();
        }

        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found.m_children.FirstOrDefault(c => c.name == part);
                if (found == null) return null;
            }
            return found;
        }

        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();

        internal readonly List<(string method, float time, float repeatRate)> m_invokes = new List<(string, float, float)>();

        internal override void Wake()
        {
            base.Wake();
            SendMessage("Awake");
        }

        internal override void DestroyComponent()
        {
            if (m_awoken) SendMessage("OnDestroy");
            m_invokes.Clear();
            base.DestroyComponent();
        }

        public void Invoke(string methodName, float time) => m_invokes.Add((methodName, Time.time + time, -1f));

        public void InvokeRepeating(string methodName, float time, float repeatRate) => m_invokes.Add((methodName, Time.time + time, repeatRate));

        public void CancelInvoke(string methodName) => m_invokes.RemoveAll(i => i.method == methodName);

        /// <summary>Calls the named method of this behaviour, private or inherited, if it has one.</summary>
        public void SendMessage(string methodName)
        {
            // This calls the method on this behaviour alone and does nothing if it has none.
            // Unity's SendMessage calls it on every MonoBehaviour of the GameObject, and by
            // default it logs an error when no receiver has the method.
            Type type = GetType();
            if (!Messages.TryGetValue((type, methodName), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                Messages[(type, methodName)] = method;
            }
            try
            {
                method?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal void RunInvokes()
        {
            for (int i = 0; i < m_invokes.Count && !m_destroyed; i++)
            {
                (string method, float time, float repeatRate) = m_invokes[i];
                if (time > Time.time) continue;
                if (repeatRate < 0f) m_invokes.RemoveAt(i--);
                else m_invokes[i] = (method, time + repeatRate, repeatRate);
                SendMessage(method);
            }
        }
    }
}
