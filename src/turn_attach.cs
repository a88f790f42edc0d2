/*
 * Makes objects with the listed tags ride along with this trigger's parent by making them its
 * children while they overlap, and unparents them when they leave. Stay attaches as well as Enter.
 */
using System;
using UnityEngine;

[Serializable]
public class turn_attach : MonoBehaviour
{	
	public virtual void OnTriggerEnter(Collider other)
	{
		Attach(other, true);
	}

	public virtual void OnTriggerExit(Collider other)
	{
		Attach(other, false);
	}

	public virtual void OnTriggerStay(Collider other)
	{
		Attach(other, true);
	}

	public virtual void Attach(Collider other, bool _attach)
	{
		if (_attach)
		{
			// Only objects with no parent, or with a different "attach"-tagged parent, are taken,
			// so objects under other parents stay put.
			if (((other.transform.parent == null)
                || ((other.transform.parent.CompareTag("attach"))
                    && (other.transform.parent != transform.parent))))
			{
				if (((((((other.CompareTag("enemy")) 
                        || (other.CompareTag("volt"))) 
                            || (other.CompareTag("player"))) 
                            || (other.CompareTag("powerup"))) 
                            || (other.CompareTag("time"))) 
                            || (other.CompareTag("grenade"))))
				{
					other.transform.parent = transform.parent;
				}
			}
		}
		else
		{
			if (((other.transform.parent != null) 
                && (other.transform.parent.CompareTag("attach"))))
			{
				other.transform.parent = null;
			}
		}
	}
}
