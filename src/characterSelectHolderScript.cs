/*
 * Runs one player's slot on the character-select screen: it reads that player's input, cycles
 * through avatars, shows the chosen model, name, weapon badges and tint colours, and reports the
 * ready state to the owning characterSelectManagerScript. Setup must run first, because Update,
 * Change and Ready depend on the manager reference and input type it stores. A stick push or arrow
 * click goes through Change, which asks GameManager for the next index and calls SetAvatarPreview.
 * That slides the old model out and calls SetAvatarPreviewSwitch when the tween completes, which
 * swaps in the new model. Move positions the whole slot, either instantly or tweened.
 */
using UnityEngine;

[System.Serializable]
public class characterSelectHolderScript : MonoBehaviour
{
    /// <summary>
    /// While true, Update only listens for back and fades toward the brighter ready tints.
    /// </summary>
    private bool m_ready;
    private bool m_leader;
    public inputType m_input = inputType.key_and_joypad;
    /// <summary>
    /// Stick direction on the previous frame (1, -1 or 0), so a held stick gives one change and
    /// then repeats.
    /// </summary>
    private int m_lastChange;
    /// <summary>
    /// Current avatar index, passed to weaponList lookups and GameManager.getNextAvatar and
    /// returned by GetAvatar.
    /// </summary>
    private int m_avatarPreviewIndex;
    public Transform m_characterAttach;
    /// <summary>
    /// Model instantiated for the current avatar; it is destroyed and replaced on every switch.
    /// </summary>
    private Transform m_avatarPreview;
    public Transform m_scaleNode;
    public Transform m_weaponScaleNode;
    public Renderer m_background;
    public UILabel m_nameLabel;
    public GameObject m_nameHolder;
    public Transform m_weaponPrimary;
    public Transform m_weaponSecondary;
    public Transform m_arrowLeft;
    public Transform m_arrowRight;
    public Transform m_menuAdvance;
    public Transform m_menuBack;
    public Transform m_joypadAdvance;
    public Transform m_joypadBack;
    /// <summary>
    /// Avatar colour from weaponList; unready targets are ×0.5 for the background and ×1.5 for the
    /// label, and ready targets are ×1.5 and ×2.
    /// </summary>
    private Color m_newColor;
    private characterSelectManagerScript m_characterSelectManager;
    /// <summary>
    /// Seconds a direction must be held before it starts repeating.
    /// </summary>
    public float m_repeatDelay = 0.8f;
    /// <summary>
    /// Seconds between repeats once repeating has started.
    /// </summary>
    public float m_repeatRate = 0.125f;
    private float m_repeatTimer = 0f;
    public AudioClip m_audioSelect;
    /// <summary>
    /// When false, Update ignores all input and skips the colour fading.
    /// </summary>
    private bool m_acceptInput = true;

    public virtual int GetAvatar()
    {
	    return m_avatarPreviewIndex;
    }

    public virtual void setAcceptInput(bool _acceptInput)
    {
	    m_acceptInput = _acceptInput;
    }

    public virtual void Setup(inputType _input, int _avatar, bool _leader, characterSelectManagerScript _script)
    {
	    m_characterSelectManager = _script;
	    m_leader = _leader;
	    m_input = _input;
	    m_avatarPreviewIndex = _avatar;
	    // Direction 0 swaps the model at once without the slide tween, and it also sets m_newColor
	    // before the tints below use it.
	    SetAvatarPreview(0);
	    m_background.material.SetColor("_Color", m_newColor * 0.5f);
	    m_nameLabel.color = m_newColor * 1.5f;
	    // For inputs other than keyboard or key_and_joypad, colliders on the clickable arrows and
	    // menu items are turned off, so they cannot be clicked.
	    if ((m_input != inputType.keyboard) && (m_input != inputType.key_and_joypad))
	    {
		    m_arrowLeft.collider.enabled = false;
		    m_arrowRight.collider.enabled = false;
		    m_menuAdvance.collider.enabled = false;
		    m_menuBack.collider.enabled = false;
	    }
	    // Keyboard-only slots hide the joypad prompts and mirror the back label to the advance
	    // label's opposite x; for example, advance at x 0.3 puts back at -0.3.
	    if (m_input == inputType.keyboard)
	    {
		    m_joypadAdvance.gameObject.SetActive(false);
		    m_joypadBack.gameObject.SetActive(false);
		    float mirroredX = m_menuAdvance.localPosition.x * -1;
		    Vector3 backPosition = m_menuBack.localPosition;
		    backPosition.x = mirroredX;
		    m_menuBack.localPosition = backPosition;
	    }
	    if (!m_leader)
	    {
		    ((TextMesh)m_menuBack.GetComponent(typeof(TextMesh))).text = "leave";
	    }
    }

