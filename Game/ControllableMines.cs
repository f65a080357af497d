using UnityEngine;

/// <summary>
/// Controllable behaviour For Mines Screen
/// </summary>
public class ControllableMines : Controllable
{
    #region Member Functions
    /// <summary>
    /// Only the action set differs here. ActionUpdate falls back to the base m_actionUpdate
    /// delegate.
    /// </summary>
    protected override PlayerActions CreateActionInstance()
    {
        return new MineActions();
    }
    #endregion
}
