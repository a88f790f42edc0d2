/*
 * Runs one player's slot on a weapon and avatar selection screen. It spawns that player's preview
 * model under this transform, shows the names of the primary and secondary weapons, and turns
 * input into either reopening the avatar picker or marking the player ready. Most calls on the
 * weaponList component are made by method name through the late-bound runtime helpers. selectState
 * links the methods: open sets 1 so Update reads input, avatarSelect sets 3 while characterChoice
 * is showing, and avatarConfirm acts only in state 3, then rebuilds the model and calls open
 * again.
 */
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class weaponSelectSetup : MonoBehaviour
{
    /// <summary>
    /// Values used here are 0, 1, 2 and 3. Update reads input only in 1, avatarConfirm acts only in
    /// 3, and collapse resets every value except 2 to 0. Nothing in this class sets 2.
    /// </summary>
    private int selectState;

    /// <summary>
    /// Set by open and cleared at the end of every Update, so the next Update after open skips
    /// input and the press that opened the slot is not handled twice.
    /// </summary>
    private bool deadFrame;

    public int playerID;

    public Transform characterModel;

    private characterSelectBehaviour characterScript;

    public characterChoiceBehaviour characterChoice;

    public TextMesh primaryText;

    public TextMesh secondaryText;

    /// <summary>
    /// Typed as object, so calls go through runtime invocation by name, except in swap, which casts
    /// it to weaponList.
    /// </summary>
    private object weaponListScript;

    public virtual void Start()
    {
        weaponListScript = GameObject.Find("GameManager(Clone)").GetComponent("weaponList");
        // Destroys the model assigned in the inspector and replaces it with the prefab that
        // getPlayerSelect returns for this player.
        UnityEngine.Object.Destroy(characterModel.gameObject);
        characterModel = (Transform)UnityEngine.Object.Instantiate((UnityEngine.Object)UnityRuntimeServices.Invoke(weaponListScript, "getPlayerSelect", new object[1]
        {
            playerID
        }, typeof(MonoBehaviour)), transform.position, transform.rotation);
        characterModel.transform.parent = transform;
        characterModel.transform.localEulerAngles = new Vector3(0f, 160f, 0f);
        characterScript = (characterSelectBehaviour)characterModel.GetComponent(typeof(characterSelectBehaviour));
        // Weapon index 0 is the primary and 1 the secondary, which matches the weaponType values
        // that swap uses.
        primaryText.text = (string)UnityRuntimeServices.GetProperty(UnityRuntimeServices.Invoke(UnityRuntimeServices.Invoke(weaponListScript, "getPlayerWeapon", new object[2]
        {
            playerID,
            0
        }, typeof(MonoBehaviour)), "GetComponent", new object[1]
        {
            "gun_behaviour"
        }, typeof(MonoBehaviour)), "weaponName");
        secondaryText.text = (string)UnityRuntimeServices.GetProperty(UnityRuntimeServices.Invoke(UnityRuntimeServices.Invoke(weaponListScript, "getPlayerWeapon", new object[2]
        {
            playerID,
            1
        }, typeof(MonoBehaviour)), "GetComponent", new object[1]
        {
            "gun_behaviour"
        }, typeof(MonoBehaviour)), "weaponName");
        characterScript.setPlayerID(playerID);
        characterChoice.setPlayerID(playerID);
        // Gives the choice panel this slot so it can fill in its character entries for this
        // player.
        characterChoice.populateCharacters(this);
    }

    /// <summary>
    /// Unity calls OnEnable before Start, so on the first enable characterScript and
    /// weaponListScript are still null and only the hide coroutine runs. On later enables the
    /// current model is dismissed and a fresh one is spawned with refreshed weapon names.
    /// </summary>
    public virtual void OnEnable()
    {
        if ((bool)characterScript)
        {
            characterScript.dismiss();
        }
        if (RuntimeServices.ToBool(weaponListScript))
        {
            characterModel = (Transform)UnityEngine.Object.Instantiate((UnityEngine.Object)UnityRuntimeServices.Invoke(weaponListScript, "getPlayerSelect", new object[1]
            {
                playerID
            }, typeof(MonoBehaviour)), transform.position, transform.rotation);
            characterModel.transform.parent = transform;
            characterModel.transform.localEulerAngles = new Vector3(0f, 160f, 0f);
            characterScript = (characterSelectBehaviour)characterModel.GetComponent(typeof(characterSelectBehaviour));
            primaryText.text = (string)UnityRuntimeServices.GetProperty(UnityRuntimeServices.Invoke(UnityRuntimeServices.Invoke(weaponListScript, "getPlayerWeapon", new object[2]
            {
                playerID,
                0
            }, typeof(MonoBehaviour)), "GetComponent", new object[1]
            {
                "gun_behaviour"
            }, typeof(MonoBehaviour)), "weaponName");
            secondaryText.text = (string)UnityRuntimeServices.GetProperty(UnityRuntimeServices.Invoke(UnityRuntimeServices.Invoke(weaponListScript, "getPlayerWeapon", new object[2]
            {
                playerID,
                1
            }, typeof(MonoBehaviour)), "GetComponent", new object[1]
            {
                "gun_behaviour"
            }, typeof(MonoBehaviour)), "weaponName");
        }
        StartCoroutine(characterChoice.hide());
    }

    public virtual void Update()
    {
        // Input counts only while the slot is open (state 1) and not on the frame that open marked
        // as dead.
        if (selectState == 1 && !deadFrame)
        {
            // Every slot reads the A key, whatever its playerID.
            if (Input.GetKeyDown(KeyCode.A))
            {
                avatarSelect();
            }
            // Players 0 to 2 use button 3 on their own joystick, and player 3 uses the named input
            // "Avatar Select4".
            if ((playerID == 0 && Input.GetKeyDown(KeyCode.Joystick1Button3)) || (playerID == 1 && Input.GetKeyDown(KeyCode.Joystick2Button3)) || (playerID == 2 && Input.GetKeyDown(KeyCode.Joystick3Button3)) || (playerID == 3 && Input.GetButtonDown("Avatar Select4")))
            {
                avatarSelect();
            }
            // Button 0 (or "Ready4" for player 3) calls Ready on the select3DWeapons component
            // found on the "textLevelSelect" object.
            if ((playerID == 0 && Input.GetKeyDown(KeyCode.Joystick1Button0)) || (playerID == 1 && Input.GetKeyDown(KeyCode.Joystick2Button0)) || (playerID == 2 && Input.GetKeyDown(KeyCode.Joystick3Button0)) || (playerID == 3 && Input.GetButtonDown("Ready4")))
            {
                ((select3DWeapons)GameObject.Find("textLevelSelect").GetComponent(typeof(select3DWeapons))).Ready();
            }
        }
        // Cleared in every state, so deadFrame never lasts past one Update.
        deadFrame = false;
    }

    /// <summary>
    /// Builds the PlayerPrefs key prefix, for example value 0 gives "p1" and value 3 gives "p4".
    /// </summary>
    public virtual string idString(int value)
    {
        return RuntimeServices.op_Addition("p", value + 1);
    }

    /// <summary>
    /// Leaves state 2 as it is and otherwise drops to 0, which stops Update from reading input. It
    /// stops any running text tweens, waits one fixed-update step, then shrinks both texts to y
    /// scale 0 over 0.25 seconds.
    /// </summary>
    public virtual IEnumerator collapse()
    {
        if (selectState != 2)
        {
            selectState = 0;
        }
        iTween.Stop(primaryText.gameObject);
        iTween.Stop(secondaryText.gameObject);
        yield return new WaitForFixedUpdate();
        iTween.ScaleTo(primaryText.gameObject, new Hash
        {
            {
                "y",
                0f
            },
            {
                "time",
                0.25f
            },
            {
                "transition",
                "easeOutExpo"
            }
        });
        iTween.ScaleTo(secondaryText.gameObject, new Hash
        {
            {
                "y",
                0f
            },
            {
                "time",
                0.25f
            },
            {
                "transition",
                "easeOutExpo"
            }
        });
    }

    /// <summary>
    /// Example: delayTime 0.5 starts both texts growing at 0.625 seconds, and they reach full y
    /// scale at 1.125 seconds.
    /// </summary>
    public virtual void open(float delayTime)
    {
        selectState = 1;
        deadFrame = true;
        iTween.ScaleTo(primaryText.gameObject, new Hash
        {
            {
                "y",
                1f
            },
            {
                "time",
                0.5f
            },
            {
                "delay",
                delayTime + 0.125f
            }
        });
        iTween.ScaleTo(secondaryText.gameObject, new Hash
        {
            {
                "y",
                1f
            },
            {
                "time",
                0.5f
            },
            {
                "delay",
                delayTime + 0.125f
            }
        });
    }

    /// <summary>
    /// A click on this object's collider also opens the picker. avatarSelect disables the collider,
    /// so clicks are ignored while the picker is open.
    /// </summary>
    public virtual void OnMouseDown()
    {
        avatarSelect();
    }

    public virtual void swap(int iconIndex, int weaponType, int weaponID)
    {
        // Example: playerID 1 with weaponType 0 writes "p2PrimaryWeapon". Any weaponType other
        // than 0 is treated as secondary.
        PlayerPrefs.SetInt(idString(playerID) + (weaponType == 0 ? "PrimaryWeapon" : "SecondaryWeapon"), weaponID);
        string weaponName = ((gun_behaviour)((weaponList)weaponListScript).getWeapon(weaponType, weaponID).GetComponent(typeof(gun_behaviour))).weaponName;
        if (weaponType == 0)
        {
            primaryText.text = weaponName;
            // With no model yet, only the label changes and no swap animation runs.
            if ((bool)characterScript)
            {
                StartCoroutine(characterScript.swapPrimary());
            }
        }
        else
        {
            secondaryText.text = weaponName;
            if ((bool)characterScript)
            {
                StartCoroutine(characterScript.swapSecondary());
            }
        }
    }

    public virtual void avatarSelect()
    {
        // Reads the stored avatar, which defaults to -1, before clearing it. The characterchoice
        // objects are then sent updateAvaliable, so they run after the key has been cleared.
        int previousAvatar = PlayerPrefs.GetInt(RuntimeServices.op_Addition(idString(playerID), "Avatar"), -1);
        PlayerPrefs.SetInt(RuntimeServices.op_Addition(idString(playerID), "Avatar"), -1);
        foreach (GameObject choice in GameObject.FindGameObjectsWithTag("characterchoice"))
        {
            choice.SendMessage("updateAvaliable", null);
        }
        characterScript.dismiss();
        StartCoroutine(collapse());
        // StartCoroutine runs collapse up to its first yield at once, so its reset to 0 has
        // already happened. Setting 3 after that leaves the slot waiting for avatarConfirm; in the
        // other order, state 3 would be overwritten with 0.
        selectState = 3;
        collider.enabled = false;
        // The previous avatar, or -1 if none was stored, is passed so the picker can start from
        // it.
        characterChoice.open(0f, previousAvatar);
    }

    public virtual void avatarConfirm(int avatarID)
    {
        // Calls made outside the picker state are ignored.
        if (selectState == 3)
        {
            PlayerPrefs.SetInt(RuntimeServices.op_Addition(idString(playerID), "Avatar"), avatarID);
            foreach (GameObject choice in GameObject.FindGameObjectsWithTag("characterchoice"))
            {
                choice.SendMessage("updateAvaliable", null);
            }
            // Spawns the model again after the new avatar has been stored, and updates both weapon
            // labels as Start does.
            characterModel = (Transform)UnityEngine.Object.Instantiate((UnityEngine.Object)UnityRuntimeServices.Invoke(weaponListScript, "getPlayerSelect", new object[1]
            {
                playerID
            }, typeof(MonoBehaviour)), transform.position, transform.rotation);
            characterModel.transform.parent = transform;
            characterModel.transform.localEulerAngles = new Vector3(0f, 160f, 0f);
            characterScript = (characterSelectBehaviour)characterModel.GetComponent(typeof(characterSelectBehaviour));
            primaryText.text = (string)UnityRuntimeServices.GetProperty(UnityRuntimeServices.Invoke(UnityRuntimeServices.Invoke(weaponListScript, "getPlayerWeapon", new object[2]
            {
                playerID,
                0
            }, typeof(MonoBehaviour)), "GetComponent", new object[1]
            {
                "gun_behaviour"
            }, typeof(MonoBehaviour)), "weaponName");
            secondaryText.text = (string)UnityRuntimeServices.GetProperty(UnityRuntimeServices.Invoke(UnityRuntimeServices.Invoke(weaponListScript, "getPlayerWeapon", new object[2]
            {
                playerID,
                1
            }, typeof(MonoBehaviour)), "GetComponent", new object[1]
            {
                "gun_behaviour"
            }, typeof(MonoBehaviour)), "weaponName");
            // Reopens the slot with the texts growing after 0.125 seconds, marks the next Update
            // to skip input, re-enables clicks and collapses the choice panel.
            open(0f);
            collider.enabled = true;
            StartCoroutine(characterChoice.collapse());
        }
    }
}
