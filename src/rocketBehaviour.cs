/*
 * Flies a rocket forward at an eased speed, then on timeout or impact explodes once. The explosion
 * emits fire and smoke particles, deals hits to nearby enemies through ParticleCollision messages,
 * triggers a shockwave and plays an impact sound. Emitters and payload are handed in through the
 * setters. Without an explosion emitter, the rocket is removed with no particles, damage,
 * shockwave or sound. All rockets share one damage-particle script through a static field.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class rocketBehaviour : MonoBehaviour
{
    /// <summary>
    /// Looked up by object name in the first Awake and reused by every later rocket.
    /// </summary>
    [NonSerialized]
    private static damageParticlesBehaviour s_damageParticlesScript;
    public Transform m_trail;
    /// <summary>
    /// Eased each physics step from m_speedStart toward m_speedEnd.
    /// </summary>
    private float m_speed;
    public float m_speedStart;
    public float m_speedEnd;
    public float m_speedAccel;
    /// <summary>
    /// Seconds left before the rocket explodes on its own.
    /// </summary>
    public float m_lifeSpan;
    public bool useUniformVelocity;
    public float fireForce;
    public float fireMinLife;
    public float fireMaxLife;
    /// <summary>
    /// Number of fire particles emitted, and also the most hits one enemy can take.
    /// </summary>
    public int m_payLoad;
    public float m_burstRadius;
    public float particleVelocity;
    /// <summary>
    /// Fraction of the burst radius inside which enemies take the full payload; it defaults to 0.
    /// </summary>
    public float deadzone;
    public int smokeCount;
    /// <summary>
    /// Lets the range test compare squared lengths, so enemies out of range cost no square root.
    /// </summary>
    private float m_burstRadiusSqr;
    private ParticleEmitter m_explosionEmitter;
    private ParticleEmitter m_smokeEmitter;
    public AudioClip m_impactSound;
    /// <summary>
    /// Set by the first Die call, so later triggers or the timeout do nothing.
    /// </summary>
    private bool m_dead;

    public rocketBehaviour()
    {
        this.m_speedStart = 1f;
        this.m_speedEnd = 5f;
        this.m_speedAccel = 5f;
        this.m_lifeSpan = 5f;
        this.useUniformVelocity = true;
        this.fireForce = 300f;
        this.fireMinLife = 0.75f;
        this.fireMaxLife = 0.75f;
        this.m_payLoad = 120;
        this.m_burstRadius = 2f;
        this.particleVelocity = 10f;
        this.smokeCount = 10;
    }

    public virtual void setEmitter(ParticleEmitter _explosionEmitter)
    {
        this.m_explosionEmitter = _explosionEmitter;
    }

    public virtual void setSmokeEmitter(ParticleEmitter _smokeEmitter)
    {
        this.m_smokeEmitter = _smokeEmitter;
    }

    public virtual void setPayLoad(int _payLoad)
    {
        this.m_payLoad = _payLoad;
    }

    public virtual void Awake()
    {
        if (s_damageParticlesScript == null)
        {
            s_damageParticlesScript = (damageParticlesBehaviour)GameObject.Find(
                "damageParticles").GetComponent(typeof(damageParticlesBehaviour));
        }
    }

    public virtual void Start()
    {
        this.m_burstRadiusSqr = this.m_burstRadius * this.m_burstRadius;
        this.m_speed = this.m_speedStart;
        this.rigidbody.velocity = 
            this.transform.TransformDirection(Vector3.forward * this.m_speed);
    }

    public virtual void FixedUpdate()
    {
        // Each step closes the fraction deltaTime times m_speedAccel of the remaining gap. For
        // example, with a 0.02 s step and acceleration 5, the speed moves 10% of the way toward 5
        // each step, so it approaches m_speedEnd without overshooting.
        this.m_speed = Mathf.Lerp(this.m_speed, 
            this.m_speedEnd, 
            Time.deltaTime * this.m_speedAccel);
        // Velocity is set again every step along the current facing, so any other change to
        // velocity lasts only until the next step.
        this.rigidbody.velocity = 
            this.transform.TransformDirection(Vector3.forward * this.m_speed);
        this.m_lifeSpan -= Time.deltaTime;
        if (this.m_lifeSpan < 0f)
        {
            this.Die();
        }
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        // Reacts only while the rocket's own collider is a trigger.
        if (this.collider.isTrigger)
        {
            // Layer-16 colliders are expected to carry a bulletCatcherBehaviour; its enemy is
            // passed to Die and takes the full payload.
            if (other.gameObject.layer == 16)
            {
                this.Die(((bulletCatcherBehaviour)other.GetComponent(
                    typeof(
                        bulletCatcherBehaviour))).GetEnemy());
            }
            else
            {
                // Otherwise, only solid untagged colliders stop the rocket; tagged objects and
                // triggers are passed through.
                if (other.CompareTag("Untagged") && !other.isTrigger)
                {
                    this.Die();
                }
            }
        }
    }

    public virtual void Die()
    {
        this.Die(null);
    }

    /// <summary>
    /// When _target is given, it takes the full payload regardless of distance; when it is null,
    /// only distance decides.
    /// </summary>
    public virtual void Die(GameObject _target)
    {
        if (this.m_dead)
        {
            return;
        }
        this.m_dead = true;
        int i = default(int);
        int j = default(int);
        if (this.m_explosionEmitter != null)
        {
            Vector3 direction = default(Vector3);
            i = 0;
            while (i < this.m_payLoad)
            {
                // onUnitSphere gives every particle the same speed, while insideUnitSphere gives
                // random speeds up to particleVelocity.
                if (this.useUniformVelocity)
                {
                    direction = UnityEngine.Random.onUnitSphere;
                }
                else
                {
                    direction = UnityEngine.Random.insideUnitSphere;
                }
                this.m_explosionEmitter.Emit(this.transform.position, 
                    direction * this.particleVelocity, 
                    0.4f, 
                    UnityEngine.Random.Range(this.fireMinLife, this.fireMaxLife), 
                    Color.white);
                i++;
            }
            if (this.m_smokeEmitter != null)
            {
                i = 0;
                while (i < this.smokeCount)
                {
                    if (this.useUniformVelocity)
                    {
                        direction = UnityEngine.Random.onUnitSphere;
                    }
                    else
                    {
                        direction = UnityEngine.Random.insideUnitSphere;
                    }
                    j = 0;
                    // Each smoke direction gets 8 puffs along one line. Puff j moves at 0.07*j of
                    // particleVelocity and has size (9-j) times a random 0.025 to 0.06, so j=0 is
                    // still and largest, and j=7 moves at 0.49 and is smallest.
                    while (j < 8)
                    {
                        this.m_smokeEmitter.Emit(this.transform.position + direction * 
                            0.16f, 
                            direction * 
                            this.particleVelocity * 
                            (0.07f * j), 
                            UnityEngine.Random.Range(0.025f, 0.06f) * (9 - j), 
                            2f, 
                            Color.white, 
                            UnityEngine.Random.Range(0f, 360f), 
                            UnityEngine.Random.Range(-30f, 30f));
                        j++;
                    }
                    i++;
                }
            }
            // Every enemy-tagged object is checked, but only active ones with an enabled,
            // non-trigger collider can be hurt.
            GameObject[] enemies = 
                GameObject.FindGameObjectsWithTag("enemy");
            GameObject enemy = null;
            // Uses the untyped enumerator; each element is coerced to GameObject when it is not
            // one already.
            IEnumerator enumerator = enemies.GetEnumerator();
            while (enumerator.MoveNext())
            {
                object current = enumerator.Current;
                if (!(current is GameObject))
                {
                    current = RuntimeServices.Coerce(current, typeof(GameObject));
                }
                enemy = (GameObject)current;
                if (enemy.activeInHierarchy && 
                    enemy.collider.enabled && 
                    !enemy.collider.isTrigger)
                {
                    // Measured on the XZ plane only, so height difference does not reduce damage.
                    float distance = (new Vector2(
                        this.transform.position.x, 
                        this.transform.position.z) - 
                        new Vector2(
                        enemy.transform.position.x, 
                        enemy.transform.position.z)).sqrMagnitude;
                    // Enemies at or beyond the burst radius take nothing.
                    if (!(distance >= this.m_burstRadiusSqr))
                    {
                        distance = Mathf.Sqrt(distance);
                        float hits = default(float);
                        if (distance < 
                            this.m_burstRadius * 
                            this.deadzone || 
                            enemy == _target)
                        {
                            hits = m_payLoad;
                        }
                        else
                        {
                            // Linear falloff from the full payload at the deadzone edge to zero at
                            // the radius. For example, with radius 2, deadzone 0.5 and payload
                            // 120, an enemy 1.5 away gets (2-1.5)/(2*0.5)*120 = 60 hits, and one
                            // 0.8 away is inside 1.0 and gets 120.
                            hits = 
                                (this.m_burstRadius - distance) / 
                                (this.m_burstRadius * (1f - this.deadzone)) * 
                                this.m_payLoad;
                        }
                        // The cast truncates toward zero, so 0.9 hits deals none.
                        int hitCount = (int)hits;
                        i = 0;
                        while (i < hitCount)
                        {
                            // Sending stops as soon as the enemy is no longer active in the
                            // hierarchy.
                            if (enemy.activeInHierarchy)
                            {
                                enemy.SendMessage("ParticleCollision", 
                                    this.m_explosionEmitter.gameObject);
                            }
                            else
                            {
                                break;
                            }
                            i++;
                        }
                    }
                }
            }
            // The sound is played through the soundBankScript on the explosion emitter's object,
            // so that object must carry one.
            s_damageParticlesScript.Shockwave(this.transform.position);
            ((soundBankScript)this.m_explosionEmitter.GetComponent(
                typeof(soundBankScript))).playSound(
                this.m_impactSound,this.transform.position);
        }
        // The trail is detached so it outlives the rocket by 0.6 seconds before it is destroyed
        // too.
        this.m_trail.parent = null;
        Destroy(this.m_trail.gameObject,0.6f);
        Destroy(this.gameObject);
    }
}
