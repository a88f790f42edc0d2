/*
 * A clickable level-select object. It bobs vertically, brightens while the mouse is over it, and
 * loads the scene named in levelToLoad when clicked; Unity sends these mouse events only when the
 * object has a collider.
 */
using System;
using UnityEngine;
public class select3D : MonoBehaviour
{
    private float randomInterval;
    public string levelToLoad;
    public select3D ()
    {
        this.levelToLoad = string.Empty;
    }

    /// <summary>
    /// A per-object rate between 1 and 2 keeps neighbouring objects from bobbing in step.
    /// </summary>
    public void Start () => this.randomInterval = UnityEngine.Random.Range(1f, 2f);
    public void Update ()
    {
        // Adds, rather than sets, a step of up to 0.0005 units each frame, following a cosine of
        // time.
        this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y + (Mathf.Cos(Time.time * this.randomInterval) * 0.0005f), this.transform.position.z);
    }

    public void OnMouseEnter ()
    {
        // Each line rewrites one channel while keeping the others, ending at (1, 1, 0.8, 1).
        // Reading renderer.material gives this renderer its own material copy, so other objects
        // sharing it stay unchanged.
        this.renderer.material.color = new Color(1f, this.renderer.material.color.g, this.renderer.material.color.b, this.renderer.material.color.a);
        this.renderer.material.color = new Color(this.renderer.material.color.r, 1f, this.renderer.material.color.b, this.renderer.material.color.a);
        this.renderer.material.color = new Color(this.renderer.material.color.r, this.renderer.material.color.g, 0.8f, this.renderer.material.color.a);
        this.renderer.material.color = new Color(this.renderer.material.color.r, this.renderer.material.color.g, this.renderer.material.color.b, 1f);
        if(this.levelToLoad != string.Empty)
        print(this.levelToLoad);
    }

    public void OnMouseExit ()
    {
        // Restores a dimmer grey tint of (0.5, 0.5, 0.5, 0.8).
        this.renderer.material.color = new Color(0.5f, this.renderer.material.color.g, this.renderer.material.color.b, this.renderer.material.color.a);
        this.renderer.material.color = new Color(this.renderer.material.color.r, 0.5f, this.renderer.material.color.b, this.renderer.material.color.a);
        this.renderer.material.color = new Color(this.renderer.material.color.r, this.renderer.material.color.g, 0.5f, this.renderer.material.color.a);
        this.renderer.material.color = new Color(this.renderer.material.color.r, this.renderer.material.color.g, this.renderer.material.color.b, 0.8f);
    }

    public void OnMouseDown ()
    {
        if(this.levelToLoad != string.Empty)
        Application.LoadLevel(this.levelToLoad);
        else
        print("I don't have a level to load yet D: ");
    }

    public void Main () {}
}
