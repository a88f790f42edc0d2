using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The character select (co-op join): one holder per joined player, player one (the leader) first. A device that
// presses a button joins as the next player; when every joined player is ready the stage grid (levelSelectTextTemp)
// takes over, and its "Unready" brings the players back. Also reveals a pending character unlock (DebugGUI, stage clear).
[System.Serializable]
public class characterSelectManagerScript : MonoBehaviour
{
	public Transform m_holderPrefab;			//	characterSelectHolderScript, one per player
	public levelSelectTextTemp m_levelSelect;	//	the stage grid, inactive until every player is ready
	public float m_layoutWidth = 2f;			//	width the holders share, centred on this transform
	public float m_layoutTurn = 10f;			//	yaw of a holder per place away from the middle
	public float[] m_holderScale = { 1f, 1f, 0.85f, 0.7f };	//	by number of players
	public float[] m_weaponScale = { 1f, 1f, 0.85f, 0.7f };
	public float m_readyDelay = 1f;				//	seconds the ready poses show before the stage grid opens
	public float m_revealDelay = 0.5f;			//	seconds before an unlocked character is revealed
	public AudioClip m_audioJoin;
	public AudioClip m_audioReady;
	public AudioClip m_audioBack;
	public AudioClip m_audioUnlock;

	private GameManager m_gameManager;
	private List<characterSelectHolderScript> m_holders = new List<characterSelectHolderScript>();	//	index = player
	private float m_readyTimer;
	private bool m_handover;
	private int m_quietFrame = -1;				//	holders take input again after this frame
	private inputType m_leftInput = inputType.none;
	private int m_leftFrame = -1;

	public virtual void Start()
	{
		m_gameManager = GameManager.Script();
		// Players are read in slot order and stop at the first slot with no input, so joined
		// players are always the unbroken run 0..count-1.
		for (int i = 0; i < 4; i++)
		{
			inputType nInput = m_gameManager.getPlayerInput(i);
			if (nInput == inputType.none)
			{
				break;
			}
			AddHolder(nInput);
		}
		m_gameManager.evaluateCursor(0);
		bool nReturn = m_gameManager.getLevelSelectOnReturn();
		// A pending unlock takes priority over returning to the stage grid, so the players stay on
		// the holders and see the reveal.
		if (PlayerPrefs.GetInt("unlockCharacterPending", 0) > PlayerPrefs.GetInt("unlockCharacter", 0))
		{
			StartCoroutine(EvaluateUnlock());
		}
		else if (nReturn)
		{
			//	back from a stage: the same players and avatars, straight to the stage grid
			for (int i = 0; i < m_holders.Count; i++)
			{
				m_gameManager.setPlayerAvatar(i, m_holders[i].GetAvatar());
			}
			m_levelSelect.gameObject.SetActive(true);
			gameObject.SetActive(false);
		}
	}

	public virtual void AddHolder(inputType _input)
	{
		int nPlayer = m_holders.Count;
		m_gameManager.setPlayerInput(nPlayer, _input);
		//	start on the avatar the player had, else the next one that is free
		int nAvatar = Mathf.Max(0, m_gameManager.getPlayerAvatar(nPlayer));
		m_gameManager.setPlayerAvatar(nPlayer, -1);
		nAvatar = Mathf.Max(0, m_gameManager.getNextAvatar(nAvatar - 1, 1));
		Transform iTransform = (Transform)Instantiate(m_holderPrefab, transform.position, transform.rotation);
		iTransform.parent = transform;
		characterSelectHolderScript iHolder = (characterSelectHolderScript)iTransform.GetComponent(typeof(characterSelectHolderScript));
		m_holders.Add(iHolder);
		iHolder.Setup(_input, nAvatar, nPlayer == 0, this);
		// Arrange re-spaces the existing holders for the new count before the new holder is
		// placed. The scale arrays are indexed by count - 1, and count never passes 4.
		Arrange();
		iHolder.Move(true, Position(nPlayer), transform.position.z, Rotation(nPlayer), m_holderScale[m_holders.Count - 1], m_weaponScale[m_holders.Count - 1]);
	}

