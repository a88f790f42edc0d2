/*
 * Shows a player's chosen primary and secondary weapon models on two attach points and animates
 * swapping them. Start finds the weaponList component on the scene object named
 * "GameManager(Clone)", spawns both weapons for playerID and snaps them onto their attach points.
 * setPlayerID has to be called before Start runs, or Start uses the default 0. swapPrimary and
 * swapSecondary are coroutines that replace a model partway through its swap clip and keep looping
 * until the shown weapon matches the list's current index for that slot.
 */
using UnityEngine;
using System.Collections;

public class characterSelectBehaviour : MonoBehaviour 
{
	
	// Reference to weapon attach for primary weapons
	public Transform weaponAttach1;
	
	// Reference to weapon attach for secondary weapons
	public Transform weaponAttach2;
	
	// Reference to weapon list
	private weaponList weaponListScript;
	
	// PlayerId
	private int playerID;
	
	private Transform currentPrimary;
	private Transform currentSecondary;
	
	
	public void Start () 
	{
		weaponListScript = 
			GameObject.Find("GameManager(Clone)").GetComponent(typeof(weaponList)) as weaponList;
		
		// Slot argument 0 goes with weaponAttach1 and slot 1 with weaponAttach2, here and in both
		// swap coroutines.
		currentPrimary = Instantiate(weaponListScript.getPlayerWeapon(playerID, 0)) as Transform;
		currentPrimary.parent = weaponAttach1;
		
		// Resetting local rotation and position after parenting puts the model exactly on the
		// attach point.
		currentPrimary.localRotation = Quaternion.identity;
		currentPrimary.localPosition = Vector3.zero;
		
		currentSecondary = Instantiate(weaponListScript.getPlayerWeapon(playerID, 1)) as Transform;
		currentSecondary.parent = weaponAttach2;
		
		currentSecondary.localRotation = Quaternion.identity;
		currentSecondary.localPosition = Vector3.zero;
		
		// Both swap clips go on layer 10, so they take priority over clips on lower layers while
		// they play.
		animation["weapon_select_swap_primary"].layer = 10;
		animation["weapon_select_swap_secondary"].layer = 10;
	}
	
	public void setPlayerID(int value)
	{
		playerID = value;
	}
	
	public IEnumerator swapPrimary()
	{
		// A call made while this swap clip is already playing does nothing; the running loop picks
		// up any newer selection.
		if (!animation.IsPlaying("weapon_select_swap_primary"))
		{
			// Starting at -1 forces at least one pass unless the list itself reports index -1.
			int weaponTarget = -1;
			
			// The index is read again on every pass, so if the selection changed during a swap,
			// another swap runs.
			while (weaponTarget != weaponListScript.getWeaponIndex(playerID, 0))
			{
				animation.animation.Stop("weapon_select_swap_primary");
				animation.CrossFade("weapon_select_swap_primary", 0.1f);
				// With a 1 s clip the model is replaced 0.333 s in, then the wait below covers the
				// remaining 0.667 s, so each pass lasts one clip length.
				yield return new WaitForSeconds(0.333f);
				Destroy(currentPrimary.gameObject);
				currentPrimary = Instantiate(weaponListScript.getPlayerWeapon(playerID, 0)) as Transform;
				// Taken after spawning, so the loop test compares against the weapon actually
				// shown.
				weaponTarget = weaponListScript.getWeaponIndex(playerID, 0);
		
				currentPrimary.parent = weaponAttach1;
		
				currentPrimary.localRotation = Quaternion.identity;
				currentPrimary.localPosition = Vector3.zero;
				
				yield return new WaitForSeconds(
					animation["weapon_select_swap_primary"].clip.length -0.333f);
			}
		}
	}
	
	public IEnumerator swapSecondary()
	{
		// Same sequence as swapPrimary, for slot 1 on weaponAttach2.
		if (!animation.IsPlaying("weapon_select_swap_secondary"))
		{
			int weaponTarget = -1;
			while (weaponTarget != weaponListScript.getWeaponIndex(playerID, 1))
			{
				animation.animation.Stop("weapon_select_swap_secondary");
				animation.CrossFade("weapon_select_swap_secondary", 0.1f);
				yield return new WaitForSeconds(0.333f);
				Destroy(currentSecondary.gameObject);
				currentSecondary = Instantiate(weaponListScript.getPlayerWeapon(playerID, 1)) as Transform;
				weaponTarget = weaponListScript.getWeaponIndex(playerID, 1);
		
				currentSecondary.parent = weaponAttach2;
		
				currentSecondary.localRotation = Quaternion.identity;
				currentSecondary.localPosition = Vector3.zero;
				
				yield return new WaitForSeconds(
					animation["weapon_select_swap_secondary"].clip.length -0.333f);
			}
		}
	}
	
	public void dismiss()
	{
		Destroy(this.gameObject);
	}
}
