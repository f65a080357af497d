// Stand-in for the Unity engine's scenes and resources: SceneManager, Scene, Resources (prefab builders and JSON assets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
    }

    /// <summary>
    /// A prefab is a builder the game registered: Load gives a handle to it, Instantiate of the handle builds a
    /// fresh copy. Any other name is an asset read from Resources/NAME.json beside the game into the requested type.
    /// </summary>
    public class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> s_builders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        public static void RegisterPrefab(string name, Func<GameObject> build)
        {
            s_builders[name] = build;
            s_loaded.Remove(name);
        }

        public static Object Load(string path)
        {
            return Load<GameObject>(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            Object loaded;
            if (!s_loaded.TryGetValue(path, out loaded))
            {
                Func<GameObject> build;
                if (s_builders.TryGetValue(path, out build))
                {
                    loaded = GameObject.Prefab(path, build);
                }
                else
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                    if (!File.Exists(file))
                    {
                        return null;
                    }
                    loaded = (Object)JsonSerializer.Deserialize(File.ReadAllText(file), typeof(T), new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } });
                    loaded.name = path;
                }
                s_loaded[path] = loaded;
            }
            return loaded as T;
        }

        /// <summary> The scripts of that type in every loaded object, inactive ones too (those that have woken). </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return EngineLoop.s_behaviours.FindAll(b => b is T && !b.m_destroyed && b.m_awoken).ConvertAll(b => (T)(Object)b).ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string m_name;

        internal Scene(string name)
        {
            m_name = name;
        }

        public string name
        {
            get { return m_name; }
        }

        /// <summary> Its root objects, those kept across loads aside. </summary>
        public GameObject[] GetRootGameObjects()
        {
            string scene = m_name;
            return EngineLoop.s_objects.FindAll(go => go.transform.parent == null && go.m_scene == scene && !go.m_dontDestroyOnLoad).ToArray();
        }
    }

    /// <summary>
    /// Loading a scene destroys the objects of the one before (but those kept), runs the builder the game registered,
    /// then sends OnLevelWasLoaded (not for the first scene, which the game starts in).
    /// </summary>
    public class SceneManager
    {
        static readonly List<string> s_names = new List<string>();
        static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        internal static string s_active = "";
        static string s_pending;

        public static void RegisterScene(string name, Action build)
        {
            if (!s_names.Contains(name))
            {
                s_names.Add(name);
            }
            s_builders[name] = build;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_active);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(name);
        }

        public static void LoadScene(string sceneName)
        {
            foreach (var go in EngineLoop.s_objects.ToArray())
            {
                if (go.transform.parent == null && !go.m_dontDestroyOnLoad)
                {
                    EngineLoop.DestroyNow(go);
                }
            }
            bool starting = s_active == "";
            s_active = sceneName;
            EngineLoop.Build<object>(() => { s_builders[sceneName](); return null; });
            if (!starting)
            {
                EngineLoop.Broadcast("OnLevelWasLoaded", s_names.IndexOf(sceneName));
            }
        }

        /// <summary> Loads at the start of the next frame. </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            s_pending = sceneName;
            return new AsyncOperation();
        }

        internal static void LoadPending()
        {
            if (s_pending != null)
            {
                string scene = s_pending;
                s_pending = null;
                LoadScene(scene);
            }
        }
    }
}
