using UnityEngine;
using System.Collections;

/// <summary>
/// Pickup that spawns, drifts toward a chosen player and is collected on contact. itemState runs 0
/// spawning, 1 in play, 2 captured, 3 collected, 4 removed, and in normal flow it only increases.
/// </summary>
public class VoltBehaviour : MonoBehaviour {
	#region var
	// live span before destroy
	public float lifeSpan =				20.0f;
	
	// pickup adds time instead of points
	public bool timePickup;
	
	// so we don't have to recall lifeSpan
	float maxLifeSpan;
	
	// time before flash switched
	float flashTime;
	/// <summary>
	/// Mirrors what SetFlash last applied.
	/// </summary>
	bool flashState;
	
	// radius of sphere collider
	float m_radius;


	// all targets in range
	static GameObject[] playerTargets;
	

	public indicatorBehaviour indicatorScript;
	/// <summary>
	/// Shared by all instances and looked up by name on the first Start.
	/// </summary>
	static LevelManager levelScript;
	
	/// <summary>
	/// Rank points for a normal pickup; for a time pickup it is passed to collectTime.
	/// </summary>
	public int value =				1;
	
	public Renderer mesh;
	public Light glow;
	float m_glowIntensity;
	
	
	// state of pick up
	int itemState =					0;

	/// <summary>
	/// Index into playerTargets, meaningful from state 2 on.
	/// </summary>
	int capturedID;
	bool spawned =					false;
	bool captured =					false;
	bool collected =					false;
	bool collide =					true;
	
	
	
	
	// trail fade materials
	TrailRenderer trail;
	float trailFade =					1.0f;
	Color trailColor;


	Color m_timeExpireOriginalColor;
	Color m_timeExpireOriginalTrail;
	Color m_timeExpireOriginalLight;
	Texture2D m_timeExpireOriginalTexture;

	public Color m_timeExpireColor;
	public Color m_timeExpireTrail;
	public Color m_timeExpireLight;
	public Texture2D m_timeExpireTexture;

	#endregion
	#region main
	/// <summary>
	/// Must run before any instance updates. capturedID stores indexes into this shared array, so
	/// they only hold while it stays the same.
	/// </summary>
	public static void findPlayers(){
		playerTargets = GameObject.FindGameObjectsWithTag("player");
	}
	
	/// <summary>
	/// Runs as a coroutine. After 0.8 s the item enters play, unless capture or removal has already
	/// moved it past state 0.
	/// </summary>
	public IEnumerator Start(){
	
		if(timePickup)
		{
			// push away from closest player
			rigidbody.AddForce(getPlayerVector()*-150.0f);
			
			// Saved before SetFlash swaps in the expiry look, so flash-off can restore them.
			m_timeExpireOriginalColor = renderer.materials[0].color;
			m_timeExpireOriginalTrail = (GetComponent(typeof(TrailRenderer)) as TrailRenderer).material.GetColor("_TintColor");
			
			m_timeExpireOriginalLight = glow.color;

			m_timeExpireOriginalTexture = mesh.material.GetTexture ("_MainTex") as Texture2D;
		}

		
		
		// add force to acceptable position
		rigidbody.AddRelativeForce(Vector3.up*200.0f);
		rigidbody.AddTorque(Random.insideUnitSphere*2000.0f);
		
		trail = (TrailRenderer)GetComponent(typeof(TrailRenderer));
		trailColor = trail.material.GetColor("_TintColor");
		
		// store radius of sphere collider
		m_radius = (GetComponent(typeof(SphereCollider)) as SphereCollider).radius;
		
		
		// Glow starts dark and Update fades it in during state 0, at 3 × intensity per second, so
		// it reaches full in a third of a second.
		if(glow)
		{
			m_glowIntensity = glow.intensity;
			glow.intensity = 0;
		}
		
		// time alive
		maxLifeSpan =		lifeSpan;
		
		if(levelScript == null)
			levelScript = GameObject.Find("LevelManager").GetComponent(typeof(LevelManager)) as LevelManager;
		
		if(timePickup)
		{
			indicatorScript.setColor( new Color(0.1f, 1.0f, 0.2f, 1.0f) );
			(GameObject.FindWithTag("hud").GetComponent(typeof(HUDBehaviour)) as HUDBehaviour).SetBatteryAvailable(true);
	
		
			// play pickup noise
			GameObject closestPlayer =	getPlayer();
			if(closestPlayer)
				(closestPlayer.GetComponent(typeof(cactus_behaviour)) as cactus_behaviour).CallVoiceBark(voiceCallType.timeAppear);
		}
		
		yield return new WaitForSeconds(0.8f);
		
		if(itemState == 0)
			itemState =						1;
	
	}
	
