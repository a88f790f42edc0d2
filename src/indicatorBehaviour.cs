using UnityEngine;


[System.Serializable]public class indicatorBehaviour : UnityEngine.MonoBehaviour
{
    private UnityEngine.Transform shadowParticles;
    public UnityEngine.Transform shadowBone;
    public System.Single shadowSize;
    private System.Single shadowAlpha;
    private UnityEngine.Color indicatorColor;
    public shadowTypes shadowType;
    public indicatorTypes indicatorType;
    public indicatorSizes indicatorSize;
    public System.Single fadeOutRate;
    private UnityEngine.Transform offscreenIndicatorParticles;
    [System.NonSerializedAttribute()] private static cameraIndicatorSet s_offscreenIndicatorScript;
    private System.Single offscreenIndicatorAlpha;
    private System.Int32 m_enemyValue;
    private FadeState m_fadeState;
    private UnityEngine.Transform cameraMover;
    public indicatorBehaviour()
    {
        shadowSize = 0.7f;
        shadowType = shadowTypes.basic;
        indicatorType = indicatorTypes.none;
        indicatorSize = indicatorSizes.regular;
        fadeOutRate = 1f;
        m_fadeState = FadeState.DEFAULT;
    }
    public virtual void setFadeState (System.Int32 newState)
    {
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
    public virtual System.Single getOffscreenAlpha ()
    {
        return offscreenIndicatorAlpha;
    }
    public virtual void setOffscreenAlpha (System.Single _value)
    {
        offscreenIndicatorAlpha = _value;
    }
    public virtual void setColor (UnityEngine.Color newColor)
    {
        indicatorColor = newColor;
    }
    public virtual void setPowerup (System.Int32 powerupIndex)
    {
        {
            System.Int32 powerupSwitch = powerupIndex;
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
        shadowParticles = (( UnityEngine.GameObject ) UnityEngine.GameObject.Find("shadowParticles")).transform;
        offscreenIndicatorAlpha = 0;
        if (!(( System.Boolean ) s_offscreenIndicatorScript))
            {
                s_offscreenIndicatorScript = (( cameraIndicatorSet ) (( UnityEngine.GameObject ) UnityEngine.GameObject.FindWithTag("HUDCamera")).GetComponent(typeof(cameraIndicatorSet)));
            }
        cameraMover = (( UnityEngine.GameObject ) UnityEngine.GameObject.Find("Main Camera Mover")).transform;
    }
    public virtual void OnDisable ()
    {
        offscreenIndicatorAlpha = 0;
        m_fadeState = FadeState.DEFAULT;
    }
    public virtual void LateUpdate ()
    {
        if (m_fadeState == FadeState.DEFAULT || m_fadeState == FadeState.SPAWNING)
            {
                if (!(shadowAlpha >= 1f))
                    {
                        shadowAlpha += UnityEngine.Time.deltaTime;
                        if (!(shadowAlpha < 1f))
                            {
                                shadowAlpha = 1f;
                                m_fadeState = FadeState.DEFAULT;
                            }
                    }
            }
        else
        {
            if (m_fadeState == FadeState.SPAWNOUT)
                {
                    if (!(shadowAlpha <= 0))
                        {
                            shadowAlpha -= UnityEngine.Time.deltaTime * fadeOutRate;
                            if (!(shadowAlpha >= 0))
                                {
                                    shadowAlpha = 0;
                                }
                        }
                }
        }
        System.Boolean spawnParticles = true;
        if (shadowType == shadowTypes.none || shadowAlpha == 0 || !((( UnityEngine.Component ) this).transform.position.y >= -0.05f))
            {
                spawnParticles = false;
            }
        if (spawnParticles)
            {
                (( UnityEngine.Component ) shadowParticles).particleEmitter.Emit(shadowBone.position, UnityEngine.Vector3.zero, shadowSize * shadowAlpha, 1f, UnityEngine.Color.white);
            }
        if (indicatorType != indicatorTypes.none)
            {
                UnityEngine.Vector3 pos = shadowBone.position;
                UnityEngine.Vector3 localPos = (( UnityEngine.Component ) cameraMover).transform.InverseTransformPoint(pos);
                if (!(localPos.z >= -3.5f))
                    {
                        localPos.z = -3.5f;
                        pos = (( UnityEngine.Component ) cameraMover).transform.TransformPoint(localPos);
                    }
                UnityEngine.Vector3 screenPoint = (( UnityEngine.Component ) UnityEngine.Camera.main).camera.WorldToViewportPoint(pos);
                if (m_fadeState == FadeState.DEFAULT)
                    {
                        if (screenPoint.x <= 0 || screenPoint.x >= 1f || screenPoint.y <= 0 || screenPoint.y >= 1f)
                            {
                                if (!(offscreenIndicatorAlpha >= 1f))
                                    {
                                        offscreenIndicatorAlpha = UnityEngine.Mathf.Clamp(offscreenIndicatorAlpha + UnityEngine.Time.deltaTime * 5, 0, 1f);
                                    }
                            }
                        else
                        {
                            if (!(offscreenIndicatorAlpha <= 0))
                                {
                                    offscreenIndicatorAlpha = UnityEngine.Mathf.Clamp(offscreenIndicatorAlpha - UnityEngine.Time.deltaTime * 5, 0, 1f);
                                }
                        }
                    }
                else
                {
                    if (m_fadeState == FadeState.DEAD || m_fadeState == FadeState.SPAWNOUT)
                        {
                            if (!(offscreenIndicatorAlpha <= 0))
                                {
                                    offscreenIndicatorAlpha = UnityEngine.Mathf.Clamp(offscreenIndicatorAlpha - UnityEngine.Time.deltaTime * fadeOutRate, 0, 1f);
                                }
                        }
                }
                if (offscreenIndicatorAlpha != 0)
                    {
                        screenPoint.x = UnityEngine.Mathf.Clamp(screenPoint.x, 0.07f, 0.93f);
                        screenPoint.y = UnityEngine.Mathf.Clamp(screenPoint.y, 0.07f, 0.93f);
                        screenPoint -= new UnityEngine.Vector3(0.5f,0.5f);
                        screenPoint *= 3f;
                        indicatorColor.a = offscreenIndicatorAlpha;
                        System.Single _size = 0;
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
                        System.Int32 elementRow = 0;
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
                    if ((System.Int32) indicatorType > 4)
                        {
                            s_offscreenIndicatorScript.SetEnemyOnScreen();
                        }
                }
            }
    }
    public virtual void SetValue (System.Int32 _value)
    {
        m_enemyValue = _value;
    }
    public virtual System.Int32 GetValue ()
    {
        return m_enemyValue;
    }
    public virtual void Main ()
    {
    }
}
