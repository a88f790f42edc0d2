/*
 * Drives an expanding ring effect. Each frame the radius grows by expansionRate per second,
 * particles are emitted around a circle of that radius, and the light and optional object are
 * raised to a height equal to it. Tagged enemies near the ring get either a knockBack message
 * scaled by the remaining expansion or a stun message, chosen by shockwaveFunction. Once the
 * radius passes the limit plus the base particle life, the object destroys itself.
 */
using System;
using UnityEngine;

[Serializable]
public class shockwaveBehaviour : MonoBehaviour
{
	public int shockwaveFunction;

	public float expansionRate;

	public float expansionLimit;

	private float expansion;

	public Transform shockwaveParticles;

	public Transform shockwaveLight;

	public Transform m_shockwaveObject;

	public shockwaveBehaviour()
	{
		expansionRate = 6f;
		expansionLimit = 9.5f;
	}

	
	public virtual void Start()
	{
		// A random yaw in [-180, 180) varies the ring's starting orientation.
		base.transform.rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(-180f, (float)180), Vector3.up);
	}

	
	public virtual void Update()
	{
		float particleLife = 0.6f;
		float angle = default(float);
		expansion += expansionRate * Time.deltaTime;
		// This gives about 500 particles per second at any frame rate; at 60 fps emitCount is
		// about 8.33, so the loop runs 9 times.
		float emitCount = 500 * Time.deltaTime;
		if (shockwaveLight != null)
		{
			Vector3 lightPosition = shockwaveLight.position;
			lightPosition.y = expansion;
			shockwaveLight.position = lightPosition;
			// The light fades in over the first unit, then fades out from expansion 8.1 (9.5 + 0.6
			// - 2 with defaults); at 9.1 the intensity is Lerp(0,1,0.5)*4 = 2. Between these two
			// ranges it is left unchanged.
			if (!(expansion >= 1))
			{
				((Component)shockwaveLight).GetComponent<Light>().intensity = Mathf.Lerp((float)0, (float)1, expansion);
			}
			else if (!(expansion <= expansionLimit + particleLife - 2))
			{
				((Component)shockwaveLight).GetComponent<Light>().intensity = Mathf.Lerp((float)0, (float)1, (expansionLimit + particleLife - expansion) * 0.5f) * 4f;
			}
		}
		if (expansion < expansionLimit)
		{
			for (int i = 0; i < emitCount; i++)
			{
				angle = UnityEngine.Random.value * (float)Math.PI * 2f;
				((Component)shockwaveParticles).particleEmitter.Emit(new Vector3(Mathf.Sin(angle), (float)0, Mathf.Cos(angle)) * expansion + new Vector3((float)0, 0.1f, (float)0), new Vector3(Mathf.Sin(angle), (float)0, Mathf.Cos(angle)), 1.2f, particleLife + UnityEngine.Random.Range((float)0, 0.5f), Color.white);
			}
		}
		else if (!(expansion <= expansionLimit + particleLife))
		{
			// With the defaults this happens past expansion 10.1, about 1.7 seconds after the
			// start.
			UnityEngine.Object.Destroy(((Component)this).gameObject);
		}
		if ((bool)m_shockwaveObject)
		{
			Vector3 objectPosition = m_shockwaveObject.position;
			objectPosition.y = expansion;
			m_shockwaveObject.position = objectPosition;
		}
		float distance = default(float);
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
		for (int j = 0; j < enemies.Length; j++)
		{
			GameObject gameObject = enemies[j];
			distance = Vector3.Distance(gameObject.transform.position, ((Component)this).transform.position);
			// This hits enemies in a band two units wide, strictly between expansion - 2 and
			// expansion.
			if (!(Mathf.Abs(distance - (expansion - 1)) >= 1))
			{
				if (shockwaveFunction == 0)
				{
					// The push weakens as the ring grows; with limit 9.5 at expansion 3.5 its
					// magnitude is 6.
					gameObject.SendMessage("knockBack", (gameObject.transform.position - ((Component)this).transform.position).normalized * (expansionLimit - expansion), SendMessageOptions.DontRequireReceiver);
				}
				else if (shockwaveFunction == 1)
				{
					gameObject.SendMessage("stun", 4f, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	public virtual void Main()
	{
	}
}
