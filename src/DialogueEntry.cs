/*
 * Plain serializable record with no methods and no default values; every field is public.
 */
using System;
using UnityEngine;

//One queued line of LevelManager's dialogue
[Serializable]
public class DialogueEntry
{
	public string m_text;
	public string m_name;
	public GameObject m_speaker;
	public float m_facing;
	public int m_side;
	public int m_color;
	public GameObject m_callback;
	public string m_callbackFunction;
	public object m_callbackParam;
}
