// Stand-in for the Unity engine's GameObject: a named node with a Transform, components and an active flag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dontDestroyOnLoad;
        internal readonly string m_scene = UnityEngine.SceneManagement.SceneManager.s_active;
        internal System.Func<GameObject> m_prefab;
        readonly Transform m_transform;

        public GameObject(string name)
        {
            this.name = name;
            m_transform = (Transform)Attach(new Transform());
            EngineLoop.s_objects.Add(this);
        }

        /// <summary> The handle of a registered prefab: never live itself. </summary>
        internal static GameObject Prefab(string name, System.Func<GameObject> build)
        {
            var go = new GameObject(name);
            EngineLoop.s_objects.Remove(go);
            go.m_activeSelf = false;
            go.m_prefab = build;
            return go;
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        /// <summary>
        /// Stores any int, while Unity accepts only layers 0 to 31 and reports an error for others.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get { return m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary> Runs OnEnable or OnDisable on the scripts whose state changes, in this object and below. </summary>
        public void SetActive(bool value)
        {
            if (m_activeSelf != value)
            {
                m_activeSelf = value;
                EngineLoop.RefreshTree(this);
            }
        }

        internal Component Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour)
            {
                EngineLoop.s_behaviours.Add((MonoBehaviour)c);
            }
            return c;
        }

        /// <summary> Runs Awake, then OnEnable, at once when the object is active. </summary>
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = Attach((Component)Activator.CreateInstance(type, true));
            if (c is MonoBehaviour)
            {
                EngineLoop.Refresh((MonoBehaviour)c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return m_components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        /// <summary> This object first, then its children depth first; inactive objects only when asked. </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (var c in go.m_components)
            {
                if (c is T)
                {
                    list.Add((T)(object)c);
                }
            }
            foreach (var child in go.m_transform.m_children.ToArray())
            {
                Collect(child.gameObject, includeInactive, list);
            }
        }

        /// <summary> Calls the method on every script of this object, with the value when it takes one. </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in m_components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_destroyed)
                {
                    bool withValue = EngineLoop.FindMethod(c.GetType(), methodName, 1) != null;
                    if (withValue || EngineLoop.FindMethod(c.GetType(), methodName, 0) != null)
                    {
                        received = true;
                        EngineLoop.Send(c, methodName, withValue ? new[] { value } : new object[0]);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary> The first active object of that name. </summary>
        public static GameObject Find(string name)
        {
            // Matches the whole name only; unlike Unity, a name containing '/' is not read as a
            // path through the hierarchy.
            return EngineLoop.s_objects.Find(go => go.name == name && go.activeInHierarchy);
        }

        public T GetComponentInParent<T>()
        {
            // Checks every ancestor whether active or not, while Unity's GetComponentInParent
            // skips inactive objects unless asked to include them.
            for (Transform t = m_transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }
    }
}
