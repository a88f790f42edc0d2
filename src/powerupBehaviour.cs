using UnityEngine;

using System.Collections;

[System.Serializable]public class powerupBehaviour : UnityEngine.MonoBehaviour
{
    private System.Int32 currentState;
    private System.Boolean m_switch;
    public System.Single switchTime;
    private System.Single currentSwitchTime;
    private System.Single fadeTime;
    private System.Int32 currentPowerup;
    private UnityEngine.Transform cameraMover;
    private UnityEngine.GameObject[] playerTargets;
    private UnityEngine.Transform playerCollect;
    public indicatorBehaviour indicatorScript;
    public UnityEngine.Transform powerupParticle;
    public UnityEngine.Transform powerupIcon;
    public UnityEngine.Transform powerupShell;
    public UnityEngine.Transform powerupMeter;
    public UnityEngine.Transform[] powerupGlow;
    public UnityEngine.Color[] powerupColours;
    public UnityEngine.Color[] powerupIndicatorColours;
    public UnityEngine.Color[] powerupGlowColours;
    public UnityEngine.Transform powerupOptions;
    public UnityEngine.Transform powerupShutdown;
    public powerupBehaviour()
    {
        m_switch = true;
        switchTime = 5f;
        fadeTime = 1f;
    }
    public virtual void Start ()
    {
        playerTargets = UnityEngine.GameObject.FindGameObjectsWithTag("player");
        cameraMover = (( UnityEngine.GameObject ) UnityEngine.GameObject.Find("Main Camera Mover")).transform;
    }
    public virtual System.Collections.IEnumerator setPowerup (System.Int32 value)
    {
        currentPowerup = UnityEngine.Mathf.Clamp(value, 0, 2) - 1; // Switch() steps on to it
        Switch();
        UnityEngine.Vector3 particleVector = new UnityEngine.Vector3();
        UnityEngine.Color particleColor = powerupIndicatorColours[currentPowerup];
        particleColor.a = 0;
        for (System.Int32 sptI = 0; sptI < 60; sptI++)
            {
                particleVector = UnityEngine.Random.onUnitSphere;
                (( UnityEngine.Component ) powerupParticle).particleEmitter.Emit(particleVector, -particleVector * 2f, 0.1f, 1.8f, particleColor);
            }
        (( UnityEngine.Component ) powerupIcon).renderer.enabled = false;
        (( UnityEngine.Component ) powerupShell).renderer.enabled = false;
        yield return new UnityEngine.WaitForSeconds(1.50f);
        if ((( System.Boolean ) powerupIcon))
            {
                (( UnityEngine.Component ) powerupIcon).renderer.enabled = true;
                (( UnityEngine.Component ) powerupShell).renderer.enabled = true;
            }
        currentState = 1;
        yield break;
    }
    public virtual void setSwitch (System.Boolean _switch)
    {
        m_switch = _switch;
        currentSwitchTime = switchTime * 0.5f;
    }
    public virtual void Update ()
    {
        System.Int32 i = 0;
        System.Int32 closestPlayer = -1;
        System.Single minDistance = Mathf.Infinity;
        System.Single distance = 0;
        UnityEngine.Particle[] particles = (( UnityEngine.Component ) powerupParticle).particleEmitter.particles;
        if (m_switch || currentState == 2)
            {
                currentSwitchTime -= UnityEngine.Time.deltaTime;
            }
        {
            System.Int32 stateSwitch = currentState;
            if (stateSwitch == 0)
                {
                    for (i = 0; i < particles.Length; i++)
                    {
                        if (!(particles[i].energy <= 0.8f))
                            {
                                particles[i].velocity = particles[i].position * -2f;
                                System.Single currentProducedColor = particles[i].color.a + UnityEngine.Time.deltaTime * 0.8f;
                                UnityEngine.Color currentColor = particles[i].color;
                                System.Single a = currentProducedColor;
                                currentColor.a = a;
                                particles[i].color = currentColor;
                            }
                    }
                    (( UnityEngine.Component ) powerupParticle).particleEmitter.particles = particles;
                    (( UnityEngine.Component ) this).animation["powerupTurn"].speed = UnityEngine.Mathf.Lerp(1f, 20f, currentSwitchTime - ( switchTime - 1.50f ));
                    for (i = 0; i < powerupGlow.Length; i++)
                    {
                        (((UnityEngine.Component ) powerupGlow[i]).renderer.material).SetColor("_TintColor", UnityEngine.Color.Lerp(powerupGlowColours[currentPowerup], UnityEngine.Color.black, currentSwitchTime - ( switchTime - 1.50f )));
                    }
                }
            else
            {
                if (stateSwitch == 1)
                    {
                        if (particles.Length != 0)
                            {
                                for (i = 0; i < particles.Length; i++)
                                {
                                    System.Single currentProducedColor1 = particles[i].color.a - UnityEngine.Time.deltaTime * 3f;
                                    UnityEngine.Color currentColor1 = particles[i].color;
                                    currentColor1.a = currentProducedColor1;
                                    particles[i].color = currentColor1;
                                }
                            }
                        (( UnityEngine.Component ) powerupParticle).particleEmitter.particles = particles;
                        for (i = 0; i < playerTargets.Length; i++)
                        {
                            if (( ( cactus_behaviour ) ((( UnityEngine.GameObject ) playerTargets[i]).GetComponent(typeof(cactus_behaviour)))).getCharacterTargetable())
                                {
                                    distance = (playerTargets[i].transform.position - (( UnityEngine.Component ) this).transform.position).sqrMagnitude;
                                    if (!(distance >= minDistance))
                                        {
                                            closestPlayer = i;
                                            minDistance = distance;
                                        }
                                }
                        }
                        if (closestPlayer != -1 && currentState == 1)
                            {
                                System.Single distanceToPlayer = UnityEngine.Vector3.Distance(playerTargets[closestPlayer].transform.position, (( UnityEngine.Component ) this).transform.position);
                                if (!(distanceToPlayer >= 0.60f))
                                    {
                                        Collect(playerTargets[closestPlayer].transform);
                                    }
                            }
                        if (!(currentSwitchTime >= 0))
                            {
                                Switch();
                            }
                        if (!(currentSwitchTime >= 1.50f))
                            {
                                (((UnityEngine.Component ) powerupIcon).renderer.material).SetColor("_Emission", UnityEngine.Color.Lerp(new UnityEngine.Color(1f,1f,1f,0), powerupIndicatorColours[currentPowerup], currentSwitchTime / 1.50f));
                                (( UnityEngine.Component ) this).animation["powerupTurn"].speed = UnityEngine.Mathf.Lerp(10f, 1f, currentSwitchTime * 0.5f);
                                for (i = 0; i < powerupGlow.Length; i++)
                                {
                                    (((UnityEngine.Component ) powerupGlow[i]).renderer.material).SetColor("_TintColor", UnityEngine.Color.Lerp(new UnityEngine.Color(0.05f,0.05f,0.05f,1f), powerupGlowColours[currentPowerup], currentSwitchTime / 1.50f));
                                }
                            }
                        else
                        {
                            if (!(currentSwitchTime <= ( switchTime - 1f )))
                                {
                                    (((UnityEngine.Component ) powerupIcon).renderer.material).SetColor("_Emission", UnityEngine.Color.Lerp(powerupIndicatorColours[currentPowerup], new UnityEngine.Color(1f,1f,1f,0), currentSwitchTime - ( switchTime - 1f )));
                                    (( UnityEngine.Component ) this).animation["powerupTurn"].speed = UnityEngine.Mathf.Lerp(1f, 10f, currentSwitchTime - ( switchTime - 1f ));
                                    for (i = 0; i < powerupGlow.Length; i++)
                                    {
                                        (((UnityEngine.Component ) powerupGlow[i]).renderer.material).SetColor("_TintColor", UnityEngine.Color.Lerp(powerupGlowColours[currentPowerup], new UnityEngine.Color(0.05f,0.05f,0.05f,1f), currentSwitchTime - ( switchTime - 1f )));
                                    }
                                }
                            else
                            {
                                (((UnityEngine.Component ) powerupIcon).renderer.material).SetColor("_Emission", powerupIndicatorColours[currentPowerup]);
                                (( UnityEngine.Component ) this).animation["powerupTurn"].speed = 1f;
                                for (i = 0; i < powerupGlow.Length; i++)
                                {
                                    (((UnityEngine.Component ) powerupGlow[i]).renderer.material).SetColor("_TintColor", powerupGlowColours[currentPowerup]);
                                }
                            }
                        }
                    }
                else
                {
                    if (stateSwitch == 2)
                        {
                            for (i = 0; i < particles.Length; i++)
                            {
                                particles[i].velocity = particles[i].velocity * 0.9f;
                                System.Single currentProducedColor0 = particles[i].energy;
                                UnityEngine.Color currentColor0 = particles[i].color;
                                System.Single a0 = currentProducedColor0;
                                currentColor0.a = a0;
                                particles[i].color = currentColor0;
                            }
                            (( UnityEngine.Component ) powerupParticle).particleEmitter.particles = particles;
                            (( UnityEngine.Component ) this).animation["powerupTurn"].speed = UnityEngine.Mathf.Lerp(0, 1f, currentSwitchTime - ( switchTime - 1f ));
                            for (i = 0; i < powerupGlow.Length; i++)
                            {
                                (((UnityEngine.Component ) powerupGlow[i]).renderer.material).SetColor("_TintColor", UnityEngine.Color.Lerp(UnityEngine.Color.black, powerupGlowColours[currentPowerup], currentSwitchTime - ( switchTime - 1f )));
                            }
                        }
                }
            }
        }
        if (currentState < 2)
            {
                (((UnityEngine.Component ) powerupMeter).renderer.materials[0]).SetTextureOffset("_MaskTex", new UnityEngine.Vector2(( ( switchTime - currentSwitchTime )) * 0.2f, 0));
            }
        System.Single y = 0;
        UnityEngine.Vector3 currentLocalPos0 = powerupMeter.position;
        currentLocalPos0.y = y;
        powerupMeter.position = currentLocalPos0;
        for (i = 0; i < powerupGlow.Length; i++)
        {
            System.Single y0 = 0.01f;
            UnityEngine.Vector3 currentLocalPos00 = powerupGlow[i].position;
            currentLocalPos00.y = y0;
            powerupGlow[i].position = currentLocalPos00;
        }
        System.Single currentLocalRotation = cameraMover.eulerAngles.y + 180f;
        UnityEngine.Vector3 currentLocalRotation0 = powerupMeter.eulerAngles;
        System.Single y1 = currentLocalRotation;
        currentLocalRotation0.y = y1;
        powerupMeter.eulerAngles = currentLocalRotation0;
    }
    public virtual void Switch ()
    {
        currentSwitchTime = switchTime;
        currentPowerup++;
        if (currentPowerup > 2)
            {
                currentPowerup = 0;
            }
        (((UnityEngine.Component ) powerupIcon).renderer.material).SetTextureOffset("_MainTex", new UnityEngine.Vector2(0, 0.75f - ( ( ((System.Single) currentPowerup)) * 0.25f ) ));
        indicatorScript.setColor(powerupIndicatorColours[currentPowerup]);
        indicatorScript.setPowerup(currentPowerup);
    }
    public virtual void Collect (UnityEngine.Transform playerTarget)
    {
        playerCollect = playerTarget;
        {
            System.Int32 powerupSwitch = currentPowerup;
            if (powerupSwitch == 0)
                {
                    ( ( cactus_behaviour ) ((( UnityEngine.Component ) playerTarget).GetComponent(typeof(cactus_behaviour)))).activatePowerupOptions(this.powerupOptions);
                }
            else
            {
                if (powerupSwitch == 1)
                    {
                        ( ( cactus_behaviour ) ((( UnityEngine.Component ) playerTarget).GetComponent(typeof(cactus_behaviour)))).activatePowerupSpeed();
                    }
                else
                {
                    if (powerupSwitch == 2)
                        {
                            UnityEngine.Vector3 pos = (( UnityEngine.Component ) this).transform.position;
                            pos.y = 0;
                            UnityEngine.Object.Instantiate(this.powerupShutdown, pos, UnityEngine.Quaternion.identity);
                            ( ( cactus_behaviour ) ((( UnityEngine.Component ) playerTarget).GetComponent(typeof(cactus_behaviour)))).activateHealthRecharge(4f);
                            ( ( cactus_behaviour ) ((( UnityEngine.Component ) playerTarget).GetComponent(typeof(cactus_behaviour)))).CallVoiceBark(voiceCallType.shutdown);
                        }
                }
            }
        }
        StartCoroutine_Auto(Remove());
    }
    public virtual System.Collections.IEnumerator Remove ()
    {
        currentState = 2;
        currentSwitchTime = switchTime;
        (( UnityEngine.Component ) powerupIcon).renderer.enabled = false;
        (( UnityEngine.Component ) powerupShell).renderer.enabled = false;
        (( UnityEngine.Component ) powerupMeter).animation.Play("powerupMeterFadeOut");
        indicatorScript.setFadeState(3);
        ( ( itemSpawnBehaviour ) ((( UnityEngine.GameObject ) UnityEngine.GameObject.Find("itemManager")).GetComponent(typeof(itemSpawnBehaviour)))).spawnPowerupParticles((( UnityEngine.Component ) this).transform.position, powerupIndicatorColours[currentPowerup] * new UnityEngine.Color(1f, 1f, 1f, 0.25f));
        yield return new UnityEngine.WaitForSeconds(1f);
        UnityEngine.Object.Destroy((( UnityEngine.Component ) this).gameObject);
        yield break;
    }
    public virtual System.Boolean getActive ()
    {
        return currentState > 1;
    }
    public virtual System.Boolean getCollected ()
    {
        return currentState == 2;
    }
    public virtual void Main ()
    {
    }
}
