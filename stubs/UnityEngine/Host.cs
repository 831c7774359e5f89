// Stand-in for the Unity engine's player loop, for a headless host: builds scenes, steps frames, runs coroutines, plays the mouse.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Object> s_destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        private static int s_deferAwake;

        /// <summary>Builds a scene as a scene load does: every object wakes once the whole build is done.</summary>
        public static void Load(Action build)
        {
            s_deferAwake++;
            try { build(); }
            finally { s_deferAwake--; }
            foreach (GameObject go in s_objects.ToList())
            {
                if (go.transform.parent == null) AwakeHierarchy(go);
            }
        }

        /// <summary>An object kept as an asset, outside the scene: it never wakes or updates, only its copies do.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            GameObject go = new GameObject(name, components.Where(t => t == typeof(RectTransform)).ToArray());
            go.m_isAsset = true;
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                go.AddComponent(type);
            }
            return go;
        }

        public static void SetMouse(bool down, Vector3 position)
        {
            Input.s_button = down;
            Input.mousePosition = position;
        }

        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;

            List<MonoBehaviour> behaviours = LiveComponents().OfType<MonoBehaviour>().Where(b => b.m_awoken).ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.m_started))
            {
                if (!Runs(b)) continue;
                b.m_started = true;
                Invoke(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b.m_started))
            {
                if (Runs(b)) Invoke(b, "Update");
            }
            // Coroutines on an object that is inactive in the hierarchy are skipped here and
            // resume once the object is active again. Unity instead stops them for good when their
            // object is deactivated.
            foreach (MonoBehaviour b in LiveComponents().OfType<MonoBehaviour>().ToList())
            {
                foreach (Coroutine c in b.m_coroutines.ToList())
                {
                    if (!c.m_done && Time.frameCount >= c.m_resumeFrame && Time.time >= c.m_resumeTime) Advance(c);
                }
                b.m_coroutines.RemoveAll(c => c.m_done);
            }
            while (s_destroyQueue.Count > 0)
            {
                Object o = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            for (float t = 0f; t < seconds - deltaTime * 0.5f; t += deltaTime) Step(deltaTime);
        }

        /// <summary>Destroys everything, clears the saved prefs and restarts the clock.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(go);
            s_objects.Clear();
            s_destroyQueue.Clear();
            PlayerPrefs.DeleteAll();
            Time.frameCount = 0;
            Time.time = 0f;
            Time.deltaTime = 0f;
            SetMouse(false, Vector3.zero);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        internal static bool Runs(Behaviour b)
        {
            return !b.m_destroyed && b.enabled && b.gameObject.InScene && b.gameObject.activeInHierarchy;
        }

        internal static IEnumerable<Component> LiveComponents()
        {
            return s_objects.Where(o => o.InScene && o.activeInHierarchy).SelectMany(o => o.m_components).Where(c => !c.m_destroyed);
        }

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static void AwakeComponent(Component c)
        {
            if (s_deferAwake > 0 || c.m_awoken || !(c is MonoBehaviour)) return;
            c.m_awoken = true;
            Invoke(c, "Awake");
        }

        internal static void AwakeHierarchy(GameObject go)
        {
            if (!go.InScene || !go.activeInHierarchy) return;
            foreach (Component c in go.m_components.ToList()) AwakeComponent(c);
            foreach (Transform child in go.transform.m_children.ToList()) AwakeHierarchy(child.gameObject);
        }

        internal static void Invoke(Component c, string method)
        {
            if (c.m_destroyed) return;
            Type type = c.GetType();
            if (!s_methods.TryGetValue((type, method), out MethodInfo info))
            {
                for (Type t = type; info == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                {
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_methods[(type, method)] = info;
            }
            if (info == null) return;
            // An exception from a message ends the whole Step at once, and the later behaviours
            // and coroutines of that frame do not run. Unity logs such an exception and goes on
            // with the rest of the frame.
            try { info.Invoke(c, null); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        internal static void Advance(Coroutine c)
        {
            while (c.m_stack.Count > 0)
            {
                IEnumerator top = c.m_stack.Peek();
                if (!top.MoveNext())
                {
                    c.m_stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.m_stack.Push(nested);
                    continue;
                }
                // Any other yielded value is a one-frame wait, so yielding a Coroutine or a
                // ResourceRequest does not wait for it to finish as it does in Unity.
                c.m_resumeFrame = Time.frameCount + 1;
                c.m_resumeTime = top.Current is WaitForSeconds wait ? Time.time + wait.m_seconds : 0f;
                return;
            }
            c.m_done = true;
        }

        internal static void MarkForDestroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            if (obj is Component component)
            {
                if (component is Transform) obj = component.gameObject;
                else
                {
                    DestroyComponent(component);
                    component.gameObject.m_components.Remove(component);
                    return;
                }
            }
            GameObject go = (GameObject)obj;
            foreach (Transform child in go.transform.m_children.ToList()) DestroyNow(child.gameObject);
            foreach (Component c in go.m_components.ToList()) DestroyComponent(c);
            go.transform.SetParent(null);
            go.m_destroyed = true;
            s_objects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_awoken) Invoke(c, "OnDestroy");
            c.m_destroyed = true;
            if (c is MonoBehaviour b) b.m_coroutines.ForEach(r => r.m_done = true);
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy;
            s_deferAwake++;
            try
            {
                copy = CloneTree(original, map);
            copy.name = original.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in map.ToList())
                {
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                }
                copy.transform.SetParent(parent);
            }
            finally { s_deferAwake--; }
            if (s_deferAwake == 0) AwakeHierarchy(copy);
            return copy;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localPosition = source.transform.localPosition;
            if (source.transform is RectTransform rect) ((RectTransform)copy.transform).rect = rect.rect;
            foreach (Component c in source.m_components.Skip(1))
            {
                Component made = (Component)Activator.CreateInstance(c.GetType());
                made.m_gameObject = copy;
                copy.m_components.Add(made);
                map[c] = made;
            }
            foreach (Transform child in source.transform.m_children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform);
            }
            return copy;
        }

        /// <summary>Copies what Unity serializes (everything of an engine type); references into the copied tree point at the copy.</summary>
        private static void CopyFields(Component source, Component copy, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), false);
                    if ((engine || serialized) && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly)
                    {
                        f.SetValue(copy, Remap(f.GetValue(source), map));
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is Object o && map.TryGetValue(o, out object mapped)) return mapped;
            if (value is Array array)
            {
                Array made = (Array)array.Clone();
                for (int i = 0; i < made.Length; i++) made.SetValue(Remap(array.GetValue(i), map), i);
                return made;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList made = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) made.Add(Remap(item, map));
                return made;
            }
            // Values of other types, such as dictionaries and instances of plain classes, are
            // shared between the original and the copy. Unity's Instantiate gives the copy its own
            // instances of serializable classes and does not copy dictionaries at all.
            return value;
        }
    }
}
