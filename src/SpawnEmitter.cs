/*
 * Decides whether an emitter may spawn a given enemy type. The check uses the type's distance
 * range, where the emitter sits on screen, and optional line casts to players. The SpawnEmitter
 * component registers its transform with its CEmitter in Start and draws editor gizmos for icons
 * and ranges.
 */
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

	/// <summary>
	/// Returns false until setEmitter has been called, or when the type is not listed. Otherwise
	/// the result depends only on the visibility rule.
	/// </summary>
	public virtual bool checkInitialValidity(Transform enemyType)
	{
		bool result;
		if (!emitterTransform)
		{
			result = false;
		}
		else
		{
			bool valid = false;
			CEnemyType[] enemyTypes = enemyTypeList;

			for (int i = 0; i < enemyTypes.Length; i++)
			{
				CEnemyType cEnemyType = enemyTypes[i];
				if (cEnemyType.enemyType == enemyType)
				{
					valid = true;
					break;
				}
			}
			if (!valid)
			{
				result = false;
			}
			else
			{
				// spawnVisible requires the emitter inside the viewport inset by 10% on each side
				// (x and y in 0.1 to 0.9). spawnInvisible requires it outside the viewport grown
				// by 10% (beyond -0.1 to 1.1). For example, x = 1.05 fails both rules.
				if (visibilityType != visibilityTypes.none)
				{
					Vector3 viewportPosition = Camera.main.camera.WorldToViewportPoint(emitterTransform.position);
					if (visibilityType == visibilityTypes.spawnVisible)
					{
						if (viewportPosition.x < 0.1f || viewportPosition.x > 0.9f || viewportPosition.y < 0.1f || viewportPosition.y > 0.9f)
						{
							valid = false;
						}
					}
					else if (visibilityType == visibilityTypes.spawnInvisible && viewportPosition.x > -0.1f && viewportPosition.x < 1.1f && viewportPosition.y > -0.1f && viewportPosition.y < 1.1f)
					{
						valid = false;
					}
				}
				result = valid;
			}
		}

		return result;
	}

	/// <summary>
	/// Returns the spawn method as an int when every check passes, and -1 otherwise. The distance
	/// test passes when the requested range overlaps the type's range. For example, a request of 5
	/// to 10 against a type range of 8 to 20 passes, while 2 to 6 fails.
	/// </summary>
	public virtual int checkSpawnValidity(Transform enemyType, float minDist, float maxDist)
	{
		int typeIndex = -1;

		for (int i = 0; i < enemyTypeList.Length; i++)
		{
			if (enemyTypeList[i].enemyType == enemyType)
			{
				typeIndex = i;
				break;
			}
		}
		int result;
		if (typeIndex < 0)
		{
			result = -1;
		}
		else if (maxDist >= enemyTypeList[typeIndex].minSpawnDistance && minDist <= enemyTypeList[typeIndex].maxSpawnDistance)
		{
			if (visibilityType != visibilityTypes.none)
			{
				Vector3 viewportPosition = Camera.main.camera.WorldToViewportPoint(emitterTransform.position);
				if (visibilityType == visibilityTypes.spawnVisible)
				{
					if (viewportPosition.x < 0.1f || viewportPosition.x > 0.9f || viewportPosition.y < 0.1f || viewportPosition.y > 0.9f)
					{
						result = -1;
						return result;
					}
				}
				else if (visibilityType == visibilityTypes.spawnInvisible && viewportPosition.x > -0.1f && viewportPosition.x < 1.1f && viewportPosition.y > -0.1f && viewportPosition.y < 1.1f)
				{
					result = -1;
					return result;
				}
			}
			// Passes if at least one player has an unobstructed line cast from the emitter. Both
			// ends are raised by 0.5 on y. With no players found, the check fails.
			if (raytraceType != raytraceTypes.none)
			{
				bool playerInSight = false;
				LayerMask mask = default(LayerMask);
                if (raytraceType == raytraceTypes.lineOfSight)
                {
                    mask = 2560;
                }
                else if (raytraceType == raytraceTypes.lineOfTravel)
                {
                    mask = 3584;
                }
				GameObject[] players = GameObject.FindGameObjectsWithTag("player");

				for (int j = 0; j < players.Length; j++)
				{
					GameObject player = players[j];
					if (!Physics.Linecast(emitterTransform.position + new Vector3(0f, 0.5f, 0f), player.transform.position + new Vector3(0f, 0.5f, 0f), mask))
					{
						playerInSight = true;
						break;
					}
				}
				if (!playerInSight)
				{
					result = -1;
					return result;
				}
			}
			result = (int)spawnMethod;
		}
		else
		{
			result = -1;
		}

		return result;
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

	/// <summary>
	/// iconStyle values 0 to 6 choose an icon drawn 0.5 above the emitter; any other value leaves
	/// the name null.
	/// </summary>
	public virtual void OnDrawGizmos()
	{
		string iconName = null;
		int style = iconStyle;
		if (style != 0)
		{
			if (style != 1)
			{
				if (style != 2)
				{
					if (style != 3)
					{
						if (style != 4)
						{
							if (style != 5)
							{
								if (style == 6)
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

	/// <summary>
	/// Draws a cross with an arrowhead along local +z, then for each enemy type a white sphere at
	/// its max distance and a gray one at its min. For the rise method it adds a box outline behind
	/// the emitter.
	/// </summary>
	public virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawLine(transform.TransformPoint(new Vector3(0.25f, 0f, 0f)), transform.TransformPoint(new Vector3(-0.25f, 0f, 0f)));
		Gizmos.DrawLine(transform.TransformPoint(new Vector3(0f, 0f, 0.25f)), transform.TransformPoint(new Vector3(0f, 0f, -0.25f)));
		Gizmos.DrawLine(transform.TransformPoint(new Vector3(0f, 0f, 0.25f)), transform.TransformPoint(new Vector3(0.1f, 0f, 0.15f)));
		Gizmos.DrawLine(transform.TransformPoint(new Vector3(0f, 0f, 0.25f)), transform.TransformPoint(new Vector3(-0.1f, 0f, 0.15f)));
		CEnemyType[] enemyTypes = sw.enemyTypeList;

		for (int i = 0; i < enemyTypes.Length; i++)
		{
			CEnemyType cEnemyType = enemyTypes[i];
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

	/// <summary>
	/// Until this runs, checkInitialValidity reports false.
	/// </summary>
	public void Start()
	{
		sw.setEmitter(transform);
	}
}
