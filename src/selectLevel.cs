/*
 * One entry in the level list. Other code gives it its scene, display name and colour. On hover it
 * highlights itself and updates the shared level text, and on click it passes its scene to the
 * LevelSelectManager. The text script is found by object name in Start, and the manager is found
 * by tag in Update.
 */
using System;
using System.Runtime.CompilerServices;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class selectLevel : MonoBehaviour
{
    private GameObject levelSelectManager;

    private string levelToLoad;

    private Color originalColor;

    private Color originalTextColor;

    private levelSelectTextTemp levelSelectScript;

    public GameObject levelNameText;

    public selectLevel()
    {
        this.levelToLoad = string.Empty;
    }

    public virtual void Start()
    {
        this.levelSelectScript = (levelSelectTextTemp)GameObject.Find(
            "levelSelect").GetComponent(typeof(levelSelectTextTemp));
        // Reads the shader's _TintColor property, so the material must define it.
        this.originalColor = this.renderer.material.GetColor("_TintColor");
        this.originalTextColor = 
            this.levelNameText.renderer.material.color;
        this.OnMouseExit();
    }

    public virtual void setLevelScene(string levelScene)
    {
        this.levelToLoad = levelScene;
    }

    public virtual void setLevelName(string levelName)
    {
        // Drops the 9-character "whitebox_" prefix from the displayed name; for example,
        // "whitebox_canyon" shows as "canyon".
        if (levelName.StartsWith("whitebox_"))
        {
            ((TextMesh)this.levelNameText.GetComponent(
                typeof(TextMesh))).text = 
                levelName.Remove(0, 9);
        }
        else
        {
            ((TextMesh)this.levelNameText.GetComponent(
                typeof(TextMesh))).text = levelName;
        }
    }

    /// <summary>
    /// The tint keeps half alpha while the label stays opaque; reapplying the unhovered look makes
    /// a new colour show at once.
    /// </summary>
    public virtual void setLevelColor(Color levelColor)
    {
        this.originalColor = 
            new Color(levelColor.r, levelColor.g, levelColor.b, 0.5f);
        this.originalTextColor = 
            new Color(levelColor.r, levelColor.g, levelColor.b, 1f);
        this.OnMouseExit();
    }

    public virtual void Update()
    {
        if (this.levelSelectManager == null)
        {
            this.levelSelectManager = 
                GameObject.FindWithTag("levelselectmanager");
            MonoBehaviour.print(
                "Reference to started levelSelectManager does not exist");
        }
    }

    public virtual void OnMouseEnter()
    {
        // Doubles the stored tint for the hover highlight, for example 0.4 to 0.8; components may
        // go above 1.
        this.renderer.material.SetColor(
            "_TintColor", this.originalColor * 2f);
        this.levelNameText.renderer.material.color = Color.white;
        // Passes the parent object, so the text script works from the item's parent rather than
        // this collider.
        this.levelSelectScript.textUpdate(this.transform.parent.gameObject);
    }

    public virtual void OnMouseExit()
    {
        this.unselect();
        // The check allows OnMouseExit to run, for instance through setLevelColor, before Start
        // has found the text script.
        if (this.levelSelectScript)
        {
            this.levelSelectScript.textClear();
        }
    }

    public virtual void unselect()
    {
        this.renderer.material.SetColor(
            "_TintColor", this.originalColor);
        this.levelNameText.renderer.material.color = 
            this.originalTextColor;
    }

    public virtual void OnMouseDown()
    {
        // Requires a scene set through setLevelScene and a renderer that is currently visible.
        if (this.levelToLoad != string.Empty && 
            this.transform.renderer.isVisible)
        {
            ((LevelSelectManager)
                this.levelSelectManager.GetComponent(
                typeof(LevelSelectManager))).setSelectedLevel(this.levelToLoad);
        }
        else
        {
            MonoBehaviour.print("I don't have a level to "+
                "load yet D: ");
        }
    }
}
