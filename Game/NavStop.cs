using UnityEngine;

/// <summary>
/// A stop of controller and keyboard navigation, on a button of a screen (m_controllable): its neighbours are the
/// enabled stops before it (left, up) and after it (right, down) in the screen's list.
/// </summary>
public class NavStop : MonoBehaviour
{
    public Controllable m_controllable;
    public bool m_defaultSelected;
    public bool m_enableButtonHover = true;

    public bool UIEnabled()
    {
        UIButton button = GetComponent<UIButton>();
        return gameObject.activeInHierarchy && (button == null || button.isEnabled);
    }

    public void OnSelected()
    {
        UICamera.hoveredObject = gameObject;
        UICamera.selectedObject = gameObject;
    }

    private GameObject Neighbour(int step)
    {
        var stops = m_controllable.NavStopList;
        for (int i = stops.IndexOf(this) + step; i >= 0 && i < stops.Count; i += step)
        {
            if (stops[i] != null && stops[i].UIEnabled())
            {
                return stops[i].gameObject;
            }
        }
        return null;
    }

    public GameObject GetLeft()
    {
        return Neighbour(-1);
    }

    public GameObject GetUp()
    {
        return Neighbour(-1);
    }

    public GameObject GetRight()
    {
        return Neighbour(1);
    }

    public GameObject GetDown()
    {
        return Neighbour(1);
    }

    public void DoOnClick()
    {
        gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary> Scrolls its scroll view to have it in the middle, when forced or when it is out of view. </summary>
    public void Recenter(bool force)
    {
        UIScrollView view = GetComponentInParent<UIScrollView>();
        UIPanel panel = view != null ? view.GetComponent<UIPanel>() : null;
        if (panel != null)
        {
            float offset = view.transform.position.y + panel.clipOffset.y - transform.position.y;
            if (force || Mathf.Abs(offset) > panel.baseClipRegion.w / 2)
            {
                view.MoveRelative(new Vector3(0f, offset, 0f));
            }
        }
    }
}
