/*
 * Serializable per-level log: a date stamp, primary and secondary weapon int arrays, and an
 * untyped stats list.
 */
using System;
using UnityScript.Lang;

[Serializable]
public class levelLogType
{
	public string dateStamp;

	public int[] primaryWeapon;

	public int[] secondaryWeapon;

	public UnityScript.Lang.Array stats = new UnityScript.Lang.Array();

}
