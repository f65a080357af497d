// Stand-in for NGUI's input: UIInput (a text field) and UICamera (the object under the pointer and the selection).
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public enum OnReturnKey
    {
        Default,
        Submit,
        NewLine
    }

    public string value { get; set; } = "";
    public int characterLimit = 0;
    public OnReturnKey onReturnKey = OnReturnKey.Default;
}

public class UICamera : MonoBehaviour
{
    public static GameObject hoveredObject { get; set; }
    public static GameObject selectedObject { get; set; }
}
