using UnityEngine;

[System.Serializable]
public class CutscenePauseScript : MonoBehaviour {
  // Use this for initialization
  public void Start () {
    // Scaled time freezes on start; Update still runs, so Space resumes it.
    Time.timeScale = 0;
  }
  // Update is called once per frame
  public void Update () {
    if (Input.GetKeyDown(KeyCode.Space))
      Time.timeScale=1;
  }
}
