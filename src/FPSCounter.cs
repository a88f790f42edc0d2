using UnityEngine;

// Frames per second in the screen's top left corner while enabled (DebugGUI's FPS button enables and disables it
// on the GameManager object). The rate is frames over real time, renewed every m_updateInterval seconds.
public class FPSCounter : MonoBehaviour {
	
	public float m_updateInterval = 0.5f;
	
	private int m_startFrame;
	private float m_startTime;
	private float m_fps;
	
	public virtual void OnEnable(){
		m_startFrame = Time.frameCount;
		m_startTime = Time.realtimeSinceStartup;
		m_fps = 0f;
	}
	
	public virtual void Update(){
		float elapsed = Time.realtimeSinceStartup - m_startTime;
		if(elapsed >= m_updateInterval){
			m_fps = (Time.frameCount - m_startFrame) / elapsed;
			m_startFrame = Time.frameCount;
			m_startTime = Time.realtimeSinceStartup;
		}
	}
	
	public virtual void OnGUI(){
		GUI.Label(new Rect(10,10,100,20), m_fps.ToString("F1")+" FPS");
	}
}
