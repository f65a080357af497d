// Stand-in for the Unity engine's rendering: cameras, render textures, Graphics, GL and Shader keep their state and
// draw nothing; after each frame's LateUpdate a camera hands what it drew to the OnRenderImage of its scripts.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7
    }

    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1,
        sRGB = 2
    }

    public class Camera : Behaviour
    {
        /// <summary> Where the camera renders; null for the screen. </summary>
        public RenderTexture targetTexture { get; set; }

        /// <summary> The image effects of each camera: OnRenderImage(what the camera drew, the screen). </summary>
        internal static void RenderAll()
        {
            foreach (GameObject go in EngineLoop.s_objects.ToArray())
            {
                Camera camera = go.activeInHierarchy ? go.GetComponent<Camera>() : null;
                if (camera != null && camera.enabled)
                {
                    foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
                    {
                        if (script.enabled)
                        {
                            EngineLoop.Send(script, "OnRenderImage", camera.targetTexture, null);
                        }
                    }
                }
            }
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_temporary = new List<RenderTexture>();

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int width { get; private set; }
        public int height { get; private set; }
        public int depth { get; private set; }
        public RenderTextureFormat format { get; private set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; }
        /// <summary> What was last drawn into it: the source of the last blit (null for a clear). </summary>
        public Texture contents { get; internal set; }

        public static RenderTexture active { get; set; }

        public void DiscardContents()
        {
            contents = null;
        }

        /// <summary> A texture from the pool: one released with that size and format, or a new one. </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing)
        {
            RenderTexture rt = s_temporary.Find(t => t.width == width && t.height == height && t.depth == depthBuffer && t.format == format && t.antiAliasing == antiAliasing);
            if (rt == null)
            {
                return new RenderTexture(width, height, depthBuffer, format, readWrite) { antiAliasing = antiAliasing };
            }
            s_temporary.Remove(rt);
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            s_temporary.Add(temp);
        }
    }

    public class Graphics
    {
        /// <summary> dest (null: the screen) takes source as it is, or as the material would draw it. </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat = null)
        {
            if (dest != null)
            {
                dest.contents = source;
            }
        }
    }

    public class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (RenderTexture.active != null)
            {
                RenderTexture.active.contents = null;
            }
        }
    }

    public class Shader
    {
        static readonly List<string> s_properties = new List<string>();

        /// <summary> The same name always gives the same id. </summary>
        public static int PropertyToID(string name)
        {
            lock (s_properties)
            {
                if (!s_properties.Contains(name))
                {
                    s_properties.Add(name);
                }
                return s_properties.IndexOf(name);
            }
        }
    }
}