    public virtual void SetAvatarReveal(int _avatar)
    {
	    // Only a different index triggers a preview change, and it always animates as direction 1.
	    if (m_avatarPreviewIndex != _avatar)
	    {
		    m_avatarPreviewIndex = _avatar;
		    SetAvatarPreview(1);
	    }
    }

    /// <summary>
    /// The colour is updated at once. For a nonzero direction the attach node slides to x =
    /// -0.25·direction (0.25 for direction -1) over 0.1 s, and its oncomplete calls
    /// SetAvatarPreviewSwitch while the name and badges spin one turn.
    /// </summary>
    public virtual void SetAvatarPreview(int _direction)
    {
	    weaponList iWeaponList = (weaponList)GameObject.FindWithTag("gamemanager").GetComponent(typeof(weaponList));
	    m_newColor = iWeaponList.getAvatarColor(m_avatarPreviewIndex);
	    if (_direction == 0)
	    {
		    SetAvatarPreviewSwitch();
	    }
	    else
	    {
		    iTween.MoveTo(m_characterAttach.gameObject, iTween.Hash("x", -0.25f * _direction, "time", 0.1f, "islocal", true, "easetype", "easeInCubic", "oncompletetarget", gameObject, "oncomplete", "SetAvatarPreviewSwitch"));
		    iTween.RotateBy(m_nameHolder, iTween.Hash("x", 1, "time", 0.3f, "easetype", "easeOutCubic"));
		    iTween.RotateBy(m_weaponPrimary.gameObject, iTween.Hash("x", 1, "time", 0.4f, "easetype", "easeOutCubic"));
		    // The secondary badge starts about one 60 fps frame after the primary.
		    iTween.RotateBy(m_weaponSecondary.gameObject, iTween.Hash("x", 1, "time", 0.4f, "delay", 0.0166f, "easetype", "easeOutCubic"));
	    }
    }

