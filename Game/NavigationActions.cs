/*
 * Builds the navigation action set: each action is made through an Action helper, which creates
 * it, binds its gamepad buttons or keys and records it in m_actions. Move is a two-axis action
 * over four d-pad actions that are recorded as well.
 */
using System.Collections.Generic;
using InControl;

/// <summary>
/// Moving through a screen's stops: Move on the gamepad's d-pad, Left/Right/Up/Down on the arrow keys, Select on the
/// gamepad's A, KbSelect on Return and Space, Back on the gamepad's B, Escape and Backspace.
/// </summary>
public class NavigationActions : PlayerActions
{
    public PlayerAction Select;
    public PlayerAction KbSelect;
    public PlayerAction Back;
    public PlayerAction Left;
    public PlayerAction Right;
    public PlayerAction Up;
    public PlayerAction Down;
    public PlayerTwoAxisAction Move;
    /// <summary>
    /// Holds every action made through Action, in the order made, the four d-pad actions under Move
    /// included.
    /// </summary>
    public List<PlayerAction> m_actions = new List<PlayerAction>();

    private PlayerAction Action(string name, params InputControlType[] buttons)
    {
        PlayerAction action = CreatePlayerAction(name);
        foreach (InputControlType button in buttons)
        {
            action.AddDefaultBinding(button);
        }
        m_actions.Add(action);
        return action;
    }

    private PlayerAction Action(string name, params Key[] keys)
    {
        // The key overload goes through the button overload with no buttons, so the action is
        // created and added to m_actions just once.
        PlayerAction action = Action(name, new InputControlType[0]);
        foreach (Key key in keys)
        {
            action.AddDefaultBinding(key);
        }
        return action;
    }

    public override void CreateWithDefaultBindings()
    {
        Select = Action("Select", InputControlType.Action1);
        KbSelect = Action("KbSelect", Key.Return, Key.Space);
        Back = Action("Back", InputControlType.Action2);
        // Back has both a gamepad button and keys, so its keys are bound after the button helper
        // returns.
        Back.AddDefaultBinding(Key.Escape);
        Back.AddDefaultBinding(Key.Backspace);
        Left = Action("Left", Key.LeftArrow);
        Right = Action("Right", Key.RightArrow);
        Up = Action("Up", Key.UpArrow);
        Down = Action("Down", Key.DownArrow);
        // Order is negative X, positive X, negative Y, positive Y, so d-pad down is the low end of
        // the vertical axis.
        Move = CreateTwoAxisPlayerAction(Action("Move Left", InputControlType.DPadLeft), Action("Move Right", InputControlType.DPadRight),
            Action("Move Down", InputControlType.DPadDown), Action("Move Up", InputControlType.DPadUp));
    }
}
