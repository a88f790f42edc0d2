/*
 * One item of a menu driven by menuBehaviour. register hands it its owner, index and back flag and
 * picks a colour index. Hover and exit report the index and swap the material or label colour, and
 * a click forwards the item's function and target to menuChoice. An optional linked item receives
 * the registration, collision, selection and settings calls through SendMessage. Items with a
 * TextMesh change material, and any other item is expected to carry a UILabel and changes colour.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class selectMenu : MonoBehaviour
{
    public menuFunctionType m_function;
    public Transform m_target;
    public Transform m_linkedItem;
    private menuBehaviour menuScript;
    /// <summary>
    /// Position reported to menuBehaviour.setIndex on hover.
    /// </summary>
    private int menuIndex;
    private bool m_back;
    /// <summary>
    /// 2 for navigation items without a target, 1 for back items and 0 otherwise; it selects which
    /// selected and unselected look the menu supplies.
    /// </summary>
    private int m_colorIndex;
    public buttonType m_noScrollInput;
    /// <summary>
    /// True for 0.2 seconds after a getInput click, so an exit event in that window leaves the
    /// selection in place.
    /// </summary>
    private bool m_colliderDisabled;

    public selectMenu()
    {
        this.m_function = menuFunctionType.menuNavigate;
        this.m_noScrollInput = buttonType.advance;
    }

    public virtual void register(menuBehaviour script, int index, 
        bool _back)
    {
        this.menuScript = script;
        this.menuIndex = index;
        this.m_back = _back;
        // The bool conversion of a Unity object is false when it is unassigned or destroyed.
        if (this.m_function == menuFunctionType.menuNavigate && 
            !(bool)this.m_target)
        {
            this.m_colorIndex = 2;
        }
        else
        {
            if (this.m_back)
            {
                this.m_colorIndex = 1;
            }
            else
            {
                this.m_colorIndex = 0;
            }
        }
        if ((bool)this.m_linkedItem &&
            this.m_linkedItem.gameObject.activeInHierarchy)
        {
            // The linked item receives this selectMenu as the argument. SendMessage without
            // options expects a receiver, so the linked item needs a register method.
            this.m_linkedItem.SendMessage("register", this);
        }
    }

    public virtual void setCollision(bool _value)
    {
        this.collider.enabled = _value;
        if ((bool)this.m_linkedItem && 
            this.m_linkedItem.gameObject.activeInHierarchy)
        {
            this.m_linkedItem.SendMessage("setCollision", _value);
        }
    }

    public virtual buttonType getNoScrollInput()
    {
        return this.m_noScrollInput;
    }

    public virtual void OnMouseEnter()
    {
        // Hover does nothing until register has supplied the menu.
        if ((bool)this.menuScript)
        {
            this.menuScript.setIndex(this.menuIndex);
            if ((bool)this.GetComponent<TextMesh>())
            {
                this.renderer.material = this.menuScript.getMaterialSelected 
                    (this.m_colorIndex);
            }
            else
            {
                this.GetComponent<UILabel>().color = 
                    this.menuScript.getColorSelected(this.m_colorIndex);
            }
            if ((bool)this.m_linkedItem)
            {
                this.m_linkedItem.SendMessage("selected", true);
            }
        }
    }

    public virtual void OnMouseExit()
    {
        if (!this.m_colliderDisabled)
        {
            // -1 tells the menu that nothing is hovered.
            this.menuScript.setIndex(-1);
            this.unselectMenu();
        }
    }

    public virtual void unselectMenu()
    {
        if ((bool)this.GetComponent<TextMesh>())
        {
            this.renderer.material = 
                this.menuScript.getMaterialUnselected(
                this.m_colorIndex);
        }
        else
        {
            this.GetComponent<UILabel>().color = 
                this.menuScript.getColorUnselected(
                this.m_colorIndex);
        }
        // Skips inactive linked items here, while hover sends to the linked item without an active
        // check.
        if ((bool)this.m_linkedItem && 
            this.m_linkedItem.gameObject.activeInHierarchy)
        {
            this.m_linkedItem.SendMessage("selected", false);
        }
    }

    /// <summary>
    /// Unity runs an IEnumerator OnMouseDown as a coroutine, so the wait does not block the frame.
    /// </summary>
    public virtual IEnumerator OnMouseDown()
    {
        this.menuScript.menuChoice(
            this.m_function, this.m_target, this.m_back);
        if (this.m_function == 
            menuFunctionType.getInput)
        {
            this.m_colliderDisabled = true;
            yield return new WaitForSeconds(0.2f);
            this.m_colliderDisabled = false;
        }
    }

    public virtual void horizontalChange(int _change)
    {
        if ((bool)this.m_linkedItem)
        {
            this.m_linkedItem.SendMessage("horizontalChange", _change);
        }
    }

    public virtual void apply()
    {
        if ((bool)this.m_linkedItem)
        {
            // These settings messages tolerate a linked item without a handler, unlike
            // horizontalChange, setCollision and selected.
            this.m_linkedItem.SendMessage("apply", null, 
                SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual void discard()
    {
        if ((bool)this.m_linkedItem)
        {
            this.m_linkedItem.SendMessage("discard", null, 
                SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual void resetToDefault()
    {
        if ((bool)this.m_linkedItem)
        {
            this.m_linkedItem.SendMessage("resetToDefault", null, 
                SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual void getInput(bool _getInput)
    {
        if ((bool)this.m_linkedItem)
        {
            this.m_linkedItem.SendMessage("getInput", _getInput, 
                SendMessageOptions.DontRequireReceiver);
        }
    }
}
