/*
 * Runs one row of a settings menu. The row shows a setting's value, lets the player step through
 * the choices and commits them through GameManager. m_option holds the committed value and
 * m_newOption a pending choice, and the row's look shows which is which: matching the parent menu
 * when they are equal, and highlighted when they differ. horizontalChange edits the pending value,
 * apply commits it, and discard rebuilds the label from the committed value. The parent selectMenu
 * must be set through register before any call that reads m_menuParent, because most paths use its
 * material or label colour.
 */
using UnityEngine;

[System.Serializable]
public class menuOptionSelectScript : MonoBehaviour {
    public Color m_colorSelected;
    public Color m_colorUnselected;
    public Material m_changeMaterialHighlight;
    public Material m_changeMaterial;
    public Color m_changeColorHighlight;
    public Color m_changeColor;
    public menuOptionsType m_optionType;
    /// <summary>
    /// Committed value as stored by GameManager; for resolution, -1 is read as the last screen
    /// resolution.
    /// </summary>
    private int m_option;
    /// <summary>
    /// Pending value the player is browsing, which is copied back from m_option by discard.
    /// </summary>
    private int m_newOption;
    private bool m_samplingInput;
    private selectMenu m_menuParent;
    public Transform[] m_arrows;

    public menuOptionSelectScript() {
        m_changeColorHighlight = Color.white;
        m_changeColor = Color.grey;
        m_optionType = menuOptionsType.fullscreen;
    }

    public virtual void Start() {
        // Loads the stored value and then uses discard to build the label and clear any pending
        // change.
        m_option = GameManager.getSetting(m_optionType);
        discard();
    }

    public virtual void OnEnable() {
        // Refreshes the input label on every enable; getInput does nothing until register has set
        // the parent.
        if (m_optionType == menuOptionsType.input)
            getInput(false);
    }

    public virtual void register(selectMenu _menuParent) {
        m_menuParent = _menuParent;
    }

    /// <summary>
    /// Turns mouse hits on or off for the row and each of its arrows together.
    /// </summary>
    public virtual void setCollision(bool _value) {
        collider.enabled = _value;
        foreach (var arrow in m_arrows) {
            arrow.collider.enabled = _value;
        }
    }

    public virtual void OnMouseEnter() {
        if (m_menuParent)
            m_menuParent.OnMouseEnter();
    }

    public virtual void OnMouseExit() {
        if (m_menuParent)
            m_menuParent.OnMouseExit();
    }

    /// <summary>
    /// Input rows hand the click to the parent's coroutine; other rows with no arrows step one
    /// choice on each click.
    /// </summary>
    public virtual void OnMouseDown() {
        if (m_optionType == menuOptionsType.input) {
            StartCoroutine_Auto(m_menuParent.OnMouseDown());
        }
        else {
            if (m_arrows.Length == 0)
                horizontalChange(1);
        }
    }

    public virtual void selected(bool _value) {
        Color color;
        // TextMesh rows show pending state through materials, and other rows through UILabel
        // colours.
        if (GetComponent(typeof(TextMesh))) {
            if (m_newOption == m_option)
                renderer.material = m_menuParent.renderer.material;
            else if (_value)
                renderer.material = m_changeMaterialHighlight;
            else
                renderer.material = m_changeMaterial;
            if (!(_value)) {
                color = m_colorUnselected;
            }
            else {
                color = m_colorSelected;
            }
            foreach (var arrow in m_arrows) {
                arrow.renderer.material.SetColor("_TintColor", color);
            }
        }
        else {
            if (m_newOption == m_option)
                GetComponent<UILabel>().color = m_menuParent.GetComponent<UILabel>().color;
            else if (_value)
                GetComponent<UILabel>().color = m_changeColorHighlight;
            else
                GetComponent<UILabel>().color = m_changeColor;
            foreach (var arrow in m_arrows) {
                arrow.GetComponent<UISprite>().color = m_menuParent.GetComponent<UILabel>().color;
            }
        }
    }

