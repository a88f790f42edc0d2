/*
 * Central hit-effect object. It emits sparks from its own emitter, ground rings from
 * shockwaveParticles, camera punches on "Main Camera Shake", spaced-out hit sounds and pooled
 * flashes. Update grows the ring particles and counts down hitDelayTime, which playHit and
 * playHitSound share with hitsToPlay so that overlapping hits play as a short, evenly spaced run
 * of sounds. Muzzle and mine flashes reuse one fixed pool built in Awake, taken in turn.
 */
using UnityEngine;
using System.Collections;

public class damageParticlesBehaviour : MonoBehaviour 
{
	public Transform shockwaveParticles;
	private GameObject cameraShake;

	/// <summary>
	/// hitDelay is the gap in seconds between queued hit sounds; hitQueue caps how many can be
	/// pending.
	/// </summary>
	public float hitDelay = 0.05f;
	public int hitQueue = 3;
	private float hitDelayTime = 0.0f;
	private int hitsToPlay = 0;
	
	public Transform muzzleFlashPrefab;
	public int muzzleFlashBankCount = 6;
	private int muzzleFlashIndex = 0;
	private Transform[] muzzleFlashBank;
	
	// Use this for initialization
	public void Awake () 
	{
		cameraShake = GameObject.Find("Main Camera Shake") as GameObject;
		
		// With no prefab the bank stays null and both flash methods do nothing.
		if(muzzleFlashPrefab != null)
		{
			muzzleFlashBank = new Transform[muzzleFlashBankCount];
			for(int i = 0; i < muzzleFlashBank.Length; ++i)
			{
				muzzleFlashBank[i] = Instantiate(muzzleFlashPrefab) as Transform;
				muzzleFlashBank[i].gameObject.SetActive(false);
			}
		}
	}
	
	public void Update()
	{
		Particle[] particles = shockwaveParticles.particleEmitter.particles;
		for (int i = 0; i < particles.Length; i++)
		{
			// Growth scales with remaining energy: energy 0.5 at a 0.02 s frame adds 0.18 to size,
			// and growth slows as energy runs out.
			particles[i].size += particles[i].energy * Time.deltaTime * 18.0f;
		}
		
		// Assigning the edited array back is what applies the new sizes to the emitter.
		shockwaveParticles.particleEmitter.particles = particles;
		
		if(hitDelayTime > 0.0f)
		{
			hitDelayTime -= Time.deltaTime;
			
			// Clamped to exactly 0, because playHit tests hitDelayTime == 0.0f.
			if(hitDelayTime < 0.0f)
				hitDelayTime = 0.0f;
		}
	}
	
	public void Damage (Vector3 pos)
	{
		playHit(pos);
		particleEmitter.Emit(pos, (Random.onUnitSphere * 9) + Vector3.up * 5, Random.Range(0.05f, 0.1f), 0.3f, Color.white);
	}
	
	public void DamageBoss (Vector3 pos)
	{
		playHit(pos);
		// Like Damage, with faster sparks (12 and 6 instead of 9 and 5).
		particleEmitter.Emit(pos, (Random.onUnitSphere * 12) + Vector3.up * 6, Random.Range(0.05f, 0.1f), 0.3f, Color.white);
	}
	
	public void ClashSparks (Vector3 pos)
	{	
		// 50 sparks plus five playHit calls; playHit accepts at most hitQueue pending sounds and
		// drops the rest.
		for(int i = 0; i < 50; ++i)
			particleEmitter.Emit(pos, (Random.onUnitSphere * 9) + Vector3.up * 5, Random.Range(0.05f, 0.1f), 0.3f, Color.white);
		
		for(int i = 0; i < 5; ++i)
			playHit(pos);
	}
	
	public void Death (Vector3 pos)
	{
		for (int i = 0; i < 100; i++)
			particleEmitter.Emit(pos, Random.insideUnitSphere * 7 + Vector3.up * 4, Random.Range(0.1f, 0.3f), Random.Range(0.5f, 2), Color.white);
		
		// The ring is lifted 0.01 above pos; DeathSmall instead pins y to 0.01.
		shockwaveParticles.particleEmitter.Emit((pos + new Vector3(0.0f, 0.01f, 0.0f)), Vector3.zero, 0.1f, 0.6f, Color.white);
		DeathShudder(1);
	}
	public void DeathSmall (Vector3 pos)
	{
		for (int i = 0; i < 35; i++)
			particleEmitter.Emit(pos, Random.insideUnitSphere * 4 + Vector3.up * 1, Random.Range(0.1f, 0.3f), Random.Range(0.5f, 2), Color.white);
				
		pos.y = 0.01f;
		shockwaveParticles.particleEmitter.Emit(pos, Vector3.zero, 0.1f, 0.3f, Color.white);
		DeathShudder(1);
	}
	
	public void DeathSmallAir (Vector3 pos)
	{
		for (int i = 0; i < 35; i++)
			particleEmitter.Emit(pos, Random.insideUnitSphere * 4 + Vector3.up * 1, Random.Range(0.1f, 0.3f), Random.Range(0.5f, 2), Color.white);
		
		DeathShudder(1);
	}
	
	public void DeathBossFlinch (Vector3 pos)
	{
		for (int i = 0; i < 100; i++)
			particleEmitter.Emit(pos, Random.insideUnitSphere * 14 + Vector3.up * 5, Random.Range(0.1f, 0.3f), Random.Range(0.5f, 2), Color.white);
				
		shockwaveParticles.particleEmitter.Emit((pos + new Vector3(0.0f, 0.01f, 0.0f)), Vector3.zero, 0.1f, 0.6f, Color.white);
		DeathShudder(1);
	}
	