	public void Update(){
	
		// stop falling when hitting floor
		// make sure above the floor
		if(transform.position.y < m_radius)
		{
			// if still inside.. make sure its above radius
			if(collide)
			{
				// While colliding, the item is held with its bottom at y = 0; with collisions off
				// it may fall through.
				transform.position = new Vector3(transform.position.x, m_radius, transform.position.z);
			}
			else
			{
				// delay destroy until below -5 y
				if(transform.position.y < -5.0f && itemState < 3)
					StartCoroutine(delayDestroy(false));
				
				// are we back above the floor?
				int layerMask = (1 << 9|1 << 11);
				
				// delayDestroy sets itemState to 4, so the fall-out check above starts it only
				// once. This ray starts 0.1 above the centre and reaches 5 down onto layers 9 and
				// 11; a hit means floor is back underneath.
				if(Physics.Raycast(transform.position+new Vector3(0, 0.1f, 0), -Vector3.up, 5.0f, layerMask))
				{
					// lock in position
					transform.position = new Vector3(transform.position.x, m_radius, transform.position.z);
					
					// re-enable collisions
					setCollision(true);
				}
			}
		}
		
		// Set by any branch that should remove the item this frame; handled once after the state
		// logic.
		bool playDownload = false;
		
		if(itemState == 0)
		{
		
			// glow next to indicator
			if(glow)
				if(glow.intensity < m_glowIntensity)
					glow.intensity = Mathf.Min(glow.intensity + Time.deltaTime*3.0f*m_glowIntensity, m_glowIntensity);
		}
		else if(itemState == 1)
		{
			// iterate through every player
			int currentPlayer =		-1;
			
			// get closest player
			float closestDistance =	Mathf.Infinity;
			
			// boost state of closest player
			bool closestBoostFlag =		false;
			bool boostFlag =			false;
			float distance;
			
			// extend range if time is different
			float timePickupOffset = 0.0f;
			
			 
			// Near the end of the level clock a time pickup is easier to grab. With 2 s left, the
			// capture radius grows from 1.5 to 4.5.
			if(timePickup)
				if(levelScript.getTime() < 5.0f)
					timePickupOffset =	5.0f - levelScript.getTime();
			
			for(int i=0; i < playerTargets.Length; i++){
			
				cactus_behaviour player =	playerTargets[i].GetComponent(typeof(cactus_behaviour)) as cactus_behaviour;
				
				// remove item when a player is dead or chasing
				if(!playDownload)
					if(player.getCharacterState() == eCharacterState.Dead || player.getCharacterState() == eCharacterState.Chase)
						playDownload =			true;
				
				// Only targetable or talking players attract or capture, while dead or chasing
				// players still trigger removal above. Distance is measured to the bottom of the
				// sphere.
				if(player.getCharacterTargetable() || player.getCharacterTalking())
				{
					// check distance AND if boost element active
					// position of player relative to item offset
					distance =		(playerTargets[i].transform.position - (transform.position - new Vector3(0, m_radius, 0))).magnitude;
					boostFlag =			player.getPowerupSpeed();
					
					
					// Every branch needs a shorter distance. Once the best so far has boost, a
					// closer unboosted player only takes over inside capture range.
					if(// This one is close
						(distance < 1.5f+timePickupOffset && distance < closestDistance) ||
						// This one has boost
						(boostFlag && distance < closestDistance) ||
						// Closest so far has no boost
						(!closestBoostFlag && distance < closestDistance)){
					
						// update current character
						currentPlayer =		i;
						closestDistance =	distance;
						
						// closest player has boost object
						closestBoostFlag =	boostFlag;
					}
				}
			
			}
		
			// attract to closest player
			if(currentPlayer != -1)
			{
				Transform player =		playerTargets[currentPlayer].transform;
				
				if(closestDistance < 1.5f+timePickupOffset)
				{
					setCaptured(currentPlayer);
				}
				else
				{
					// The boost pull is strong and bleeds sideways speed each frame: at 60 fps, 1
					// - dt×6 is about 0.9.
					if(closestBoostFlag && transform.position.y > 0)
					{
						rigidbody.AddForce(Vector3.Normalize(player.position - transform.position) * 1500.0f * Time.deltaTime);
						
						Vector3 velocity = rigidbody.velocity;
						velocity.x *= (1-(Time.deltaTime*6.0f));
						velocity.z *= (1-(Time.deltaTime*6.0f));
						rigidbody.velocity = velocity;
					}
					else
					{
						// Unboosted players only give a weak drift.
						rigidbody.AddForce(Vector3.Normalize(player.position - transform.position) * 20 * Time.deltaTime);
					}
				}
			}
			
			// count down life
			if(maxLifeSpan != 0)
			{
				// A maxLifeSpan of 0 means the item never expires.
				lifeSpan -= Time.deltaTime;
				
				if(lifeSpan < 0)
				{
					// destroy
					if(timePickup)
					{
						(GameObject.FindWithTag("hud").GetComponent(typeof(HUDBehaviour)) as HUDBehaviour).SetBatteryAvailable(false);
						
						(GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour)) as itemSpawnBehaviour).spawnRemoveParticlesTimeout(transform.position);
						
						// Time pickups fade out through delayDestroy; normal ones vanish at once.
						StartCoroutine(delayDestroy(false));
					}
					else
						Destroy(gameObject);
				}
				else if( lifeSpan < 3.5f )
				{
					// start flash
					flashTime -= Time.deltaTime;
					
					// start mesh flashing
					if(flashTime < 0)
					{
						// flashTime starts at 0, so the first toggle comes as soon as 3.5 s
						// remain; time pickups flip half as often.
						flashTime = (timePickup) ? 0.1333f : 0.0666f;
						flashState = !flashState;
						
						// switch flash state
						SetFlash( flashState );
					}
				}
				
			}
		}
		else if(itemState == 2)
		{
			// dampen horizontal velocity
			Vector3 velocity = rigidbody.velocity;
			// Horizontal speed is scaled down each frame so the pull toward the player decides the
			// path.
			velocity.x *= (1-(Time.deltaTime*6.0f));
			velocity.z *= (1-(Time.deltaTime*6.0f));
			rigidbody.velocity = velocity;
			
			rigidbody.AddForce(Vector3.Normalize(playerTargets[capturedID].transform.position  - transform.position)*2200*Time.deltaTime);

				
			// A captured item is dropped if its player starts chasing.
			if((playerTargets[capturedID].GetComponent(typeof(cactus_behaviour)) as cactus_behaviour).getCharacterState() == eCharacterState.Chase)
			{
				// if player dies, re-enter play state
				playDownload =		true;
			}
				
			else if( (playerTargets[capturedID].transform.position - (transform.position - new Vector3(0, m_radius, 0))).magnitude < 0.3f )
			{
				// Within 0.3 the item snaps onto the player. delayDestroy(true) moves to state 3,
				// so applyValue runs once.
				Vector3 position =		transform.position;
				position.x =			playerTargets[capturedID].transform.position.x;
				position.z =			playerTargets[capturedID].transform.position.z;
				transform.position =	position;
				
				applyValue(capturedID);
				
				// clean up
				StartCoroutine(delayDestroy(true));
			}
				
		}
		else if(itemState == 3 || itemState == 4)
		{
			// fade glow
			if(glow)
				if(glow.intensity > 0)
					glow.intensity = Mathf.Max(glow.intensity - Time.deltaTime*2.0f*m_glowIntensity, 0);
			
			// A collected item follows the player horizontally for the second before it is
			// destroyed.
			if(itemState == 3)
			{
				// match other object to being collected
				Vector3 position =		transform.position;
				position.x =			playerTargets[capturedID].transform.position.x;
				position.z =			playerTargets[capturedID].transform.position.z;
				transform.position =	position;
			}
			
			
			
			// Lerp clamps its factor to 0..1, so the trail is clear after one second and stays
			// clear.
			trailFade -= Time.deltaTime;
		
			trail.material.SetColor("_TintColor", Color.Lerp(Color.clear, trailColor, trailFade));
		}
		
		// Both states that set this flag are left once delayDestroy runs.
		if(playDownload)
		{
			if(timePickup)
				(GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour)) as itemSpawnBehaviour).spawnRemoveParticlesTime(transform.position);
			else
				(GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour)) as itemSpawnBehaviour).spawnRemoveParticles(transform.position);
			
			StartCoroutine(delayDestroy(false));
		}
	}
	#endregion
	#region public
	
	/// <summary>
	/// Normal pickups blink by hiding every part. Time pickups stay visible and swap between the
	/// saved look and the red expiry look.
	/// </summary>
	public void SetFlash(bool _flash)
	{
		// flash on
		// change materials / sound
		if(_flash)
		{
			if(!timePickup)
			{
				renderer.enabled =	false;
				
				if(mesh) mesh.enabled = false;
				if(glow) glow.enabled = false;
				
				trail.enabled =		false;
				
				indicatorScript.enabled = false;
			}
			else
			{
				renderer.materials[0].color = m_timeExpireColor;
				(GetComponent(typeof(TrailRenderer)) as TrailRenderer).material.SetColor("_TintColor", m_timeExpireTrail);
				glow.color = m_timeExpireLight;
				mesh.material.SetTexture ("_MainTex", m_timeExpireTexture);

				indicatorScript.setColor( new Color(1.0f, 0.1f, 0.1f, 1.0f) );
			}
		}
		// flash off
		else
		{
			if(!timePickup)
			{
				renderer.enabled =	true;
				
				if(mesh) mesh.enabled = true;
				if(glow) glow.enabled = true;
				
				trail.enabled =		true;
				
				indicatorScript.enabled = true;
			}
			else
			{
				renderer.materials[0].color = m_timeExpireOriginalColor;
				(GetComponent(typeof(TrailRenderer)) as TrailRenderer).material.SetColor("_TintColor", m_timeExpireOriginalTrail);
				glow.color = m_timeExpireOriginalLight;
				mesh.material.SetTexture ("_MainTex", m_timeExpireOriginalTexture);
				
				indicatorScript.setColor( new Color(0.1f, 1.0f, 0.2f, 1.0f) );
			}
		}
	}
	
	/// <summary>
	/// Normal pickups give value rank points and a volt; time pickups pass value to collectTime.
	/// </summary>
	public void applyValue(int _capturedID)
	{
	
		if(!timePickup)
		{
			(playerTargets[_capturedID].GetComponent(typeof(cactus_behaviour)) as cactus_behaviour).addRankPoint(value);
			 levelScript.addPlayerVolt(_capturedID);
		}
		else
		{
			(GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour)) as itemSpawnBehaviour).spawnCollectParticlesTime(transform.position);
		
			levelScript.collectTime( (float)value );
			
			// player hud, collect icon
			levelScript.addPlayerTime(_capturedID);
			
			(playerTargets[_capturedID].GetComponent(typeof(cactus_behaviour)) as cactus_behaviour).CallVoiceBark(voiceCallType.timeCollect);
		}
	}

	/// <summary>
	/// Shared end for collection (state 3) and removal (state 4). The item is frozen and hidden at
	/// once, and the 1 s wait lets Update fade the glow and trail.
	/// </summary>
	public IEnumerator delayDestroy(bool collect)
	{
	
		if(timePickup)
			(GameObject.FindWithTag("hud").GetComponent(typeof(HUDBehaviour)) as HUDBehaviour).SetBatteryAvailable(false);
			
			
		if(collect)
			itemState =		3;
		else
		{
			// disappear
			itemState =		4;
			
			if(timePickup)
			{
				// play disappear noise
				GameObject closestPlayer = getPlayer();
				if(closestPlayer)
					(closestPlayer.GetComponent(typeof(cactus_behaviour)) as cactus_behaviour).CallVoiceBark(voiceCallType.timeDisappear);
			}
		}
		
		// change mesh fade shader
		indicatorScript.setFadeState((int)FadeState.SPAWNOUT);
		
		rigidbody.isKinematic =		true;
		renderer.enabled =			false;
		
		if(mesh) mesh.enabled =	false;
		if(glow) glow.enabled =	false;
		
		yield return new WaitForSeconds(1.0f);
		
		Destroy(gameObject);
	}
	
	// indicates item is being smashed into another player
	public void setCaptured(int playerID)
	{
		itemState =					2;
		
		// target object to clump to
		capturedID =				playerID;
	
		rigidbody.drag =			1;
		// As a trigger it passes through things on its way to the player.
		collider.isTrigger =		true;

		// Forced off so a blinking item is fully visible while pulled.
		flashState = false;
		SetFlash(flashState);
	}
	
	/// <summary>
	/// True from capture on.
	/// </summary>
	public bool getCaptured(){
		return itemState >= 2;
	}
	
	/// <summary>
	/// True once collected or removed.
	/// </summary>
	public bool getActive(){
		return itemState >= 3;
	}
	
	// sets layer to be ignoring mesh or colliding
	public void setCollision(bool collisionValue)
	{
		collide =		collisionValue;
		
		// Update turns collisions back on when it finds floor below.
		if(collide)
			gameObject.layer =		13;	// regular items
		else
			gameObject.layer =		23;	// ignore mesh
	}
	
	// get closest Player relative to vector
	public GameObject getPlayer(){
		
		
		// iterate through every player
		int currentPlayer =		-1;
		
		// get closest player
		float closestDistance =	Mathf.Infinity;
		
		float distance;
		
		// Only targetable players count, compared by squared distance. Returns null when none
		// qualify.
		for(int i=0; i < playerTargets.Length; i++){
			if( (playerTargets[i].GetComponent(typeof(cactus_behaviour)) as cactus_behaviour).getCharacterTargetable() )
			{
				distance =		(playerTargets[i].transform.position - transform.position).sqrMagnitude;
				
				if(distance < closestDistance)
				{
					// update current character
					currentPlayer =		i;
					closestDistance =	distance;
				}
			}
		}
		
		// return this player
		return currentPlayer != -1 ? playerTargets[currentPlayer] : null;
		
	
	}
	
	/// <summary>
	/// Squared distance to the nearest player of any state; Infinity when there are none.
	/// </summary>
	public float getPlayerDistance(){
		
		// get closest player
		float closestDistance =	Mathf.Infinity;
		
		float distance;
		
		foreach(GameObject player in playerTargets){
			
			distance =		(player.transform.position - transform.position).sqrMagnitude;
			
			if(distance < closestDistance)
				closestDistance =	distance;
			
		}
		
		// return this player
		return closestDistance;
	}
	
	/// <summary>
	/// Flat unit direction to the nearest player of any state. It is zero when there are none,
	/// since a zero vector normalizes to zero.
	/// </summary>
	public Vector3 getPlayerVector(){
		
		// iterate through with most recent player found
		Vector3 returnVector =			new Vector3 ();
		
		// get closest player
		float closestDistance =	Mathf.Infinity;
		
		float distance;
		
		foreach(GameObject player in playerTargets){
			
			distance =		(player.transform.position - transform.position).sqrMagnitude;
			
			if(distance < closestDistance)
			{
				// update current character
				closestDistance =	distance;
				returnVector =		player.transform.position - transform.position;
			}
			
		
		}
		
		// ignore height
		returnVector.y =			0;
		
		return returnVector.normalized;
	}
	#endregion
}
