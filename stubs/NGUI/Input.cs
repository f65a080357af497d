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

    string mValue = "";
    string mDefaultText = "";

    /// <summary> The text typed; the field's label shows it, or the default text while it is empty. </summary>
    public string value
    {
        get { return mValue; }
        set { mValue = value ?? ""; UpdateLabel(); }
    }

    public string defaultText
    {
        get { return mDefaultText; }
        set { mDefaultText = value ?? ""; UpdateLabel(); }
    }

    void UpdateLabel()
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null)
        {
            label.text = mValue.Length > 0 ? mValue : mDefaultText;
        }
    }

    public int characterLimit = 0;
    public OnReturnKey onReturnKey = OnReturnKey.Default;
}

public class UICamera : MonoBehaviour
{
    public static GameObject hoveredObject { get; set; }
    public static GameObject selectedObject { get; set; }
}