    public virtual void SetAvatarPreviewSwitch()
    {
	    weaponList iWeaponList = (weaponList)GameObject.FindWithTag("gamemanager").GetComponent(typeof(weaponList));
	    if (m_avatarPreview)
	    {
		    // The old model is removed before the new one is parented under the same attach node.
		    Destroy(m_avatarPreview.gameObject);
	    }
	    Transform previewPrefab = iWeaponList.getSelect(m_avatarPreviewIndex);
	    if (previewPrefab)
	    {
		    m_avatarPreview = (Transform)Instantiate(previewPrefab, m_characterAttach.position, m_characterAttach.rotation);
		    m_avatarPreview.parent = m_characterAttach;
	    }
	    string avatarName = iWeaponList.getAvatarName(m_avatarPreviewIndex).ToUpper();
	    m_nameLabel.text = avatarName;
	    // The label x scale depends on name length: 5 characters give 145, 8 give 89, 9 give 79,
	    // and any other length gives 120.
	    float nameScaleX = 120;
	    int nameLength = avatarName.Length;
	    if (nameLength == 5)
	    {
		    nameScaleX = 145;
	    }
	    else if (nameLength == 8)
	    {
		    nameScaleX = 89;
	    }
	    else if (nameLength == 9)
	    {
		    nameScaleX = 79;
	    }
	    Vector3 nameScale = m_nameLabel.transform.localScale;
	    nameScale.x = nameScaleX;
	    m_nameLabel.transform.localScale = nameScale;
	    // A badge texture is replaced only when weaponList returns one for that slot (0 primary, 1
	    // secondary); otherwise the previous texture stays.
	    if (iWeaponList.getWeaponBadgeTexture(m_avatarPreviewIndex, 0))
		    m_weaponPrimary.renderer.material.SetTexture("_MainTex", (Texture)iWeaponList.getWeaponBadgeTexture(m_avatarPreviewIndex, 0));
	    if (iWeaponList.getWeaponBadgeTexture(m_avatarPreviewIndex, 1))
		    m_weaponSecondary.renderer.material.SetTexture("_MainTex", (Texture)iWeaponList.getWeaponBadgeTexture(m_avatarPreviewIndex, 1));
	    // The x is mirrored and then eased back to 0, so the new model enters from the opposite
	    // side; for direction 1 it slid out to -0.25, jumps to 0.25 and tweens to 0.
	    float mirroredX = m_characterAttach.localPosition.x * -1;
	    Vector3 attachPosition = m_characterAttach.localPosition;
	    attachPosition.x = mirroredX;
	    m_characterAttach.localPosition = attachPosition;
	    iTween.MoveTo(m_characterAttach.gameObject, iTween.Hash("x", (float)0, "islocal", true, "time", 0.1f, "easetype", "easeOutCubic"));
	    // If the slot is already ready, the new model replays the idle-to-ready clip and then
	    // queues the ready loop.
	    if (m_ready && m_avatarPreview.animation["cs_idle_to_ready"])
	    {
		    m_avatarPreview.animation.Rewind("cs_idle_to_ready");
		    m_avatarPreview.animation.CrossFade("cs_idle_to_ready", 0.1666f);
		    if (m_avatarPreview.animation["cs_ready"])
		    {
			    m_avatarPreview.animation.CrossFadeQueued("cs_ready", 0.1666f);
		    }
	    }
    }

    public virtual void ArrowPush(int _direction)
    {
	    // Clicked arrows share the same path as stick input.
	    Change(_direction);
    }

    public virtual void Change(int _direction)
    {
	    // Only 1 punches the right arrow; any other value, including -1, punches the left one.
	    if (_direction == 1)
	    {
		    iTween.PunchPosition(m_arrowRight.gameObject, iTween.Hash("x", -0.03f, "time", 0.25f));
	    }
	    else
	    {
		    iTween.PunchPosition(m_arrowLeft.gameObject, iTween.Hash("x", -0.03f, "time", 0.25f));
	    }
	    // GameManager decides which avatar comes next from the current index and direction.
	    m_avatarPreviewIndex = ((GameManager)GameObject.FindWithTag("gamemanager").GetComponent(typeof(GameManager))).getNextAvatar(m_avatarPreviewIndex, _direction);
	    SetAvatarPreview(_direction);
	    m_characterSelectManager.PlaySound(m_audioSelect);
    }

    
    public virtual void Ready()
    {
	    m_ready = true;
	    // Passes this slot's transform and chosen index to the manager; the true flag matches the
	    // transition argument used by Unready.
	    m_characterSelectManager.SetReady(transform, m_avatarPreviewIndex, true);
	    // Colours jump to white, and Update then fades them toward the ready tints.
	    m_background.material.SetColor("_Color", Color.white);
	    m_nameLabel.color = Color.white;
	    m_arrowLeft.gameObject.SetActive(false);
	    m_arrowRight.gameObject.SetActive(false);
	    m_menuAdvance.gameObject.SetActive(false);
	    ((TextMesh)m_menuBack.GetComponent(typeof(TextMesh))).text = "back";
	    // Keyboard slots had their joypad prompts hidden in Setup already.
	    if (m_input != inputType.keyboard)
	    {
		    m_joypadAdvance.gameObject.SetActive(false);
	    }
	    if (m_avatarPreview.animation["cs_idle_to_ready"])
	    {
		    m_avatarPreview.animation.Rewind("cs_idle_to_ready");
		    m_avatarPreview.animation.CrossFade("cs_idle_to_ready", 0.1666f);
		    if (m_avatarPreview.animation["cs_ready"])
		    {
			    m_avatarPreview.animation.CrossFadeQueued("cs_ready", 0.1666f);
		    }
	    }
	    // Passes the input, 0.125, 0.4 and 0 to InputManager.AddVibration.
	    InputManager.AddVibration(m_input, 0.125f, 0.4f, 0f);
    }

