/*
 * Hands out piece prefabs in order: each start piece once, then the loop pieces cycling forever.
 * One index is shared by both lists and resets to zero when it switches from start to loop pieces.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class LoopPhase
{
	public Transform[] m_startPieces;

	public Transform[] m_loopPieces;

	private int m_currentIndex;

	private bool m_looping;

	public LoopPhase()
	{
		this.m_currentIndex = 0;
		this.m_looping = false;
	}

	public virtual Transform NextPiece()
	{
		Transform next = null;
		// An empty start list goes straight to looping. An empty loop list makes every later call
		// return null.
		if ((!this.m_looping && m_startPieces.Length == 0))
		{
			this.m_looping = true;
		}
		if (!this.m_looping)
		{
			next = this.m_startPieces[this.m_currentIndex];
			this.m_currentIndex++;
			if (this.m_currentIndex == m_startPieces.Length)
			{
				this.m_looping = true;
				this.m_currentIndex = 0;
			}
		}
		else if (m_loopPieces.Length != 0)
		{
			next = this.m_loopPieces[this.m_currentIndex];
			this.m_currentIndex++;
			if (this.m_currentIndex == m_loopPieces.Length)
			{
				this.m_currentIndex = 0;
			}
		}
		return next;
	}
}
