using System;
using System.Collections;
using UnityEngine;

// The game's settings, volumes, players, scores and menu memory. Lives on "GameManager(Clone)" (tag "gamemanager"),
// made once by MainGameObjectLoader (or LevelManager) from the GameManager prefab, beside levelList and weaponList,
// and kept across level loads. Saved values are in PlayerPrefs; the players' devices and the menu memory are kept
// by the one instance for the session.
[Serializable]
public class GameManager : MonoBehaviour
{
	// PlayerPrefs keys of the volumes (menuVolumeControlScript writes the same keys), indexed by volumeType
	private static readonly string[] m_volumeKeys = { "volumeSfx", "volumeVoice", "volumeMusic" };
	/// <summary>
	/// Played volume is the square of this, so the default plays at 0.5625.
	/// </summary>
	private const float m_volumeDefault = 0.75f;

	// PlayerPrefs keys of the settings, indexed by menuOptionsType (input is player one's device, not saved)
	private static readonly string[] m_settingKeys = { "settingFullscreen", "settingResolution", "settingQuality", "settingVsync", "settingVibration", null };

	// device of each player (inputType.none = not joined)
	private inputType[] m_playerInput = { inputType.none, inputType.none, inputType.none, inputType.none };
	private int m_menuOnReturn;
	private int m_menuItemOnReturn;
	private bool m_levelSelectOnReturn;
	private bool m_levelSelectOnReturnRead;
	private int m_bossSkipMode;

	public virtual void Awake()
	{
		// The player devices and menu memory live only in this instance, so it must survive scene
		// changes.
		DontDestroyOnLoad(gameObject);
	}

	public virtual void Update()
	{
		// pad states and vibrations move on once a frame, whoever reads input
		InputManager.UpdatePads();
		// a level select request is used up by the scene that read it (its Start methods, this frame)
		if (m_levelSelectOnReturnRead)
		{
			m_levelSelectOnReturn = false;
			m_levelSelectOnReturnRead = false;
		}
	}

	// The GameManager of the "gamemanager" object (null when there is none)
	public static GameManager Script()
	{
		// This looks up the tag on every call. When several objects carry the tag, Unity returns
		// one of them.
		GameObject _object = GameObject.FindWithTag("gamemanager");
		if (_object)
		{
			return (GameManager)_object.GetComponent(typeof(GameManager));
		}
		return null;
	}

	/* === Volumes ========================================================= */

	// The slider's value, 0..1
	public static float getRawVolume(volumeType _type)
	{
		// _type must be 0..2; other values throw on the array index.
		return PlayerPrefs.GetFloat(m_volumeKeys[(int)_type], m_volumeDefault);
	}

	// Back to the default; returns it
	public static float resetRawVolume(volumeType _type)
	{
		PlayerPrefs.SetFloat(m_volumeKeys[(int)_type], m_volumeDefault);
		return m_volumeDefault;
	}

	// The volumes that audio sources use: the square of the slider's value, as the volume menu sets its own source
	public static float getVolumeSFX()
	{
		float _raw = getRawVolume(volumeType.sfx);
		// Example: a slider at 0.5 plays at 0.25.
		return _raw * _raw;
	}

	public static float getVolumeVoice()
	{
		float _raw = getRawVolume(volumeType.voice);
		return _raw * _raw;
	}

	public static float getVolumeMusic()
	{
		float _raw = getRawVolume(volumeType.music);
		return _raw * _raw;
	}

	/* === Settings ======================================================== */
	// fullscreen: 0 fullscreen, 1 windowed; resolution: index into Screen.resolutions, -1 the last (largest);
	// quality: index into QualitySettings.names; vsync: 0 off, 1 on; vibration: 0 disabled, 1 enabled;
	// input: player one's device (inputType)

	private static int getSettingDefault(menuOptionsType _type)
	{
		switch (_type)
		{
		case menuOptionsType.resolution:
			// -1 stands for the largest resolution and is resolved when the settings are applied.
			return -1;
		case menuOptionsType.quality:
			return QualitySettings.names.Length - 1;
		case menuOptionsType.vsync:
			return 1;
		case menuOptionsType.vibration:
			return 1;
		}
		// fullscreen (0 = fullscreen) and anything without a case default to 0.
		return 0;
	}

	public static int getSetting(menuOptionsType _type)
	{
		if (_type == menuOptionsType.input)
		{
			GameManager _script = Script();
			return _script ? (int)_script.getPlayerInput(0) : (int)inputType.none;
		}
		int _value = PlayerPrefs.GetInt(m_settingKeys[(int)_type], getSettingDefault(_type));
		// A saved index past the current list falls back to the largest, for example after a
		// change of display.
		if (_type == menuOptionsType.resolution && _value >= Screen.resolutions.Length)
		{
			_value = -1;
		}
		else if (_type == menuOptionsType.quality && _value >= QualitySettings.names.Length)
		{
			// A saved quality past the list falls back to the highest level.
			_value = getSettingDefault(_type);
		}
		return _value;
	}

