/*
 * Picks dive points for missiles and emits their trail particles. Players are collected once in
 * Start, so Start must run before AlignTarget. Each AlignTarget call leads the current player by
 * its average velocity, pulls the point in front of any obstacle, clamps it to the arena, pushes
 * it off nearby enemies, marks it on the ground and returns it at height 15. Successive calls
 * cycle through the players in turn.
 */
using UnityEngine;

public class missileManagerBehaviour : MonoBehaviour {
	
	private GameObject[] playerTargets;
	
	private int nextPlayerTarget = 0;
	
	public ParticleEmitter targetParticles;
	
	public ParticleEmitter trailParticles;

	public float arenaRadius = 0;
	
	public float enemyRadius = 1.5F;

    private float targetPhase = 0;

	//////////////////////////////////////////////////////////////////////////////
	// Start
	//////////////////////////////////////////////////////////////////////////////	
	public virtual void Start () {
		playerTargets = GameObject.FindGameObjectsWithTag("player");
	}
	
	//////////////////////////////////////////////////////////////////////////////
	// AddTrail
	//////////////////////////////////////////////////////////////////////////////	
	public virtual void AddTrail (Vector3 pos, Vector3 vel) {
		trailParticles.Emit(pos, Random.insideUnitSphere * 0.15F + vel,
			0.20F,  1.0F, Color.white,
			(float)Random.Range(0,360),(float)Random.Range(-45,45));
	}
	
	//////////////////////////////////////////////////////////////////////////////
	// AlignTarget
	//////////////////////////////////////////////////////////////////////////////	
	public virtual Vector3 AlignTarget () {
		
		targetPhase++;

		// The phase rises by 1 per call, so the lead factor sin(phase)+1 wanders between 0 and 2;
		// for example, phase 1 gives about 1.84 times the average velocity.
		var advanceFrames = (Mathf.Sin(targetPhase)+1.0F);
		Vector3 alignTarget = playerTargets[nextPlayerTarget].transform.position + new Vector3(0.0F,0.5F,0.0F) + 
			((cactus_behaviour)(playerTargets[nextPlayerTarget].GetComponent(typeof(cactus_behaviour)))).getAverageVelocity() *
			advanceFrames;
	
		// Mask with every bit set except layer 12, so the ray ignores objects on that layer.
		int allButPlayers = ~(1 << 12) ;
		RaycastHit hit ;
		// Casts from the point 0.5 above the player toward the lead point, reaching 0.5 beyond it.
		if(Physics.Raycast (
			playerTargets[nextPlayerTarget].transform.position + new Vector3(0.0F,0.5F,0.0F), 
			alignTarget-(playerTargets[nextPlayerTarget].transform.position + new Vector3(0.0F,0.5F,0.0F)), out hit,
			(alignTarget-(playerTargets[nextPlayerTarget].transform.position + new Vector3(0.0F,0.5F,0.0F))).magnitude + 0.5F,
			allButPlayers
		))	{
			alignTarget = hit.point + hit.normal * 0.5F;
		}

		// A radius of 0 turns clamping off; the clamp is around the world origin and includes the
		// y component.
		if(arenaRadius != 0) {
			alignTarget = Vector3.ClampMagnitude(alignTarget , arenaRadius);	
		}	
		
		GameObject[] enemyObjects = GameObject.FindGameObjectsWithTag("enemy");
		foreach( GameObject enemyObject in enemyObjects)  {
			Vector3 amendVector = Vector3.zero;
			// An enemy within enemyRadius moves the target to the enemy's player-facing side at
			// exactly enemyRadius; enemies are checked in order, so a later one can move it again.
			if( Vector3.Distance(enemyObject.transform.position , alignTarget ) < enemyRadius ) {
				amendVector = (enemyObject.transform.position - (playerTargets[nextPlayerTarget].transform.position)).normalized;
				// Protect against zero vector.
				if(amendVector == Vector3.zero) amendVector = Vector3.forward;  
				alignTarget = enemyObject.transform.position - amendVector * enemyRadius;
			}
		}
		
		nextPlayerTarget++;
		if(nextPlayerTarget >= playerTargets.Length) 
			nextPlayerTarget = 0;
		
		// The marker sits just above the ground, while the missile is given the same point at
		// height 15.
		alignTarget.y = 0.010F;		
		targetParticles.Emit(
			alignTarget, Vector3.zero,
			2.5F, 1.60F, Color.clear, Random.Range(0,360), 90.0F);
		alignTarget.y = 15.0F;
		
		return alignTarget;
	}
}
