using System;
using UnityEngine;

[Serializable]
public class CEnemyType
{
	public Transform enemyType;
	public float minSpawnDistance;
	public float maxSpawnDistance;
}

[Serializable]
public class CEmitter
{
	public spawnMethodType spawnMethod;
	public raytraceTypes raytraceType = raytraceTypes.none;
	public visibilityTypes visibilityType = visibilityTypes.none;
	public CEnemyType[] enemyTypeList;
	private Transform emitterTransform;

	public virtual bool checkInitialValidity(Transform enemyType)
	{
		bool result;
		if (!emitterTransform)
		{
			result = false;
		}
		else
		{
			bool flag = false;
			CEnemyType[] array = enemyTypeList;

			for (int i = 0; i < array.Length; i++)
			{
				CEnemyType cEnemyType = array[i];
				if (cEnemyType.enemyType == enemyType)
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				result = false;
			}
			else
			{
				if (visibilityType != visibilityTypes.none)
				{
					Vector3 vector = Camera.main.camera.WorldToViewportPoint(emitterTransform.position);
					if (visibilityType == visibilityTypes.spawnVisible)
					{
						if (vector.x < 0.1f || vector.x > 0.9f || vector.y < 0.1f || vector.y > 0.9f)
						{
							flag = false;
						}
					}
					else if (visibilityType == visibilityTypes.spawnInvisible && vector.x > -0.1f && vector.x < 1.1f && vector.y > -0.1f && vector.y < 1.1f)
					{
						flag = false;
					}
				}
				result = flag;
			}
		}

		return result;
	}

	public virtual int checkSpawnValidity(Transform enemyType, float minDist, float maxDist)
	{
		int result = -1;

		for (int i = 0; i < enemyTypeList.Length; i++)
		{
			if (enemyTypeList[i].enemyType == enemyType)
			{
				result = i;
				break;
			}
		}
		int result2;
		if (result < 0)
		{
			result2 = -1;
		}
		else if (maxDist >= enemyTypeList[result].minSpawnDistance && minDist <= enemyTypeList[result].maxSpawnDistance)
		{
			if (visibilityType != visibilityTypes.none)
			{
				Vector3 vector = Camera.main.camera.WorldToViewportPoint(emitterTransform.position);
				if (visibilityType == visibilityTypes.spawnVisible)
				{
					if (vector.x < 0.1f || vector.x > 0.9f || vector.y < 0.1f || vector.y > 0.9f)
					{
						result2 = -1;
						return result2;
					}
				}
				else if (visibilityType == visibilityTypes.spawnInvisible && vector.x > -0.1f && vector.x < 1.1f && vector.y > -0.1f && vector.y < 1.1f)
				{
					result2 = -1;
					return result2;
				}
			}
			if (raytraceType != raytraceTypes.none)
			{
				bool flag = false;
				LayerMask mask = default(LayerMask);
                if (raytraceType == raytraceTypes.lineOfSight)
                {
                    mask = 2560;
                }
                else if (raytraceType == raytraceTypes.lineOfTravel)
                {
                    mask = 3584;
                }
				GameObject[] array = GameObject.FindGameObjectsWithTag("player");
				GameObject[] array2 = array;

				for (int j = 0; j < array2.Length; j++)
				{
					GameObject gameObject = array2[j];
					if (!Physics.Linecast(emitterTransform.position + new Vector3(0f, 0.5f, 0f), gameObject.transform.position + new Vector3(0f, 0.5f, 0f), mask))
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					result2 = -1;
					return result2;
				}
			}
			result2 = (int)spawnMethod;
		}
		else
		{
			result2 = -1;
		}

		return result2;
	}

	public virtual void setEmitter(Transform emitter)
	{
		emitterTransform = emitter;
	}
}

[Serializable]
public class SpawnEmitter : MonoBehaviour
{
	public int iconStyle;
	public CEmitter sw = new CEmitter();

	public virtual void OnDrawGizmos()
	{
		string iconName = null;
		int num = iconStyle;
		if (num != 0)
		{
			if (num != 1)
			{
				if (num != 2)
				{
					if (num != 3)
					{
						if (num != 4)
						{
							if (num != 5)
							{
								if (num == 6)
								{
									iconName = "turretIcon.tif";
								}
							}
							else
							{
								iconName = "droneIcon.tif";
							}
						}
						else
						{
							iconName = "bomberIcon.tif";
						}
					}
					else
					{
						iconName = "bombIcon.tif";
					}
				}
				else
				{
					iconName = "kegIconGreen.tif";
				}
			}
			else
			{
				iconName = "kegIconRed.tif";
			}
		}
		else
		{
			iconName = "kegIcon.tif";
		}
		Gizmos.DrawIcon(transform.position + new Vector3(0f, 0.5f, 0f), iconName);
	}

	public virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawLine(transform.TransformPoint(new Vector3(0.25f, 0f, 0f)), transform.TransformPoint(new Vector3(-0.25f, 0f, 0f)));
		Gizmos.DrawLine(transform.TransformPoint(new Vector3(0f, 0f, 0.25f)), transform.TransformPoint(new Vector3(0f, 0f, -0.25f)));
		Gizmos.DrawLine(transform.TransformPoint(new Vector3(0f, 0f, 0.25f)), transform.TransformPoint(new Vector3(0.1f, 0f, 0.15f)));
		Gizmos.DrawLine(transform.TransformPoint(new Vector3(0f, 0f, 0.25f)), transform.TransformPoint(new Vector3(-0.1f, 0f, 0.15f)));
		CEnemyType[] array = sw.enemyTypeList;
		CEnemyType[] array2 = array;

		for (int i = 0; i < array2.Length; i++)
		{
			CEnemyType cEnemyType = array2[i];
			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere(transform.position, cEnemyType.maxSpawnDistance);
			Gizmos.color = Color.gray;
			Gizmos.DrawWireSphere(transform.position, cEnemyType.minSpawnDistance);
		}
		Gizmos.color = Color.white;
		if (sw.spawnMethod == spawnMethodType.rise)
		{
			Gizmos.color = Color.white;
			Gizmos.DrawLine(transform.TransformPoint(new Vector3(0.5f, 0f, -0.38f)), transform.TransformPoint(new Vector3(-0.5f, 0f, -0.38f)));
			Gizmos.DrawLine(transform.TransformPoint(new Vector3(0.5f, 0f, -0.38f)), transform.TransformPoint(new Vector3(0.5f, -0.5f, -0.38f)));
			Gizmos.DrawLine(transform.TransformPoint(new Vector3(-0.5f, 0f, -0.38f)), transform.TransformPoint(new Vector3(-0.5f, -0.5f, -0.38f)));
			Gizmos.DrawLine(transform.TransformPoint(new Vector3(0.5f, 0f, -0.38f)), transform.TransformPoint(new Vector3(0.5f, 0f, 0f)));
			Gizmos.DrawLine(transform.TransformPoint(new Vector3(-0.5f, 0f, -0.38f)), transform.TransformPoint(new Vector3(-0.5f, 0f, 0f)));
		}
	}

	public void Start()
	{
		sw.setEmitter(transform);
	}
}
