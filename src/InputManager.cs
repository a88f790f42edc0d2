using System;
using UnityEngine;
using XInputDotNetPure;

// Reads the devices a player can hold (inputType): keyboard and mouse; Unity's joysticks 1-4 (joypad0-3) through
// UnityEngine.Input; XInput pads 1-4 (joypadX0-3) through XInputDotNetPure's GamePad; key_and_joypad is the keyboard
// and every active pad together. Every key, axis and button name is in the tables below (the host sets input by them).
// Pad states and vibrations move on once a frame: at the first call of the frame, and from GameManager.Update.
public static class InputManager {
	/* === Names ========================================================== */

	// Keyboard and mouse: moving (and menus) on WASD or the arrows, aiming with the mouse
	public static readonly KeyCode[] m_keysUp = { KeyCode.W, KeyCode.UpArrow };
	public static readonly KeyCode[] m_keysDown = { KeyCode.S, KeyCode.DownArrow };
	public static readonly KeyCode[] m_keysLeft = { KeyCode.A, KeyCode.LeftArrow };
	public static readonly KeyCode[] m_keysRight = { KeyCode.D, KeyCode.RightArrow };
	// keys per buttonType: advance, back, retry, start (none: the keyboard pauses on escape), escape, skipText
	public static readonly KeyCode[][] m_keysButton = {
		new KeyCode[] { KeyCode.Return, KeyCode.KeypadEnter },
		new KeyCode[] { KeyCode.Backspace },
		new KeyCode[] { KeyCode.R },
		new KeyCode[0],
		new KeyCode[] { KeyCode.Escape },
		new KeyCode[] { KeyCode.Space }
	};
	// per triggerType (fire, swap, fire2, swap2): a mouse button or a key (-1 / KeyCode.None: none)
	public static readonly int[] m_mouseTrigger = { 0, -1, -1, -1 };
	public static readonly KeyCode[] m_keysTrigger = { KeyCode.None, KeyCode.Space, KeyCode.None, KeyCode.None };
	public const int m_mouseButtonCount = 3;

	// Unity joysticks: joypad0-3 are joystick 1-4. Axes: left stick (up is +), right stick, triggers (0..1)
	public static readonly string[] m_joyMoveX = { "Horizontal Joy1", "Horizontal Joy2", "Horizontal Joy3", "Horizontal Joy4" };
	public static readonly string[] m_joyMoveY = { "Vertical Joy1", "Vertical Joy2", "Vertical Joy3", "Vertical Joy4" };
	public static readonly string[] m_joyAimX = { "Horizontal Aim Joy1", "Horizontal Aim Joy2", "Horizontal Aim Joy3", "Horizontal Aim Joy4" };
	public static readonly string[] m_joyAimY = { "Vertical Aim Joy1", "Vertical Aim Joy2", "Vertical Aim Joy3", "Vertical Aim Joy4" };
	public static readonly string[] m_joyFire = { "Fire Joy1", "Fire Joy2", "Fire Joy3", "Fire Joy4" };
	public static readonly string[] m_joySwap = { "Swap Joy1", "Swap Joy2", "Swap Joy3", "Swap Joy4" };

	// Pad buttons by number, as Unity numbers an Xbox pad's: 0 A, 1 B, 2 X, 3 Y, 4 LB, 5 RB, 6 Back, 7 Start.
	// A Unity joystick's are the keys JoyButton(pad, number) ("joystick 1 button 0"); an XInput pad's are its
	// GamePadButtons (and the DPad moves through menus).
	public const int m_padButtonCount = 8;
	// per buttonType: advance A, back B, retry Y, start Start, escape Back, skipText A
	public static readonly int[] m_padButton = { 0, 1, 3, 7, 6, 0 };
	// per triggerType: fire and swap are the right and left triggers; fire2 RB, swap2 LB
	public static readonly int[] m_padTriggerButton = { -1, -1, 5, 4 };
	public const float m_triggerThreshold = 0.5f;
	// Unity joysticks' stick dead zone (XInput pads use XInput's own)
	public const float m_deadZone = 0.2f;

