/*
 * Each frame fades a ground shadow in or out according to a fade state and emits it as a particle
 * at the shadow bone. For objects given an indicator type, it then projects that bone into the
 * main camera's viewport and fades an off-screen marker in while the bone is outside the view.
 * Marker position, size, icon row and colour are handed to one cameraIndicatorSet shared by all
 * instances. Awake needs objects named "shadowParticles" and "Main Camera Mover" and one tagged
 * "HUDCamera". Callers such as powerupBehaviour steer it through setFadeState, setColor and
 * setPowerup.
 */
using UnityEngine;


[System.Serializable]public class indicatorBehaviour : MonoBehaviour
{
    /// <summary>
    /// Emitter looked up by name in Awake; each LateUpdate emits a new one-second particle from it
    /// at the shadow bone.
    /// </summary>
    private Transform shadowParticles;
    public Transform shadowBone;
    public float shadowSize;
    /// <summary>
    /// Shadow opacity and size factor, 0 to 1, driven by the fade state in LateUpdate.
    /// </summary>
    private float shadowAlpha;
    /// <summary>
    /// Its alpha is overwritten every frame with offscreenIndicatorAlpha, so only the RGB set
    /// through setColor has an effect.
    /// </summary>
    private Color indicatorColor;
    public shadowTypes shadowType;
    public indicatorTypes indicatorType;
    public indicatorSizes indicatorSize;
    /// <summary>
    /// Units per second at which the shadow fades during SPAWNOUT and the marker fades during
    /// SPAWNOUT or DEAD.
    /// </summary>
    public float fadeOutRate;
    private Transform offscreenIndicatorParticles;
    /// <summary>
    /// Static, so it is looked up by the first instance to wake and reused by all others.
    /// </summary>
    [System.NonSerializedAttribute()] private static cameraIndicatorSet s_offscreenIndicatorScript;
    /// <summary>
    /// Marker opacity, 0 to 1; reset to 0 in Awake and OnDisable.
    /// </summary>
    private float offscreenIndicatorAlpha;
    /// <summary>
    /// Stored and returned only; nothing here reads it.
    /// </summary>
    private int m_enemyValue;
    private FadeState m_fadeState;
    /// <summary>
    /// Its local space limits how far behind it a tracked point may lie before projection.
    /// </summary>
    private Transform cameraMover;
    public indicatorBehaviour()
    {
        shadowSize = 0.7f;
        shadowType = shadowTypes.basic;
        indicatorType = indicatorTypes.none;
        indicatorSize = indicatorSizes.regular;
        fadeOutRate = 1f;
        m_fadeState = FadeState.DEFAULT;
    }
    public virtual void setFadeState (int newState)
    {
        // The int is cast straight to FadeState with no range check. DEFAULT snaps the shadow
        // fully visible and SPAWNING restarts it from 0 so LateUpdate fades it in; any other state
        // keeps the current alpha and LateUpdate fades from there.
        m_fadeState = (FadeState)  newState;
        if (m_fadeState == FadeState.DEFAULT)
            {
                shadowAlpha = 1f;
            }
        else
        {
            if (m_fadeState == FadeState.SPAWNING)
                {
                    shadowAlpha = 0;
                }
        }
    }
    public virtual float getOffscreenAlpha ()
    {
        return offscreenIndicatorAlpha;
    }
    public virtual void setOffscreenAlpha (float _value)
    {
        offscreenIndicatorAlpha = _value;
    }
    public virtual void setColor (Color newColor)
    {
        indicatorColor = newColor;
    }
    public virtual void setPowerup (int powerupIndex)
    {
        {
            // 0, 1 and 2 select the three powerup icons, matching the indices
            // powerupBehaviour.Switch cycles through; any other value leaves indicatorType
            // unchanged.
            int powerupSwitch = powerupIndex;
            if (powerupSwitch == 0)
                {
                    indicatorType = indicatorTypes.powerupOption;
                }
            else
            {
                if (powerupSwitch == 1)
                    {
                        indicatorType = indicatorTypes.powerupSpeed;
                    }
                else
                {
                    if (powerupSwitch == 2)
                        {
                            indicatorType = indicatorTypes.powerupLock;
                        }
                }
            }
        }
    }
    public virtual void setFloatingShadow ()
    {
        shadowType = shadowTypes.floating;
    }
    public virtual void Awake ()
    {
        shadowParticles = GameObject.Find("shadowParticles").transform;
        offscreenIndicatorAlpha = 0;
        // Uses Unity's object truth test, so the lookup runs only while the cached script is
        // missing or destroyed.
        if (!s_offscreenIndicatorScript)
            {
                s_offscreenIndicatorScript = ((cameraIndicatorSet)GameObject.FindWithTag("HUDCamera").GetComponent(typeof(cameraIndicatorSet)));
            }
        cameraMover = GameObject.Find("Main Camera Mover").transform;
    }
    public virtual void OnDisable ()
    {
        // Clears the marker and fade state so a re-enabled object starts with its marker hidden;
        // shadowAlpha is not reset here.
        offscreenIndicatorAlpha = 0;
        m_fadeState = FadeState.DEFAULT;
    }
    public virtual void LateUpdate ()
    {
        // Fades in at 1 per second, so a SPAWNING shadow reaches full alpha after about one second
        // and then switches itself to DEFAULT.
        if (m_fadeState == FadeState.DEFAULT || m_fadeState == FadeState.SPAWNING)
            {
                if (!(shadowAlpha >= 1f))
                    {
                        shadowAlpha += Time.deltaTime;
                        if (!(shadowAlpha < 1f))
                            {
                                shadowAlpha = 1f;
                                m_fadeState = FadeState.DEFAULT;
                            }
                    }
            }
        else
        {
            // At the default fadeOutRate of 1 a full shadow takes one second to reach 0; DEAD
            // leaves the shadow alpha where it is.
            if (m_fadeState == FadeState.SPAWNOUT)
                {
                    if (!(shadowAlpha <= 0))
                        {
                            shadowAlpha -= Time.deltaTime * fadeOutRate;
                            if (!(shadowAlpha >= 0))
                                {
                                    shadowAlpha = 0;
                                }
                        }
                }
        }
        bool spawnParticles = true;
        // No shadow for the none type, for a fully faded shadow, or for an object more than 0.05
        // below ground level.
        if (shadowType == shadowTypes.none || shadowAlpha == 0 || !(transform.position.y >= -0.05f))
            {
                spawnParticles = false;
            }
        if (spawnParticles)
            {
                // Zero velocity and one-second energy; size scales with alpha, e.g. 0.7 × 0.5 =
                // 0.35 halfway through a fade.
                shadowParticles.particleEmitter.Emit(shadowBone.position, Vector3.zero, shadowSize * shadowAlpha, 1f, Color.white);
            }
        if (indicatorType != indicatorTypes.none)
            {
                Vector3 pos = shadowBone.position;
                // A point more than 3.5 units behind the camera mover along its local z is pulled
                // forward onto that plane, and the viewport position is taken from the moved
                // point.
                Vector3 localPos = cameraMover.transform.InverseTransformPoint(pos);
                if (!(localPos.z >= -3.5f))
                    {
                        localPos.z = -3.5f;
                        pos = cameraMover.transform.TransformPoint(localPos);
                    }
                // Viewport coordinates run 0 to 1 across the view; in DEFAULT a point on or beyond
                // any edge counts as off-screen.
                Vector3 screenPoint = Camera.main.camera.WorldToViewportPoint(pos);
                if (m_fadeState == FadeState.DEFAULT)
                    {
                        // Fades in or out at 5 per second, so a full transition takes 0.2 seconds.
                        if (screenPoint.x <= 0 || screenPoint.x >= 1f || screenPoint.y <= 0 || screenPoint.y >= 1f)
                            {
                                if (!(offscreenIndicatorAlpha >= 1f))
                                    {
                                        offscreenIndicatorAlpha = Mathf.Clamp(offscreenIndicatorAlpha + Time.deltaTime * 5, 0, 1f);
                                    }
                            }
                        else
                        {
                            if (!(offscreenIndicatorAlpha <= 0))
                                {
                                    offscreenIndicatorAlpha = Mathf.Clamp(offscreenIndicatorAlpha - Time.deltaTime * 5, 0, 1f);
                                }
                        }
                    }
                else
                {
                    // Dying or despawning objects only fade the marker out, at fadeOutRate;
                    // SPAWNING leaves it unchanged.
                    if (m_fadeState == FadeState.DEAD || m_fadeState == FadeState.SPAWNOUT)
                        {
                            if (!(offscreenIndicatorAlpha <= 0))
                                {
                                    offscreenIndicatorAlpha = Mathf.Clamp(offscreenIndicatorAlpha - Time.deltaTime * fadeOutRate, 0, 1f);
                                }
                        }
                }
                if (offscreenIndicatorAlpha != 0)
                    {
                        // Keeps the marker 0.07 inside every edge, then centres on 0 and scales by
                        // 3, giving -1.29 to 1.29; e.g. x = 1.2 clamps to 0.93, shifts to 0.43 and
                        // becomes 1.29.
                        screenPoint.x = Mathf.Clamp(screenPoint.x, 0.07f, 0.93f);
                        screenPoint.y = Mathf.Clamp(screenPoint.y, 0.07f, 0.93f);
                        screenPoint -= new Vector3(0.5f,0.5f);
                        screenPoint *= 3f;
                        indicatorColor.a = offscreenIndicatorAlpha;
                        // A size outside the three listed values leaves 0.
                        float _size = 0;
                        {
                            indicatorSizes sizeSwitch = indicatorSize;
                            if (sizeSwitch == indicatorSizes.small)
                                {
                                    _size = 0.125f;
                                }
                            else
                            {
                                if (sizeSwitch == indicatorSizes.regular)
                                    {
                                        _size = 0.2f;
                                    }
                                else
                                {
                                    if (sizeSwitch == indicatorSizes.large)
                                        {
                                            _size = 0.3f;
                                        }
                                }
                            }
                        }
                        // Row in the indicator sheet for each type, 1 for time through 11 for dog;
                        // unlisted types use row 0.
                        int elementRow = 0;
                        {
                            indicatorTypes typeSwitch = indicatorType;
                            if (typeSwitch == indicatorTypes.time)
                                {
                                    elementRow = 1;
                                }
                            else
                            {
                                if (typeSwitch == indicatorTypes.powerupOption)
                                    {
                                        elementRow = 2;
                                    }
                                else
                                {
                                    if (typeSwitch == indicatorTypes.powerupSpeed)
                                        {
                                            elementRow = 3;
                                        }
                                    else
                                    {
                                        if (typeSwitch == indicatorTypes.powerupLock)
                                            {
                                                elementRow = 4;
                                            }
                                        else
                                        {
                                            if (typeSwitch == indicatorTypes.keg)
                                                {
                                                    elementRow = 5;
                                                }
                                            else
                                            {
                                                if (typeSwitch == indicatorTypes.bomber)
                                                    {
                                                        elementRow = 6;
                                                    }
                                                else
                                                {
                                                    if (typeSwitch == indicatorTypes.bomb)
                                                        {
                                                            elementRow = 7;
                                                        }
                                                    else
                                                    {
                                                        if (typeSwitch == indicatorTypes.turret)
                                                            {
                                                                elementRow = 8;
                                                            }
                                                        else
                                                        {
                                                            if (typeSwitch == indicatorTypes.drone)
                                                                {
                                                                    elementRow = 9;
                                                                }
                                                            else
                                                            {
                                                                if (typeSwitch == indicatorTypes.wasp)
                                                                    {
                                                                        elementRow = 10;
                                                                    }
                                                                else
                                                                {
                                                                    if (typeSwitch == indicatorTypes.dog)
                                                                        {
                                                                            elementRow = 11;
                                                                        }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        s_offscreenIndicatorScript.SetIndicator(screenPoint, _size, elementRow, indicatorColor);
                    }
                else
                {
                    // Depends on enum order: only types declared after powerupLock report an
                    // on-screen enemy while their marker is invisible.
                    if (indicatorType > indicatorTypes.powerupLock)
                        {
                            s_offscreenIndicatorScript.SetEnemyOnScreen();
                        }
                }
            }
    }
    public virtual void SetValue (int _value)
    {
        m_enemyValue = _value;
    }
    public virtual int GetValue ()
    {
        return m_enemyValue;
    }
    public virtual void Main ()
    {
    }
}
