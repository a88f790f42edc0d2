/*
 * Flies a grenade either by physics or along the ground, counts down a slightly randomized
 * lifespan, and after an arm delay scans objects tagged enemy every frame. It arms when an enemy
 * comes within a trigger radius, then detonates through Die once the nearest enemy starts to
 * recede, the fuse runs out, or the grenade drops below the world. Die either emits fire and smoke
 * particles, optionally applying direct damage as repeated ParticleCollision messages, or spawns a
 * ring of child projectiles that are handed the same emitter. After death, Update reuses lifeSpan
 * as a dissolve timer until the object is destroyed a second later.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class grenadeBehaviour : MonoBehaviour {
    public Transform bodyMesh; 
    
    public float lifeSpan = 5.0f;
    float maxLifeSpan;
    
    /// <summary>
    /// Seconds before enemy scanning begins; Update counts it down and SetArmDelay can only raise
    /// it.
    /// </summary>
    public float armDelay;
    
    [System.NonSerialized]
    static damageParticlesBehaviour damageParticlesScript;
    
    /// <summary>
    /// Squared trigger radius cached in Start, so per-frame checks avoid square roots; for example,
    /// radius 2 and sensitivity 1 give 4.
    /// </summary>
    float triggerDistanceSqr;
    
    /// <summary>
    /// This transform is skipped by both the arming scan and direct damage.
    /// </summary>
    Transform deathmatchOwner = null;
    
    public bool usePhysics = true;
    
    public bool useUniformVelocity = true;
    
    public bool useDirectDamage = false;

    
    Transform target;
    float targetDistance;
    bool armed = false;
    /// <summary>
    /// Closest squared distance to the current target since arming; detonation happens once the
    /// nearest distance grows past it.
    /// </summary>
    float armedDistance;
    /// <summary>
    /// If nonzero, it replaces the remaining lifespan at the moment of arming.
    /// </summary>
    public float armedFuse;
    public float armSensitivity = 1.0f;

    
    public float fireForce = 300.0f;
    public float fireMinLife = 0.75f;
    public float fireMaxLife = 0.75f;
    
    
    public int payLoad = 120;
    
    
    public float burstRadius = 2.0f;
    public float particleVelocity = 10.0f;
    
    /// <summary>
    /// Half-angle in degrees of a cone around the grenade's yaw; zero means all directions, while
    /// nonzero limits arming, particles and damage.
    /// </summary>
    public float explosionArc;
    
    public bool flatExplosion;
    
    /// <summary>
    /// Fraction of burstRadius inside which direct damage is the full payload; beyond it, damage
    /// falls linearly to zero at the radius.
    /// </summary>
    public float deadzone;

    
    public Transform projectileSpawn;
    public float m_projectileSpawnRadius = 0.1f;

    
    public int smokeCount = 10;


    
    Transform shadowParticles;
    public float shadowSize = 0.4f;
    float shadowAlpha = 1.0f;
    public TrailRenderer trail;

    
    
    public float explosionHeight;

    
    ParticleEmitter explosionEmitter;
    ParticleEmitter smokeEmitter;
    
    bool alive = true;
    
    public virtual void Awake() {
        if (damageParticlesScript == null) damageParticlesScript = (damageParticlesBehaviour)GameObject.Find("damageParticles").GetComponent(typeof(damageParticlesBehaviour));
    }
    
    public virtual void Start () {
        if (usePhysics)
        {
            // Forward thrust along local z, an upward kick with slight random variation, and a
            // spin about local x.
            rigidbody.AddRelativeForce(new Vector3(0.0f, 0.0f, 1.0f) * fireForce);
            rigidbody.AddForce(new Vector3(0.0f, 0.75f + Random.Range(-0.05f, 0.05f), 0.0f) * 200.0f);
            rigidbody.AddRelativeTorque(-15000, 0, 0);
        } else {
            float shadowHeight = 0;
            Vector3 grenadePos = transform.position;
            // Without physics, the grenade is placed on the ground plane at height zero.
            transform.position = grenadePos = grenadePos = new Vector3(grenadePos.x, shadowHeight, grenadePos.z);
        }
        shadowParticles = GameObject.Find("shadowParticles").transform;
        // A jitter of up to a tenth of a second keeps grenades fired together from all expiring on
        // the same frame.
        lifeSpan += Random.Range(-0.1f, 0.1f);
        maxLifeSpan = lifeSpan;
        
        triggerDistanceSqr = burstRadius * armSensitivity * (burstRadius * armSensitivity);
    }
    
    public virtual void Update () {
        if (alive) {
            lifeSpan -= Time.deltaTime;
            // Both checks can start Die in the same frame; the coroutine runs synchronously up to
            // its first yield and clears alive first, so any later call exits at its guard.
            if (!(lifeSpan > 0)) { StartCoroutine(Die()); }
            if (!(transform.position.y >= -0.5f)) { StartCoroutine(Die()); }
            if (!(armDelay <= 0)) {
                armDelay -= Time.deltaTime;
            } else {
                GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
                float closestDistance = Mathf.Infinity;
                float distance = 0f;
                Transform closestTransform = null;
                foreach (GameObject enemy in enemies)
                {
                    // Only solid enemy bodies count, not trigger volumes.
                    if (enemy.collider.isTrigger)
                        continue;
                    if (deathmatchOwner != null && enemy.transform == deathmatchOwner)
                        continue;
                    
                    if(explosionArc != 0)
                    {
                        // Atan2 of the x offset over the z offset gives the yaw toward the enemy,
                        // in the same convention as eulerAngles.y, so an enemy straight along +x
                        // gives 90; DeltaAngle wraps the difference.
                        float arcAngle = Mathf.Atan2(enemy.transform.position.x - transform.position.x, enemy.transform.position.z - transform.position.z) * Mathf.Rad2Deg;
                        if(!(Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, arcAngle)) <= explosionArc * armSensitivity))
                        {
                            continue;
                        }
                    }
                    
                    // The height is halved and the position is led by a tenth of a second of
                    // velocity, so a flying grenade arms slightly before it reaches the enemy.
                    Vector3 fixedPosition = transform.position;
                    fixedPosition.y *= 0.5f;
                    
                    if(usePhysics)
                        distance = (enemy.transform.position - (fixedPosition + rigidbody.velocity * 0.1f)).sqrMagnitude;
                    else
                        distance = (enemy.transform.position - transform.position).sqrMagnitude;
                    if (!(distance >= triggerDistanceSqr)) {
                        if (!armed) {
                            armed = true;
                            bodyMesh.renderer.materials[0].SetColor("_Indicator", new Color(1f, 0.1f, 0.1f, 1.0f));
                            
                            if(armedFuse != 0)
                                lifeSpan = armedFuse;
                            
                            // On first arming, the baseline is recomputed from the actual position
                            // rather than the predicted one.
                            distance = (enemy.transform.position - transform.position).sqrMagnitude;
                            armedDistance = distance;
                            
                        } else if(!(distance >= armedDistance)) {
                            armedDistance = distance;
                        }
                    }
                    // The closest-enemy search uses the distance after any recomputation above.
                    if (!(distance >= closestDistance)) {
                        closestTransform = enemy.transform;
                        closestDistance = distance;
                    }
                }
                if(closestTransform != null)
                {
                    targetDistance = closestDistance;
                    // A new nearest enemy resets the baseline, so switching targets is not
                    // mistaken for a target moving away.
                    if(closestTransform != target)
                    {
                        target = closestTransform;
                        armedDistance = closestDistance;
                    }
                }
                else
                {
                    // With no eligible enemy left, the grenade disarms and shows the orange
                    // indicator again; a fuse already set by armedFuse stays in place.
                    armed = false;
                    bodyMesh.renderer.materials[0].SetColor("_Indicator", new Color(1f, 0.5f, 0, 1f));
                }
                // Fires once the grenade has passed its closest approach; for example, a baseline
                // of 1.2 followed by a nearest distance of 1.5 detonates.
                if(armed && !(closestDistance <= armedDistance))
                    StartCoroutine(Die());
            }
        } else {
            // After death, lifeSpan climbs from zero, raising the shader's alpha cutoff and fading
            // the shadow over about one second.
            lifeSpan += Time.deltaTime;
            bodyMesh.renderer.materials[0].SetFloat("_Cutoff", lifeSpan);
            shadowAlpha = 1f - lifeSpan;
        }
    }
    
    public virtual void LateUpdate() {
        if (bodyMesh.renderer.enabled) {
            // A physics grenade at or below the ground draws no shadow.
            if (usePhysics && transform.position.y <= 0)
                return;
            int layerMask = 0x0A00;
            RaycastHit hit = new RaycastHit();
            // A physics grenade draws its shadow only when a masked-layer surface lies within 3
            // units below it.
            if(!usePhysics || Physics.Raycast(transform.position, -Vector3.up, out hit, 3f, layerMask))
                shadowParticles.particleEmitter.Emit(new Vector3(bodyMesh.position.x, 0.01f, bodyMesh.position.z), Vector3.zero, shadowSize, 1f, new Color(1, 1, 1, shadowAlpha * 0.5f));
        }
    }
    
    public virtual void setEmitter(ParticleEmitter other) {
        explosionEmitter = other;
    }
    
    public virtual void setSmokeEmitter(ParticleEmitter other) {
        smokeEmitter = other;
    }
    
    public virtual void setPayLoad(int value) {
        payLoad = value;
    }
    
    public virtual void setFireForce(float value) {
        fireForce = value;
    }
    
    public virtual void setTrailWidth(float value) {
        trail.startWidth = value;
        // The trail tapers to 40 percent of its start width.
        trail.endWidth = value * 0.4f;
    }
    
    public virtual void setDeathmatchOwner(Transform value) {
        deathmatchOwner = value;
    }
    
    public virtual IEnumerator Die() {
        if (!alive) yield break;
        int i = 0, j = 0;
        if (projectileSpawn == null) {
            if (explosionEmitter != null) {
                Vector3 velocityVector = new Vector3();
                float randomRad = 0f;
                // This is the even angular step for flat bursts; a payload of 120 gives 3 degrees,
                // and a payload of zero emits nothing.
                float angleIncrement = (2 * Mathf.PI) / payLoad;
                for (i = 0; i < payLoad; i++) {
                    if(explosionArc != 0)
                    {
                        // Picks a random yaw within explosionArc degrees of the grenade's facing.
                        randomRad = (transform.eulerAngles.y + Random.Range(explosionArc, -explosionArc)) * Mathf.Deg2Rad;
                        velocityVector = new Vector3(Mathf.Sin(randomRad), Random.Range(-0.25f,0.25f), Mathf.Cos(randomRad));
                        
                        // Non-uniform mode scales each particle's speed to between 50 and 100
                        // percent.
                        if(!useUniformVelocity) velocityVector *= Random.Range(0.5f, 1.0f);
                    } else if(flatExplosion) {
                        velocityVector = new Vector3(Mathf.Sin(angleIncrement * i), 0, Mathf.Cos(angleIncrement * i));
                        if(!useUniformVelocity) velocityVector *= Random.Range(0.5f, 1.0f);
                    } else {
                        // onUnitSphere gives every particle the same speed, while insideUnitSphere
                        // varies the magnitude.
                        if (useUniformVelocity) velocityVector = Random.onUnitSphere;
                        else velocityVector = Random.insideUnitSphere;
                    }
                    explosionEmitter.Emit(transform.position + new Vector3(0, explosionHeight, 0), velocityVector * particleVelocity, 0.4f, Random.Range(fireMinLife, fireMaxLife), Color.white);
                }
                
                if(smokeEmitter != null)
                {
                    for(i = 0; i < smokeCount; i++)
                    {
                        if(explosionArc != 0)
                        {
                            // The smoke cone is 5 degrees wider on each side than the fire cone.
                            randomRad = (transform.eulerAngles.y + Random.Range(explosionArc + 5, -explosionArc - 5)) * Mathf.Deg2Rad;
                            velocityVector = new Vector3(Mathf.Sin(randomRad), Random.Range(-0.25f,0.25f), Mathf.Cos(randomRad));
                        } else {
                            if (useUniformVelocity) velocityVector = Random.onUnitSphere;
                            else velocityVector = Random.insideUnitSphere;
                        }
                        
                        // Emits eight puffs along one ray: puff j moves at 7j percent of the
                        // particle speed with size scaled by 9 minus j, so puff 0 is large and
                        // still and puff 7 is small and fast.
                        for(j = 0; j < 8; j++)
                        {
                            smokeEmitter.Emit(transform.position + new Vector3(0, explosionHeight, 0) + (velocityVector * 0.16f), velocityVector * particleVelocity * (0.07f * j), Random.Range(0.025f, 0.06f) * (9-j), 2.0f, Color.white, Random.Range(0, 360f), Random.Range(-30f, 30f));
                        }
                    }
                }
                
                if(useDirectDamage)
                {
                    GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
                    foreach(GameObject enemy in enemies)
                    {
                        // Inactive enemies and trigger colliders are skipped.
                        if (!(enemy.activeInHierarchy && !enemy.collider.isTrigger))
                            continue;
                        if (deathmatchOwner != null && enemy.transform == deathmatchOwner)
                            continue;
                        
                        float distance = 0f;
                        if(explosionArc != 0)
                        {
                            float arcAngle = Mathf.Atan2(enemy.transform.position.x - transform.position.x, enemy.transform.position.z - transform.position.z) * Mathf.Rad2Deg;
                            if(!(Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, arcAngle)) <= explosionArc))
                                continue;
                        }
                        
                        // Damage distance is measured flat in the xz plane, yet compared with the
                        // same sensitivity-scaled radius used for arming.
                        distance = (new Vector2(transform.position.x, transform.position.z) - new Vector2(enemy.transform.position.x, enemy.transform.position.z)).sqrMagnitude;
                        if (!(distance >= triggerDistanceSqr)) {
                            distance = Mathf.Sqrt(distance);
                            float hitRatio;
                            // With radius 2, deadzone 0.25 and payload 120, anything within 0.5
                            // takes 120 hits, and at distance 1 it takes (2-1)/(2*0.75)*120 = 80.
                            if(!(distance >= burstRadius * deadzone))
                                hitRatio = payLoad;
                            else
                                hitRatio = ((burstRadius - distance) / (burstRadius * (1-deadzone))) * payLoad;
                            // The ratio is truncated, and each hit sends one ParticleCollision;
                            // the loop stops if the enemy deactivates partway through.
                            int hits = (int)hitRatio;
                            for(i = 0; i < hits; i++)
                                if (enemy.activeInHierarchy)
                                    enemy.SendMessage("ParticleCollision", explosionEmitter.gameObject);
                                else
                                    break;
                        }
                    }
                }
                
                // The shockwave is triggered only in the particle branch and only when an
                // explosion emitter is set.
                damageParticlesScript.Shockwave(transform.position);
            }
        } else {
            float offset = 0f, angle = 0f;
            Quaternion rotation = Quaternion.identity;
            offset = Random.value;
            for(i = 0; i < payLoad; i++)
            {
                angle = i;
                // A random phase in radians rotates the whole ring; spawn i sits at offset plus
                // 2πi/payLoad, so a payload of 4 gives quarter-turn spacing.
                angle = offset + angle/payLoad * Mathf.PI * 2;
                // Each spawn is pitched 10 degrees and yawed to face outward along its spoke.
                rotation.eulerAngles = new Vector3(10, angle * Mathf.Rad2Deg, 0);
                Transform spawned = (Transform)Instantiate(projectileSpawn, transform.position + new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * m_projectileSpawnRadius, rotation);
                spawned.SendMessage("setEmitter", explosionEmitter);
            }
        }
        // lifeSpan is zeroed here so Update's post-death branch starts the dissolve from zero.
        alive = false;
        lifeSpan = 0;
        if (usePhysics) rigidbody.isKinematic = true;
        else bodyMesh.animation.Play("death");
        // The one-second wait lets the fade or the death animation play before destruction.
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }
    
    public virtual void SetArmDelay(float _value) {
        // This can only extend the delay; for example, with 0.3 seconds remaining, a value of 0.2
        // leaves it at 0.3.
        armDelay = Mathf.Max(armDelay, _value);
    }
}