	// What the options menu shows, per inputType
	public static readonly string[] m_inputNames = { "none", "keyboard or joypad", "keyboard and mouse",
		"joypad 1", "joypad 2", "joypad 3", "joypad 4", "xinput pad 1", "xinput pad 2", "xinput pad 3", "xinput pad 4" };

	public static string JoyButton (int _pad, int _button) {
		return "joystick " + (_pad + 1) + " button " + _button;
	}

	/* === State ========================================================== */

	// the pads, in the order they are asked (an Xbox pad shows as both: its XInput side first)
	private static readonly inputType[] m_pads = { inputType.joypadX0, inputType.joypadX1, inputType.joypadX2, inputType.joypadX3,
		inputType.joypad0, inputType.joypad1, inputType.joypad2, inputType.joypad3 };
	// the pads that key_and_joypad reads (SetAllPads / SetGameplayPads)
	private static bool[] m_padActive = { false, false, false, true, true, true, true, true, true, true, true };

	/// <summary>
	/// frameCount is never negative, so the first call always reads the pads.
	/// </summary>
	private static int m_frame = -1;
	private static float m_lastTime;
	private static bool[] m_xConnected = new bool[4];
	private static bool[,] m_xButton = new bool[4, m_padButtonCount];
	private static bool[,] m_xButtonLast = new bool[4, m_padButtonCount];
	private static Vector2[] m_xLeft = new Vector2[4];
	private static Vector2[] m_xRight = new Vector2[4];
	private static Vector2[] m_xDPad = new Vector2[4];
	private static Vector2[] m_xTriggers = new Vector2[4];
	private static PadVibrate[] m_vibrate = { new PadVibrate (), new PadVibrate (), new PadVibrate (), new PadVibrate () };

	// Reads the XInput pads and moves their vibrations on, once a frame
	public static void UpdatePads () {
		// Every query calls this, so the guard keeps the step to once per frame. A second step in
		// the same frame would copy m_xButton into m_xButtonLast and lose every press edge.
		if (m_frame == Time.frameCount) {
			return;
		}
		m_frame = Time.frameCount;
		float _time = Time.realtimeSinceStartup;
		// Real time, so timeScale does not slow vibrations. Max keeps a backwards clock from
		// giving a negative step.
		float _delta = Mathf.Max (0, _time - m_lastTime);
		m_lastTime = _time;
		bool _vibration = GameManager.getSetting (menuOptionsType.vibration) == 1;
		for (int i = 0; i < 4; i++) {
			GamePadState _state = GamePad.GetState ((PlayerIndex)i);
			bool _connected = _state.IsConnected;
			m_xConnected[i] = _connected;
			for (int b = 0; b < m_padButtonCount; b++) {
				// The last state is saved before the new read, because padButton's down test
				// compares the two.
				m_xButtonLast[i, b] = m_xButton[i, b];
				// A disconnected pad reads all released, so its buttons never stay held. A pad
				// that reconnects with A held gives a fresh press.
				m_xButton[i, b] = _connected && xButton (_state, b) == ButtonState.Pressed;
			}
			if (_connected) {
				m_xLeft[i] = new Vector2 (_state.ThumbSticks.Left.X, _state.ThumbSticks.Left.Y);
				m_xRight[i] = new Vector2 (_state.ThumbSticks.Right.X, _state.ThumbSticks.Right.Y);
				// Opposite directions cancel, so left and right together give x 0.
				m_xDPad[i] = new Vector2 ((_state.DPad.Right == ButtonState.Pressed ? 1 : 0) - (_state.DPad.Left == ButtonState.Pressed ? 1 : 0),
					(_state.DPad.Up == ButtonState.Pressed ? 1 : 0) - (_state.DPad.Down == ButtonState.Pressed ? 1 : 0));
				// x is the left trigger and y the right, and padTrigger reads fire from y.
				m_xTriggers[i] = new Vector2 (_state.Triggers.Left, _state.Triggers.Right);
			} else {
				m_xLeft[i] = m_xRight[i] = m_xDPad[i] = m_xTriggers[i] = Vector2.zero;
			}
			if (_vibration) {
				m_vibrate[i].UpdateVibration ((PlayerIndex)i, _delta);
			} else {
				// Ended every frame while the setting is off, so no vibration outlasts the switch.
				m_vibrate[i].EndVibration ((PlayerIndex)i);
			}
		}
	}

