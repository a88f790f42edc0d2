/*
 * A clickable 3D menu item that tints itself while hovered. On click, it either returns to the
 * main menu or toggles the LevelSelectManager's GUI state and plays its own animation. The manager
 * is looked up by tag each time it is used.
 */
using System;
using System.Runtime.CompilerServices;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class select3DWeapons : MonoBehaviour
{
    private Color selectedColor;
    private Color unselectedColor;
    public bool returnToMenu;

    public select3DWeapons()
    {
        // unselectedColor is read from the material in Start, so leaving restores whatever colour
        // the object began with.
        this.selectedColor = new Color(0.8f, 1f, 1f, 1f);
    }

    public virtual void Start()
    {
        this.unselectedColor = this.renderer.material.color;
    }

    /// <summary>
    /// Acts as a click only while the renderer is visible, so other code can trigger the item
    /// without a mouse.
    /// </summary>
    public virtual void Ready()
    {
        if (this.transform.renderer.isVisible)
        {
            this.OnMouseDown();
        }
    }

    public virtual void OnMouseEnter()
    {
        this.renderer.material.color = this.selectedColor;
    }

    public virtual void OnMouseExit()
    {
        this.renderer.material.color = this.unselectedColor;
    }

    public virtual void OnMouseDown()
    {
        if (this.returnToMenu)
        {
            ((LevelSelectManager)
                GameObject.FindWithTag("levelselectmanager").GetComponent(
                typeof(LevelSelectManager))).returnToMainMenu();
        }
        else
        {
            ((LevelSelectManager)
                GameObject.FindWithTag("levelselectmanager").GetComponent(
                typeof(LevelSelectManager))).switchGuiState();
            this.animation.Play();
        }
    }

    public virtual void changeLabel()
    {
        int guiState = ((LevelSelectManager)
            GameObject.FindWithTag("levelselectmanager").GetComponent(
            typeof(LevelSelectManager))).getGuiState();
        // State 0 shows "weapon select", and any other state shows "stage select".
        if (guiState == 0)
        {
            this.GetComponent<TextMesh>().text = "weapon select";
        }
        else
        {
            this.GetComponent<TextMesh>().text = "stage select";
        }
    }
}
