/*
 * Drives a combo counter display made of a number, a multiplier label and a radial ring.
 * comboUpdate is the main entry: it restarts a punch bounce on the number, plays a fade clip (red
 * variants when _redFade is set), writes both labels, and moves and resizes the ring when a combo
 * first appears or the count passes 9 or 99. m_comboVisible records whether the holder is shown;
 * renderDisable clears it, so the next comboUpdate treats the combo as new. m_lastValue keeps the
 * previous count for the threshold tests.
 */
using UnityEngine;
using System.Collections;

public class comboCountBehaviour : MonoBehaviour 
{
	/// <summary>
	/// Multiplies the chain holder's x offset, so -1 and 1 mirror the layout, for example -50
	/// versus 50.
	/// </summary>
	public int m_side = -1;
	
	private Vector3 comboNumberPosition;
	private int lastComboCount;
	
	public Transform m_comboBounce;
	public UILabel m_comboCount;
	public UILabel m_comboMulti;
	public GameObject m_comboRing;
	private UISprite m_comboRingSprite;
	
	public GameObject m_comboHolder;
	public GameObject m_chainHolder;
	
	public void Start()
	{
		renderDisable();
		// Rest position that every bounce resets to, so repeated punches cannot drift the number.
		comboNumberPosition = m_comboBounce.localPosition;
		m_comboRingSprite = m_comboRing.GetComponent(typeof(UISprite)) as UISprite;
	}
	
	public void SetComboRing(float _fill)
	{
		if(m_comboRingSprite)
			m_comboRingSprite.fillAmount = _fill;
	}
	
	public void TriggerComboFade()
	{
		animation.Play("comboFadeOff");
	}
	
	/// <summary>
	/// Puts the new punch one frame after the iTween.Stop in comboUpdate.
	/// </summary>
	private IEnumerator delayBounce()
	{
		yield return null;
		m_comboBounce.localPosition = comboNumberPosition;
		iTween.PunchPosition(m_comboBounce.gameObject,new Hashtable(){{"y",0.1f},{"time",0.6f}});
	}
	
	// Update the Combo Count
	private bool m_comboVisible = false;
	private int m_lastValue;
	
	public void comboUpdate(int _value, int _multiplier, bool _redFade)
	{
      	// Kept as a float so the red fade can scale it: a multiplier of 2 shows "3x".
      	float displayMultiplier = _multiplier;
      	if(iTween.Count(m_comboBounce.gameObject) != 0)
      	{
        	iTween.Stop(m_comboBounce.gameObject);
        	StartCoroutine_Auto(delayBounce());
      	}
      	else
      	{
      		m_comboBounce.localPosition = comboNumberPosition;
      		iTween.PunchPosition(m_comboBounce.gameObject,new Hashtable(){{"y",0.1f},{"time",0.6f}});
      	}
		
		
		// Set to last counter
		lastComboCount = _multiplier;
		
		if(_redFade == true) 
			displayMultiplier *= 1.5f;
		
		// Stop all the current animations
		animation.Stop();
		
		// Start the Counter Fade ins
		if(_redFade == false)
		{
			if(m_comboVisible == false) animation.Play("comboFadeOn");
			else animation.Play("comboFade");
		}
		else
		{
			if(m_comboVisible == false) animation.Play("comboRedFadeOn");
			else animation.Play("comboRedFade");
		}
		
		// Update Counter Number
		m_comboCount.text = _value.ToString();
		
		// A value of 1 or less hides the label, but a red fade of 1 gives 1.5 and shows "1.5x".
		if(displayMultiplier > 1.0f) m_comboMulti.text = displayMultiplier.ToString() + "x";
		else m_comboMulti.text = string.Empty;
		
		// Every update refills the ring; SetComboRing is the way to set other fill values.
		m_comboRingSprite.fillAmount = 1.0f;
		
		// First 9 Knockdowns
		bool resetRing = false;
		float vy = 0.0f;
		Vector3 vScale = Vector3.zero;
		float vx = 0.0f;
		
		// Thresholds are tested from largest down against the previous count. A step from 9 to 10
		// gives ring y 4, scale 180 and chain x 25*m_side; from 99 to 100 gives scale 240,
		// centred. A jump from 5 to 120 takes only the 99 branch. With no crossing on a visible
		// counter, the layout stays as it is.
		if(_value > 99 && m_lastValue <= 99)
		{
			resetRing = true;
			vy = 0.0f;
			vScale = new Vector3(240.0f, 240.0f, 1.0f);
			vx = 0.0f;
		}
		else if(_value > 9 && m_lastValue <= 9)
		{
			resetRing = true;
			vy = 4.0f;
			vScale = new Vector3(180.0f, 180.0f, 1.0f);
			vx = 25 * m_side;
		}
		else if(m_comboVisible == false)
		{
			resetRing = true;
			vy = 6.0f;
			vScale = new Vector3(140.0f, 140.0f, 1.0f);
			vx = 50 * m_side;
		}
		
		// A hidden counter snaps to the new layout at once; a visible one that crossed a threshold
		// tweens to it over 0.5 s.
		if(m_comboVisible == false)
		{
			m_comboHolder.SetActive(true);
			m_comboVisible = true;
			m_comboRing.transform.localPosition = new Vector3(m_comboRing.transform.localPosition.x, vy, m_comboRing.transform.localPosition.z);
			m_comboRing.transform.localScale = vScale;
			m_chainHolder.transform.localPosition = new Vector3(vx, m_chainHolder.transform.localPosition.y, m_chainHolder.transform.localPosition.z);
		}
		else if(resetRing == true)
		{
			iTween.MoveTo(m_comboRing, new Hashtable(){
				{"y",vy}
				,{"time",0.5f}
				,{"islocal",true}
				,{"easetype","easeOutCubic"}});
			iTween.ScaleTo(m_comboRing, new Hashtable(){
				{"scale",vScale}
				,{"time",0.5f}
				,{"easetype","spring"}});
			iTween.MoveTo(m_chainHolder, new Hashtable(){
					{"x",vx}
					,{"time",0.5f}
					,{"islocal",true}
					,{"easetype","spring"}});
		}
		
		// Saved after the layout step, so the next call compares against this count.
		m_lastValue = _value;
	}
	
	public void renderDisable()
	{
		m_comboHolder.SetActive(false);
		m_comboVisible = false;
	}
	
	public void showCounter(bool _value)
	{
		// The holder is shown only while a combo is active, whatever _value is.
		m_comboHolder.SetActive(m_comboVisible && _value);
	}
	
	public void comboMultiplierReset()
	{
		m_comboMulti.text = lastComboCount.ToString() + "x";
	}
}
