// Scripted input for the game's start: a plain text file, one run of frames per line, holding that line's input.
//
//   <frames> [<input>; <input>; ...]      # comment
//
//   key <name>              a key held: a KeyCode (Return, DownArrow, W, Space, Mouse0, Joystick1Button0) or Unity's
//                           key name ("joystick 2 button 0")
//   button <name>           a virtual button held ("Fire1")
//   axis <name> <value>     an axis held ("Horizontal Joy1" 1)
//   pad <n> <part> ...      XInput pad n (1-4) plugged in (it stays plugged in), holding: A B X Y LB RB Back Start,
//                           Up Down Left Right (DPad), lstick <x> <y>, rstick <x> <y>, lt <v>, rt <v>
//   mouse <x> <y>           the pointer, in pixels from the bottom left (it stays where it is put)
//   mouse <object>          the pointer over a scene object at the run's start, by name or path ("levelSelect/select",
//                           "enemyKeg(Clone)": the first active one); left where it is when there is none
//   mouse tag <tag>         the pointer over the active object with that tag nearest the middle of the screen (the
//                           players): "mouse tag enemy; click" aims and fires at the nearest enemy
//   click [<button>]        a mouse button held (0, the left one, when not given)
//   gui <text>              presses the GUI button (or toggle) with that text on the run's first frame
//
// What a line holds is pressed on its first frame (unless the line before held it too: leave a frame between two
// presses of a key) and released after its last frame; a line with only a number waits. "repeat <n>" ... "end"
// plays the lines between n times. Names with spaces go in double quotes. The key, axis and button names the game
// reads are in InputManager's tables (src/InputManager.cs).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using XInputDotNetPure;

public class ScriptedInput
{
	/// <summary>
	/// One line of the file: how many frames it lasts, its 1-based line number for error messages,
	/// and its inputs, each as a list of words.
	/// </summary>
	class Run { public int frames; public int line; public List<List<string>> inputs = new List<List<string>>(); }

	readonly List<Run> m_runs = new List<Run>();
	/// <summary>
	/// These hold what the previous run held, so Apply sends only the changes.
	/// </summary>
	readonly HashSet<string> m_keys = new HashSet<string>(), m_buttons = new HashSet<string>(), m_axes = new HashSet<string>();
	/// <summary>
	/// A pad stays plugged in once any line names it.
	/// </summary>
	readonly bool[] m_pads = new bool[4];
	int m_mouseButtons;

	public static ScriptedInput Load(string path) { return Parse(File.ReadAllText(path)); }

	public static ScriptedInput Parse(string text)
	{
		ScriptedInput input = new ScriptedInput();
		// A '\r' left at the end of a line is whitespace to Words, so CRLF files parse too.
		string[] lines = text.Split('\n');
		int repeatFrom = -1, repeats = 0;
		for (int n = 0; n < lines.Length; n++)
		{
			List<string> words = Words(lines[n]);
			if (words.Count == 0) continue;
			// A repeat inside a block is not taken as one: it then fails as a line without a frame
			// count.
			if (words[0] == "repeat" && words.Count == 2 && repeatFrom < 0 && int.TryParse(words[1], out repeats)) { repeatFrom = input.m_runs.Count; continue; }
			if (words[0] == "end" && words.Count == 1 && repeatFrom >= 0)
			{
				List<Run> block = input.m_runs.GetRange(repeatFrom, input.m_runs.Count - repeatFrom);
				// The block was already added once, so n − 1 copies follow: "repeat 3" plays it
				// three times. With 0 or 1 it plays once. An unclosed block also plays once.
				for (int i = 1; i < repeats; i++) input.m_runs.AddRange(block);
				repeatFrom = -1;
				continue;
			}
			Run run = new Run { line = n + 1 };
			// Every line other than repeat and end must start with its frame count.
			if (!int.TryParse(words[0], out run.frames)) throw new FormatException("line " + (n + 1) + ": a line starts with its number of frames");
			List<string> current = null;
			for (int i = 1; i < words.Count; i++)
			{
				// ';' closes the current input; two in a row add nothing.
				if (words[i] == ";") { current = null; continue; }
				if (current == null) run.inputs.Add(current = new List<string>());
				current.Add(words[i]);
			}
			input.m_runs.Add(run);
		}
		return input;
	}

