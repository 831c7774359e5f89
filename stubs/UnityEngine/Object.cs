// Stand-in for the Unity engine's object model (Object, GameObject, Component, MonoBehaviour, Transform): headless, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return Host.Clone(original, parent);
        }

        public static void Destroy(Object obj)
        {
            Host.MarkForDestroy(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Host.LiveComponents().OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_isAsset;
        private bool m_activeSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Transform t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.m_gameObject = this;
            m_components.Add(t);
            Host.Register(this);
            foreach (Type type in components.Where(c => !typeof(Transform).IsAssignableFrom(c)))
            {
                AddComponent(type);
            }
        }

        public Transform transform { get { return (Transform)m_components[0]; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool InScene { get { return !transform.Root.gameObject.m_isAsset && !m_destroyed; } }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            if (!wasActive && activeInHierarchy) Host.AwakeHierarchy(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.m_gameObject = this;
            m_components.Add(c);
            if (InScene && activeInHierarchy) Host.AwakeComponent(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return m_components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// A message that no behaviour has a method for is ignored silently, where Unity's default
        /// logs an error. As in Unity, disabled behaviours receive it too.
        /// </summary>
        public void SendMessage(string method)
        {
            foreach (MonoBehaviour b in m_components.OfType<MonoBehaviour>().ToList())
            {
                Host.Invoke(b, method);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;
        internal bool m_started;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public new string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting it calls no OnEnable or OnDisable, which Unity would call.
        /// </summary>
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal int m_resumeFrame;
        internal float m_resumeTime;
        internal bool m_done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        /// <summary>
        /// This starts the routine and runs it to its first yield even on an inactive object, where
        /// Unity refuses with an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.m_stack.Push(routine);
            m_coroutines.Add(c);
            Host.Advance(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.m_done = true;
        }
    }

    public class Transform : Component
    {
        private Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        public Vector3 localScale = Vector3.one;
        public Vector3 localPosition;

        public Transform parent { get { return m_parent; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }
        /// <summary>
        /// Only direct children are matched, by exact name; Unity also accepts a slash-separated
        /// path.
        /// </summary>
        public Transform Find(string childName) { return m_children.FirstOrDefault(c => c.name == childName); }
        internal Transform Root { get { return m_parent == null ? this : m_parent.Root; } }

        public Vector3 position
        {
            // Only the parent's position is added; the parent's scale and rotation are ignored,
            // which Unity applies.
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        /// <summary>
        /// localPosition is kept, so the world position moves with the new parent, whereas Unity's
        /// one-argument SetParent keeps the world position.
        /// </summary>
        public void SetParent(Transform parent)
        {
            bool wasActive = gameObject.InScene && gameObject.activeInHierarchy;
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = parent;
            if (parent != null) parent.m_children.Add(this);
            if (!wasActive && gameObject.InScene && gameObject.activeInHierarchy) Host.AwakeHierarchy(gameObject);
        }
    }

    public struct Rect
    {
        public float width;
        public float height;

        public Rect(float width, float height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RectTransform : Transform
    {
        public Rect rect;
    }
}
