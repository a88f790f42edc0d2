/*
 * Drives one pooled homing missile. The controller launches it, and it flies toward a target point
 * that the controller can turn into an enemy it follows. Each physics step it counts down its seek
 * and life timers, turns toward the target faster as the seek timer drains, and moves forward. It
 * spaces trail particles evenly through the controller, and then explodes and deactivates itself
 * on timeout or when a short raycast hits.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class microMissileScript : MonoBehaviour {
	private microMissileControllerScript m_controller;
	private Transform m_targetEnemy;
	/// <summary>
	/// The controller treats an inactive GameObject as a free pool slot.
	/// </summary>
	public bool getActive() { return this.gameObject.activeInHierarchy; }
	public void setController (microMissileControllerScript _controller) { m_controller = _controller; }
	public void setTargetEnemy (Transform _enemy) {
		m_targetEnemy = _enemy;
		// Resetting the seek timer to its minimum lets a missile that just got an enemy turn at a
		// middle rate rather than fully at once.
		m_targetSeekTimer = m_targetSeekTimeMin;
	}
	public Transform getTargetEnemy () { return m_targetEnemy; }
	
	private Vector3 m_targetPosition = Vector3.zero;
	public Vector3 getTargetPosition () { return m_targetPosition; }
	
	public LayerMask m_hitLayers;
	public float m_speed = 5;
	public float m_turnSpeed = 3;
	public float m_targetSeekTimeMin = 0.4f;
	public float m_targetSeekTimeMax = 0.7f;
	private float m_targetSeekTimer;
	private float m_trailSoften;
	public float m_retargetSpeed = 2;
	public float m_maxLifeTime = 5;
	private float m_maxLifeTimer;
	public float m_trailDistance = 0.01f;
	
	public void Launch (Vector3 _position, Quaternion _rotation, Vector3 _target) {
		this.gameObject.SetActive(true);
		m_targetEnemy = null;
		// A random seek delay between min and max staggers how soon each missile starts to turn
		// hard.
		m_targetSeekTimer = Random.Range(m_targetSeekTimeMin, m_targetSeekTimeMax);
		m_maxLifeTimer = m_maxLifeTime;
		m_trailSoften = 0;
		transform.position = _position;
		transform.rotation = _rotation;
		m_targetPosition = _target;
		// The missile first dives toward a ground-level point until the controller gives it an
		// enemy.
		m_targetPosition.y = 0;
		// This resets the trail origin so the first step does not draw a trail from the missile's
		// old position.
		lastPosition = transform.position;
		audio.Play();
	}
	
	private Vector3 lastPosition;
	
	public void FixedUpdate () {
		if (m_targetEnemy) {
			// The target is followed only while it is active and its collider is not a trigger.
			// Otherwise the missile drops back to a ground-level aim point and becomes free for
			// retargeting.
			if (m_targetEnemy.gameObject.activeInHierarchy && !m_targetEnemy.collider.isTrigger) {
				m_targetPosition.y = Mathf.Max(0.5f, m_targetPosition.y);
				// The aim point slides toward the enemy at m_retargetSpeed and is not snapped,
				// after first being raised to at least 0.5.
				m_targetPosition = Vector3.MoveTowards(m_targetPosition, m_targetEnemy.position, m_retargetSpeed * Time.deltaTime);
			} else {
				m_targetEnemy = null;
				m_targetPosition.y = 0;
			}
		}
			m_targetSeekTimer = Mathf.Max(0, m_targetSeekTimer - Time.deltaTime);
			m_maxLifeTimer = Mathf.Max(0, m_maxLifeTimer - Time.deltaTime);
			Quaternion targetRotation = default(Quaternion);
			targetRotation.SetLookRotation(m_targetPosition - transform.position);
			// InverseLerp gives 0 when the seek timer equals m_targetSeekTimeMax and 1 when it
			// reaches 0, so turning ramps up as the timer drains. With min 0.4 and max 0.7, a
			// fresh setTargetEnemy gives 0.3/0.7, about 0.43.
			transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * m_turnSpeed * Mathf.InverseLerp(m_targetSeekTimeMax, 0, m_targetSeekTimer));
			transform.position = (transform.position + (transform.TransformDirection(Vector3.forward) * m_speed * Time.deltaTime));
			// Trail softening rises from 0 to 1 over half a second after launch.
			if (m_trailSoften != 1) m_trailSoften = Mathf.Min(1, m_trailSoften + Time.deltaTime * 2);
			float distance = Vector3.Distance(transform.position, lastPosition);
			if (!(distance <= m_trailDistance)) {
				// The distance is above m_trailDistance here, so the count rounds to at least 1.
				// For example, 0.032 over 0.01 gives 3 samples at 1/3, 2/3 and 1 of the step.
				int emitCount = Mathf.RoundToInt(distance/m_trailDistance);
				float emitDistance = (1f/emitCount);
				Vector3 lastPos = Vector3.Lerp(lastPosition, transform.position, (emitDistance*emitCount));
				for (int i = 1; (i <= emitCount); i++) {
					// The delta passed is (1 minus fraction) times deltaTime, so older samples
					// along the step get shorter particle lifetimes.
					m_controller.Trail(Vector3.Lerp(lastPosition, transform.position, (emitDistance*i)), m_trailSoften, ((1-(emitDistance*i))*Time.deltaTime));
				}
				// emitDistance times emitCount is 1, so the next trail starts from the current
				// position.
				lastPosition = lastPos;
			}
			// The missile explodes either when its life timer reaches 0 or when something on
			// m_hitLayers lies within 0.25 ahead.
			if (m_maxLifeTimer == 0 || Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward), 0.25f, m_hitLayers)) {
				m_controller.Explode(transform.position);
				audio.Stop();
				this.gameObject.SetActive(false);
			}

	}
}
