/*
 * Holds only references and no logic; [Serializable] lets a MonoBehaviour show and store these
 * fields as one inspector group.
 */
using System;
using UnityEngine;

//The parts of one player's HUD panel
[Serializable]
public class nodeType
{
	public Transform node;
	public Transform iconAvatar;
	public Transform iconPrimary;
	public Transform iconSecondary;
	public Transform meterHealth;
	public Transform meterRank;
	public Transform meterRankBack;
	public Transform meterLevel;
	public comboCountBehaviour comboCounter;
}
