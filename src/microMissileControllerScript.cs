/*
 * Runs a pool of micro missiles together with the shared effects they use. Start builds an
 * inactive missile pool and a pool of flash objects. LaunchMissile reuses the first idle missile.
 * Each Update gives untargeted active missiles an enemy near their aim point and spreads missiles
 * across several enemies. The missiles call back into Explode and Trail, so particle emitters,
 * sound and damage stay in one place and are not copied onto each missile.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class microMissileControllerScript : MonoBehaviour {
	public Transform m_missilePrefab;
	public int m_missileCount=50;
	/// <summary>
	/// Each entry is the microMissileScript of one pooled instance. The array is only created when
	/// m_missilePrefab is set.
	/// </summary>
	private microMissileScript[] m_missileArray;
	public float m_initialTargetDistance = 4.5f;
	public float m_maxRetargetDistance = 4;
	public int m_missileDamage=5;
	public float m_missileDamageRadius=0.5f;
	public ParticleEmitter m_explosionParticles;
	public ParticleEmitter m_fireParticles;
	public ParticleEmitter m_trailParticles;
	public ParticleEmitter m_trailShadowParticles;
	public Transform m_missileFlash;
	public int m_missileFlashBankCount=5;
	/// <summary>
	/// This is the next flash slot to reuse. It wraps back to 0 at the bank length.
	/// </summary>
	private int m_missileFlashIndex;
	private Transform[] m_missileFlashBank;
	private soundBankScript m_soundBank;
	public AudioClip m_impactSound;
	
	// Use this for initialization
	public void Start () {
		
		if (m_missilePrefab) {
			m_missileArray = new microMissileScript[m_missileCount];
			for (int i = 0; i < m_missileArray.Length; i++) {
				Transform missile = Instantiate(m_missilePrefab) as Transform;
				m_missileArray[i] = missile.GetComponent(typeof(microMissileScript)) as microMissileScript;
				// The missile needs this back-reference before its first FixedUpdate, because it
				// calls Explode and Trail on the controller.
				m_missileArray[i].setController(this);
				// Inactive missiles count as free. getActive reads activeInHierarchy.
				missile.gameObject.SetActive(false);
			}
		}
		
		
		if (m_missileFlash != null) {
			m_missileFlashBank = new Transform[m_missileFlashBankCount];
			for (int i = 0; i < m_missileFlashBank.Length; i++) {
				m_missileFlashBank[i] = Instantiate(m_missileFlash) as Transform;
				m_missileFlashBank[i].gameObject.SetActive(false);
			}
		}
		
		m_soundBank = GetComponent(typeof(soundBankScript)) as soundBankScript;
	}
	
	public void LaunchMissile (Vector3 _velocity) {
		// Only the first idle missile is launched. If all m_missileCount missiles are in flight,
		// the call does nothing.
		foreach (microMissileScript item in m_missileArray) {
			if (!item.getActive()) {
				Quaternion rotation = default(Quaternion);
				// The random local direction points upward (y 2) and somewhat backward (z -0.5 to
				// -1) with a random sideways spread, so missiles burst out before they curve
				// toward the target.
				rotation.SetLookRotation(transform.TransformDirection(new Vector3(Random.Range(-1.0f, 1.0f), 2, Random.Range(-0.5f, -1.0f))));
				// The aim point is m_initialTargetDistance ahead of the launcher, moved by half
				// the given velocity. Launch then flattens it to y 0.
				item.Launch(transform.position, rotation, (transform.TransformPoint(new Vector3(0, 0, m_initialTargetDistance)) + (_velocity * 0.5f)));
				break;
			}
		}
	}
	
	// Update is called once per frame
	public void Update () {

		// This skips the enemy search in frames where no missile is flying.
		bool activeMissiles = false;
		foreach (microMissileScript item in m_missileArray) {
			if (item.getActive()) {
				activeMissiles = true;
				break;
			}
		}
		if (activeMissiles) {
			GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
			// This holds, for each enemy, how many missiles in the pool currently have it as their
			// target enemy.
			int[] enemyCount = new int[enemies.Length];
			for (int i = 0; (i < enemies.Length); i++) {
				foreach (microMissileScript item2 in m_missileArray) {
					if (enemies[i].transform ==  item2.getTargetEnemy()) enemyCount[i] = enemyCount[i] + 1;
				}
				
			}
			foreach (microMissileScript item3 in m_missileArray) {
				// Only active missiles that have lost their enemy, or never had one, get
				// retargeted.
				if (item3.getActive() && !item3.getTargetEnemy()) {
					int closestEnemyIndex = -1;
					float closestEnemyDistance = Mathf.Infinity;
					for (int i = 0; (i < enemies.Length); i++) {
						float distance = Vector3.Distance(item3.getTargetPosition(), enemies[i].transform.position);
						// Enemies at or beyond m_maxRetargetDistance from the missile's aim point
						// are ignored.
						if (!(distance >= m_maxRetargetDistance)) {
							// Each missile already on an enemy adds 3 to its score, which spreads
							// missiles out. For example, enemy A at 1 with one missile scores 4,
							// enemy B at 2.5 with none scores 2.5, and B is chosen.
							distance += enemyCount[i]*3;
							if (!(distance >= closestEnemyDistance)) {
								closestEnemyIndex = i;
								closestEnemyDistance = distance;
							}
						}
					}
					if (closestEnemyIndex != -1) {
						item3.setTargetEnemy(enemies[closestEnemyIndex].transform);
						// The count is raised right away, so later missiles in the same pass see
						// this assignment.
						enemyCount[closestEnemyIndex] = enemyCount[closestEnemyIndex] + 1;
					}
				}
			}
		}
	}
	
	public void Explode (Vector3 _position) {
		// A single explosion particle is emitted at the impact point, sized by the damage radius,
		// with a 1.25 energy and a random rotation.
		m_explosionParticles.Emit(_position, Vector3.zero, m_missileDamageRadius, 1.25f, Color.white, Random.Range(0.0f, 360.0f), Random.Range(-90.0f, 90.0f));
		if (m_soundBank)
			m_soundBank.playSound(m_impactSound, _position);
		LayerMask hitLayers = (LayerMask) 1052672;
		Collider[] hitColliders = Physics.OverlapSphere(_position, m_missileDamageRadius, hitLayers);
		foreach (Collider item in hitColliders) {
			if (item.gameObject.activeInHierarchy && !item.isTrigger) {
				// Damage is sent as m_missileDamage separate ParticleCollision messages. The loop
				// stops early once a message deactivates the target.
				for (int i = 0; (i < m_missileDamage); i++) {
					if (item.gameObject.activeInHierarchy) item.SendMessage("ParticleCollision", m_explosionParticles.gameObject); else {
						break;
					}
				}
			}
		}
		
		// Flash objects are reused in round-robin order. The oldest flash is restarted at the new
		// position when the bank is full.
		if (m_missileFlashBank != null && m_missileFlashBank.Length != 0) {
			m_missileFlashBank[m_missileFlashIndex].gameObject.SetActive(true);
			m_missileFlashBank[m_missileFlashIndex].position = _position;
			m_missileFlashBank[m_missileFlashIndex].rotation = Random.rotation;
			m_missileFlashBank[m_missileFlashIndex].animation.Rewind();
			m_missileFlashBank[m_missileFlashIndex].animation.Play();
			m_missileFlashIndex++;
			if (m_missileFlashIndex >= m_missileFlashBank.Length) m_missileFlashIndex = 0;
		}
	}
	
	public void Trail (Vector3 _position, float _softenFactor, float _delta) {
		// The fire lifetime 0.05 and the trail lifetime 2 times _softenFactor are reduced by
		// _delta, so samples placed earlier along the path fade sooner.
		m_fireParticles.Emit(_position, Vector3.zero, 0.08f, 0.05f - _delta, Color.white);
		m_trailParticles.Emit(_position, Vector3.zero, 0.05f, (2 *  _softenFactor) - _delta, Color.white);
		m_trailShadowParticles.Emit(_position, Vector3.zero, 0.05f, (2 * _softenFactor) - _delta, Color.white);
	}
}
