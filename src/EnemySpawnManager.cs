using System;
using UnityEngine;

// Runs the stage's enemy waves (on the object tagged "spawnmanager"): spawns the current wave's
// enemies, counts their deaths ("smEnemyDeath") and, when a wave is cleared, moves to the next one
// and raises the cleared wave's event id through LevelManager.levelEvent (-> the level script's advanceState).
[System.Serializable]
public class EnemySpawnManager : MonoBehaviour {
	public CSpawnWave[] m_spawnWaves = new CSpawnWave[0];
	public bool m_spawnEnabled = true;		// off in the inspector when a stage starts paused (the tutorial)
	public float m_batteryFactor = 1;		// this stage's share of kills between battery drops
	private int m_currentWave = 0;
	private float m_spawnTime = 0;
	private LevelManager m_levelManager;
	
	public virtual void  Start() {
		// after every Awake: LevelManager has made the players, the waves find them and the emitters here
		GameObject levelObject = GameObject.Find("LevelManager");
		if(levelObject)
			m_levelManager = (LevelManager)levelObject.GetComponent(typeof(LevelManager));
		foreach(var wave in m_spawnWaves) {
			wave.init();
		}
	}
	
	public virtual void  Update() {
		if(m_currentWave>=m_spawnWaves.Length)
			return;
		var wave = m_spawnWaves[m_currentWave];
		if(wave.allEnemiesDead()) {
			// cleared: on to the next wave, then the cleared wave's event (handlers may step back or pause)
			m_currentWave +=1;
			var eventID = wave.getWaveEventID();
			if(eventID!=-1 && m_levelManager)
				m_levelManager.levelEvent(eventID);
			return;
		}
		if(!m_spawnEnabled || Time.timeScale==0 || Time.time<m_spawnTime)
			return;
		// one enemy a frame while a group is under way; spawnRate seconds after each whole group
		if(wave.spawnEnemy()==1)
			m_spawnTime = Time.time + wave.spawnRate;
	}
	
	public virtual void  smEnemyDeath(int _count) {
		if(m_currentWave>=m_spawnWaves.Length)
			return;
		for(var i=0;i<_count;i++) {
			m_spawnWaves[m_currentWave].smEnemyDeath();
		}
	}
	
	public virtual bool allEnemiesDead() {
		return m_currentWave>=m_spawnWaves.Length;
	}
	
	public virtual void  setSpawnEnabled(bool _enabled) {
		m_spawnEnabled = _enabled;
	}
	
	public virtual void  refreshSpawnEmitterList() {
		foreach(var wave in m_spawnWaves) {
			wave.refreshSpawnEmitterList();
		}
	}
	
	public virtual void  endCurrentWave() {
		if(m_currentWave<m_spawnWaves.Length)
			m_spawnWaves[m_currentWave].endWave();
	}
	
	public virtual void  resetPreviousWave() {
		if(m_currentWave<=0)
			return;
		m_currentWave -=1;
		m_spawnWaves[m_currentWave].reset();
		m_spawnEnabled = true;		// the repeated wave spawns again (the older tutorialManager relies on it)
	}
	
	public virtual float GetBatteryFactor() {
		return m_batteryFactor;
	}
}