	/// <summary>
	/// Numbers follow m_padButton's table. Both 7 and any other number give Start.
	/// </summary>
	private static ButtonState xButton (GamePadState _state, int _button) {
		switch (_button) {
		case 0: return _state.Buttons.A;
		case 1: return _state.Buttons.B;
		case 2: return _state.Buttons.X;
		case 3: return _state.Buttons.Y;
		case 4: return _state.Buttons.LeftShoulder;
		case 5: return _state.Buttons.RightShoulder;
		case 6: return _state.Buttons.Back;
		default: return _state.Buttons.Start;
		}
	}

	/* === Pads =========================================================== */

	// Every pad drives key_and_joypad (menus)
	public static void SetAllPads () {
		foreach (inputType _pad in m_pads) {
			// Indexed by the inputType's value; m_padActive has one slot per inputType, like
			// m_inputNames.
			m_padActive[(int)_pad] = true;
		}
	}

	// Only the players' pads drive key_and_joypad (level select and stages); a player on key_and_joypad keeps them all
	public static void SetGameplayPads () {
		GameManager _script = GameManager.Script ();
		// Without a GameManager there are no players to choose by, so every pad is turned on.
		if (!_script) {
			SetAllPads ();
			return;
		}
		foreach (inputType _pad in m_pads) {
			// Cleared first so that only the pads set below stay on.
			m_padActive[(int)_pad] = false;
		}
		for (int i = 0; i < 4; i++) {
			inputType _input = _script.getPlayerInput (i);
			// One player on key_and_joypad reads every pad, so no pad is left out.
			if (_input == inputType.key_and_joypad) {
				SetAllPads ();
				return;
			}
			if (isPad (_input)) {
				m_padActive[(int)_input] = true;
			}
		}
	}

	private static bool isPad (inputType _input) {
		// Relies on joypad0 to joypadX3 being one contiguous run in inputType, with the XInput
		// four last.
		return _input >= inputType.joypad0 && _input <= inputType.joypadX3;
	}

	private static bool isXPad (inputType _input) {
		return _input >= inputType.joypadX0 && _input <= inputType.joypadX3;
	}

	private static bool padButton (inputType _pad, int _button, bool _down) {
		if (isXPad (_pad)) {
			int i = _pad - inputType.joypadX0;
			// Down means pressed now and released at the last UpdatePads step.
			return m_xButton[i, _button] && (!_down || !m_xButtonLast[i, _button]);
		}
		string _name = JoyButton (_pad - inputType.joypad0, _button);
		// Unity keeps its own down edge for joystick keys.
		return _down ? Input.GetKeyDown (_name) : Input.GetKey (_name);
	}

	private static bool padAnyDown (inputType _pad) {
		for (int b = 0; b < m_padButtonCount; b++) {
			if (padButton (_pad, b, true)) {
				return true;
			}
		}
		return false;
	}

	private static bool padTrigger (inputType _pad, triggerType _trigger) {
		// fire2 and swap2 are shoulder buttons, while fire and swap read the analog triggers.
		int _button = m_padTriggerButton[(int)_trigger];
		if (_button != -1) {
			return padButton (_pad, _button, false);
		}
		float _value;
		if (isXPad (_pad)) {
			Vector2 _triggers = m_xTriggers[_pad - inputType.joypadX0];
			_value = _trigger == triggerType.fire ? _triggers.y : _triggers.x;
		} else {
			int i = _pad - inputType.joypad0;
			_value = Input.GetAxis (_trigger == triggerType.fire ? m_joyFire[i] : m_joySwap[i]);
		}
		// The test is strictly above half pull, so a trigger at exactly 0.5 is not held.
		return _value > m_triggerThreshold;
	}