    public virtual void horizontalChange(int _change) {
        if (m_optionType != menuOptionsType.input) {
            // Subtracting the change means horizontalChange(1) steps back and ArrowPush(1) steps
            // forward; the cases below wrap the result into range.
            m_newOption -= _change;
            switch (m_optionType) {
            case menuOptionsType.fullscreen:
                // Two-state wrap: 0 minus 1 gives -1, which becomes 1 ("windowed"), and 1 plus 1
                // gives 2 % 2 = 0 ("fullscreen").
                if (m_newOption < 0)
                    m_newOption = 1;
                else
                    m_newOption = m_newOption % 2;
                if (m_newOption == 0)
                    GetComponent<TextMesh>().text = "fullscreen";
                else
                    GetComponent<TextMesh>().text = "windowed";
                break;
            case menuOptionsType.resolution:
                var resolutions = Screen.resolutions;
                // With 5 resolutions, stepping back from 0 lands on 4 and stepping forward from 4
                // gives 5 % 5 = 0.
                if (m_newOption < 0)
                    m_newOption = resolutions.Length - 1;
                else
                    m_newOption = m_newOption % resolutions.Length;
                GetComponent<TextMesh>().text = resolutions[m_newOption].width.ToString() + "x" + resolutions[m_newOption].height.ToString();
                break;
            case menuOptionsType.quality:
                var names = QualitySettings.names;
                if (m_newOption < 0)
                    m_newOption = names.Length - 1;
                else
                    m_newOption = m_newOption % names.Length;
                GetComponent<TextMesh>().text = names[m_newOption];
                break;
            case menuOptionsType.vsync:
                if (m_newOption < 0)
                    m_newOption = 1;
                else
                    m_newOption = m_newOption % 2;
                if (m_newOption == 1)
                    GetComponent<TextMesh>().text = "on";
                else
                    GetComponent<TextMesh>().text = "off";
                break;
            case menuOptionsType.vibration:
                if (m_newOption < 0)
                    m_newOption = 1;
                else
                    m_newOption = m_newOption % 2;
                if (m_newOption == 1)
                    GetComponent<TextMesh>().text = "enabled";
                else
                    GetComponent<TextMesh>().text = "disabled";
                // Vibration is committed at once through apply instead of waiting for a separate
                // confirm.
                apply();
                break;
            }
            // Matching the committed value takes the parent's plain material, and any other value
            // is shown highlighted.
            if (m_newOption == m_option)
                renderer.material = m_menuParent.renderer.material;
            else
                renderer.material = m_changeMaterialHighlight;
        }
    }

    /// <summary>
    /// Flips the sign so that an arrow value of +1 moves to the next choice.
    /// </summary>
    public virtual void ArrowPush(int _value) {
        horizontalChange(-_value);
    }

    public virtual void apply() {
        // Saves and restyles only when the pending value differs, so applying twice writes once.
        if (m_newOption != m_option) {
            m_option = m_newOption;
            GameManager.setSetting(m_optionType, m_option);
            if (GetComponent(typeof(TextMesh)))
                renderer.material = m_menuParent.renderer.material;
            else
                GetComponent<UILabel>().color = m_menuParent.GetComponent<UILabel>().color;
        }
    }

    public virtual void discard() {
        switch (m_optionType) {
        case menuOptionsType.fullscreen:
            if (m_option == 0)
                GetComponent<TextMesh>().text = "fullscreen";
            else
                GetComponent<TextMesh>().text = "windowed";
            break;
        case menuOptionsType.resolution:
            var resolutions = Screen.resolutions;
            // A stored -1 is turned into the last entry of Screen.resolutions before it is used as
            // an index.
            if (m_option == -1)
                m_option = resolutions.Length - 1;
            GetComponent<TextMesh>().text = resolutions[m_option].width.ToString() + "x" + resolutions[m_option].height.ToString();
            break;
        case menuOptionsType.quality:
            var names = QualitySettings.names;
            GetComponent<TextMesh>().text = names[m_option];
            break;
        case menuOptionsType.vsync:
            if (m_option == 1)
                GetComponent<TextMesh>().text = "on";
            else
                GetComponent<TextMesh>().text = "off";
            break;
        case menuOptionsType.vibration:
            if (m_option == 1)
                GetComponent<TextMesh>().text = "enabled";
            else
                GetComponent<TextMesh>().text = "disabled";
            break;
        }
        // Throws away any pending choice, so the row matches the saved setting again.
        m_newOption = m_option;
        if (m_menuParent.GetComponent(typeof(TextMesh)))
            renderer.material = m_menuParent.renderer.material;
        else
            GetComponent<UILabel>().color = m_menuParent.GetComponent<UILabel>().color;
    }

    public virtual void resetToDefault() {
        // GameManager returns the default, which is then shown and made the pending value as well.
        m_option = GameManager.resetSetting(m_optionType);
        discard();
    }

    /// <summary>
    /// True shows a prompt while waiting for a key; false shows player 0's current input name in
    /// upper case.
    /// </summary>
    public virtual void getInput(bool _getInput) {
        if (m_menuParent && m_optionType == menuOptionsType.input) {
            if (_getInput) {
                GetComponent<TextMesh>().text = "PUSH ANY BUTTON";
                renderer.material = m_changeMaterialHighlight;
            }
            else {
                GetComponent<TextMesh>().text = InputManager.getInputString(GameManager.Script().getPlayerInput(0)).ToUpper();
                renderer.material = m_menuParent.renderer.material;
            }
        }
    }
}
