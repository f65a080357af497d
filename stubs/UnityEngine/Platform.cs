// Stand-in for the Unity engine's device and platform queries: Screen, SystemInfo, LayerMask, the platform enums.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        LinuxPlayer = 13
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    /// <summary> A phone-sized screen in portrait. </summary>
    public class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }

        public static float dpi
        {
            get { return 420f; }
        }
    }

    public class SystemInfo
    {
        public static string deviceModel
        {
            get { return "Desktop stand-in"; }
        }

        public static int graphicsMemorySize
        {
            get { return 1024; }
        }
    }

    /// <summary> The engine's built-in layers and the project's own. </summary>
    public struct LayerMask
    {
        static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "UIAndLighting" };

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(s_layers, layerName);
        }
    }
}
