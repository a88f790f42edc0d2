using UnityEngine;

/// <summary>
/// This script samples the animation of the owner object (or animClip if one is specified) at animTime while drawing gizmos.
/// </summary>
[System.Serializable]
public class AnimationShowScript : MonoBehaviour {
  /// <summary>
  /// Keeping m_active on while the object has an Animation component lets the pose follow animTime
  /// in the editor.
  /// </summary>
  public bool m_active = true;
  public AnimationClip animClip;
  public float animTime = 0;

  public void OnDrawGizmos() {
    if (m_active) {
      AnimationClip clip = null;
      // With no animClip set, this falls back to the Animation component's default clip.
      if (animClip != null) clip = animClip; else clip = this.animation.clip;
      this.gameObject.SampleAnimation(clip, animTime);
    }
  }
}