	// Words of a line: quoted strings kept whole, ';' apart, '#' to the end of the line left out
	static List<string> Words(string line)
	{
		List<string> words = new List<string>();
		int i = 0;
		while (i < line.Length)
		{
			char c = line[i];
			if (c == '#') break;
			if (char.IsWhiteSpace(c)) { i++; continue; }
			if (c == ';') { words.Add(";"); i++; continue; }
			if (c == '"')
			{
				int end = line.IndexOf('"', i + 1);
				// An unclosed quote runs to the end of the line, and "" gives an empty word.
				if (end < 0) end = line.Length;
				words.Add(line.Substring(i + 1, end - i - 1));
				i = end + 1;
				continue;
			}
			int start = i;
			while (i < line.Length && !char.IsWhiteSpace(line[i]) && line[i] != ';' && line[i] != '#') i++;
			words.Add(line.Substring(start, i - start));
		}
		return words;
	}

	public int Frames
	{
		// The total includes the copies that repeat makes.
		get { int n = 0; foreach (Run run in m_runs) n += run.frames; return n; }
	}

	// Plays the runs, calling frame() once per frame; stops when it returns false or after maxFrames (-1: no limit)
	public void Play(Func<bool> frame, int maxFrames = -1)
	{
		int played = 0;
		foreach (Run run in m_runs)
		{
			// Inputs are applied before the line's frames. A 0-frame line still applies them (a
			// gui click, for example) but plays no frame.
			Apply(run);
			for (int i = 0; i < run.frames; i++)
			{
				// With maxFrames at −1, played never equals it, so there is no limit.
				if (played == maxFrames || !frame()) return;
				played++;
			}
		}
		// After the last line, everything is released. Pads stay plugged in, holding nothing.
		Apply(new Run());
		while (maxFrames > played && frame()) played++;
	}

