/*
 * A floating 3D level-select item that bobs on its own random rhythm and brightens while hovered.
 * On click, it hands levelToLoad to the LevelSelectManager, sets that manager's GUI state to 1,
 * and sends levelLocation to the object named cactusElement. The manager is found by tag from
 * Update, not at startup.
 */
using System;
using System.Runtime.CompilerServices;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class select3DLevels : MonoBehaviour
{
    private GameObject levelSelectManager;

    /// <summary>
    /// Angular speed of the bob, 1 to 2 radians per second, chosen per item so that neighbouring
    /// items drift out of step.
    /// </summary>
    private float randomInterval;

    private float originalYPosition;

    public string levelToLoad;

    public levelSelectTextTemp levelSelectScript;

    public string levelLocation;

    public string levelStage;

    public select3DLevels()
    {
        this.levelToLoad = string.Empty;
    }

    public virtual void Start()
    {
        this.randomInterval = UnityEngine.Random.Range(1f, 2f);
        this.originalYPosition = this.transform.position.y;
        // Applies the unhovered look at startup.
        this.OnMouseExit();
    }

    public virtual void Update()
    {
        // Moves up to 0.01 units either side of the starting height.
        float bobY = this.originalYPosition + 
            Mathf.Cos(Time.time * this.randomInterval) * 0.01f;
        Vector3 position = this.transform.position;
        position.y = bobY;
        this.transform.position = position;
        // The message prints on every frame that needed the lookup, including the frame in which
        // it succeeds.
        if (this.levelSelectManager == null)
        {
            this.levelSelectManager = GameObject.FindWithTag(
                "levelselectmanager");
            MonoBehaviour.print(
                "Reference to started levelSelectManager does not exist");
        }
    }

    public virtual void OnMouseEnter()
    {
        // Sets opaque white one channel at a time, writing each change back because material.color
        // returns a copy.
        Color color = this.renderer.material.color;
        color.r = 1f;
        this.renderer.material.color = color;
        Color color2 = this.renderer.material.color;
        color2.g = 1f;
        this.renderer.material.color = color2;
        Color color3 = this.renderer.material.color;
        color3.b = 1f;
        this.renderer.material.color = color3;
        Color color4 = this.renderer.material.color;
        color4.a = 1f;
        this.renderer.material.color = color4;
    }

    public virtual void OnMouseExit()
    {
        // The unhovered tint is (0.5, 0.75, 1) at half alpha, and leaving also clears the level
        // text.
        Color color = this.renderer.material.color;
        color.r = 0.5f;
        this.renderer.material.color = color;
        Color color2 = this.renderer.material.color;
        color2.g = 0.75f;
        this.renderer.material.color = color2;
        Color color3 = this.renderer.material.color;
        color3.b = 1f;
        this.renderer.material.color = color3;
        Color color4 = this.renderer.material.color;
        color4.a = 0.5f;
        this.renderer.material.color = color4;
        this.levelSelectScript.textClear();
    }

    public virtual void OnMouseDown()
    {
        // Responds only when a scene name is set and the renderer is currently visible to some
        // camera.
        if (this.levelToLoad != string.Empty && 
            this.transform.renderer.isVisible)
        {
            ((LevelSelectManager)this.levelSelectManager.GetComponent(
                typeof(LevelSelectManager))).setSelectedLevel(this.levelToLoad);
            ((LevelSelectManager)this.levelSelectManager.GetComponent(
                typeof(LevelSelectManager))).setGuiState(1);
            GameObject.Find("cactusElement").SendMessage(
                "location", this.levelLocation);
        }
        else
        {
            MonoBehaviour.print("I don't have a level to "+
                "load yet D: ");
        }
    }
}
