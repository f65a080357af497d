// Stand-in for the Unity engine's animation, rendering and asset types: curves, Animator, materials, textures, renderers, bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary> Keys in time order, Hermite between them with the keys' tangents, clamped outside. </summary>
    public class AnimationCurve
    {
        readonly List<Keyframe> m_keys = new List<Keyframe>();

        public int AddKey(Keyframe key)
        {
            // A key at a time already present goes in after it; Unity's AddKey refuses it and
            // returns -1.
            int index = m_keys.FindIndex(k => k.time > key.time);
            if (index < 0)
            {
                index = m_keys.Count;
            }
            m_keys.Insert(index, key);
            return index;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            var curve = new AnimationCurve();
            curve.AddKey(new Keyframe(timeStart, valueStart, 0f, slope));
            curve.AddKey(new Keyframe(timeEnd, valueEnd, slope, 0f));
            return curve;
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            var curve = new AnimationCurve();
            curve.AddKey(new Keyframe(timeStart, valueStart));
            curve.AddKey(new Keyframe(timeEnd, valueEnd));
            return curve;
        }

        public float Evaluate(float time)
        {
            if (m_keys.Count == 0)
            {
                return 0f;
            }
            // Clamps outside the keys in every case; Unity applies the curve's preWrapMode and
            // postWrapMode.
            if (time <= m_keys[0].time)
            {
                return m_keys[0].value;
            }
            for (int i = 1; i < m_keys.Count; i++)
            {
                Keyframe a = m_keys[i - 1], b = m_keys[i];
                if (time <= b.time)
                {
                    float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
                    return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                        + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
                }
            }
            return m_keys[m_keys.Count - 1].value;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;

        public bool IsName(string name)
        {
            // Exact match only; Unity also matches the full path that includes the layer name, and
            // layerIndex is ignored here.
            return m_name == name;
        }
    }

    /// <summary> Draws nothing: remembers the state it was told to play. </summary>
    public class Animator : Behaviour
    {
        string m_state;

        public void Play(string stateName)
        {
            m_state = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_name = m_state };
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    /// <summary> Keeps the values a shader would read; draws nothing. </summary>
    public class Material : Object
    {
        Dictionary<int, object> m_values = new Dictionary<int, object>();

        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);
        public Vector2 mainTextureOffset { get; set; }
        public Texture mainTexture { get; set; }

        /// <summary> A copy has values of its own. </summary>
        internal Material Copy()
        {
            var copy = (Material)MemberwiseClone();
            copy.m_values = new Dictionary<int, object>(m_values);
            return copy;
        }

        public void SetTexture(int nameID, Texture value) { m_values[nameID] = value; }
        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public Texture GetTexture(string name) { object value; return m_values.TryGetValue(Shader.PropertyToID(name), out value) ? value as Texture : null; }
        public void SetColor(string name, Color value) { m_values[Shader.PropertyToID(name)] = value; }
        public void SetFloat(string name, float value) { m_values[Shader.PropertyToID(name)] = value; }
        public float GetFloat(string name) { object value; return m_values.TryGetValue(Shader.PropertyToID(name), out value) ? (float)value : 0f; }
        public void SetTextureOffset(string name, Vector2 value) { m_values[Shader.PropertyToID(name + "_ST")] = value; }
    }

    /// <summary> Draws nothing: alive for its duration after Play. </summary>
    public class ParticleSystem : Component
    {
        const float kDuration = 1f;
        float m_stopTime = float.MinValue;

        public void Play(bool withChildren = true)
        {
            // A fixed one-second life whatever the system's settings or particles, and
            // withChildren is ignored.
            m_stopTime = Time.time + kDuration;
        }

        public bool IsAlive()
        {
            return Time.time < m_stopTime;
        }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    /// <summary> Nothing collides here: it keeps whether it is enabled. </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public struct Bounds
    {
        public Vector3 center;
        Vector3 m_extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            m_extents = size * 0.5f;
        }

        public Vector3 extents
        {
            get { return m_extents; }
        }

        internal Vector3 min
        {
            get { return center - m_extents; }
        }

        internal Vector3 max
        {
            get { return center + m_extents; }
        }

        internal static Bounds FromMinMax(Vector3 min, Vector3 max)
        {
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    public class ExecuteInEditMode : Attribute
    {
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
