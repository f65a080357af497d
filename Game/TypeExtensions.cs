/*
 * Gives GameObject and Transform extension shortcuts for looking up descendants by name, reading a
 * component off a named child, and getting a component or adding it when absent; beyond the root
 * lookup, only the child-component and get-or-add helpers have logic of their own.
 */
using System.Collections.Generic;
using GameUtils;
using UnityEngine;

/// <summary> Extension helpers on GameObject and Transform; those JALDALIXUtil already has forward to it. </summary>
public static class TypeExtensions
{
    /// <summary> The NGUI root, "UI Root". </summary>
    public static GameObject GetNGUIRoot()
    {
        // GameObject.Find sees only active objects, so this gives null while the root is inactive
        // or not loaded.
        return GameObject.Find("UI Root");
    }

    public static GameObject FindChild(this GameObject go, string name)
    {
        return JALDALIXUtil.FindGameObject(go, name);
    }

    public static T FindChildComponent<T>(this GameObject go, string name) where T : Component
    {
        GameObject child = go.FindChild(name);
        // Null both when no child has that name and when the child has no T.
        return child != null ? child.GetComponent<T>() : null;
    }

    public static GameObject FindGameObject(this GameObject go, string name, bool caseSensitive = true)
    {
        return JALDALIXUtil.FindGameObject(go, name, caseSensitive);
    }

    public static T FindGameObject<T>(this GameObject go, string name) where T : MonoBehaviour
    {
        return JALDALIXUtil.FindGameObject<T>(go, name);
    }

    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        // Adds T only when the object has none, so repeated calls hand back the same component.
        return component != null ? component : go.AddComponent<T>();
    }

    public static void DetachChildrenAndDestroy(this GameObject go, List<GameObject> ignoreList = null)
    {
        JALDALIXUtil.DetachChildrenAndDestroy(go, ignoreList);
    }

    public static void SetParentTransform(this Transform parent, Transform child)
    {
        JALDALIXUtil.SetParentTransform(parent, child);
    }
}