	void Apply(Run run)
	{
		HashSet<string> keys = new HashSet<string>(), buttons = new HashSet<string>();
		Dictionary<string, float> axes = new Dictionary<string, float>();
		GamePadState[] pads = new GamePadState[4];
		int mouseButtons = 0;
		foreach (List<string> input in run.inputs)
		{
			try
			{
				// A missing word throws ArgumentOutOfRangeException, which is an
				// ArgumentException; a bad pad number throws IndexOutOfRangeException. Both are
				// caught below and reported with the line.
				switch (input[0])
				{
				case "key": keys.Add(input[1]); break;
				case "button": buttons.Add(input[1]); break;
				case "axis": axes[input[1]] = Number(input[2]); break;
				case "pad": Pad(input, pads); break;
				case "mouse": Mouse(input); break;
				// Button 0 sets bit 1, button 1 sets bit 2, button 2 sets bit 4. Only these three
				// bits are applied.
				case "click": mouseButtons |= 1 << (input.Count > 1 ? int.Parse(input[1]) : 0); break;
				case "gui": Host.ClickGUI(input[1]); break;
				default: throw new FormatException("unknown input '" + input[0] + "'");
				}
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
			{
				throw new FormatException("line " + run.line + ": " + string.Join(" ", input) + ": " + e.Message);
			}
		}
		// Releases go before presses. Only changes are sent, so a key held on two lines in a row
		// stays down with no new press.
		foreach (string key in m_keys) if (!keys.Contains(key)) SetKey(key, false);
		foreach (string key in keys) if (!m_keys.Contains(key)) SetKey(key, true);
		foreach (string button in m_buttons) if (!buttons.Contains(button)) Host.SetButton(button, false);
		foreach (string button in buttons) if (!m_buttons.Contains(button)) Host.SetButton(button, true);
		foreach (string axis in m_axes) if (!axes.ContainsKey(axis)) Host.SetAxis(axis, 0f);
		// Axes are set on every run, even when their value is unchanged.
		foreach (var axis in axes) Host.SetAxis(axis.Key, axis.Value);
		for (int b = 0; b < 3; b++) if ((mouseButtons & (1 << b)) != (m_mouseButtons & (1 << b))) Host.SetMouseButton(b, (mouseButtons & (1 << b)) != 0);
		// Every plugged pad gets its state, and a pad not named on this line is sent with nothing
		// held.
		for (int p = 0; p < 4; p++) if (m_pads[p]) { pads[p].IsConnected = true; GamePad.SetState((PlayerIndex)p, pads[p]); }
		m_keys.Clear(); m_keys.UnionWith(keys);
		m_buttons.Clear(); m_buttons.UnionWith(buttons);
		m_axes.Clear(); m_axes.UnionWith(axes.Keys);
		m_mouseButtons = mouseButtons;
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse the same in every locale.
	/// </summary>
	static float Number(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

	static void SetKey(string name, bool down)
	{
		// KeyCode names are matched ignoring case; anything else is passed on as Unity's key name.
		if (Enum.TryParse(name, true, out KeyCode key)) Host.SetKey(key, down);
		else Host.SetKey(name, down);
	}

	void Pad(List<string> input, GamePadState[] pads)
	{
		// Pads 1–4 map to indexes 0–3.
		int p = int.Parse(input[1]) - 1;
		m_pads[p] = true;
		GamePadState s = pads[p];
		for (int i = 2; i < input.Count; i++)
		{
			switch (input[i].ToLowerInvariant())
			{
			case "a": s.Buttons.A = ButtonState.Pressed; break;
			case "b": s.Buttons.B = ButtonState.Pressed; break;
			case "x": s.Buttons.X = ButtonState.Pressed; break;
			case "y": s.Buttons.Y = ButtonState.Pressed; break;
			case "lb": s.Buttons.LeftShoulder = ButtonState.Pressed; break;
			case "rb": s.Buttons.RightShoulder = ButtonState.Pressed; break;
			case "back": s.Buttons.Back = ButtonState.Pressed; break;
			case "start": s.Buttons.Start = ButtonState.Pressed; break;
			case "up": s.DPad.Up = ButtonState.Pressed; break;
			case "down": s.DPad.Down = ButtonState.Pressed; break;
			case "left": s.DPad.Left = ButtonState.Pressed; break;
			case "right": s.DPad.Right = ButtonState.Pressed; break;
			// The next two words are the x and y values.
			case "lstick": s.ThumbSticks.Left = new GamePadThumbSticks.StickValue(Number(input[++i]), Number(input[++i])); break;
			case "rstick": s.ThumbSticks.Right = new GamePadThumbSticks.StickValue(Number(input[++i]), Number(input[++i])); break;
			case "lt": s.Triggers.Left = Number(input[++i]); break;
			case "rt": s.Triggers.Right = Number(input[++i]); break;
			default: throw new FormatException("unknown pad part '" + input[i] + "'");
			}
		}
		pads[p] = s;
	}

	static void Mouse(List<string> input)
	{
		// "mouse x y" has at least three words. "mouse name" has two, so a name with spaces must
		// be quoted.
		if (input.Count > 2 && input[1] != "tag")
		{
			Host.SetMousePosition(new Vector3(Number(input[1]), Number(input[2]), 0f));
			return;
		}
		Camera camera = Camera.main;
		// With no main camera the pointer is left where it is.
		if (camera == null) return;
		Vector3 middle = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f), best = Vector3.zero;
		bool found = false;
		// GameObject.Find finds only active objects; when it finds none, the null it returns is
		// skipped below.
		GameObject[] targets = input[1] == "tag" ? GameObject.FindGameObjectsWithTag(input[2]) : new[] { GameObject.Find(input[1]) };
		foreach (GameObject target in targets)
		{
			if (target == null) continue;
			Vector3 p = camera.WorldToScreenPoint(target.transform.position);
			// Depth is dropped, so "nearest" is measured on the screen.
			p.z = 0f;
			if (!found || (p - middle).sqrMagnitude < (best - middle).sqrMagnitude) { best = p; found = true; }
		}
		if (found) Host.SetMousePosition(best);
	}
}
