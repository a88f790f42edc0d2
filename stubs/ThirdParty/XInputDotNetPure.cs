// Stand-in for XInputDotNetPure (not available here): four XInput pads whose raw state the host sets (GamePad.SetState) and GetState reads back through XInput's dead zones; SetVibration records the motor values.
namespace XInputDotNetPure
{
    public enum PlayerIndex { One = 0, Two = 1, Three = 2, Four = 3 }

    // Released first so that a default (disconnected) state has nothing pressed.
    public enum ButtonState { Released = 0, Pressed = 1 }

    public struct GamePadButtons
    {
        public ButtonState Start, Back, LeftStick, RightStick, LeftShoulder, RightShoulder, Guide, A, B, X, Y;
    }

    public struct GamePadDPad
    {
        public ButtonState Up, Down, Left, Right;
    }

    public struct GamePadThumbSticks
    {
        public struct StickValue
        {
            public float X, Y;
            public StickValue(float x, float y) { X = x; Y = y; }
        }
        public StickValue Left, Right;
    }

    public struct GamePadTriggers
    {
        public float Left, Right;
    }

    /// <summary>One reading of a pad. Stick axes are -1..1 and triggers 0..1.</summary>
    public struct GamePadState
    {
        public bool IsConnected;
        public GamePadButtons Buttons;
        public GamePadDPad DPad;
        public GamePadThumbSticks ThumbSticks;
        public GamePadTriggers Triggers;
    }

    public static class GamePad
    {
        // XInput's recommended dead zones, as fractions of full range.
        const float LeftStickDeadZone = 7849f / 32767f, RightStickDeadZone = 8689f / 32767f, TriggerDeadZone = 30f / 255f;

        static readonly GamePadState[] states = new GamePadState[4];
        static readonly float[] leftMotor = new float[4], rightMotor = new float[4];
        static GamePad() { UnityEngine.Host.Resetting += Reset; }

        /// <summary>Host: sets the raw reading of a pad (before dead zones).</summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState state) { states[(int)playerIndex] = state; }

        /// <summary>Host: the motor values last given to SetVibration.</summary>
        public static (float left, float right) GetVibration(PlayerIndex playerIndex)
        {
            return (leftMotor[(int)playerIndex], rightMotor[(int)playerIndex]);
        }

        /// <summary>Host: disconnects every pad and clears the motors.</summary>
        public static void Reset()
        {
            System.Array.Clear(states, 0, 4); System.Array.Clear(leftMotor, 0, 4); System.Array.Clear(rightMotor, 0, 4);
        }

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            GamePadState s = states[(int)playerIndex];
            if (!s.IsConnected) return new GamePadState();
            s.ThumbSticks.Left = Stick(s.ThumbSticks.Left, LeftStickDeadZone);
            s.ThumbSticks.Right = Stick(s.ThumbSticks.Right, RightStickDeadZone);
            s.Triggers.Left = DeadZone(Clamp(s.Triggers.Left, 0f), TriggerDeadZone);
            s.Triggers.Right = DeadZone(Clamp(s.Triggers.Right, 0f), TriggerDeadZone);
            return s;
        }

        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            GamePad.leftMotor[(int)playerIndex] = leftMotor;
            GamePad.rightMotor[(int)playerIndex] = rightMotor;
        }

        // Each axis on its own (XInput's IndependentAxes dead zone).
        static GamePadThumbSticks.StickValue Stick(GamePadThumbSticks.StickValue v, float dz)
        {
            return new GamePadThumbSticks.StickValue(DeadZone(Clamp(v.X, -1f), dz), DeadZone(Clamp(v.Y, -1f), dz));
        }

        // XInput's dead zone: values inside are 0, the rest is rescaled to the full range.
        static float DeadZone(float v, float dz)
        {
            if (v < -dz) v += dz; else if (v > dz) v -= dz; else return 0f;
            return Clamp(v / (1f - dz), -1f);
        }

        static float Clamp(float v, float min) { return v < min ? min : v > 1f ? 1f : v; }
    }
}
