using InControl;

/// <summary> The base of the game's action sets: each makes its actions and binds them to the gamepad and the keyboard. </summary>
public class PlayerActions : PlayerActionSet
{
    public virtual void CreateWithDefaultBindings()
    {
    }
}