	public static void setSetting(menuOptionsType _type, int _value)
	{
		if (_type == menuOptionsType.input)
		{
			GameManager _script = Script();
			if (_script)
			{
				_script.setPlayerInput(0, (inputType)_value);
			}
		}
		else
		{
			// input never reaches here, so the null key is never written.
			PlayerPrefs.SetInt(m_settingKeys[(int)_type], _value);
		}
	}

	// Back to the default; returns it (the input is chosen by pressing a button, so it stays)
	public static int resetSetting(menuOptionsType _type)
	{
		if (_type != menuOptionsType.input)
		{
			PlayerPrefs.SetInt(m_settingKeys[(int)_type], getSettingDefault(_type));
		}
		return getSetting(_type);
	}

	// Applies the saved settings. _applyScreen (at start-up and from the options menu): screen mode, resolution,
	// quality and vsync; always: the cursor for player one's input. Vibration is read by InputManager as it goes.
	public static IEnumerator applySettings(bool _applyScreen)
	{
		if (_applyScreen)
		{
			Resolution[] _resolutions = Screen.resolutions;
			if (_resolutions.Length > 0)
			{
				int _index = getSetting(menuOptionsType.resolution);
				if (_index == -1)
				{
					// Screen.resolutions is ordered with the largest last, which is what -1
					// selects.
					_index = _resolutions.Length - 1;
				}
				// The third argument is true (fullscreen) when the setting is 0.
				Screen.SetResolution(_resolutions[_index].width, _resolutions[_index].height, getSetting(menuOptionsType.fullscreen) == 0);
			}
			// the screen changes at the end of the frame; a quality level brings its own vsync, so vsync goes last
			yield return new WaitForEndOfFrame();
			QualitySettings.SetQualityLevel(getSetting(menuOptionsType.quality));
			QualitySettings.vSyncCount = getSetting(menuOptionsType.vsync);
		}
		// The cursor is refreshed even when the screen is left alone.
		GameManager _script = Script();
		if (_script)
		{
			_script.evaluateCursor(0);
		}
	}

	/* === Difficulty ====================================================== */
	// Each actor past the first adds its share: 1 + factor * (actors - 1)

	public static float GetFactor(float _factor)
	{
		GameManager _script = Script();
		// With no GameManager, the actor count is 0 and every factor is 1.
		int _actors = _script ? _script.getActorCount() : 0;
		// getActorCount is already actors less one. Example: two players with enemyFactor 0.75
		// give 1 + 0.75 * 1 = 1.75.
		return 1f + _factor * _actors;
	}

	// Enemy counts, hit points and points (PlayerPrefs "enemyFactor", set by unlockBehaviour)
	public static float GetEnemyFactor()
	{
		return GetFactor(PlayerPrefs.GetFloat("enemyFactor", 0.75f));
	}

	// Kills between time pickups (PlayerPrefs "timeFactor", set by unlockBehaviour)
	public static float GetTimeFactor()
	{
		return GetFactor(PlayerPrefs.GetFloat("timeFactor", 0.5f));
	}

	// The music's intensity peak follows the number of enemies
	public static float GetIntensityFactor()
	{
		return GetEnemyFactor();
	}

	/* === Scores ========================================================== */
	// Per stage and actor count (0 = one actor): the best score and the best mark

	public static int getScore(string _level, int _players)
	{
		return PlayerPrefs.GetInt(_level + "Score" + _players, 0);
	}

	public static void setScore(string _level, int _players, int _score, int _mark)
	{
		// Only improvements are written. The mark defaults to -1, so a first mark of 0 is still
		// saved.
		if (_score > getScore(_level, _players))
		{
			PlayerPrefs.SetInt(_level + "Score" + _players, _score);
		}
		if (_mark > PlayerPrefs.GetInt(_level + "Mark" + _players, -1))
		{
			PlayerPrefs.SetInt(_level + "Mark" + _players, _mark);
		}
	}

	/* === Players ========================================================= */

	public virtual void setPlayerInput(int _player, inputType _input)
	{
		m_playerInput[_player] = _input;
		int _count = getPlayerCount();
		// With no player joined, the saved "playerCount" keeps its previous value.
		if (_count >= 0)
		{
			PlayerPrefs.SetInt("playerCount", _count);
		}
	}

	// A stage started with no player set up (debug) is played by player one on keyboard or any pad
	public virtual inputType getPlayerInput(int _player)
	{
		if (_player == 0 && getPlayerCount() == -1)
		{
			return inputType.key_and_joypad;
		}
		return m_playerInput[_player];
	}

	public virtual void resetPlayerInput()
	{
		for (int i = 0; i < m_playerInput.Length; i++)
		{
			m_playerInput[i] = inputType.none;
		}
	}

	// The last player with a device (0 = one player), -1 when none is set up (debug)
	public virtual int getPlayerCount()
	{
		for (int i = m_playerInput.Length - 1; i >= 0; i--)
		{
			if (m_playerInput[i] != inputType.none)
			{
				return i;
			}
		}
		return -1;
	}

