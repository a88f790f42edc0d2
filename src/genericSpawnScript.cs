using UnityEngine;

[System.Serializable]
public class genericSpawnScript : MonoBehaviour {
  private float m_timer;
  public float m_time = 0.5f;
  public Transform m_spawn;

  // Use this for initialization
  public void Start () {
    m_timer = m_time;
  }
  
  // Update is called once per frame
  public void Update () {
    m_timer -= Time.deltaTime;
    if (m_timer<0) {
      // Adding keeps the overshoot, so the average interval stays m_time. At most one spawn
      // happens per frame.
      m_timer += m_time;
      Instantiate(m_spawn, transform.position, transform.rotation);
    }
  }
}
