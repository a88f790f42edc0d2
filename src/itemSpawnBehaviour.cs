/*
 * Spawns volt pickups and, as a side effect of those spawns, hands out timer and powerup items
 * through counters that build up over time. spawnItem is the main path. It first removes the volts
 * with the largest player distance so that live volts plus new ones stay within 60. It then places
 * one volt or a ring of them. If spawnItemMode is on, it adds to the timer and powerup counters
 * and spawns one of those items when its threshold is passed. spawnPartial adds up fractional
 * spawn requests, and playVolt queues delayed plays on one shared AudioSource.
 */
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class itemSpawnBehaviour : MonoBehaviour
{
	public Transform voltItem;
	
	public Transform powerupItem;
	
	public Transform timerItem;
	
	public Color dispenseColour;
	
	public int dispenseThreshold = 45;
	
	public int m_dispenseMaximum = 3;
	
	public bool m_tutorialSpawn;
	
	/// <summary>
	/// Counts down from 2, so the first three tutorial powerups get indices 2, 1 and 0 in that
	/// order.
	/// </summary>
	private int m_tutorialIndex = 2;
	
	private int dispenseCount;
	
	private bool dispenseDisabled;
	
	public Color timeDispenseColour;
	
	public int timeDispenseThreshold = 5;
	
	private int timeDispenseCount;
	
	/// <summary>
	/// Credit earned at half rate while a timer item exists, plus the leftover after a timer is
	/// dispensed.
	/// </summary>
	private float timeDispenseCountOverflow;
	
	/// <summary>
	/// Holds the last dispensed timer item; while it is non-null, new credit goes into the overflow
	/// instead of timeDispenseCount.
	/// </summary>
	private object timeInstance;
	
	/// <summary>
	/// Accumulates the fractional volts passed to spawnPartial.
	/// </summary>
	private float spawnThreshold;
	
	private int totalDispenseCount;
	
	private LevelManager levelScript;
	
	private bool spawnItemMode = true;
	
	public AudioClip voltSound;
	
	public float voltDelay = 0.0666f;
	
	public int voltQueue = 3;
	
	private float voltDelayTime;
	
	private AudioSource voltBank;
	
	private float voltVolume;
	
	private int voltsToPlay;
	
	public virtual void Start()
	{
		// Scales the threshold by the time and battery factors and rounds it, e.g. 5 × 1.2 × 1.0 =
		// 6.
		float scaledTimeDispense = (timeDispenseThreshold * GameManager.GetTimeFactor()) * ((EnemySpawnManager)(GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager)))).GetBatteryFactor();
		timeDispenseThreshold = Mathf.RoundToInt(scaledTimeDispense);
		// Starts halfway to the threshold: 45 × 0.5 = 22.5 truncates to 22, so the first powerup
		// needs 24 more volts, since the count must exceed 45.
		dispenseCount = (int)(((float)dispenseThreshold) * 0.5f);
	}
	
	public virtual void Awake()
	{
		levelScript = (LevelManager)(GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager)));
		GameObject go = null;
		go = new GameObject("voltEffect");
		// Every volt sound plays through this one AudioSource, moved to each position before
		// playing.
		voltBank = (AudioSource)go.AddComponent(typeof(AudioSource));
		voltBank.loop = false;
		voltBank.playOnAwake = false;
		voltBank.priority = 5;
		voltBank.minDistance = 8;
		voltVolume = 0.2f * GameManager.getVolumeSFX();
		if(voltSound != null)
		{
			voltBank.clip = voltSound;
		}
	}

	public virtual void playVolt(Vector3 pos, float rankRatio, float rankMute)
	{
		// Plays at once only when nothing is queued and the cooldown has passed. Otherwise it
		// schedules up to voltQueue plays, and further calls are dropped.
		if(voltsToPlay == 0 && !(voltDelayTime > Time.time))
		{
			voltsToPlay++;
			StartCoroutine(playVoltSound(pos, 0, rankRatio, rankMute));
		}
		else if(voltsToPlay < voltQueue)
		{
			voltsToPlay++;
			// The delay is an absolute time. With cooldown end T and voltDelay 0.0666, the queued
			// plays land at T, T+0.0666, and so on.
			StartCoroutine(playVoltSound(pos, (float)(voltDelayTime + ((voltsToPlay - 1) * voltDelay)), rankRatio, rankMute));
		}
	}
	
	public virtual IEnumerator playVoltSound(Vector3 pos, float delayTime, float rankRatio, float rankMute)
	{
		// delayTime is a Time.time target, so the coroutine waits only for the remaining gap; 0
		// plays immediately.
		if(!(delayTime <= Time.time))
		{
			yield return new WaitForSeconds(delayTime - Time.time);
		}
		// rankMute of 0 gives full volume and 1 gives silence; rankRatio maps pitch from 0.9 to 1.
		voltBank.volume = this.voltVolume * Mathf.Clamp01(1 - rankMute);
		voltBank.pitch = Mathf.Lerp(0.9f, 1f, rankRatio);
		voltBank.transform.position = pos;
		voltBank.Play();
		// Sets the next free time and releases a queue slot.
		voltDelayTime = Time.time + this.voltDelay;
		voltsToPlay--;
	}

	public virtual void spawnItem(Vector3 spawnPos, int spawnCount)
	{
		// Counts as solid ground when a downward ray of 5 units, starting 0.1 above the point,
		// hits layer 9 or 11.
		int mask = (1 << 9) | (1 << 11);
		spawnItem(spawnPos, spawnCount, Physics.Raycast(spawnPos + new Vector3(0, 0.1f, 0), -Vector3.up, 5, mask));
	}
	
	public virtual void setSpawnItemMode(bool value)
	{
		spawnItemMode = value;
	}
	
	public virtual void setDispenseDisabled(bool value)
	{
		dispenseDisabled = value;
	}
	
	public virtual void dopePowerupDispenser(int value)
	{
		// With value 1 the count equals the threshold, so the next counted volt passes it.
		dispenseCount = dispenseThreshold * value;
	}
	
	public virtual void dopeTimeDispenser()
	{
		timeDispenseCount = timeDispenseThreshold;
	}
	
	public virtual int getTotalDispenseCount()
	{
		return totalDispenseCount;
	}
	
	public virtual void spawnPartial(Vector3 spawnPos, float spawnFraction, bool solidGround)
	{
		spawnThreshold = spawnThreshold + spawnFraction;
		// Spawns only after the total passes 1 and keeps the fraction, e.g. 0.4+0.4+0.4 = 1.2
		// spawns 1 and keeps 0.2.
		if(!(spawnThreshold <= 1f))
		{
			spawnItem(spawnPos, Mathf.FloorToInt(spawnThreshold), solidGround);
			spawnThreshold = spawnThreshold - Mathf.Floor(spawnThreshold);
		}
	}
	
	/// <summary>
	/// Spawns spawnWaveCount rings of six volts, 0.2 seconds apart. This path skips
	/// totalDispenseCount and the timer and powerup logic.
	/// </summary>
	public virtual IEnumerator spawnPlayerVolts(Vector3 spawnPos, int spawnWaveCount)
	{
		Transform newInstance = null;
		int voltCount = 0;
		int maxVolts = 6;
		float waveRotation = 0;
		Quaternion itemRotation = Quaternion.identity;
		for(int index = 0; index < spawnWaveCount; index++)
		{
			voltCount = GameObject.FindGameObjectsWithTag("volt").Length;
			if(voltCount + maxVolts > 60)
			{
				removeVolts(voltCount + maxVolts - 60);
			}
			// Each wave is offset by a further 1/12 radian, so each ring is set a little off the
			// one before.
			waveRotation += 1f / (maxVolts * 2f);
			int spawnIndex = 0;
			float angle = 0;
			for(; spawnIndex < maxVolts; spawnIndex++)
			{
				angle = (float)spawnIndex;
				angle = waveRotation + (angle / (float)maxVolts) * Mathf.PI * 2;
				// Tilts each volt 6 degrees about x and turns it to face along its ring angle.
				itemRotation.eulerAngles = new Vector3(6, angle * Mathf.Rad2Deg, 0);
				newInstance = (Transform)Instantiate(voltItem, spawnPos + new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * 0.3f + new Vector3(0, 0.5f, 0), itemRotation);
			}
			yield return new WaitForSeconds(0.2f);
		}

	}
	
	public virtual void spawnItem(Vector3 spawnPos, int spawnCount, bool solidGround)
	{
		// Counts every requested volt, even when spawnItemMode later skips dispensing.
		totalDispenseCount += spawnCount;
		Transform newInstance = null;
		int voltCount = GameObject.FindGameObjectsWithTag("volt").Length;
		if(voltCount + spawnCount > 60)
		{
			removeVolts(voltCount + spawnCount - 60);
		}
		if(spawnCount == 1)
		{
			newInstance = (Transform)Instantiate(voltItem, spawnPos + new Vector3(0, 0.5f, 0), Quaternion.identity);
			if(!solidGround)
			{
				((VoltBehaviour)(newInstance.GetComponent(typeof(VoltBehaviour)))).setCollision(false);
			}
		}
		else
		{
			float rotationOffset = 0;
			float angle = 0;
			Quaternion itemRotation = Quaternion.identity;
			float stackOffset = 0;
			rotationOffset = Random.value;
			int rotationIndex = 0;
			for(; rotationIndex < spawnCount; rotationIndex++)
			{
				angle = (float)rotationIndex;
				// A random start of 0 to 1 radian spreads the volts evenly around a ring of radius
				// spawnCount × 0.02. Ten volts give a radius of 0.2.
				angle = rotationOffset + (angle / spawnCount) * Mathf.PI * 2;
				itemRotation.eulerAngles = new Vector3(6, angle * Mathf.Rad2Deg, 0);
				Vector3 voltPosition = spawnPos + new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * (spawnCount * 0.02f);
				
				newInstance = (Transform)Instantiate(voltItem, voltPosition + new Vector3(0, 0.5f + stackOffset, 0), itemRotation);
				// Each ring position gets its own ground check; volts without ground below have
				// collision turned off.
				if(!Physics.Raycast(voltPosition + new Vector3(0, 0.1f, 0), -Vector3.up, 5, (1 << 9) | (1 << 11)))
				{
					((VoltBehaviour)(newInstance.GetComponent(typeof(VoltBehaviour)))).setCollision(false);
				}
				// Alternates heights of 0.5 and 0.7 so neighbouring volts stack.
				if(stackOffset == 0)
				{
					stackOffset = 0.2f;
				}
				else
				{
					stackOffset = 0;
				}
			}
		}
		bool timeSpawned = false;
		Vector3 spawnViewport = Camera.main.camera.WorldToViewportPoint(spawnPos);
		// Only dispensing is skipped here; the volts above are already spawned.
		if(!spawnItemMode)
		{
			return;
		}
		if(timeDispenseThreshold != 0)
		{
			if(RuntimeServices.EqualityOperator(timeInstance, null))
			{
				timeDispenseCount += spawnCount;
			}
			else
			{
				timeDispenseCountOverflow += spawnCount * 0.5f;
			}
			// A timer needs solid ground, no live timer item, and a spawn point strictly inside
			// the camera viewport.
			if(((solidGround && RuntimeServices.EqualityOperator(timeInstance, null)) && !(spawnViewport.x <= 0)) && !(spawnViewport.x >= 1f) && !(spawnViewport.y <= 0) && !(spawnViewport.y >= 1f))
			{
				float time = levelScript.getTime();
				// No timer from 45 seconds of level time up. Below 5 seconds, any positive credit
				// is enough.
				if(!(time >= 45f))
				{
					if(timeDispenseCount + timeDispenseCountOverflow > timeDispenseThreshold || (!(time >= 5f) && (timeDispenseCount + timeDispenseCountOverflow > 0)))
					{
						// With threshold 6, count 9 and overflow 1: 9 − (6 − 1) = 4, which becomes
						// overflow 2. A negative result stays in the count as a shortfall.
						timeDispenseCount = (int)(timeDispenseCount - (timeDispenseThreshold - timeDispenseCountOverflow));
						if(timeDispenseCount > 0)
						{
							timeDispenseCountOverflow = timeDispenseCount * 0.5f;
							timeDispenseCount = 0;
						}
						else
						{
							timeDispenseCountOverflow = 0;
						}
						timeInstance = (Transform)Instantiate(timerItem, new Vector3(spawnPos.x, 0.55f, spawnPos.z), Quaternion.identity);
						// Prevents a powerup from also spawning in the same call.
						timeSpawned = true;
					}
				}
			}
		}
		if(!dispenseDisabled && dispenseThreshold != 0)
		{
			dispenseCount += spawnCount;
			// Besides the ground and viewport checks, the live powerup count must be below
			// m_dispenseMaximum. Subtracting the threshold carries the excess forward, e.g. 50 −
			// 45 = 5.
			if(((((solidGround && !(spawnViewport.x <= 0)) && !(spawnViewport.x >= 1f)) && !(spawnViewport.y <= 0)) && !(spawnViewport.y >= 1f)) && !timeSpawned && dispenseCount > dispenseThreshold && GameObject.FindGameObjectsWithTag("powerup").Length < m_dispenseMaximum)
			{
				dispenseCount -= dispenseThreshold;
				newInstance = (Transform)Instantiate(powerupItem, new Vector3(spawnPos.x, 0.35f, spawnPos.z), Quaternion.identity);
				if(m_tutorialSpawn)
				{
					StartCoroutine(((powerupBehaviour)(newInstance.GetComponent(typeof(powerupBehaviour)))).setPowerup(m_tutorialIndex % 3));
					((powerupBehaviour)(newInstance.GetComponent(typeof(powerupBehaviour)))).setSwitch(false);
					m_tutorialIndex--;
				}
				else
				{
					// Picks the powerup type from the whole seconds of total time, taken mod 3.
					StartCoroutine(((powerupBehaviour)(newInstance.GetComponent(typeof(powerupBehaviour)))).setPowerup(Mathf.FloorToInt(levelScript.getTotalTime()) % 3));
				}
			}
		}
	}

	/// <summary>
	/// A single timer spawns only if none is tracked, and it becomes the tracked one. A ring of
	/// timers, with radius spawnCount × 0.03, is not tracked.
	/// </summary>
	public virtual void forceSpawnTime(Vector3 spawnPos, int spawnCount)
	{
		Transform newInstance = null;
		if(spawnCount == 1)
		{
			if(RuntimeServices.EqualityOperator(timeInstance, null))
			{
				timeInstance = (Transform)Instantiate(timerItem, new Vector3(spawnPos.x, 0.55f, spawnPos.z), Quaternion.identity);
			}
		}
		else
		{
			float rotationOffset = 0;
			float angle = 0;
			Quaternion itemRotation = Quaternion.identity;
			rotationOffset = Random.value;
			int rotationIndex = 0;
			for(; rotationIndex < spawnCount; rotationIndex++)
			{
				angle = (float)rotationIndex;
				angle = rotationOffset + (angle / spawnCount) * Mathf.PI * 2;
				itemRotation.eulerAngles = new Vector3(6, angle * Mathf.Rad2Deg, 0);
				newInstance = (Transform)Instantiate(timerItem, spawnPos + new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * (spawnCount * 0.03f) + new Vector3(0, 0.5f, 0), itemRotation);
			}
		}
	}
	
	public virtual void forceSpawnPickup(Vector3 spawnPos)
	{
		// Respects the powerup cap but leaves the dispense counters alone.
		if(GameObject.FindGameObjectsWithTag("powerup").Length < m_dispenseMaximum)
		{
			Transform newInstance = null;
			newInstance = (Transform)Instantiate(powerupItem, new Vector3(spawnPos.x, 0.35f, spawnPos.z), Quaternion.identity);
			StartCoroutine(((powerupBehaviour)(newInstance.GetComponent(typeof(powerupBehaviour)))).setPowerup(Mathf.FloorToInt(levelScript.getTotalTime()) % 3));
		}
	}
	
	public virtual void spawnRemoveParticles(Vector3 spawnPos)
	{
		Color partColour = dispenseColour;
		// A low alpha makes the removal puff faint.
		partColour.a = 0.15f;
		this.particleEmitter.Emit(
			spawnPos + new Vector3(0, 0, 0), 
			Vector3.zero, 
			0.15f, 
			Random.Range(0.5f, 0.9f), 
			partColour, 
			Random.Range(0f, 360f),
			0
		);
	}
	
	public virtual void spawnCollectParticlesTime(Vector3 spawnPos)
	{
		this.particleEmitter.Emit(
			spawnPos + new Vector3(0, 0.12f, 0), 
			Vector3.zero, 
			Random.Range(0.6f, 0.7f), 
			Random.Range(0.8f, 1f), 
			timeDispenseColour, 
			Random.Range(0f, 360f), 
			Random.Range(-45f, 45f)
		);
	}

	public virtual void spawnRemoveParticlesTime(Vector3 spawnPos)
	{
		Color partColour = timeDispenseColour;
		partColour.a = 0.15f;
		this.particleEmitter.Emit(
			spawnPos + new Vector3(0, 0, 0), 
			Vector3.zero, 
			0.3f, 
			0.9f, 
			partColour, 
			Random.Range(0f, 360f),
			0
		);
	}
	
	public virtual void spawnRemoveParticlesTimeout(Vector3 spawnPos)
	{
		this.particleEmitter.Emit(
			spawnPos + new Vector3(0, 0.12f, 0), 
			Vector3.zero, 
			Random.Range(0.6f, 0.7f), 
			Random.Range(0.8f, 1f), 
			Color.red, 
			Random.Range(0f, 360f), 
			Random.Range(-45f, 45f)
		);
	}
	
	public virtual void spawnPowerupParticles(Vector3 spawnPos, Color spawnColour)
	{
		this.particleEmitter.Emit(
			spawnPos, 
			Vector3.zero, 
			Random.Range(0.5f, 0.6f), 
			Random.Range(0.8f, 0.9f), 
			spawnColour, 
			Random.Range(0f, 360f), 
			Random.Range(15f, 90f)
		);
		// The second emit uses the opposite rotation range, so the two particles spin in opposite
		// directions.
		this.particleEmitter.Emit(
			spawnPos, 
			Vector3.zero, 
			Random.Range(0.5f, 0.6f), 
			Random.Range(1f, 1.2f), 
			spawnColour, 
			Random.Range(0f, 360f), 
			Random.Range(-90f, -15f)
		);
	}
	
	/// <summary>
	/// Sorts volts by getPlayerDistance in descending order with an insertion sort, then destroys
	/// the first value of them.
	/// </summary>
	public virtual void removeVolts(int value)
	{
		GameObject[] volts = GameObject.FindGameObjectsWithTag("volt");
		float[] playerDistances = new float[volts.Length];
		int index = 0;
		for(; index < volts.Length; index++)
		{
			playerDistances[index] = ((VoltBehaviour)(volts[index].GetComponent(typeof(VoltBehaviour)))).getPlayerDistance();
		}
		GameObject volt = null;
		float playerDistance = 0f;
		int subIndex = 0;
		bool quit = false;
		index = 1;
		for(; index < volts.Length; index++)
		{
			volt = volts[index];
			playerDistance = playerDistances[index];
			subIndex = index - 1;
			quit = false;
			while(!quit)
			{
				// Shifts smaller distances right, so larger ones move toward the front.
				if(playerDistances[subIndex] < playerDistance)
				{
					volts[subIndex + 1] = volts[subIndex];
					playerDistances[subIndex + 1] = playerDistances[subIndex];
					subIndex--;
					if(subIndex < 0)
					{
						quit = true;
					}
				}
				else
				{
					quit = true;
				}
			}
			volts[subIndex + 1] = volt;
			playerDistances[subIndex + 1] = playerDistance;
		}
		index = 0;
		for(; index < value; index++)
		{
			Destroy(volts[index]);
		}
	}

	public virtual void Main()
	{
	}
}