	// _stick: 0 left stick raw (an XInput pad's DPad first), 1 left stick, 2 right stick (zero inside the dead zone)
	private static Vector2 padAxis (inputType _pad, int _stick) {
		if (isXPad (_pad)) {
			int i = _pad - inputType.joypadX0;
			if (_stick == 0) {
				// A pressed DPad overrides the left stick.
				return m_xDPad[i] != Vector2.zero ? m_xDPad[i] : m_xLeft[i];
			}
			// XInput's own dead zones are in GetState's reading
			return Vector2.ClampMagnitude (_stick == 1 ? m_xLeft[i] : m_xRight[i], 1);
		} else {
			int i = _pad - inputType.joypad0;
			if (_stick == 0) {
				// Raw reading, with no dead zone or smoothing.
				return new Vector2 (Input.GetAxisRaw (m_joyMoveX[i]), Input.GetAxisRaw (m_joyMoveY[i]));
			}
			Vector2 _axis = _stick == 1 ? new Vector2 (Input.GetAxis (m_joyMoveX[i]), Input.GetAxis (m_joyMoveY[i])) : new Vector2 (Input.GetAxis (m_joyAimX[i]), Input.GetAxis (m_joyAimY[i]));
			// The dead zone applies to the vector's length: (0.1, 0.15) is about 0.18 long and
			// reads zero.
			if (_axis.magnitude < m_deadZone) {
				return Vector2.zero;
			}
			// Clamped so a diagonal is no longer than a straight push: (1, 1) becomes about (0.71,
			// 0.71).
			return Vector2.ClampMagnitude (_axis, 1);
		}
	}

	// the first active pad's axis that is not zero
	private static Vector2 activePadAxis (int _stick) {
		// The order of m_pads puts an Xbox pad's XInput reading ahead of its Unity joystick
		// reading.
		foreach (inputType _pad in m_pads) {
			if (m_padActive[(int)_pad]) {
				Vector2 _axis = padAxis (_pad, _stick);
				if (_axis != Vector2.zero) {
					return _axis;
				}
			}
		}
		return Vector2.zero;
	}

	/* === Keyboard and mouse ============================================= */

	private static bool anyKey (KeyCode[] _keys, bool _down) {
		foreach (KeyCode _key in _keys) {
			if (_down ? Input.GetKeyDown (_key) : Input.GetKey (_key)) {
				return true;
			}
		}
		return false;
	}

	private static Vector2 keyAxis () {
		// Opposing keys cancel, so W with S gives y 0.
		Vector2 _axis = new Vector2 ((anyKey (m_keysRight, false) ? 1 : 0) - (anyKey (m_keysLeft, false) ? 1 : 0),
			(anyKey (m_keysUp, false) ? 1 : 0) - (anyKey (m_keysDown, false) ? 1 : 0));
		return _axis;
	}

	private static bool keyTrigger (triggerType _trigger) {
		int _mouse = m_mouseTrigger[(int)_trigger];
		KeyCode _key = m_keysTrigger[(int)_trigger];
		return (_mouse != -1 && Input.GetMouseButton (_mouse)) || (_key != KeyCode.None && Input.GetKey (_key));
	}

	private static bool keyAnyDown () {
		if (anyKey (m_keysUp, true) || anyKey (m_keysDown, true) || anyKey (m_keysLeft, true) || anyKey (m_keysRight, true)) {
			return true;
		}
		foreach (KeyCode[] _keys in m_keysButton) {
			if (anyKey (_keys, true)) {
				return true;
			}
		}
		foreach (KeyCode _key in m_keysTrigger) {
			if (_key != KeyCode.None && Input.GetKeyDown (_key)) {
				return true;
			}
		}
		for (int b = 0; b < m_mouseButtonCount; b++) {
			if (Input.GetMouseButtonDown (b)) {
				return true;
			}
		}
		return false;
	}

	/* === Queries ======================================================== */

	// True on the frame the device pressed the button
	public static bool ButtonDown (inputType _input, buttonType _button) {
		UpdatePads ();
		if (_input == inputType.keyboard || _input == inputType.key_and_joypad) {
			// Indexed by buttonType. Start's row is empty, so the keyboard never sends start.
			if (anyKey (m_keysButton[(int)_button], true)) {
				return true;
			}
			if (_input == inputType.key_and_joypad) {
				foreach (inputType _pad in m_pads) {
					// Only pads turned on by SetAllPads or SetGameplayPads count.
					if (m_padActive[(int)_pad] && padButton (_pad, m_padButton[(int)_button], true)) {
						return true;
					}
				}
			}
			return false;
		}
		return isPad (_input) && padButton (_input, m_padButton[(int)_button], true);
	}

