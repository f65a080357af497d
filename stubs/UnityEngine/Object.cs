// Stand-in for the Unity engine's Object: names, hide flags, Instantiate, Destroy and the engine's null semantics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        NotEditable = 8
    }

    public class Object
    {
        string m_name = "";
        internal bool m_destroyed;

        public string name
        {
            get { return NameHolder.m_name; }
            set { NameHolder.m_name = value; }
        }

        public HideFlags hideFlags { get; set; }

        /// <summary> A component shares its GameObject's name. </summary>
        internal virtual Object NameHolder
        {
            get { return this; }
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_destroyed;
        }

        /// <summary> A destroyed object compares equal to null, as in the engine. </summary>
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public override bool Equals(object other)
        {
            return other == null ? m_destroyed : ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        /// <summary>
        /// A GameObject (or a component's GameObject) is copied with its children and components; serialized
        /// fields are copied and references inside the copied tree point at the copies. Other objects are cloned.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source != null && source.m_prefab != null)
            {
                GameObject built = EngineLoop.Build(source.m_prefab);
                built.name = source.name + "(Clone)";
                return built;
            }
            if (source == null)
            {
                Object copy = original is Material ? ((Material)original).Copy() : (Object)original.MemberwiseClone();
                copy.m_name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            EngineLoop.RefreshTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.layer = source.layer;
            go.m_activeSelf = source.activeSelf;
            Transform from = source.transform, to = go.transform;
            to.m_parent = parent;
            if (parent != null)
            {
                parent.m_children.Add(to);
            }
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[source] = go;
            map[from] = to;
            foreach (var c in source.m_components)
            {
                if (!(c is Transform))
                {
                    map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                }
            }
            foreach (var child in from.m_children)
            {
                CloneTree(child.gameObject, to, map);
            }
            return go;
        }

        /// <summary> Copies the fields the engine serializes: the public ones. </summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                // Built-in component types are skipped, and for those types only their fields
                // would be read. So the settings of a built-in component, such as a Camera's
                // targetTexture, are not copied to the clone. Unity copies them.
                if (t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine")
                {
                    continue;
                }
                // Only public fields are copied here, so a private field marked with
                // SerializeField keeps the value its constructor gave it in the clone. Unity's
                // Instantiate copies such fields as well.
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)))
                    {
                        continue;
                    }
                    object value;
                    if (CopyValue(f.GetValue(from), f.FieldType, map, out value))
                    {
                        f.SetValue(to, value);
                    }
                }
            }
        }

        static bool CopyValue(object value, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value == null || type.IsPrimitive || type.IsEnum || value is string || type.IsValueType)
            {
                return true;
            }
            Object obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                copy = map.TryGetValue(obj, out mapped) ? mapped : obj;
                return true;
            }
            if (type.IsArray)
            {
                var source = (Array)value;
                var array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object item;
                    CopyValue(source.GetValue(i), type.GetElementType(), map, out item);
                    array.SetValue(item, i);
                }
                copy = array;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var element in (IList)value)
                {
                    object item;
                    CopyValue(element, type.GetGenericArguments()[0], map, out item);
                    list.Add(item);
                }
                copy = list;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
            {
                copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, map);
                return true;
            }
            return false;
        }

        /// <summary> The live scripts of that type, in every loaded object. </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only the entries of EngineLoop.s_behaviours are searched, so a type that never
            // appears there gives an empty array. Unity searches every loaded object, GameObjects
            // included.
            return EngineLoop.s_behaviours.FindAll(b => b is T && !b.m_destroyed && b.gameObject.activeInHierarchy).ConvertAll(b => (T)(Object)b).ToArray();
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj))
            {
                EngineLoop.ScheduleDestroy(obj, Time.time + t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.m_dontDestroyOnLoad = true;
            }
        }
    }
}