	// Players and AI partners ("aiCount") in a match, less one (0 = one actor), at most four actors
	public virtual int getActorCount()
	{
		// Example: two players (1) plus aiCount 2 gives 3. Three players plus two AI gives 4,
		// clamped to 3.
		return Mathf.Clamp(Mathf.Max(0, getPlayerCount()) + PlayerPrefs.GetInt("aiCount", 0), 0, m_playerInput.Length - 1);
	}

	public virtual void setPlayerAvatar(int _player, int _avatar)
	{
		PlayerPrefs.SetInt("p" + (_player + 1) + "Avatar", _avatar);
	}

	// -1 when none is chosen
	public virtual int getPlayerAvatar(int _player)
	{
		return PlayerPrefs.GetInt("p" + (_player + 1) + "Avatar", -1);
	}

	// The player's avatar, or (kept from now on) the first valid one that no earlier player has
	public virtual int getPlayerAvatarSafe(int _player)
	{
		weaponList _list = (weaponList)GetComponent(typeof(weaponList));
		int _avatar = getPlayerAvatar(_player);
		// Needs a weaponList on this same object.
		if (!avatarUsable(_list, _avatar, _player))
		{
			_avatar = 0;
			// Searches from avatar 0. If none is free, it falls back to 0 even if that one is
			// taken.
			while (_avatar < _list.getAvatarCount() && !avatarUsable(_list, _avatar, _player))
			{
				_avatar++;
			}
			if (_avatar == _list.getAvatarCount())
			{
				_avatar = 0;
			}
			// The result is saved, so later calls return the same avatar without searching.
			setPlayerAvatar(_player, _avatar);
		}
		return _avatar;
	}

	private bool avatarUsable(weaponList _list, int _avatar, int _player)
	{
		if (_avatar < 0 || _avatar >= _list.getAvatarCount() || !_list.getAvatarValid(_avatar))
		{
			return false;
		}
		for (int i = 0; i < _player; i++)
		{
			// Each earlier player is resolved first, which may save their avatar too. The
			// recursion depth is at most _player.
			if (getPlayerAvatarSafe(i) == _avatar)
			{
				return false;
			}
		}
		return true;
	}

	// The next avatar in _direction that is valid, unlocked ("unlockCharacter") and not held by a joined player;
	// _current when there is none
	public virtual int getNextAvatar(int _current, int _direction)
	{
		weaponList _list = (weaponList)GetComponent(typeof(weaponList));
		int _count = _list.getAvatarCount();
		int _step = _direction < 0 ? -1 : 1;
		int _next = _current;
		// At most one full turn. After _count steps _next is back at _current, so the current
		// avatar is tried last.
		for (int i = 0; i < _count; i++)
		{
			// The double modulo keeps the index positive. Example: count 5, current 0, direction
			// -1 gives 4.
			_next = ((_next + _step) % _count + _count) % _count;
			if (avatarSelectable(_list, _next))
			{
				return _next;
			}
		}
		return _current;
	}

	private bool avatarSelectable(weaponList _list, int _avatar)
	{
		if (!_list.getAvatarValid(_avatar) || _list.getAvatarUnlock(_avatar) > PlayerPrefs.GetInt("unlockCharacter", 0))
		{
			return false;
		}
		for (int i = 0; i < m_playerInput.Length; i++)
		{
			// An avatar held by any joined player is skipped, including the caller's own current
			// one.
			if (m_playerInput[i] != inputType.none && getPlayerAvatar(i) == _avatar)
			{
				return false;
			}
		}
		return true;
	}

	/* === Cursor ========================================================== */

	// The hardware cursor shows when the player uses keyboard and mouse
	public virtual void evaluateCursor(int _player)
	{
		inputType _input = getPlayerInput(_player);
		Screen.showCursor = _input == inputType.keyboard || _input == inputType.key_and_joypad;
	}

	// Keeps the cursor inside the game's window during play. Unity 4 has no such call (the game asked the
	// operating system); here there is no window to keep it in.
	public virtual void clipCursor(bool _clip)
	{
	}

	/* === Menu memory ===================================================== */

	public virtual void setMenuOnReturn(int _menu, int _item)
	{
		m_menuOnReturn = _menu;
		m_menuItemOnReturn = _item;
	}

	public virtual int getMenuOnReturn()
	{
		return m_menuOnReturn;
	}

	public virtual int getMenuItemOnReturn()
	{
		return m_menuItemOnReturn;
	}

	// The next LevelSelect opens on the stage grid instead of character select
	public virtual void setLevelSelectOnReturn()
	{
		m_levelSelectOnReturn = true;
	}

	// Every reader of the frame sees the request; it is gone from the next Update on
	public virtual bool getLevelSelectOnReturn()
	{
		// Marks the request as read, so Update clears it, but only if it was set.
		m_levelSelectOnReturnRead = m_levelSelectOnReturn;
		return m_levelSelectOnReturn;
	}

	// 0 none; 1 the boss's intro was seen (a retry skips it); 2 its outro was seen (a boss over several stages)
	public virtual void setBossSkipMode(int _mode)
	{
		m_bossSkipMode = _mode;
	}

	public virtual int getBossSkipMode()
	{
		return m_bossSkipMode;
	}
}
