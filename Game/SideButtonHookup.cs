using UnityEngine;

/// <summary> Hooks a button to open a popup. </summary>
public static class SideButtonHookup
{
    /// <summary> The button named buttonName under go opens the T found under root. </summary>
    public static void LinkButton<T>(GameObject root, GameObject go, string buttonName) where T : MonoBehaviour
    {
        UIButton button = GameUtils.JALDALIXUtil.FindGameObject<UIButton>(go, buttonName);
        T popup = root.GetComponentInChildren<T>(true);
        if (button != null && popup != null)
        {
            button.onClick.Add(new EventDelegate(popup, "ActivateGameObject"));
        }
    }
}
