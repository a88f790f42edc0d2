/*
 * Launches the pickup upward with a random spin, picks one of three colours at random and
 * recolours the spark particle animation to match. Start finds the tagged player and the
 * shadowParticles object, which LateUpdate then uses to emit a shadow particle under the pickup
 * each frame while the body mesh is visible.
 */
using UnityEngine;

public class collectableBehaviour : MonoBehaviour {

	#region Variables
	public float switchTime = 5.0f;
	public float lifeSpan = 20.0f;
	float maxLifeSpan;
	
	float flashTime;
	
	public Transform bodyMesh;
	public Transform spark;
	private Transform playerTarget;
	
	private float switchTimeCount;
	private int currentType;
	
	private Transform shadowParticles;
	
	/// <summary>
	/// Passed as the particle size when LateUpdate emits the shadow.
	/// </summary>
	public float shadowSize =		0.4f;
	private float shadowAlpha =	1.0f;
	
	private bool captured =		false;
	
	#endregion
	
	#region Unity Functions
	
	public void Start(){
		
		// add force to acceptable position
		rigidbody.AddForce(Vector3.up*200.0f);
		rigidbody.AddTorque(Random.insideUnitSphere*2000);
		
		// get player position
		playerTarget = GameObject.FindWithTag("player").transform;
		shadowParticles = GameObject.Find("shadowParticles").transform;
		
		// don't collide with player
		Physics.IgnoreCollision(playerTarget.collider, collider);
		
		// prepare for switching spark / fluid
		switchTimeCount =			switchTime;
		
		// time alive
		maxLifeSpan =	lifeSpan;
		
		// puts switch animation above other ones
		animation["change"].layer = 10;
		
		// Scaling Random.value by 3 and truncating picks a colour branch in colourSwitch; for
		// example, 0.7 gives 2, which is red.
		currentType =				(int)(Random.value*3);
		
		colourSwitch();
		
	}
	
	/// <summary>
	/// The shadow is emitted with zero velocity at y 0.01, just above the floor. Its alpha is half
	/// of shadowAlpha, so 0.5 by default.
	/// </summary>
	public void LateUpdate(){
		
		// environment shadow
		if(bodyMesh.renderer.enabled)
			shadowParticles.particleEmitter.Emit(new Vector3(transform.position.x, 0.01f, transform.position.z), Vector3.zero, shadowSize, 1, new Color(1,1,1, shadowAlpha*0.5f));

	}
	#endregion
	
	#region Public Functions
	/// <summary>
	/// Each branch replaces the RGB of the five colorAnimation entries but keeps each entry's own
	/// alpha, so the spark's fade is preserved. The edited array is then written back to the
	/// animator and emission is switched on.
	/// </summary>
	public void colourSwitch(){	
		
		// assign pick up color based on type
		// visual
		Color[] sparkColors =		(spark.GetComponent(typeof(ParticleAnimator)) as ParticleAnimator).colorAnimation;
		
		// purple
		if(currentType == 0)
		{
			sparkColors[0] = new Color(0.6f, 0.1f, 1.0f, sparkColors[0].a);
			sparkColors[1] = new Color(0.6f, 0.1f, 1.0f, sparkColors[1].a);
			sparkColors[2] = new Color(0.6f, 0.1f, 1.0f, sparkColors[2].a);
			sparkColors[3] = new Color(0.6f, 0.1f, 1.0f, sparkColors[3].a);
			sparkColors[4] = new Color(0.6f, 0.1f, 1.0f, sparkColors[4].a);
		}
		else if(currentType == 1)
		// green
		{
			sparkColors[0] = new Color(0.05f, 1.0f, 0.1f, sparkColors[0].a);
			sparkColors[1] = new Color(0.05f, 1.0f, 0.1f, sparkColors[1].a);
			sparkColors[2] = new Color(0.05f, 1.0f, 0.1f, sparkColors[2].a);
			sparkColors[3] = new Color(0.05f, 1.0f, 0.1f, sparkColors[3].a);
			sparkColors[4] = new Color(0.05f, 1.0f, 0.1f, sparkColors[4].a);
		}
		else if(currentType == 2)
		// red
		{
			sparkColors[0] = new Color(1.0f, 0.2f, 0.1f, sparkColors[0].a);
			sparkColors[1] = new Color(1.0f, 0.2f, 0.1f, sparkColors[1].a);
			sparkColors[2] = new Color(1.0f, 0.2f, 0.1f, sparkColors[2].a);
			sparkColors[3] = new Color(1.0f, 0.2f, 0.1f, sparkColors[3].a);
			sparkColors[4] = new Color(1.0f, 0.2f, 0.1f, sparkColors[4].a);
		}
		
		(spark.GetComponent(typeof(ParticleAnimator)) as ParticleAnimator).colorAnimation = sparkColors;
		
		// restart spark animation
		spark.particleEmitter.emit = true;
	
	}
	#endregion

}
