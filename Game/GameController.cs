using System.Collections.Generic;
using InControl;
using UnityEngine;

/// <summary>
/// Controller and keyboard navigation (in the Game scene): the screens that take the input form a stack, whose top is
/// updated each frame once a controller or key has been used; until then taps drive the screens.
/// </summary>
public class GameController : MonoBehaviour
{
    private static readonly List<Controllable> s_controllables = new List<Controllable>();
    private static bool s_controllerActive;

    public static bool ControllerActive
    {
        get { return s_controllerActive; }
    }

    private static Controllable Top
    {
        get
        {
            s_controllables.RemoveAll(c => c == null);
            return s_controllables.Count > 0 ? s_controllables[s_controllables.Count - 1] : null;
        }
    }

    public static void PushControllable(Controllable c)
    {
        if (Top != null && Top != c)
        {
            Top.OnControllerLostFocus();
        }
        s_controllables.Remove(c);
        s_controllables.Add(c);
        c.OnControllerFocus();
    }

    public static void PopControllable(Controllable c)
    {
        bool wasTop = Top == c;
        s_controllables.Remove(c);
        if (wasTop && Top != null)
        {
            Top.OnControllerFocus();
        }
    }

    void Update()
    {
        s_controllerActive |= InputManager.AnyKeyIsPressed;
        if (Top != null)
        {
            Top.ControllableUpdate();
        }
    }
}
