// Stand-in for the Unity engine's Component, Behaviour, MonoBehaviour (with coroutines) and Transform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        internal override Object NameHolder
        {
            get { return m_gameObject != null ? (Object)m_gameObject : this; }
        }

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return m_gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_gameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            m_gameObject.SendMessage(methodName);
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        /// <summary> Switching it runs OnEnable or OnDisable while the object is active. </summary>
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                    if (this is MonoBehaviour)
                    {
                        EngineLoop.Refresh((MonoBehaviour)this);
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_enabled && m_gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started, m_onEnabled;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        /// <summary> Runs the routine to its first yield at once, then on from frame to frame. </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            m_coroutines.Add(co);
            co.Step();
            return co;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour m_owner;
        readonly IEnumerator m_routine;
        object m_wait;
        float m_resumeAt;
        int m_frame = -1;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_routine = routine;
        }

        /// <summary> null or a number waits a frame, WaitForSeconds game time, a routine or coroutine its end. </summary>
        internal bool Ready
        {
            get
            {
                if (m_done || m_frame == Time.frameCount)
                {
                    return false;
                }
                if (m_wait is WaitForSeconds)
                {
                    return Time.time >= m_resumeAt;
                }
                return !(m_wait is Coroutine) || ((Coroutine)m_wait).m_done;
            }
        }

        internal void Step()
        {
            m_frame = Time.frameCount;
            try
            {
                if (!m_routine.MoveNext())
                {
                    m_done = true;
                    return;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
                m_done = true;
                return;
            }
            m_wait = m_routine.Current;
            if (m_wait is WaitForSeconds)
            {
                m_resumeAt = Time.time + ((WaitForSeconds)m_wait).m_seconds;
            }
            else if (m_wait is IEnumerator)
            {
                m_wait = m_owner.StartCoroutine((IEnumerator)m_wait);
            }
        }
    }

    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        /// <summary>
        /// Internal here, while Unity's Transform.root is public.
        /// </summary>
        internal Transform root
        {
            get { return m_parent == null ? this : m_parent.root; }
        }

        /// <summary> Reparenting keeps the world placement and rewrites the local one. </summary>
        public Transform parent
        {
            get { return m_parent; }
            set
            {
                Vector3 pos = position, scale = lossyScale;
                Quaternion rot = rotation;
                if (m_parent != null)
                {
                    m_parent.m_children.Remove(this);
                }
                m_parent = value;
                if (value != null)
                {
                    value.m_children.Add(this);
                }
                position = pos;
                localRotation = value == null ? rot : Quaternion.Inverse(value.rotation) * rot;
                localScale = value == null ? scale : Vector3.Divide(scale, value.lossyScale);
                EngineLoop.RefreshTree(gameObject);
            }
        }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + m_parent.rotation * Vector3.Scale(m_parent.lossyScale, localPosition); }
            set { localPosition = m_parent == null ? value : Vector3.Divide(Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position), m_parent.lossyScale); }
        }

        /// <summary>
        /// Internal and read-only in this stub, while Unity's Transform.rotation is public and can
        /// be set; here it only feeds the position, parent and lossyScale math.
        /// </summary>
        internal Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
        }

        /// <summary>
        /// Internal here, while Unity's Transform.lossyScale is public; it multiplies each
        /// ancestor's localScale componentwise up the chain.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
        }
    }
}
