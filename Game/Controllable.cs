using UnityEngine;
using System;
using System.Collections.Generic;
using InControl;

/// <summary>
/// Base for a screen driven by controller or keyboard. Each subclass supplies its own
/// PlayerActions, and ControllableUpdate moves the selection between its NavStops.
/// </summary>
public abstract class Controllable : ProgressGameBase
{
    /// <summary>
    /// Returns the object to hover and select this frame. Returning null keeps the current
    /// selection.
    /// </summary>
    public delegate GameObject ActionUpdateCallback(PlayerActions action);
#region Static Data
    //Predicate For Searching NavStops for dead ones
    private static Predicate<NavStop> nullPred = delegate(NavStop nav)
    {
        return nav == null;
    };
#endregion
#region Member Data
    public List<NavStop> m_navStops = new List<NavStop>();
    public NavStop m_currentNavStop;

    //Input Action holder for current frame
    public PlayerActions m_actions;

    //Delegate to Handle Rest of Action Updates
    public ActionUpdateCallback m_actionUpdate = null;

    public string m_lastActionName;

    protected bool m_firstVisit = true;
    protected bool m_defaultSet = false;

    /// <summary>
    /// Only the keys matter, since every value is true. An empty filter allows every stop; a
    /// non-empty one allows only the stops it holds.
    /// </summary>
    private Dictionary<NavStop, bool> m_navFilter = new Dictionary<NavStop, bool>();

    protected NavStop m_lastNavStop;
#endregion
#region Member Functions

    public virtual NavStop CurrentNavStop
    {
        get
        {
            return m_currentNavStop;
        }
        set 
        {
            m_currentNavStop = value;
        }
    }

    /// <summary>
    /// Gets a list of Nav Stops on this controllable.
    /// </summary>
    public virtual List<NavStop> NavStopList
    {
        get
        {
            return m_navStops;
        }
    }

    void OnEnable()
    {
        // A new action set is made on every enable and destroyed on disable, so m_actions is only
        // usable while the component is enabled.
        m_actions = CreateActionInstance();
        m_actions.CreateWithDefaultBindings();

        OnControllEnable();
    }

    void OnDisable()
    {
        m_actions.Destroy();
        OnControllDisable();
    }
    /// <summary>
    /// Setup filtered Nav Stops from array
    /// </summary>
    /// <param name="navs"></param>
    public void SetFilteredStops(NavStop[] navs)
    {
        // Nulls and stops already present are skipped, so repeated calls are harmless.
        foreach (NavStop nav in navs)
        {
            if (nav != null && !m_navFilter.ContainsKey(nav))
            m_navFilter.Add(nav, true);
        }
    }

    /// <summary>
    /// Setup a single filtered Nav Stop
    /// </summary>
    /// <param name="nav"></param>
    public void SetFilteredStops(NavStop nav)
    {
        if (nav != null && !m_navFilter.ContainsKey(nav))
            m_navFilter.Add(nav, true);
    }

    /// <summary>
    /// Clear filtered navstops
    /// </summary>
    public void ClearFilteredStops()
    {
        m_navFilter.Clear();
    }

    /// <summary>
    /// Is Navstop currently Filtered
    /// </summary>
    /// <param name="nav"></param>
    /// <returns></returns>
    public bool IsFiltered(NavStop nav)
    {
        // "Filtered" means excluded. A null stop, or an empty filter, never counts as filtered.
        return nav != null && m_navFilter != null && m_navFilter.Count > 0 && !m_navFilter.ContainsKey(nav);
    }

    /// <summary>
    /// Is the Nav Stop on the Game Object Filtered
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    public bool IsFiltered(GameObject go)
    {
        if (go != null)
        {
            NavStop nav = go.GetComponent<NavStop>();
            return IsFiltered(nav);
        }
        return false;
    }

    /// <summary>
    /// Allows Controllable to set default next time the controllable is focused
    /// </summary>
    public void ClearDefaultSet()
    {
        m_defaultSet = false;
    }

    /// <summary>
    /// Helper to clear current widget selections
    /// </summary>
    public void ClearSelection()
    {
    }

