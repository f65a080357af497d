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

        /// <summary> A device's own; a test may set it. </summary>
        public static float dpi { get; set; } = 420f;
    }

    public class SystemInfo
    {
        /// <summary> A device's own; a test may set them. </summary>
        public static string deviceModel { get; set; } = "Desktop stand-in";

        public static int graphicsMemorySize { get; set; } = 1024;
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
