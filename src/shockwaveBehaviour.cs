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
		base.transform.rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(-180f, (float)180), Vector3.up);
	}

	
	public virtual void Update()
	{
		float num = 0.6f;
		float num2 = default(float);
		expansion += expansionRate * Time.deltaTime;
		float num3 = 500 * Time.deltaTime;
		if (shockwaveLight != null)
		{
			float num4 = expansion;
			Vector3 vector = shockwaveLight.position;
			vector.y = num4;
			shockwaveLight.position = vector;
			if (!(expansion >= 1))
			{
				((Component)shockwaveLight).GetComponent<Light>().intensity = Mathf.Lerp((float)0, (float)1, expansion);
			}
			else if (!(expansion <= expansionLimit + num - 2))
			{
				((Component)shockwaveLight).GetComponent<Light>().intensity = Mathf.Lerp((float)0, (float)1, (expansionLimit + num - expansion) * 0.5f) * 4f;
			}
		}
		if (expansion < expansionLimit)
		{
			for (int i = 0; i < num3; i++)
			{
				num2 = UnityEngine.Random.value * (float)Math.PI * 2f;
				((Component)shockwaveParticles).particleEmitter.Emit(new Vector3(Mathf.Sin(num2), (float)0, Mathf.Cos(num2)) * expansion + new Vector3((float)0, 0.1f, (float)0), new Vector3(Mathf.Sin(num2), (float)0, Mathf.Cos(num2)), 1.2f, num + UnityEngine.Random.Range((float)0, 0.5f), Color.white);
			}
		}
		else if (!(expansion <= expansionLimit + num))
		{
			UnityEngine.Object.Destroy(((Component)this).gameObject);
		}
		if ((bool)m_shockwaveObject)
		{
			float num6 = expansion;
			Vector3 vector3 = m_shockwaveObject.position;
			vector3.y = num6;
			m_shockwaveObject.position = vector3;
		}
		float num8 = default(float);
		GameObject[] array = GameObject.FindGameObjectsWithTag("enemy");
		GameObject[] array2 = array;
		for (int j = 0; j < array2.Length; j++)
		{
			GameObject gameObject = array2[j];
			num8 = Vector3.Distance(gameObject.transform.position, ((Component)this).transform.position);
			if (!(Mathf.Abs(num8 - (expansion - 1)) >= 1))
			{
				if (shockwaveFunction == 0)
				{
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