	public virtual void RemoveHolder(Transform _holder)
	{
		int nPlayer = m_holders.IndexOf((characterSelectHolderScript)_holder.GetComponent(typeof(characterSelectHolderScript)));
		if (nPlayer == -1)
		{
			return;
		}
		PlaySound(m_audioBack);
		if (nPlayer == 0)
		{
			//	the leader backs out to the menu
			Application.LoadLevel("MainMenu");
			return;
		}
		// The leaving input and frame are remembered so Update does not let the same press rejoin
		// on this frame.
		m_leftInput = m_gameManager.getPlayerInput(nPlayer);
		m_leftFrame = Time.frameCount;
		//	later players move up, so players stay 0..playerCount
		for (int i = nPlayer; i < m_holders.Count - 1; i++)
		{
			m_gameManager.setPlayerInput(i, m_gameManager.getPlayerInput(i + 1));
			m_gameManager.setPlayerAvatar(i, m_gameManager.getPlayerAvatar(i + 1));
		}
		m_gameManager.setPlayerInput(m_holders.Count - 1, inputType.none);
		m_holders.RemoveAt(nPlayer);
		Destroy(_holder.gameObject);
		Arrange();
	}

	//	Holders side by side across m_layoutWidth, turned toward the middle
	public virtual void Arrange()
	{
		for (int i = 0; i < m_holders.Count; i++)
		{
			m_holders[i].Move(false, Position(i), transform.position.z, Rotation(i), m_holderScale[m_holders.Count - 1], m_weaponScale[m_holders.Count - 1]);
		}
	}

	public virtual float Position(int _player)
	{
		// Each holder takes the centre of an equal share of the width. With width 2, one player
		// sits at x+0, and two players sit at x-0.5 and x+0.5.
		return transform.position.x + m_layoutWidth * ((_player + 0.5f) / m_holders.Count - 0.5f);
	}

	public virtual float Rotation(int _player)
	{
		// The turn is symmetric about the middle. With 3 players and a turn of 10, the yaws are
		// -10, 0 and 10.
		return m_layoutTurn * (_player - (m_holders.Count - 1) * 0.5f);
	}

	//	_avatar -1: the player is no longer ready
	public virtual void SetReady(Transform _holder, int _avatar, bool _transition)
	{
		characterSelectHolderScript iHolder = (characterSelectHolderScript)_holder.GetComponent(typeof(characterSelectHolderScript));
		int nPlayer = m_holders.IndexOf(iHolder);
		if (nPlayer == -1)
		{
			return;
		}
		m_gameManager.setPlayerAvatar(nPlayer, _avatar);
		// Any ready change restarts the countdown, so the grid opens only after m_readyDelay with
		// no change.
		m_readyTimer = m_readyDelay;
		if (_avatar != -1)
		{
			//	an avatar is held by one player only: others showing it move on
			for (int i = 0; i < m_holders.Count; i++)
			{
				// Only players who are not ready are pushed off the avatar. Ready players keep
				// what they chose.
				if (m_holders[i] != iHolder && m_gameManager.getPlayerAvatar(i) == -1 && m_holders[i].GetAvatar() == _avatar)
				{
					m_holders[i].SetAvatarReveal(m_gameManager.getNextAvatar(_avatar, 1));
				}
			}
		}
		if (_transition)
		{
			PlaySound(_avatar != -1 ? m_audioReady : m_audioBack);
		}
	}

