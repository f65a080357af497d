// Stand-in for the Unity engine's UI namespace, which the game imports and takes nothing from (it draws with NGUI).
namespace UnityEngine.UI
{
    internal class Graphic
    {
    }
}
