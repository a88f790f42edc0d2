/*
 * Runs a pickup that cycles through three powerups on a timer until a player reaches it.
 * setPowerup starts it: the chosen index is shown, 60 particles converge, and after 1.5 seconds
 * currentState moves from 0 (appearing) to 1 (collectable). In state 1 Update counts
 * currentSwitchTime down, calls Switch to step to the next powerup when it passes 0, and animates
 * spin, emission and glow near both ends of each cycle. When the nearest targetable player comes
 * within 0.6 units, Collect applies the powerup and Remove fades everything in state 2 and
 * destroys the object a second later.
 */
using UnityEngine;

using System.Collections;

[System.Serializable]public class powerupBehaviour : MonoBehaviour
{
    /// <summary>
    /// 0 while appearing, 1 while collectable, 2 once collected; set only by setPowerup and Remove.
    /// </summary>
    private int currentState;
    /// <summary>
    /// When false the countdown pauses in states 0 and 1; state 2 always counts down.
    /// </summary>
    private bool m_switch;
    public float switchTime;
    private float currentSwitchTime;
    private float fadeTime;
    /// <summary>
    /// Index 0 to 2 into the three colour arrays, which therefore need at least three entries each.
    /// </summary>
    private int currentPowerup;
    private Transform cameraMover;
    private GameObject[] playerTargets;
    private Transform playerCollect;
    public indicatorBehaviour indicatorScript;
    public Transform powerupParticle;
    public Transform powerupIcon;
    public Transform powerupShell;
    public Transform powerupMeter;
    public Transform[] powerupGlow;
    public Color[] powerupColours;
    public Color[] powerupIndicatorColours;
    public Color[] powerupGlowColours;
    public Transform powerupOptions;
    public Transform powerupShutdown;
    public powerupBehaviour()
    {
        m_switch = true;
        switchTime = 5f;
        fadeTime = 1f;
    }
    public virtual void Start ()
    {
        playerTargets = GameObject.FindGameObjectsWithTag("player");
        cameraMover = GameObject.Find("Main Camera Mover").transform;
    }
    public virtual IEnumerator setPowerup (int value)
    {
        // E.g. value 2 becomes 1 and Switch makes it 2; Switch also restarts the timer at
        // switchTime.
        currentPowerup = Mathf.Clamp(value, 0, 2) - 1; // Switch() steps on to it
        Switch();
        Vector3 particleVector = new Vector3();
        Color particleColor = powerupIndicatorColours[currentPowerup];
        particleColor.a = 0;
        // Particles start on a unit sphere moving inward at speed 2 with 1.8 s energy and zero
        // alpha; state 0 of Update brightens them.
        for (int sptI = 0; sptI < 60; sptI++)
            {
                particleVector = Random.onUnitSphere;
                powerupParticle.particleEmitter.Emit(particleVector, -particleVector * 2f, 0.1f, 1.8f, particleColor);
            }
        powerupIcon.renderer.enabled = false;
        powerupShell.renderer.enabled = false;
        // Icon and shell stay hidden for 1.5 s and are re-shown only if the icon still exists; the
        // state still moves to 1.
        yield return new WaitForSeconds(1.50f);
        if (powerupIcon)
            {
                powerupIcon.renderer.enabled = true;
                powerupShell.renderer.enabled = true;
            }
        currentState = 1;
        yield break;
    }
    public virtual void setSwitch (bool _switch)
    {
        m_switch = _switch;
        // Also restarts the cycle at half length, 2.5 s with the default switchTime.
        currentSwitchTime = switchTime * 0.5f;
    }
    public virtual void Update ()
    {
        int i = 0;
        int closestPlayer = -1;
        float minDistance = Mathf.Infinity;
        float distance = 0;
        Particle[] particles = powerupParticle.particleEmitter.particles;
        if (m_switch || currentState == 2)
            {
                currentSwitchTime -= Time.deltaTime;
            }
        {
            int stateSwitch = currentState;
            if (stateSwitch == 0)
                {
                    for (i = 0; i < particles.Length; i++)
                    {
                        // Only particles with more than 0.8 s of energy left, the first second of
                        // their 1.8 s life, are pulled toward the origin and brightened at 0.8 per
                        // second.
                        if (!(particles[i].energy <= 0.8f))
                            {
                                particles[i].velocity = particles[i].position * -2f;
                                Color currentColor = particles[i].color;
                                currentColor.a = particles[i].color.a + Time.deltaTime * 0.8f;
                                particles[i].color = currentColor;
                            }
                    }
                    powerupParticle.particleEmitter.particles = particles;
                    // The blend is currentSwitchTime minus (switchTime - 1.5), clamped by Lerp to
                    // 0..1: with switchTime 5 it starts at 1.5, so spin stays 20 and glow black
                    // for half a second, then both ease to spin 1 and full glow over the next
                    // second.
                    animation["powerupTurn"].speed = Mathf.Lerp(1f, 20f, currentSwitchTime - ( switchTime - 1.50f ));
                    for (i = 0; i < powerupGlow.Length; i++)
                    {
                        powerupGlow[i].renderer.material.SetColor("_TintColor", Color.Lerp(powerupGlowColours[currentPowerup], Color.black, currentSwitchTime - ( switchTime - 1.50f )));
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
                                    Color currentColor = particles[i].color;
                                    currentColor.a = particles[i].color.a - Time.deltaTime * 3f;
                                    particles[i].color = currentColor;
                                }
                            }
                        powerupParticle.particleEmitter.particles = particles;
                        for (i = 0; i < playerTargets.Length; i++)
                        {
                            if (((cactus_behaviour)playerTargets[i].GetComponent(typeof(cactus_behaviour))).getCharacterTargetable())
                                {
                                    // Squared distances suffice to pick the nearest targetable
                                    // player; the real distance is computed only for the 0.6 unit
                                    // pickup test.
                                    distance = (playerTargets[i].transform.position - transform.position).sqrMagnitude;
                                    if (!(distance >= minDistance))
                                        {
                                            closestPlayer = i;
                                            minDistance = distance;
                                        }
                                }
                        }
                        // Collect starts Remove, which sets state 2 and restarts the timer before
                        // its first yield, so the Switch check below does not fire after a pickup.
                        if (closestPlayer != -1 && currentState == 1)
                            {
                                float distanceToPlayer = Vector3.Distance(playerTargets[closestPlayer].transform.position, transform.position);
                                if (!(distanceToPlayer >= 0.60f))
                                    {
                                        Collect(playerTargets[closestPlayer].transform);
                                    }
                            }
                        if (!(currentSwitchTime >= 0))
                            {
                                Switch();
                            }
                        // Last 1.5 s of a cycle: emission fades toward transparent white, glow
                        // toward dark grey and spin rises toward 10; e.g. at 0.75 s left spin is
                        // Lerp(10, 1, 0.375) ≈ 6.6.
                        if (!(currentSwitchTime >= 1.50f))
                            {
                                powerupIcon.renderer.material.SetColor("_Emission", Color.Lerp(new Color(1f,1f,1f,0), powerupIndicatorColours[currentPowerup], currentSwitchTime / 1.50f));
                                animation["powerupTurn"].speed = Mathf.Lerp(10f, 1f, currentSwitchTime * 0.5f);
                                for (i = 0; i < powerupGlow.Length; i++)
                                {
                                    powerupGlow[i].renderer.material.SetColor("_TintColor", Color.Lerp(new Color(0.05f,0.05f,0.05f,1f), powerupGlowColours[currentPowerup], currentSwitchTime / 1.50f));
                                }
                            }
                        else
                        {
                            // First second after a switch: the blend runs from 1 down to 0, so
                            // spin drops from 10 to 1 while emission and glow return to the new
                            // powerup's colours.
                            if (!(currentSwitchTime <= ( switchTime - 1f )))
                                {
                                    powerupIcon.renderer.material.SetColor("_Emission", Color.Lerp(powerupIndicatorColours[currentPowerup], new Color(1f,1f,1f,0), currentSwitchTime - ( switchTime - 1f )));
                                    animation["powerupTurn"].speed = Mathf.Lerp(1f, 10f, currentSwitchTime - ( switchTime - 1f ));
                                    for (i = 0; i < powerupGlow.Length; i++)
                                    {
                                        powerupGlow[i].renderer.material.SetColor("_TintColor", Color.Lerp(powerupGlowColours[currentPowerup], new Color(0.05f,0.05f,0.05f,1f), currentSwitchTime - ( switchTime - 1f )));
                                    }
                                }
                            else
                            {
                                powerupIcon.renderer.material.SetColor("_Emission", powerupIndicatorColours[currentPowerup]);
                                animation["powerupTurn"].speed = 1f;
                                for (i = 0; i < powerupGlow.Length; i++)
                                {
                                    powerupGlow[i].renderer.material.SetColor("_TintColor", powerupGlowColours[currentPowerup]);
                                }
                            }
                        }
                    }
                else
                {
                    // Remove reset the timer, so over the first second spin slows from 1 to 0 and
                    // glow fades to black; particles lose 10% of their velocity each frame and
                    // their alpha follows their energy.
                    if (stateSwitch == 2)
                        {
                            for (i = 0; i < particles.Length; i++)
                            {
                                particles[i].velocity = particles[i].velocity * 0.9f;
                                Color currentColor = particles[i].color;
                                currentColor.a = particles[i].energy;
                                particles[i].color = currentColor;
                            }
                            powerupParticle.particleEmitter.particles = particles;
                            animation["powerupTurn"].speed = Mathf.Lerp(0, 1f, currentSwitchTime - ( switchTime - 1f ));
                            for (i = 0; i < powerupGlow.Length; i++)
                            {
                                powerupGlow[i].renderer.material.SetColor("_TintColor", Color.Lerp(Color.black, powerupGlowColours[currentPowerup], currentSwitchTime - ( switchTime - 1f )));
                            }
                        }
                }
            }
        }
        // The meter mask scrolls by 0.2 per elapsed second, e.g. 3 s into a 5 s cycle gives 0.6;
        // it freezes once collected.
        if (currentState < 2)
            {
                powerupMeter.renderer.materials[0].SetTextureOffset("_MaskTex", new Vector2(( ( switchTime - currentSwitchTime )) * 0.2f, 0));
            }
        // Meter and glows are pinned to ground level whatever the pickup's height, and the meter's
        // yaw follows the camera mover's, turned 180 degrees.
        Vector3 meterPosition = powerupMeter.position;
        meterPosition.y = 0;
        powerupMeter.position = meterPosition;
        for (i = 0; i < powerupGlow.Length; i++)
        {
            Vector3 glowPosition = powerupGlow[i].position;
            glowPosition.y = 0.01f;
            powerupGlow[i].position = glowPosition;
        }
        Vector3 meterRotation = powerupMeter.eulerAngles;
        meterRotation.y = cameraMover.eulerAngles.y + 180f;
        powerupMeter.eulerAngles = meterRotation;
    }
    public virtual void Switch ()
    {
        currentSwitchTime = switchTime;
        currentPowerup++;
        if (currentPowerup > 2)
            {
                currentPowerup = 0;
            }
        // Selects the icon strip: index 0 → 0.75, 1 → 0.5, 2 → 0.25.
        powerupIcon.renderer.material.SetTextureOffset("_MainTex", new Vector2(0, 0.75f - ( currentPowerup * 0.25f ) ));
        indicatorScript.setColor(powerupIndicatorColours[currentPowerup]);
        indicatorScript.setPowerup(currentPowerup);
    }
    public virtual void Collect (Transform playerTarget)
    {
        playerCollect = playerTarget;
        {
            int powerupSwitch = currentPowerup;
            if (powerupSwitch == 0)
                {
                    ((cactus_behaviour)playerTarget.GetComponent(typeof(cactus_behaviour))).activatePowerupOptions(this.powerupOptions);
                }
            else
            {
                if (powerupSwitch == 1)
                    {
                        ((cactus_behaviour)playerTarget.GetComponent(typeof(cactus_behaviour))).activatePowerupSpeed();
                    }
                else
                {
                    if (powerupSwitch == 2)
                        {
                            Vector3 pos = transform.position;
                            pos.y = 0;
                            UnityEngine.Object.Instantiate(this.powerupShutdown, pos, Quaternion.identity);
                            ((cactus_behaviour)playerTarget.GetComponent(typeof(cactus_behaviour))).activateHealthRecharge(4f);
                            ((cactus_behaviour)playerTarget.GetComponent(typeof(cactus_behaviour))).CallVoiceBark(voiceCallType.shutdown);
                        }
                }
            }
        }
        StartCoroutine_Auto(Remove());
    }
    public virtual IEnumerator Remove ()
    {
        currentState = 2;
        currentSwitchTime = switchTime;
        powerupIcon.renderer.enabled = false;
        powerupShell.renderer.enabled = false;
        powerupMeter.animation.Play("powerupMeterFadeOut");
        // The burst that follows uses the indicator colour with its alpha cut to a quarter.
        indicatorScript.setFadeState((int)FadeState.SPAWNOUT);
        ((itemSpawnBehaviour)GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour))).spawnPowerupParticles(transform.position, powerupIndicatorColours[currentPowerup] * new Color(1f, 1f, 1f, 0.25f));
        yield return new WaitForSeconds(1f);
        UnityEngine.Object.Destroy(gameObject);
        yield break;
    }
    public virtual bool getActive ()
    {
        // True only in state 2, once Collect has run.
        return currentState > 1;
    }
    public virtual bool getCollected ()
    {
        return currentState == 2;
    }
    public virtual void Main ()
    {
    }
}