	public void DeathBoss (Vector3 pos)
	{
		for (int i = 0; i < 250; i++)
			particleEmitter.Emit(pos, Random.insideUnitSphere * 14 + Vector3.up * 5, Random.Range(0.3f,1), Random.Range(1f, 5f), Color.white);
		
		shockwaveParticles.particleEmitter.Emit((pos + new Vector3(0.0f, 0.01f, 0.0f)), Vector3.zero, 0.1f, 0.6f, Color.white);
		
		// Death Shudders
		DeathShudder(1);
	}
	
	public void Shockwave(Vector3 pos)
	{
		// Don't Spawn above Ground
		if(pos.y > 0)
		{
			Vector3 t = pos;
			t.y = 0.01f;
			shockwaveParticles.particleEmitter.Emit(t, Vector3.zero, 0.01f, 0.5f, Color.white);
		}
	}
	
	public void ShockwaveSmall(Vector3 pos)
	{
	
		// Don't Spawn above Ground
		if(pos.y > 0)
		{
			Vector3 t = pos;
			t.y = 0.01f;
			shockwaveParticles.particleEmitter.Emit(t, Vector3.zero, 0.006f, 0.4f, Color.white);
		}
	}
	
	public void ShockwaveLarge(Vector3 pos)
	{
		// Don't Spawn above Ground
		if(pos.y > 0)
		{
			Vector3 t = pos;
			t.y = 0.01f;
			shockwaveParticles.particleEmitter.Emit(t, Vector3.zero, 0.125f, 0.6f, Color.white);
		}
	}
	
	// Shake the camera on death
	public void DeathShudder(object val)
	{
		// Skips when any tween is already running on cameraShake, so death punches never stack.
		if(iTween.Count(cameraShake) == 0)
			iTween.PunchPosition(cameraShake,new Hashtable(){
						{"x",0.2f}
						,{"y",0.1f}
						,{"time",0.4f}
						,{"transition","easeOutCubic"}});
	}
	
	public void CameraShake(float value)
	{		
		// Unlike DeathShudder, cancels any running tween and recentres the camera before starting
		// the new punch.
		if(iTween.Count(cameraShake) != 0)
		{
			iTween.Stop(cameraShake);
			cameraShake.transform.localPosition = Vector3.zero;
		}
		iTween.PunchPosition(cameraShake,new Hashtable(){
						{"x",value}
						,{"y",value}
						,{"z",value}
						,{"time",1f}
						,{"transition","linear"}});
	}
	
	
	
	public void playHit(Vector3 pos)
	{
		// The first hit with no cooldown plays at once. Otherwise, while fewer than hitQueue are
		// pending, a sound is delayed by the remaining cooldown plus one hitDelay per earlier
		// pending sound. With hitDelay 0.05 and 0.03 s of cooldown left, the second sound waits
		// 0.08 s and the third 0.13 s. With hitQueue 3, a fourth call is dropped.
		if(hitsToPlay == 0 && hitDelayTime == 0.0f)
		{
			hitsToPlay++;
			StartCoroutine(playHitSound(pos, 0.0f));
		}
		else if(hitsToPlay < hitQueue)
		{
			hitsToPlay++;
			StartCoroutine(playHitSound(pos, hitDelayTime + ((hitsToPlay-1) * hitDelay)));
		}
	}
	
	public IEnumerator playHitSound(Vector3 pos, float delayTime)
	{
		if(delayTime > 0.0f)
			yield return new WaitForSeconds(delayTime);
		
		AudioController.Play("AvatarAttackHit");
		
		// Each played sound restarts the cooldown and frees a queue slot.
		hitDelayTime = hitDelay;
		hitsToPlay--;
	}
	
	public void playShotTriple(Vector3 pos)
	{
		AudioController.Play("EnemyShotTriple", pos);
	}
	
	// Spawn Muzzle Flash
	public void muzzleFlash(Vector3 _position)
	{
		// When more flashes are needed than the bank holds, the oldest one is restarted at the new
		// position.
		if(muzzleFlashBank != null && muzzleFlashBank.Length > 0)
		{
			muzzleFlashBank[muzzleFlashIndex].gameObject.SetActive(true);
			muzzleFlashBank[muzzleFlashIndex].position = _position;
			muzzleFlashBank[muzzleFlashIndex].rotation = Random.rotation;
			// Rewinding before Play restarts the clip even if this pooled flash is still playing.
			muzzleFlashBank[muzzleFlashIndex].animation.Rewind("enemy_muzzle_flash");
			muzzleFlashBank[muzzleFlashIndex].animation.Play("enemy_muzzle_flash");
			muzzleFlashIndex ++;
			
			if(muzzleFlashIndex >= muzzleFlashBank.Length)
				muzzleFlashIndex = 0;
		}
	}
	
	// Spawn Mine Flash
	public void mineFlash(Vector3 _position)
	{
		// Shares the muzzle flash pool and index, only with a different clip.
		if(muzzleFlashBank != null && muzzleFlashBank.Length > 0)
		{
			muzzleFlashBank[muzzleFlashIndex].gameObject.SetActive(true);
			muzzleFlashBank[muzzleFlashIndex].position = _position;
			muzzleFlashBank[muzzleFlashIndex].rotation = Random.rotation;
			muzzleFlashBank[muzzleFlashIndex].animation.Rewind("enemy_mine_flash");
			muzzleFlashBank[muzzleFlashIndex].animation.Play("enemy_mine_flash");
			muzzleFlashIndex ++;
			
			if(muzzleFlashIndex >= muzzleFlashBank.Length)
				muzzleFlashIndex = 0;
		}
	}
}