    public virtual void Unready(bool _transition)
    {
	    m_ready = false;
	    // Reports -1 as the avatar to the manager in place of an index.
	    m_characterSelectManager.SetReady(transform, -1, _transition);
	    m_arrowLeft.gameObject.SetActive(true);
	    m_arrowRight.gameObject.SetActive(true);
	    m_menuAdvance.gameObject.SetActive(true);
	    ((TextMesh)m_menuBack.GetComponent(typeof(TextMesh))).text = !m_leader ? "leave" : "menu";
	    if (m_input != inputType.keyboard)
	    {
		    m_joypadAdvance.gameObject.SetActive(true);
	    }
	    // With a transition, the model plays ready-to-idle and queues idle, and the colours are
	    // left for Update to fade. Without one, idle plays at once and the tints snap to their
	    // unready values.
	    if (_transition)
	    {
		    if (m_avatarPreview.animation["cs_ready_to_idle"])
		    {
			    m_avatarPreview.animation.Rewind("cs_ready_to_idle");
			    m_avatarPreview.animation.CrossFade("cs_ready_to_idle", 0.2f);
			    if (m_avatarPreview.animation["cs_idle"])
			    {
				    m_avatarPreview.animation.CrossFadeQueued("cs_idle", 0.1666f);
			    }
		    }
	    }
	    else
	    {
		    if (m_avatarPreview.animation["cs_idle"])
		    {
			    m_avatarPreview.animation.Play("cs_idle");
		    }
		    m_background.material.SetColor("_Color", m_newColor * 0.5f);
		    m_nameLabel.color = m_newColor * 1.5f;
	    }
    
    }

    public virtual void Move(bool _snap, float _position, float _depth, float _rotation, float _scale, float _weaponScale)
    {
	    // Snap sets world x and z, yaw, the scale node's x and a uniform weapon scale directly;
	    // otherwise the same targets are tweened over 0.5 s.
	    if (_snap)
	    {
		    Vector3 xPosition = transform.position;
		    xPosition.x = _position;
		    transform.position = xPosition;
		    float depth = _depth;
		    Vector3 zPosition = transform.position;
		    zPosition.z = depth;
		    transform.position = zPosition;
		    float yaw = _rotation;
		    Quaternion snapRotation = transform.rotation;
		    Vector3 euler = snapRotation.eulerAngles;
		    euler.y = yaw;
		    snapRotation.eulerAngles = euler;
		    transform.rotation = snapRotation;
		    float scaleX = _scale;
		    Vector3 scale = m_scaleNode.localScale;
		    scale.x = scaleX;
		    m_scaleNode.localScale = scale;
            m_weaponScaleNode.localScale = new Vector3(_weaponScale, _weaponScale, _weaponScale);
	    }
	    else
	    {
		    iTween.MoveTo(gameObject, iTween.Hash("x", _position, "z", _depth, "time", 0.5f, "easetype", "easeOutCubic"));
		    iTween.RotateTo(gameObject, iTween.Hash("y", _rotation, "time", 0.5f, "easetype", "easeOutCubic"));
		    iTween.ScaleTo(m_scaleNode.gameObject, iTween.Hash("x", _scale, "time", 0.5f, "easetype", "easeOutCubic"));
		    iTween.ScaleTo(m_weaponScaleNode.gameObject, iTween.Hash("scale",new Vector3(_weaponScale,_weaponScale,_weaponScale), "time", 0.5f, "easetype", "easeOutCubic"));
	    }
    }

