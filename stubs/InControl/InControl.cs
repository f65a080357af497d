// Stand-in for the InControl input library: one device whose buttons and keys are pressed by InputManager.Press (the
// player's "press" command), each for one frame; actions read their bound controls frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace InControl
{
    /// <summary>
    /// Holds input as a map from control names to the one frame each was pressed for; Press records
    /// the next frame, and every control, direction and player action asks IsDown about a frame, so
    /// WasPressed and WasReleased compare this frame with the last.
    /// </summary>
    public enum InputControlType
    {
        Action1,
        Action2,
        DPadUp,
        DPadDown,
        DPadLeft,
        DPadRight
    }

    public enum Key
    {
        Return,
        Space,
        Escape,
        Backspace,
        UpArrow,
        DownArrow,
        LeftArrow,
        RightArrow
    }

    public static class InputManager
    {
        static readonly Dictionary<string, int> s_pressedAt = new Dictionary<string, int>();
        static readonly InputDevice s_device = new InputDevice();

        public static InputDevice ActiveDevice
        {
            get { return s_device; }
        }

        /// <summary> Holds the control (an InputControlType or Key name) down through the next frame; false for an unknown name. </summary>
        public static bool Press(string control)
        {
            InputControlType button;
            Key key;
            if (!Enum.TryParse(control, out button) && !Enum.TryParse(control, out key))
            {
                return false;
            }
            s_pressedAt[control] = UnityEngine.Time.frameCount + 1;
            return true;
        }

        internal static bool IsDown(string control, int frame)
        {
            int pressedAt;
            return s_pressedAt.TryGetValue(control, out pressedAt) && pressedAt == frame;
        }

        public static bool AnyKeyIsPressed
        {
            get { return s_pressedAt.Keys.Any(control => IsDown(control, UnityEngine.Time.frameCount)); }
        }
    }

    public class OneAxisInputControl
    {
        readonly Func<int, bool> m_downAt;

        internal OneAxisInputControl(Func<int, bool> downAt)
        {
            m_downAt = downAt;
        }

        internal bool DownAt(int frame)
        {
            return m_downAt(frame);
        }

        public bool IsPressed
        {
            get { return m_downAt(UnityEngine.Time.frameCount); }
        }

        public bool WasPressed
        {
            get { return IsPressed && !m_downAt(UnityEngine.Time.frameCount - 1); }
        }

        public bool WasReleased
        {
            get { return !IsPressed && m_downAt(UnityEngine.Time.frameCount - 1); }
        }
    }

    public class TwoAxisInputControl
    {
        TwoAxisInputControl m_filtered;

        public OneAxisInputControl Left { get; private set; }
        public OneAxisInputControl Right { get; private set; }
        public OneAxisInputControl Up { get; private set; }
        public OneAxisInputControl Down { get; private set; }

        internal TwoAxisInputControl(Func<int, bool> left, Func<int, bool> right, Func<int, bool> down, Func<int, bool> up)
        {
            Left = new OneAxisInputControl(frame => left(frame) || m_filtered != null && m_filtered.Left.DownAt(frame));
            Right = new OneAxisInputControl(frame => right(frame) || m_filtered != null && m_filtered.Right.DownAt(frame));
            Down = new OneAxisInputControl(frame => down(frame) || m_filtered != null && m_filtered.Down.DownAt(frame));
            Up = new OneAxisInputControl(frame => up(frame) || m_filtered != null && m_filtered.Up.DownAt(frame));
        }

        /// <summary> From now on the directions of the other control count as this one's too. </summary>
        public void Filter(TwoAxisInputControl twoAxisInputControl, float deltaTime)
        {
            // The deltaTime argument is ignored here, and the link lasts until the next call.
            m_filtered = twoAxisInputControl == this ? null : twoAxisInputControl;
        }
    }

    public class InputDevice
    {
        public TwoAxisInputControl Direction { get; private set; }

        internal InputDevice()
        {
            Direction = new TwoAxisInputControl(frame => InputManager.IsDown("DPadLeft", frame), frame => InputManager.IsDown("DPadRight", frame),
                frame => InputManager.IsDown("DPadDown", frame), frame => InputManager.IsDown("DPadUp", frame));
        }
    }

    public class PlayerAction : OneAxisInputControl
    {
        readonly List<string> m_bindings;

        internal PlayerAction(string name, List<string> bindings, PlayerActionSet owner)
            : base(frame => !owner.m_destroyed && bindings.Any(control => InputManager.IsDown(control, frame)))
        {
            Name = name;
            m_bindings = bindings;
        }

        public string Name { get; private set; }

        public void AddDefaultBinding(InputControlType control)
        {
            m_bindings.Add(control.ToString());
        }

        public void AddDefaultBinding(Key key)
        {
            m_bindings.Add(key.ToString());
        }
    }

    public class PlayerTwoAxisAction : TwoAxisInputControl
    {
        internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
            : base(frame => negativeX.DownAt(frame), frame => positiveX.DownAt(frame), frame => negativeY.DownAt(frame), frame => positiveY.DownAt(frame))
        {
        }
    }

    public class PlayerActionSet
    {
        internal bool m_destroyed;

        protected PlayerAction CreatePlayerAction(string name)
        {
            return new PlayerAction(name, new List<string>(), this);
        }

        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
        {
            return new PlayerTwoAxisAction(negativeX, positiveX, negativeY, positiveY);
        }

        /// <summary> Its actions read as released from now on. </summary>
        public void Destroy()
        {
            m_destroyed = true;
        }
    }
}
