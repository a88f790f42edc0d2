/*
 * Keeps a crown m_height above the target avatar's head bone (or the avatar itself if it has none)
 * and turned like the avatar, every LateUpdate; switchCrown glides it from where it was over
 * m_switchTime seconds.
 */
using UnityEngine;

//The crown that LevelManager puts on the leading player's avatar
[System.Serializable]
public class crownBehaviour : MonoBehaviour {
	public float m_height = 0.2f;
	public float m_switchTime = 0.5f;
	
	private Transform m_target;
	private Transform m_head;
	private Vector3 m_switchStart;
	private float m_switchTimer;
	
	public virtual void attachCrown(Transform _avatar) {
		m_target = _avatar;
		cactus_behaviour avatarScript = (cactus_behaviour)_avatar.GetComponent(typeof(cactus_behaviour));
		m_head = (avatarScript != null && avatarScript.headBone != null) ? avatarScript.headBone : _avatar;
		m_switchTimer = 0;
		// Places the crown now, so it sits on the new head this frame instead of after the next
		// LateUpdate.
		LateUpdate();
	}
	
	public virtual void switchCrown(Transform _avatar) {
		// Read before attachCrown, whose LateUpdate call already moves the crown onto the new
		// head.
		Vector3 from = transform.position;
		attachCrown(_avatar);
		// fly over from the previous leader
		m_switchStart = from;
		m_switchTimer = m_switchTime;
		transform.position = from;
	}
	
	public virtual void detatchCrown() {
		// stays where it is
		m_target = null;
	}
	
	public virtual void LateUpdate() {
		if(m_target == null)
			return;
		Vector3 seat = m_head.position + Vector3.up * m_height;
		if(m_switchTimer > 0) {
			m_switchTimer = Mathf.Max(0, m_switchTimer - Time.deltaTime);
			// The weight falls from 1 to 0 as the timer runs down, so the crown starts at
			// m_switchStart and lands on the seat; with m_switchTime 0.5 and 0.25 s left, it is
			// halfway.
			seat = Vector3.Lerp(seat, m_switchStart, m_switchTimer / m_switchTime);
		}
		transform.position = seat;
		transform.rotation = m_target.rotation;
	}
}