    public virtual void Update()
    {
        // Both conditions nest: no input is read while input is blocked.
        if (m_acceptInput)
        if (!m_ready)
        {
            // The axis must pass ±0.4 to count as a push.
            float horizontal = InputManager.RawAxis(m_input).x;
            int change = 0;
            if (horizontal > 0.4f)
            {
                // A fresh push in a direction changes the avatar at once and arms the delay.
                // Holding for 0.8 s gives a second change, then one every 0.125 s; adding the rate
                // carries leftover time over into the next repeat.
                if (m_lastChange != 1)
                {
                    change = 1;
                    m_repeatTimer = m_repeatDelay;
                }
                else
                {
                    m_repeatTimer -= Time.deltaTime;
                    if (m_repeatTimer <= 0)
                    {
                        change = 1;
                        m_repeatTimer += m_repeatRate;
                    }
                }
                m_lastChange = 1;
            }
            else if (horizontal < -0.4f)
            {
                if (m_lastChange != -1)
                {
                    change = -1;
                    m_repeatTimer = m_repeatDelay;
                }
                else
                {
                    m_repeatTimer -= Time.deltaTime;
                    if (m_repeatTimer <= 0)
                    {
                        change = -1;
                        m_repeatTimer += m_repeatRate;
                    }
                }
                m_lastChange = -1;
            }
            else
            {
                // Releasing the stick resets the direction, so the next push fires immediately.
                m_lastChange = 0;
            }
            if (change != 0)
            {
                Change(change);
            }
            // Advance wins if advance and back are both pressed in the same frame.
            if (InputManager.ButtonDown(m_input,buttonType.advance))
            {
                Ready();
            }
            else if (InputManager.ButtonDown(m_input,buttonType.back) || InputManager.ButtonDown(m_input, buttonType.escape))
            {
                // Back or escape removes this slot from the manager and clears its input type.
                m_characterSelectManager.RemoveHolder(transform);
                m_input = inputType.none;
            }
            if (m_background.material.GetColor("_Color") != m_newColor * 0.5f)
            {
		        // Each frame the colours move 3·deltaTime of the remaining way toward their
		        // targets.
		        m_background.material.SetColor("_Color", Color.Lerp(m_background.material.GetColor("_Color"), m_newColor * 0.5f, Time.deltaTime * 3));
                m_nameLabel.color = Color.Lerp(m_nameLabel.color, m_newColor * 1.5f, Time.deltaTime * 3);
            }
        }
        else
        {
            // While ready, only back is handled; escape is ignored.
            if (InputManager.ButtonDown(m_input,buttonType.back))
            {
                Unready(true);
            }
            if (m_background.material.GetColor("_Color") != m_newColor * 1.5f)
            {
                m_background.material.SetColor("_Color", Color.Lerp(m_background.material.GetColor("_Color"), m_newColor * 1.5f, Time.deltaTime * 3));
                m_nameLabel.color = Color.Lerp(m_nameLabel.color, m_newColor * 2, Time.deltaTime * 3);
            }
        }
    }

    /// <summary>
    /// Handles clicks on the menu items: 0 means back or leave and 1 means advance. While ready,
    /// only 0, which unreadies, has any effect.
    /// </summary>
    public virtual void ButtonPush(int _value)
    {
	    if (!m_ready)
	    {
		    switch (_value)
		    {
			    case 0:
				    m_characterSelectManager.RemoveHolder(transform);
				    m_input = inputType.none;
				    break;
			    case 1:
				    Ready();
				    break;
		    }
	    }
	    else
	    {
		    switch (_value)
		    {
			    case 0:
				    Unready(true);
				    break;
		    }
	    }
    }
} 
