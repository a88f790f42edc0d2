using UnityEngine;
///
////<summary>
///Defines all of the common behaviour and processes that go in
///collecting and using an enemy that is capable of moving if not
///stunned, and intializes a set of spawn variables. This is a base
///class for most enemies and provides a hands-on interface and 
///backbone for their special functionality.
///</summary>
///
[System.Serializable]
public class enemyMoveBehaviour:enemyBaseBehaviour {
	public string m_audioMove;
	public float m_moveSpeed = 1;
	public float m_turnAccel = 2;
	/// <summary>
	/// Yaw in degrees the enemy turns towards. It comes from Atan2(x, z), so 0 faces +Z.
	/// </summary>
	protected float m_wantedAngle;
	protected Vector3 m_lastUpdatePosition;
	/// <summary>
	/// Shared by all enemies. Set by any Awake that finds the manager, and left unchanged when none
	/// is found.
	/// </summary>
	[System.NonSerialized]
	static protected pathBehaviour s_pathScript;
	protected Vector3 m_knockbackVelocity;
	protected float m_knockbackForce;
	
	///<summary>
	///Awake method used for finding the path manager in scene. Must-
	///-be done at a global level (for all enemies), so method is here,-
	///-though others can be overridden.
	///</summary>
	public override void Awake()
	{
		base.Awake();
		GameObject manager = GameObject.FindWithTag("pathmanager");
		if (manager != null)
			s_pathScript = (pathBehaviour)GameObject.FindWithTag("pathmanager").GetComponent(typeof(pathBehaviour));
	}
	
	///<summary>
	///
	///Sets the target to the closest player, sets state 
	///to instant if no spawn, and sets to spawning if spawn,
	///sets the indicator to show various states with states during 
	///various phases.
	///</summary>
	protected override void spawnSetup()
	{
		//Set rotation to look at player
		int target = -1;
		float closestDist = float.PositiveInfinity;
		float distance = 0;
		
		// Faces the closest player whatever the line of sight or talking state. With no players,
		// m_wantedAngle keeps its previous value.
		for (int i = 0; i < s_playerTargets.Length; i++)
		{
			distance = (s_playerTargets[i].transform.position - transform.position).sqrMagnitude;
			if (distance < closestDist)
			{
				target = i;
				closestDist = distance;
			}
		}
		
		if (target != -1)
			m_wantedAngle = Mathf.Atan2(s_playerTargets[target].transform.position.x - transform.position.x, s_playerTargets[target].transform.position.z - transform.position.z) * Mathf.Rad2Deg;
		
		//Start ready to attack
		m_attackDelayValue = m_attackDelay;
		
		m_indicatorScript.setColor(new Color(0.1f, 0.5f, 1f, 1f));
		
		//Set instant if no spawn, or spawning
		animation["idle"].weight = 1;
		// Stops every clip, so nothing from before carries into the spawn.
		animation.Stop();
		if (m_spawnType == spawnMethodType.instant)
		{
			m_state = EnemyState.DEFAULT;
		    m_indicatorScript.setFadeState((int)FadeState.DEFAULT);
		    collider.enabled = true;
			bulletCatcherEnable(true);
			
			//Facing the player when enabled (Not turning)
			Vector3 facingAngles = transform.eulerAngles;
			facingAngles.y = m_wantedAngle;
			transform.eulerAngles = facingAngles;
		}
		else
		{
			m_state = EnemyState.SPAWNING;
			m_indicatorScript.setFadeState((int)FadeState.SPAWNING);
			// Hits stay off while spawning. UpdateSpawn turns them back on.
			collider.enabled = false;
			bulletCatcherEnable(false);
		}
	}
	
	///<summary>
	///Clears any knockback before dying.
	///</summary>
	protected override void Die(int _player)
	{
		// Cleared before the base Die runs.
		m_knockbackForce = 0;
		base.Die(_player);
	}
	
	///<summary>
	///Handles stunned behaviour, overriding base class.
	///Stops the rigidbody after the base class update.
	///</summary>
	public override void UpdateStun()
	{
		base.UpdateStun();
		// Zeroed after the base update, so a stunned enemy never slides.
		rigidbody.velocity = Vector3.zero;
	}
	
	///<summary>
	///Sets knockback velocity under on condition that the
	///enemy is in default state, and not stunned from the get-go.
	///</summary>
	public override void knockBack(Vector3 _movement)
	{
		//Knockback only in normal state. Prevents death translate (for any future deaths when stunned)
		if (m_state == EnemyState.DEFAULT)
		{
			m_knockbackVelocity = _movement;
			// Full strength. UpdateDefault fades it back to normal movement over one second.
			m_knockbackForce = 1.0f;
		}
	}
}
