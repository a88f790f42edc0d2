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
			float tempNum = numInPool*GameManager.GetEnemyFactor();
			numInPool = Mathf.RoundToInt(tempNum);	
		}				
		spareIndex = numInPool;
		for(var count=0;count<=numInPool;count++) {
			var instance = ((Transform)(UnityEngine.Object.Instantiate(enemyType))).gameObject;
			instance.gameObject.SetActive(false);	
			enemyList.Add(instance);
		}
		if(!singleSpawn) {		
			float num = totalToSpawn*GameManager.GetEnemyFactor();
			totalToSpawn = Mathf.RoundToInt(num);

			float num2 = groupSize*GameManager.GetEnemyFactor();
			groupSize = Mathf.RoundToInt(num2);
			if(groupSize>numInPool) groupSize = numInPool;
		}
		if(((Transform)enemyType).gameObject.name == "enemyWasp") swarmEnemy = true;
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
		var num = groupSize;
		if((totalToSpawn - actualSpawned)<num)
			num = totalToSpawn - actualSpawned;
		if(num<1) num = 1;
		
		return num;
	}
	
	public virtual bool  getSwarmStatus() {
		return swarmEnemy;
	}
	
	public virtual bool  checkAvailableEnemies(bool empty) {
		var poolFree = 0;
		var num = groupSize;
		if((totalToSpawn - actualSpawned)<num)
			num = totalToSpawn - actualSpawned;
		
		for(var count = 0;count<enemyList.length;count++) {
			var enemyInList = enemyList[count] as GameObject;
			if(!enemyInList.activeInHierarchy){
				if(spareIndex!=count) {
					poolFree++;
				}
			}
		}
		return (empty && poolFree > 0 || poolFree >= num) ? true : false;
	}
	
	public virtual Transform getEnemy(bool empty) {
		if(actualSpawned>=totalToSpawn) return null;
	
		
		int count;
		GameObject enemyInList = null;
		if(empty) {
			 count=0;
			for(;count<enemyList.length;count++) {			
				if(((GameObject)enemyList[count]).activeInHierarchy) {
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
		return enemyToSpawn;
	}
	
	public virtual void  incrementSpawned() {
		actualSpawned +=1;
	}
	
	public virtual void  allEnemiesDead() {
	}
}
