/*
 * Drives the main game screen, which registers itself on the GameController stack the first time
 * it wakes. Each frame ActionUpdate filters the stick direction and records the name of a pressed
 * action. While the controller is active, it turns Select into OnPress and OnClick messages on the
 * current NavStop and turns directions into the neighbouring stop to focus.
 */
using UnityEngine;
using InControl;

/// <summary>
/// Controllable behaviour For Main Game Screen
/// </summary>
public class ControllableMainScreen : Controllable
{
    #region Member Data
    private bool m_controllerAdded;
    #endregion
    #region Member Functions
    protected override PlayerActions CreateActionInstance()
    {
        return new NavigationActions();
    }

    public override void ChildAwake()
    {
        base.ChildAwake();
        // The flag allows only one push per instance, even if ChildAwake runs again.
        if (!m_controllerAdded)
        {
            m_controllerAdded = true;
            GameController.PushControllable(this);
        }
    }

    public override void ChildStart()
    {
        base.ChildStart();
        // The timer is skipped while LoadController.s_running is true; base.ChildStart runs first
        // either way.
        if (LoadController.s_running == false)
        {
            Locator.Instance.Locate<WelcomBackController>().SetupDisplayTimer(1.0f);
        }
    }

    public override GameObject ActionUpdate()
    {
        NavigationActions navs = m_actions as NavigationActions;

        //Update directions for frame
        InputDevice device = InputManager.ActiveDevice;
        // Move has to be filtered with this frame's device direction before any Move state below
        // is read.
        navs.Move.Filter(device.Direction, Time.deltaTime);

        GameObject newTarget = null;
        // Every action pressed this frame is visited, so when several are pressed, the one later
        // in m_actions is the name kept.
        foreach (PlayerAction a in navs.m_actions)
        {
            if (a.WasPressed)
            {
                m_lastActionName = a.Name;
            }
        }

        if (GameController.ControllerActive)
        {
            if (CurrentNavStop != null)
            {
                if (navs.Select.WasReleased)
                {
                    CurrentNavStop.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
                    CurrentNavStop.gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                }
                else if (navs.KbSelect.WasReleased)
                {
                    CurrentNavStop.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
                    CurrentNavStop.gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                }

                // A press sends OnPress(true), and the matching release above sends OnClick and
                // then OnPress(false), mimicking a pointer press and release on the stop.
                // DontRequireReceiver avoids errors when no handler exists.
                if (navs.KbSelect.WasPressed || navs.Select.WasPressed)
                {
                    CurrentNavStop.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                }

                // Directions are ignored while the keyboard select key is held. Move uses
                // IsPressed, so it fires on every frame it is held, while the separate direction
                // actions fire on release. Down is checked last, so it wins.
                if (!navs.KbSelect.IsPressed)
                {
                    if (navs.Move.Left.IsPressed || navs.Left.WasReleased)
                    {
                        newTarget = CurrentNavStop.GetLeft();
                    }

                    if (navs.Move.Right.IsPressed || navs.Right.WasReleased)
                    {
                        newTarget = CurrentNavStop.GetRight();
                    }

                    if (navs.Move.Up.IsPressed || navs.Up.WasReleased)
                    {
                        newTarget = CurrentNavStop.GetUp();
                    }

                    if (navs.Move.Down.IsPressed || navs.Down.WasReleased)
                    {
                        newTarget = CurrentNavStop.GetDown();
                    }
                }
            }
        }

        return newTarget;
    }
    #endregion
}
