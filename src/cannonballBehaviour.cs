/*
 * Moves a projectile forward each physics step, linecasting over the whole step. A hit on layer 9
 * or 11 stops it with a payload burst. Each catcher on layer 16 is hit once and drains its energy
 * through evaulateDamage. Running out of energy or lifespan ends it without a burst.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//The heavy projectile of a "spawn" weapon: flies forward through enemies, spending its energy on each one it hits
[Serializable]
public class cannonballBehaviour : MonoBehaviour {
	public float m_speed = 10f;
	public float m_lifeSpan = 3f;
	public int m_energy = 10;
	public int m_payLoad;
	public float m_burstVelocity = 10f;
	
	/// <summary>
	/// The default 4 lies outside players 0 to 3, so notifyKill credits nobody unless setPlayer was
	/// called.
	/// </summary>
	int m_player = 4;
	int m_lastPoints;
	bool m_alive = true;
	ParticleEmitter m_emitter;
	/// <summary>
	/// Catchers already struck; a repeat linecast hit on one is skipped, so an enemy is charged
	/// only once.
	/// </summary>
	List<bulletCatcherBehaviour> m_hitList = new List<bulletCatcherBehaviour>();
	
	//Sent by gun_behaviour:
	public virtual void setPlayer (int _player) {
		m_player = _player;
	}
	
	public virtual void setEnergy (int _energy) {
		m_energy = _energy;
	}
	
	public virtual void setEmitter (ParticleEmitter _emitter) {
		m_emitter = _emitter;
	}
	
	public virtual void setPayLoad (int _payLoad) {
		m_payLoad = _payLoad;
	}
	
	public virtual void FixedUpdate () {
		if(!m_alive)
			return;
		Vector3 start = transform.position;
		Vector3 end = start + transform.forward * m_speed * Time.deltaTime;
		RaycastHit hit;
		//walls and enabled enemy bullet catchers along this step's path
		while(m_alive && Physics.Linecast(start, end, out hit, 1 << 9 | 1 << 11 | 1 << 16)) {
			if(hit.collider.gameObject.layer == 16) {
				bulletCatcherBehaviour catcher = (bulletCatcherBehaviour)hit.collider.GetComponent(typeof(bulletCatcherBehaviour));
				if(catcher != null && !m_hitList.Contains(catcher)) {
					m_hitList.Add(catcher);
					transform.position = hit.point;
					catcher.cannonballHit(this);
					if(m_alive && m_energy <= 0)
						die(false);
				}
				// Always step just past the hit, even on a skipped catcher, or the loop finds the
				// same collider forever.
				start = hit.point + transform.forward * 0.01f;
			} else {
				transform.position = hit.point;
				die(true);
			}
		}
		if(!m_alive)
			return;
		transform.position = end;
		m_lifeSpan -= Time.deltaTime;
		if(m_lifeSpan <= 0)
			die(false);
	}
	
	//Called by whatever it hits:
	public virtual int getPlayerID () {
		return m_player;
	}
	
	public virtual int evaulateDamage (int _targetHP, int _targetPoints, Vector3 _position) {
		// Damage is the target's HP capped by the remaining energy: HP 25 with energy 10 deals 10
		// and leaves 0; HP 4 deals 4 and leaves 6.
		int damage = Mathf.Clamp(_targetHP, 0, m_energy);
		m_energy -= damage;
		m_lastPoints = _targetPoints;
		return damage;
	}
	
	public virtual void notifyKill (object _enemyScript) {
		if(m_player <= 3)
			((LevelManager)GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager))).addPlayerKill(m_player, m_lastPoints);
	}
	
	public virtual void die (bool _impact) {
		// Guard so a second call neither bursts nor destroys twice.
		if(!m_alive)
			return;
		m_alive = false;
		//on impact the payload bursts out of the gun's emitter
		if(_impact && m_emitter != null)
			for(int i = 0; i < m_payLoad; i++)
				m_emitter.Emit(transform.position, UnityEngine.Random.onUnitSphere * m_burstVelocity, m_emitter.minSize, m_emitter.minEnergy, Color.white);
		Destroy(gameObject);
	}
}
