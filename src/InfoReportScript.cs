/*
 * Shows graphics fill rate, supported render target count and the current screen resolution with
 * its refresh rate in this object's GUIText on Awake.
 */
using UnityEngine;

[System.Serializable]
public class InfoReportScript : MonoBehaviour {

  public void Awake() {
    (GetComponent(typeof(GUIText)) as GUIText).text = "fillrate : " + SystemInfo.graphicsPixelFillrate + " | thing : " + SystemInfo.supportedRenderTargetCount + " | current resolution : " + Screen.currentResolution.width + "x" + Screen.currentResolution.height + " at " + Screen.currentResolution.refreshRate + "hz";
  }
}
