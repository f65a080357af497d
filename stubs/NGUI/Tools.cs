// Stand-in for NGUI's static helpers: NGUITools, NGUIMath and NGUIText.
using System.Collections.Generic;
using UnityEngine;

public class NGUITools
{
    internal static List<Transform> ActiveChildren(Transform parent)
    {
        var list = new List<Transform>();
        for (int i = 0; i < parent.childCount; i++)
        {
            if (parent.GetChild(i).gameObject.activeSelf)
            {
                list.Add(parent.GetChild(i));
            }
        }
        return list;
    }

    /// <summary> A copy of the prefab under the parent, placed at the parent's origin on the parent's layer. </summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        go.name = prefab.name;
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }

    public static bool GetActive(Behaviour mb)
    {
        return mb && mb.enabled && mb.gameObject.activeInHierarchy;
    }

    /// <summary> The topmost ancestor. </summary>
    public static GameObject GetRoot(GameObject go)
    {
        Transform t = go.transform;
        while (t.parent != null)
        {
            t = t.parent;
        }
        return t.gameObject;
    }
}

public class NGUIMath
{
    /// <summary> The box around the active widgets at and under trans, in trans's local space (rotation aside). </summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0)
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
        Vector3 origin = trans.position, scale = trans.lossyScale;
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0f), max = new Vector3(float.MinValue, float.MinValue, 0f);
        foreach (var w in widgets)
        {
            Vector3 center = Vector3.Divide(w.transform.position - origin, scale);
            Vector3 half = Vector3.Divide(Vector3.Scale(w.transform.lossyScale, new Vector3(w.width, w.height, 0f)), scale) * 0.5f;
            min = new Vector3(System.Math.Min(min.x, center.x - half.x), System.Math.Min(min.y, center.y - half.y), 0f);
            max = new Vector3(System.Math.Max(max.x, center.x + half.x), System.Math.Max(max.y, center.y + half.y), 0f);
        }
        return Bounds.FromMinMax(min, max);
    }
}

public class NGUIText
{
    public enum Alignment
    {
        Automatic,
        Left,
        Center,
        Right,
        Justified
    }
}
