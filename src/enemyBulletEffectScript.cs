using UnityEngine;

/// <summary>
/// Start and Update are empty, so this component adds no behaviour.
/// </summary>
public class enemyBulletEffectScript : MonoBehaviour 
{
	// Use this for initialization
	public void Start () 
	{
		
	}
	
	// Update is called once per frame
	public void Update () 
	{
	}
}