    /// <summary>
    /// Overriden to take action when the GameController brings this
    /// controllable into focus.
    /// </summary>
    public virtual void OnControllerFocus()
    {
        
        // The default is chosen only on the first focus. Later focuses keep whatever
        // CurrentNavStop was, though ControllableUpdate retries while m_defaultSet is false.
        if (m_firstVisit)
        {
            m_defaultSet = SetDefaultSelection();
        }

        m_firstVisit = false;

        if (CurrentNavStop != null)
        {
            UICamera.hoveredObject = CurrentNavStop.gameObject;
        }
                
        // This also drops destroyed Unity objects, because they compare equal to null.
        CleanupDeadNavStops();
    }

    /// <summary>
    /// Take Action when the Controller When Gamecontroller brings focus
    /// to a different controllable other than 'this'
    /// </summary>
    public virtual void OnControllerLostFocus()
    {
    }

    /// <summary>
    /// Sets a default selected Nav Stop or First Stop if 
    /// one is not selected by Default
    /// </summary>
    /// <returns></returns>
    public bool SetDefaultSelection()
    {
        bool hasDefault = false;
        NavStop firstStop = null;
        // The first stop flagged as default wins if it is UI-enabled, hover-enabled and not
        // filtered. Otherwise the first enabled, unfiltered stop is used, and that one is not
        // required to be hover-enabled. The method returns false when nothing qualifies.
        foreach (NavStop nav in m_navStops)
        {
            if (nav != null && nav.m_defaultSelected && nav.UIEnabled()
                && nav.m_enableButtonHover && !IsFiltered(nav))
            {
                nav.OnSelected();
                firstStop = nav;
                CurrentNavStop = nav;
                hasDefault = true;
                break;
            }
            else if (firstStop == null && nav != null && nav.UIEnabled() && !IsFiltered(nav))
            {
                firstStop = nav;
            }
        }

        if (!hasDefault && firstStop != null)
        {
            firstStop.OnSelected();
            CurrentNavStop = firstStop;
            hasDefault = true;
        }

        return hasDefault;
    }

    /// <summary>
    /// Adds a navstop to local list
    /// </summary>
    /// <param name="nav"></param>
    public void AddNavStop(NavStop nav)
    {
        // Nulls and duplicates are accepted here. Nulls are only removed by CleanupDeadNavStops.
        m_navStops.Add(nav);
    }

    public void MakeNavStopActive(NavStop nav)
    {
        if (nav != null)
        {
            UICamera.selectedObject = null;
            UICamera.hoveredObject = null;
            nav.OnSelected();
        }
    }

    /// <summary>
    /// Removes all null navstops in the list
    /// </summary>
    public void CleanupDeadNavStops()
    {
        m_navStops.RemoveAll(Controllable.nullPred);
    }

    protected virtual void OnControllEnable()
    {
    }

    protected virtual void OnControllDisable()
    {
    }

    public void ControllableUpdate()
    {
        //if the controller isn't active ignore everything and use cursor/taps to navigate
        //the UI
        if (!GameController.ControllerActive)
            return;

        // This runs every frame until a default is found, and again whenever the current stop is
        // lost.
        if (m_defaultSet == false || CurrentNavStop == null)
        {
            m_defaultSet = SetDefaultSelection();
        }

        GameObject target = this.ActionUpdate();

        NavStop navToSelect = null;

        // A null target leaves UICamera state and CurrentNavStop unchanged.
        if (target != null)
        {
            UICamera.hoveredObject = target;
            UICamera.selectedObject = target;

            navToSelect = target.GetComponent<NavStop>();
        }

        SetSelection(navToSelect);
    }

    public void SetSelection(NavStop nav)
    {
        // Choosing the current stop again does nothing, so OnNavstopChanged fires only on a real
        // change.
        if (nav != null && nav != CurrentNavStop)
        {
            m_lastNavStop = CurrentNavStop;
            CurrentNavStop = nav;
            nav.OnSelected();
            OnNavstopChanged(nav, m_lastNavStop);
        }
    }

    public virtual GameObject ActionUpdate()
    {
        if (m_actionUpdate != null)
        {
            return m_actionUpdate(m_actions);
        }
        return null;
    }
    
    /// <summary>
    /// Inherited Controllables can override this to perform any action when
    /// a new navstop is selected
    /// </summary>
    /// <param name="nav"></param>
    public virtual void OnNavstopChanged(NavStop nav, NavStop last)
    {
    }

    /// <summary>
    /// Each Controllable is responsible for creating and updating
    /// the player actions for their game state
    /// </summary>
    /// <returns></returns>
    protected abstract PlayerActions CreateActionInstance();

#endregion
}
