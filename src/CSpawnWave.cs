/*
 * Runs one wave of enemies drawn from several CEnemy pools and spawned at emitters tagged
 * "spawnemitter" near objects tagged "player". init initialises every pool, totals their scaled
 * quotas and scales the wave's minimum and maximum active counts. Each spawnEnemy call places at
 * most one enemy. It picks pool types in round-robin order and keeps drawing from one type until
 * its group is placed. Emitters are tried in order of distance to the nearest player, as set by
 * sortSpawnEmitterList. smEnemyDeath, endWave and reset keep the dead and active counts that
 * allEnemiesDead and getMinSpawnThreshold read.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CSpawnWave {
	public int waveEventID=-1;
	public float spawnRate=1;
	public int minEnemyCount=3;
	public int maxEnemyCount;
	public CEnemy[] spawnList;
	private GameObject[] spawnEmitterList;
	private GameObject[] playerTargets;
	private int totalNumberOfEnemies;
	private int totalNumberOfDeadEnemies = 0;
	private int currentActiveEnemies = 0;
	private int spawnTargetID = -1;
	private int spawnRemaining = 0;
	private float spawnEmitterRefresh = 0;
	
	
	public virtual void  init() {
		int count = 0;
		for(;count<spawnList.Length;count++){
			spawnList[count].init();
			// Added after each pool's init, so the total uses the scaled quotas; the += does not
			// restart from zero if init runs again.
			totalNumberOfEnemies +=spawnList[count].totalToSpawn;
		}
		refreshPlayerTargets();
		spawnEmitterList = GameObject.FindGameObjectsWithTag("spawnemitter");

		float scaledMinCount=minEnemyCount*GameManager.GetEnemyFactor();
		minEnemyCount= Mathf.RoundToInt(scaledMinCount);

		float scaledMaxCount=maxEnemyCount*GameManager.GetEnemyFactor();
		maxEnemyCount= Mathf.RoundToInt(scaledMaxCount);

		spawnTargetID = -1;
	}
	
	public virtual void  refreshPlayerTargets() {
		playerTargets = GameObject.FindGameObjectsWithTag("player");
		}
		
	
	public virtual void  refreshSpawnEmitterList() {
		spawnEmitterList = GameObject.FindGameObjectsWithTag("spawnemitter");
	}
	
	public virtual int getTotalNumberOfEnemies() {
		return totalNumberOfEnemies;
	}
	
	public virtual int getWaveEventID() {
		return waveEventID;
	}
	
	public virtual int endWave() {
		var result = totalNumberOfDeadEnemies;
		// Counts every enemy not still active as dead. Example: 20 total, 3 active, 10 dead gives
		// 17, and the method returns 10 - 17 = -7.
		totalNumberOfDeadEnemies = totalNumberOfEnemies - currentActiveEnemies;
		foreach(var cEnemy in spawnList) {
			cEnemy.endWave();
		}
		return result - totalNumberOfDeadEnemies;
	}
	
	public virtual int reset() {
		// Returns the dead count before clearing it; the active count is left as it is.
		var result = totalNumberOfDeadEnemies;
		totalNumberOfDeadEnemies = 0;
		foreach(var cEnemy in spawnList) {
			cEnemy.reset();
		}
		return result;
	}
	
	public virtual bool getMinSpawnThreshold() {
		return currentActiveEnemies==0 || currentActiveEnemies<minEnemyCount ? true : false;
	}
	
	public virtual bool allEnemiesDead() {
		return totalNumberOfDeadEnemies < totalNumberOfEnemies ? false : true;
	}
	
	public virtual void  smEnemyDeath() {
		totalNumberOfDeadEnemies +=1;
		currentActiveEnemies -=1;
	}
	
	/// <summary>
	/// Returns 1 when this placement completes a group, 0 while a group is still in progress or the
	/// maximum active count is reached, and -1 when no pool or emitter can take an enemy.
	/// </summary>
	public virtual int spawnEnemy() {
		var empty = false;
		if(maxEnemyCount!=0 && currentActiveEnemies>=maxEnemyCount)
		return 0;
		else if(spawnRemaining==0) {
			// The emitter order is rebuilt at most once every 0.25 seconds.
			if(!(Time.time - spawnEmitterRefresh <= 0.25f)) {
				sortSpawnEmitterList();
			}
			empty = false;
			// With nothing active, pools with a group size of 1 may spawn from any free copy,
			// including their spare slot.
			if(currentActiveEnemies==0) {
				empty = true;
			}

			var spId = spawnTargetID;
			var spSuccess = false;
			
			
			// Starts one past the last chosen type and wraps, so each type is tried once; the
			// first call starts at index 0 because spawnTargetID is -1.
			for(var count=0;count<spawnList.Length;count++) {
				spId +=1;
				if(spId>=spawnList.Length) spId=0;
				
				if(spawnList[spId].spawnerExhausted()) {
					continue;
				}
				if(spawnList[spId].getGroupSize()==1){					
					if(!spawnList[spId].checkAvailableEnemies(empty)){
						continue;
					}
				}
				else {
					// Larger groups may start only partly filled while the wave is below its
					// minimum active count.
					if(!spawnList[spId].checkAvailableEnemies(getMinSpawnThreshold())) {
						continue;
					}
				}
				spSuccess=true;
				spawnTargetID = spId;
				break;
			}
			
			if(!spSuccess) {
				return -1;
			}
			
			
			spawnRemaining = spawnList[spawnTargetID].getGroupSize();
			
		}
				
		// empty is false here when a group is being continued, so the spare slot stays reserved.
		var enemy = spawnList[spawnTargetID].getEnemy(empty);
		if(enemy==null) {
			spawnRemaining = 0;
			return -1;
		}
		
		var spawnType=-1;
		
		GameObject emitter=null;
		var enemies = GameObject.FindGameObjectsWithTag("enemy");
		GameObject player=null;
		var occupied = false;
		var distance=0.0f;
		var minDistance=Mathf.Infinity;
		var maxDistance=0.0f;
		
		// The emitter list is sorted nearest-first, so the first emitter accepted below is the one
		// closest to a player at the last sort.
		foreach(var em in spawnEmitterList) {
			emitter = em;
			if(!((SpawnEmitter)emitter.GetComponent(typeof(SpawnEmitter))).sw.checkInitialValidity(spawnList[spawnTargetID].enemyType)) {
				continue;
			}
		
			occupied = false;	
			foreach(var ene in enemies) {
				if(!spawnList[spawnTargetID].getSwarmStatus()){
					// Ordinary enemies block an emitter within 1 unit on the XZ plane; swarm
					// enemies only within a squared 3D distance of 0.3.
					if((new Vector2(ene.transform.position.x,ene.transform.position.z) - new Vector2(emitter.transform.position.x,emitter.transform.position.z)).sqrMagnitude<1) {
						occupied = true;	
						break;
					}
				}
				else if((ene.transform.position-emitter.transform.position).sqrMagnitude<(0.3f)){
						occupied = true;	
						break;	
				}
			}
			
			if(occupied) {		
				continue;
			}
			
			minDistance = Mathf.Infinity;
			maxDistance = 0;
			
			// Gives checkSpawnValidity the distances to the nearest and farthest player.
			foreach(var pl in playerTargets) {
				player = pl;
				distance = Vector3.Distance(player.transform.position , emitter.transform.position);				
				if(distance<minDistance){
					minDistance = distance;
				}
				if(distance>maxDistance) {
					maxDistance = distance;
				}
			}			
			
			spawnType = ((SpawnEmitter)emitter.GetComponent(typeof(SpawnEmitter))).sw.checkSpawnValidity(spawnList[spawnTargetID].enemyType,minDistance,maxDistance);
			
					
			if(spawnType >=0){
				break;
			}
		}
		// Also reached when no emitters exist, since spawnType stays -1; the group is dropped so
		// the next call picks a type again.
		if(spawnType<0){
			spawnRemaining = 0;
			return -1;
		}		
		
		enemy.gameObject.SetActive(true);
		enemy.transform.position = emitter.transform.position;
		enemy.transform.rotation = emitter.transform.rotation;
				
		enemy.SendMessage("setSpawnType", spawnType);	
		
		spawnList[spawnTargetID].incrementSpawned();
		currentActiveEnemies +=1;
		spawnRemaining -=1;	
				
		if(spawnRemaining<=0) spawnRemaining = 0;
		// A group whose last enemy was just placed reports 1, and the next call chooses a new
		// type.
		return spawnRemaining == 0 ? 1 : 0;
	}
	
	
		
	public virtual void  sortSpawnEmitterList() {
		spawnEmitterRefresh = Time.time;
		var sortDistances = new float[spawnEmitterList.Length];
		GameObject pivotObject = null;
		var pivotDistance = 0.0f;
		var count = 0;
		var pivotCount = 0;
		var sorted=false;

					
		for(count=0;count<spawnEmitterList.Length;count++) {
			// Each emitter's key is the squared distance to its nearest player; it stays Infinity
			// when there are no players.
			sortDistances[count] = Mathf.Infinity;
			float sqrDistance;
			foreach(var player in playerTargets) {
				sqrDistance=(player.transform.position - spawnEmitterList[count].transform.position).sqrMagnitude;
				if( sqrDistance < sortDistances[count])
					sortDistances[count] = sqrDistance;
			}
		}
		
		// Insertion sort that moves emitters and their keys together, e.g. keys 9, 1, 4 become 1,
		// 4, 9.
		for(count=1;count<spawnEmitterList.Length;count++) {
			pivotObject=spawnEmitterList[count];
			pivotDistance=sortDistances[count];
			pivotCount=count-1;
			
			sorted=false;
			while(!sorted) {
				if(sortDistances[pivotCount]>pivotDistance) {
					spawnEmitterList[pivotCount+1]=spawnEmitterList[pivotCount];
					sortDistances[pivotCount+1]=sortDistances[pivotCount];
					pivotCount-=1;
					if(pivotCount<0)sorted=true;
				}else sorted=true;
				
			}
			spawnEmitterList[pivotCount+1] = pivotObject;
			sortDistances[pivotCount+1] = pivotDistance;
		}
	}
}
