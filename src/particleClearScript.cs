/*
 * Sizes the "vignette" GUI texture to the screen once at start and again after 0.125 seconds, and
 * it empties this object's particle emitter on every frame.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class particleClearScript : MonoBehaviour {
    public virtual IEnumerator Start() {
        var vignette = GameObject.Find("vignette");
        if (vignette)
            vignette.guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
        yield return new WaitForSeconds(0.125f);
        if (vignette)
            vignette.guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
    }

    public virtual void Update() {
        // Clearing every frame means no particle from this emitter lasts past the frame it was
        // emitted in.
        particleEmitter.ClearParticles();
    }
}
