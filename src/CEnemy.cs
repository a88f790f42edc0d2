/*
 * Pools instances of one enemy prefab and counts how many have spawned against a quota. init must
 * run first: it scales the pool size, quota and group size by GameManager.GetEnemyFactor() unless
 * singleSpawn is set, and fills the pool with inactive copies. A spawner then sizes a group with
 * getGroupSize, checks the pool with checkAvailableEnemies, takes an inactive copy with getEnemy
 * and records it with incrementSpawned. One pool slot, spareIndex, is left out of ordinary picks.
 */
using System;
using UnityEngine;
[System.Serializable]
public class CEnemy {
	public Transform enemyType;
	public int numInPool;
	public int totalToSpawn;
	public int groupSize;
	private int enemyIndex;
	private UnityScript.Lang.Array enemyList  = new UnityScript.Lang.Array();
	private int actualSpawned;
	/// <summary>
	/// Pool slot that getEnemy skips unless called with empty set; it starts at the extra copy that
	/// init creates.
	/// </summary>
	private int spareIndex;
	public bool singleSpawn;
	private bool swarmEnemy;
	
	public virtual void  init() {
		actualSpawned = 0;
		if (!enemyType) {
			return;
		}
		var objMgr = ((LevelManager)(GameObject.Find("LevelManager").GetComponent(typeof(LevelManager))));// LevelManager
		if(!singleSpawn) {
			// Scaling rewrites the public fields in place, so a second init call scales them
			// again; e.g. numInPool 4 with factor 1.5 becomes 6.
			float scaledPoolSize = numInPool*GameManager.GetEnemyFactor();
			numInPool = Mathf.RoundToInt(scaledPoolSize);	
		}				
		spareIndex = numInPool;
		// The <= bound creates numInPool+1 copies; the last one, at index numInPool, is the first
		// spare.
		for(var count=0;count<=numInPool;count++) {
			var instance = ((Transform)(UnityEngine.Object.Instantiate(enemyType))).gameObject;
			instance.gameObject.SetActive(false);	
			enemyList.Add(instance);
		}
		if(!singleSpawn) {		
			float scaledTotal = totalToSpawn*GameManager.GetEnemyFactor();
			totalToSpawn = Mathf.RoundToInt(scaledTotal);

			float scaledGroupSize = groupSize*GameManager.GetEnemyFactor();
			groupSize = Mathf.RoundToInt(scaledGroupSize);
			// Caps a group at the scaled pool size, which excludes the spare copy.
			if(groupSize>numInPool) groupSize = numInPool;
		}
		if(enemyType.gameObject.name == "enemyWasp") swarmEnemy = true;
	}
	
	public virtual void  reset() {
		actualSpawned = 0;
	}
	
	public virtual void  endWave() {
		actualSpawned = totalToSpawn;
	}
	
	public virtual bool  spawnerExhausted() {
		return actualSpawned >= totalToSpawn ? true : false;
	}
	
	public virtual float  getRemainingRatio() {
		float count = (totalToSpawn - actualSpawned);
		return count/totalToSpawn;
	}
	
	public virtual int  getGroupSize() {
		var size = groupSize;
		// Example: groupSize 5 with 3 left gives 3; with none left the floor below still returns
		// 1.
		if((totalToSpawn - actualSpawned)<size)
			size = totalToSpawn - actualSpawned;
		if(size<1) size = 1;
		
		return size;
	}
	
	public virtual bool  getSwarmStatus() {
		return swarmEnemy;
	}
	
	public virtual bool  checkAvailableEnemies(bool empty) {
		var poolFree = 0;
		var needed = groupSize;
		if((totalToSpawn - actualSpawned)<needed)
			needed = totalToSpawn - actualSpawned;
		
		for(var count = 0;count<enemyList.length;count++) {
			var enemyInList = enemyList[count] as GameObject;
			if(!enemyInList.activeInHierarchy){
				// The spare slot never counts as free, even when it is inactive.
				if(spareIndex!=count) {
					poolFree++;
				}
			}
		}
		// When empty is set, one free copy is enough; otherwise the whole remaining group must
		// fit, e.g. needed 2 of groupSize 4 with 2 left.
		return (empty && poolFree > 0 || poolFree >= needed) ? true : false;
	}
	
	public virtual Transform getEnemy(bool empty) {
		if(actualSpawned>=totalToSpawn) return null;
	
		
		int count;
		GameObject enemyInList = null;
		if(empty) {
			 count=0;
			for(;count<enemyList.length;count++) {			
				if(((GameObject)enemyList[count]).activeInHierarchy) {
					// With empty set, the spare moves to the first copy already in play, so the
					// previous spare can be handed out below.
					spareIndex = count;
					break;
				}
			}
		}
		Transform enemyToSpawn=null;
		for(count=0;count<enemyList.length;count++) {
			if(!empty)if(count==spareIndex) continue;
			enemyInList = enemyList[count] as GameObject;
			if(!enemyInList.activeInHierarchy) {
				enemyToSpawn = enemyInList.transform;				
				break;
			}
		}
		// Null when every eligible copy is active or the quota is used up.
		return enemyToSpawn;
	}
	
	public virtual void  incrementSpawned() {
		actualSpawned +=1;
	}
	
	public virtual void  allEnemiesDead() {
	}
}