	// True while the device holds the trigger
	public static bool TriggerValue (inputType _input, triggerType _trigger) {
		UpdatePads ();
		if (_input == inputType.keyboard || _input == inputType.key_and_joypad) {
			if (keyTrigger (_trigger)) {
				return true;
			}
			if (_input == inputType.key_and_joypad) {
				foreach (inputType _pad in m_pads) {
					if (m_padActive[(int)_pad] && padTrigger (_pad, _trigger)) {
						return true;
					}
				}
			}
			return false;
		}
		return isPad (_input) && padTrigger (_input, _trigger);
	}

	// Menus: the keys or the left stick (or DPad) as they are, right and up positive
	public static Vector2 RawAxis (inputType _input) {
		UpdatePads ();
		return axis (_input, 0);
	}

	// Moving: the keys or the left stick, at most 1 long
	public static Vector2 MoveAxis (inputType _input) {
		UpdatePads ();
		return axis (_input, 1);
	}

	// Aiming with a pad's right stick (zero for the keyboard: the mouse aims)
	public static Vector2 JoypadAimAxis (inputType _input) {
		UpdatePads ();
		return axis (_input, 2);
	}

	private static Vector2 axis (inputType _input, int _stick) {
		if (_input == inputType.keyboard || _input == inputType.key_and_joypad) {
			// The mouse aims, so the keys give no aim axis.
			Vector2 _keys = _stick == 2 ? Vector2.zero : keyAxis ();
			if (_stick == 1) {
				// Moving clamps diagonals to length 1, while stick 0 keeps (1, 1) for menus.
				_keys = Vector2.ClampMagnitude (_keys, 1);
			}
			// For key_and_joypad, held keys win over pads. keyboard returns its keys even when
			// they are zero, and never a pad.
			if (_keys != Vector2.zero || _input == inputType.keyboard) {
				return _keys;
			}
			return activePadAxis (_stick);
		}
		if (isPad (_input)) {
			return padAxis (_input, _stick);
		}
		return Vector2.zero;
	}

	// The device that pressed a button this frame: the keyboard and mouse (any of their keys and buttons above) only
	// when _keyboard, then the pads (any of their eight buttons); inputType.none when nothing was pressed
	public static inputType PollForInput (bool _keyboard) {
		UpdatePads ();
		if (_keyboard && keyAnyDown ()) {
			return inputType.keyboard;
		}
		foreach (inputType _pad in m_pads) {
			// All eight pads are asked, active or not, so any pad can be picked.
			if (padAnyDown (_pad)) {
				return _pad;
			}
		}
		return inputType.none;
	}

	public static string getInputString (inputType _input) {
		int i = (int)_input;
		// A value outside the names table falls back to the enum's own name.
		return i >= 0 && i < m_inputNames.Length ? m_inputNames[i] : _input.ToString ();
	}

	/* === Vibration ====================================================== */

	// Left motor only
	public static void AddVibration (inputType _input, float _length, float _leftStart, float _leftEnd) {
		AddVibration (_input, _length, _leftStart, _leftEnd, 0, 0);
	}

	// XInput pads only (key_and_joypad: every active one); nothing when the vibration setting is off
	public static void AddVibration (inputType _input, float _length, float _leftStart, float _leftEnd, float _rightStart, float _rightEnd) {
		// Checked before anything else, so a call with the setting off changes no state.
		if (GameManager.getSetting (menuOptionsType.vibration) != 1) {
			return;
		}
		UpdatePads ();
		for (int i = 0; i < 4; i++) {
			inputType _pad = inputType.joypadX0 + i;
			// key_and_joypad reaches only active, connected XInput pads. Unity joysticks are never
			// vibrated.
			if (_input == _pad || (_input == inputType.key_and_joypad && m_padActive[(int)_pad] && m_xConnected[i])) {
				m_vibrate[i].AddVibration ((PlayerIndex)i, _length, _leftStart, _leftEnd, _rightStart, _rightEnd);
			}
		}
	}
}
