// Stand-in for NGUI's layout and scrolling: UIGrid, UITable, UIScrollView, UIDragScrollView, UICenterOnChild.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary> Lays its active children out in a column of fixed cells, sorted by onCustomSort when it is set. </summary>
public class UIGrid : MonoBehaviour
{
    public float cellHeight = 100f;
    public Comparison<Transform> onCustomSort;

    void Start()
    {
        Reposition();
    }

    public List<Transform> GetChildList()
    {
        List<Transform> list = NGUITools.ActiveChildren(transform);
        if (onCustomSort != null)
        {
            list.Sort(onCustomSort);
        }
        return list;
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index < list.Count ? list[index] : null;
    }

    /// <summary> Takes the child out of the grid (it is not destroyed) and closes the gap. </summary>
    public bool RemoveChild(Transform t)
    {
        if (t == null || !GetChildList().Contains(t))
        {
            return false;
        }
        t.parent = null;
        Reposition();
        return true;
    }

    public void Reposition()
    {
        List<Transform> list = GetChildList();
        for (int i = 0; i < list.Count; i++)
        {
            list[i].localPosition = new Vector3(0f, -i * cellHeight, 0f);
        }
    }
}

/// <summary> Stacks its active children downwards, each as tall as its widgets, in the chosen order. </summary>
public class UITable : MonoBehaviour
{
    public enum Sorting
    {
        None,
        Custom
    }

    public Sorting sorting = Sorting.None;
    public Comparison<Transform> onCustomSort;
    bool mReposition;

    /// <summary> Repositions at the end of the frame. </summary>
    public bool repositionNow
    {
        set { mReposition = value; }
    }

    void Start()
    {
        Reposition();
    }

    void LateUpdate()
    {
        if (mReposition)
        {
            mReposition = false;
            Reposition();
        }
    }

    public List<Transform> GetChildList()
    {
        List<Transform> list = NGUITools.ActiveChildren(transform);
        if (sorting == Sorting.Custom && onCustomSort != null)
        {
            list.Sort(onCustomSort);
        }
        return list;
    }

    public void Reposition()
    {
        float y = 0f;
        foreach (Transform child in GetChildList())
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(child);
            child.localPosition = new Vector3(0f, y - b.max.y * child.localScale.y, child.localPosition.z);
            y -= (b.max.y - b.min.y) * child.localScale.y;
        }
    }
}

/// <summary> Moves its content and the clipping of the panel on its object together. </summary>
public class UIScrollView : MonoBehaviour
{
    public float scrollStep = 50f;
    Vector3 mStartPosition;
    Vector2 mStartOffset;
    bool mRemembered;

    void Remember()
    {
        if (!mRemembered)
        {
            mRemembered = true;
            mStartPosition = transform.localPosition;
            UIPanel panel = GetComponent<UIPanel>();
            mStartOffset = panel != null ? panel.clipOffset : new Vector2(0f, 0f);
        }
    }

    public void MoveRelative(Vector3 relative)
    {
        Remember();
        transform.localPosition = transform.localPosition + relative;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.clipOffset = new Vector2(panel.clipOffset.x - relative.x, panel.clipOffset.y - relative.y);
        }
    }

    /// <summary> A positive delta (the wheel turned up) brings earlier content into view. </summary>
    public void Scroll(float delta)
    {
        MoveRelative(new Vector3(0f, -delta * scrollStep, 0f));
    }

    /// <summary> Back to where the content started. </summary>
    public void ResetPosition()
    {
        Remember();
        transform.localPosition = mStartPosition;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.clipOffset = mStartOffset;
        }
    }
}

/// <summary> Hands the drags on its object to the scroll view; drags do not happen here. </summary>
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

/// <summary> Centres a scroll view on a child after a drag; drags do not happen here. </summary>
public class UICenterOnChild : MonoBehaviour
{
}