	public virtual void Update()
	{
		if (m_handover)
		{
			return;
		}
		if (m_quietFrame != -1)
		{
			// Holders get input back only on a frame after the one that silenced them.
			if (Time.frameCount <= m_quietFrame)
			{
				return;
			}
			foreach (characterSelectHolderScript iHolder in m_holders)
			{
				iHolder.setAcceptInput(true);
			}
			m_quietFrame = -1;
		}
		//	a device no player holds joins with any button (the keyboard only while nobody has it)
		if (m_holders.Count < 4)
		{
			// Keyboard polling is allowed only while no joined player uses keyboard or
			// key_and_joypad.
			bool nKeyboard = true;
			for (int i = 0; i < m_holders.Count; i++)
			{
				inputType nHeld = m_gameManager.getPlayerInput(i);
				nKeyboard &= nHeld != inputType.keyboard && nHeld != inputType.key_and_joypad;
			}
			inputType nInput = InputManager.PollForInput(nKeyboard);
			bool nFree = nInput != inputType.none && !(nInput == m_leftInput && Time.frameCount == m_leftFrame);
			for (int i = 0; i < m_holders.Count; i++)
			{
				nFree &= m_gameManager.getPlayerInput(i) != nInput;
			}
			if (nFree)
			{
				AddHolder(nInput);
				m_holders[m_holders.Count - 1].setAcceptInput(false);	//	the joining press is not also a ready
				m_quietFrame = Time.frameCount;
				PlaySound(m_audioJoin);
				InputManager.AddVibration(nInput, 0.125f, 0.4f, 0f);
			}
		}
		//	every joined player ready: the stage grid opens
		bool nReady = m_holders.Count > 0;
		for (int i = 0; i < m_holders.Count; i++)
		{
			nReady &= m_gameManager.getPlayerAvatar(i) != -1;
		}
		if (!nReady)
		{
			m_readyTimer = m_readyDelay;
		}
		else
		{
			m_readyTimer -= Time.deltaTime;
			if (m_readyTimer <= 0)
			{
				// The coroutine sets m_handover before its first yield, so Update returns early
				// from the next frame on and the coroutine starts only once.
				StartCoroutine(OpenLevelSelect());
			}
		}
	}

	public virtual IEnumerator OpenLevelSelect()
	{
		m_handover = true;
		foreach (characterSelectHolderScript iHolder in m_holders)
		{
			iHolder.setAcceptInput(false);
		}
		// The grid becomes active with its input off and takes input only one frame later.
		m_levelSelect.setAcceptInput(false);
		m_levelSelect.gameObject.SetActive(true);
		yield return null;
		m_levelSelect.setAcceptInput(true);
		m_handover = false;
		// This is the last step, because deactivating this object stops its Update.
		gameObject.SetActive(false);
	}

	//	The stage grid's back: every player unready again, their input back from the next frame
	public virtual void Unready()
	{
		m_handover = false;
		foreach (characterSelectHolderScript iHolder in m_holders)
		{
			iHolder.Unready(false);
			iHolder.setAcceptInput(false);
		}
		// Input returns on the frame after this one, the same way as after a join.
		m_quietFrame = Time.frameCount;
		m_readyTimer = m_readyDelay;
	}

	public virtual void PlaySound(AudioClip _clip)
	{
		if (_clip)
		{
			audio.PlayOneShot(_clip);
		}
	}

	//	Applies a pending character unlock ("unlockCharacterPending" over "unlockCharacter") and shows the unlocked
	//	character to the first player who is not ready
	public virtual IEnumerator EvaluateUnlock()
	{
		int nPending = PlayerPrefs.GetInt("unlockCharacterPending", 0);
		int nUnlock = PlayerPrefs.GetInt("unlockCharacter", 0);
		if (nPending <= nUnlock)
		{
			yield break;
		}
		// The new unlock level is saved before the search, so the unlock is applied once even if
		// no avatar matches.
		PlayerPrefs.SetInt("unlockCharacter", nPending);
		weaponList iWeaponList = (weaponList)GameObject.FindWithTag("gamemanager").GetComponent(typeof(weaponList));
		int nAvatar = -1;
		for (int i = 0; i < iWeaponList.getAvatarCount() && nAvatar == -1; i++)
		{
			// The first valid avatar whose unlock level lies above the old level and at or below
			// the pending one is chosen.
			if (iWeaponList.getAvatarValid(i) && iWeaponList.getAvatarUnlock(i) > nUnlock && iWeaponList.getAvatarUnlock(i) <= nPending)
			{
				nAvatar = i;
			}
		}
		if (nAvatar == -1)
		{
			yield break;
		}
		yield return new WaitForSeconds(m_revealDelay);
		for (int i = 0; i < m_holders.Count; i++)
		{
			// Only the first player who is not ready sees the reveal. If every player is ready,
			// nothing is shown.
			if (m_gameManager.getPlayerAvatar(i) == -1)
			{
				m_holders[i].SetAvatarReveal(nAvatar);
				PlaySound(m_audioUnlock);
				break;
			}
		}
	}
}
