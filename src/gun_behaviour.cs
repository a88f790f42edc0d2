/*
 * Drives one equipped weapon: it reads fire input from the player or the AI each frame, and turns
 * it into particle bursts, spawned projectiles, a laser beam or missile launches, depending on the
 * fire type. Register ties the weapon to its owner, whose cactus_behaviour supplies aim, fuel and
 * the player ID. Start prepares emitters and the pooled laser instance. activate switches the
 * weapon on and off. Update runs the fire logic and the muzzle effects, and LateUpdate re-aims the
 * emitter after other scripts have moved the owner. setRankUpgrade rewrites tuning values from
 * per-rank tables and pushes laser values to the beam while it is active.
 */
using System;
using UnityEngine;

[Serializable]
public class gun_behaviour:  MonoBehaviour {
    
    /// <summary>
    /// When false, Update and LateUpdate do nothing; activate is what sets and clears it.
    /// </summary>
    public  bool activated;
    
    public  string weaponName;
    
    public  Texture2D weaponIcon;
    
    /// <summary>
    /// The owning transform passed to Register; LateUpdate reads its rigidbody velocity.
    /// </summary>
    private  Transform aimTarget;
    
    private  inputType m_input;
    
    /// <summary>
    /// When true, Update takes the fire decision from avatarScript.getAiControlFire instead of the
    /// input device.
    /// </summary>
    private  bool aiControl;
    
    public  Transform bodyMesh;
    
    public  Transform fireParticles;
    
    public  Animation m_fireLight;
    
    /// <summary>
    /// The fire light's offset from the weapon, captured in Register before the light is detached,
    /// so each flash can be placed back at the muzzle with TransformPoint.
    /// </summary>
    private  Vector3 m_fireLightPosition;
    
    public  Transform muzzleParticles;
    
    public  Transform brassParticles;
    
    public  Transform fireSmokeParticles;
    
    public  Transform projectileSmokeParticles;
    
    public  Transform projectileSpawn;
    
    public  AudioSource weaponSound = null;
    
    public  weaponSoundTypes weaponSoundType = weaponSoundTypes.loop;
    
    public  AudioClip[] weaponSoundUpgrades;
    
    /// <summary>
    /// Created per activation only when the owner reports a laser sight, and destroyed on
    /// deactivation.
    /// </summary>
    private  Transform laserSight;
    
    /// <summary>
    /// Each entry names one upgrade kind and a table of values indexed by rank; setRankUpgrade
    /// applies every entry.
    /// </summary>
    public  upgradeType[] rankUpgrades;
    
    /// <summary>
    /// Selects the muzzle effect in Update: 0 is timed flash bursts, 1 is a continuous emitter with
    /// an on/hold/off light animation, 2 is a single large flash per shot, and 3 is one flash per
    /// pellet in a vertical fan.
    /// </summary>
    public  int muzzleType;
    
    public  float muzzleFlashSize = .1f;
    
    /// <summary>
    /// Countdown used by muzzle type 0 to space flashes lightFlashDuration apart while an emitter
    /// weapon fires.
    /// </summary>
    private  float muzzleTime;
    
    public  int animationType;
    
    public  bool usesFuel;
    
    public  float m_rangeMinimum = 5;
    
    public  float m_rangeOptimal = 3;
    
    /// <summary>
    /// Chooses which branch of Update produces shots; emitter and laser fire continuously while
    /// input is held, and the other types fire once per fireRate cooldown.
    /// </summary>
    public  fireType m_fireType = fireType.emitter;
    
    public  float fireRate = .1f;
    
    /// <summary>
    /// Cooldown in seconds until the next discrete shot; only non-emitter types count it down, and
    /// a shot can fire only when it is zero.
    /// </summary>
    private  float fireTime;
    
    /// <summary>
    /// Pellets per shot for scattershot and spreadshot, pellet flashes for muzzle type 3, payload
    /// cap for spawn and grenade, and the fuel multiplier per shot.
    /// </summary>
    public  int fireCount = 1;
    
    public  float fireForce = 100.0f;
    
    private  float trailWidth = .1f;
    
    private  float m_visibilityFactor;
    
    public  float m_firePause = .25f;
    
    /// <summary>
    /// Shots fired in the current carbine burst; the third shot starts the long pause and resets
    /// it.
    /// </summary>
    private  int m_firedShots;
    
    /// <summary>
    /// Carbine idle timer: after a shot that does not end a burst, it is set to m_firePause and
    /// counts down once the cooldown is over; reaching zero ends the partial burst.
    /// </summary>
    private  float m_firePauseValue;
    
    private  Vector2 m_laserWidth;
    
    private  Vector2 m_laserDamage;
    
    public  fuelType m_fuelType = fuelType.continuous;
    
    public  int m_fuelMaxShots;
    
    public  float fuelRate = 1.0f;
    
    private  cactus_behaviour avatarScript;
    
    /// <summary>
    /// Only exposed through getOptionFireDelay; this class does not read it itself.
    /// </summary>
    public  float optionFireDelay;
    
    /// <summary>
    /// Minimum firing duration after a press: a tap keeps the weapon firing until this time runs
    /// out.
    /// </summary>
    public  float m_forceFireTime;
    
    private  float m_forceFireTimer;
    
    /// <summary>
    /// True while the previous active frame had fire input; used to detect the first frame of
    /// firing and the first frame after release.
    /// </summary>
    private  bool m_firing;
    
    /// <summary>
    /// The fire value from the previous frame, including any forced frames, so that a new press is
    /// recognised only on a false-to-true change.
    /// </summary>
    private  bool m_lastControlFire = false;
    
    public  float lightFlashDuration = .05f;
    
    public  Color lightFlashBright = Color.red;
    
    public  Color lightFlashDark = Color.blue;
    
    /// <summary>
    /// Moves the body mesh between two render layers, one while a dialogue is visible and one
    /// otherwise.
    /// </summary>
    public  virtual   void dialogueVisible(bool _value) {
        if (_value) {
            bodyMesh.gameObject.layer = 26;
        }
        else {
            bodyMesh.gameObject.layer = 8;
        }
    }
    
    public virtual int getAnimationType() {
        return animationType;
    }
    
    public virtual bool getUsesFuel() {
        return usesFuel;
    }
    
    public virtual float getOptionFireDelay() {
        return optionFireDelay;
    }
    
    /// <summary>
    /// Turning on resets the cooldown, the force-fire timer and the edge-detection state, so a
    /// trigger that was held before the switch counts as a fresh press. Turning off stops every
    /// emitter, sound, light and beam that firing may have left running.
    /// </summary>
    public virtual   void activate(bool mode) {
        if (mode) {
            activated = true;
            m_firing = false;
            m_lastControlFire = false;
            fireTime = 0;
            m_forceFireTimer = 0;
            // Muzzle type 1 emits while the weapon is idle; Update switches this off during firing
            // and back on after release.
            if (muzzleType == 1) {
                muzzleParticles.particleEmitter.emit = true;
            }
            if (avatarScript != null && avatarScript.getLaserSight()) {
                // A new sight instance is made each activation and parented to the fire emitter,
                // so it follows the aim that LateUpdate applies.
                laserSight = (Transform)UnityEngine.Object.Instantiate(avatarScript.laserSightPrefab);
                laserSight.parent = fireParticles.transform;
                laserSight.localRotation = Quaternion.identity;
                laserSight.localPosition = Vector3.zero;
                laserSight.localScale = Vector3.one;
            }
            if (avatarScript != null) {
                // Aligns the emitter at once, so the first frame does not shoot in the emitter's
                // previous direction before LateUpdate runs.
                fireParticles.transform.rotation = avatarScript.getAim();
            }
        }
        else {
            activated = false;
            fireParticles.particleEmitter.emit = false;
            if (fireSmokeParticles) {
                fireSmokeParticles.particleEmitter.emit = false;
            }
            if (brassParticles != null) {
                brassParticles.particleEmitter.emit = false;
            }
            if (muzzleType == 1) {
                muzzleParticles.particleEmitter.emit = false;
                // Fades the light out only when its animation is playing.
                if (m_fireLight && m_fireLight.isPlaying) {
                    m_fireLight.CrossFade("off", 0.166f);
                    Debug.Log("fire light active! Switching off");
                }
                else {
                    Debug.Log("fire light was not active! No need to switch off");
                }
            }
            if (laserSight != null) {
                UnityEngine.Object.Destroy(laserSight.gameObject);
            }
            if (weaponSound != null && weaponSoundType == weaponSoundTypes.loop && weaponSound.isPlaying) {
                weaponSound.Stop();
            }
            // A laser beam that is still active is wound down through its own endLaser coroutine
            // instead of being disabled abruptly.
            if (m_fireType == fireType.laser && projectileSpawn.gameObject.activeInHierarchy) {
                StartCoroutine_Auto(((laserBehaviour)projectileSpawn.GetComponent(typeof(laserBehaviour))).endLaser());
            }
        }
    }
    
    public virtual void Start() {
        // Arms the type-0 flash countdown with one full interval.
        muzzleTime = lightFlashDuration;
        fireParticles.particleEmitter.emit = false;
        if (brassParticles != null) {
            brassParticles.particleEmitter.emit = false;
        }
        // The assigned prefab is replaced by a private instance, so each laser weapon owns one
        // beam object that Update moves and toggles instead of spawning a new one per shot.
        if (m_fireType == fireType.laser && projectileSpawn != null) {
            projectileSpawn = (Transform)UnityEngine.Object.Instantiate(projectileSpawn);
            projectileSpawn.SendMessage("setEmitter", fireParticles.particleEmitter);
            // Width and damage here are whatever setRankUpgrade has set so far, zero if it has not
            // run yet; Update sends them again each time the beam is switched on.
            projectileSpawn.SendMessage("setLaserWidth", m_laserWidth);
            projectileSpawn.SendMessage("setLaserDamage", m_laserDamage);
            // avatarScript is set only by Register, so the beam gets the player ID only when
            // Register ran before Start.
            if (avatarScript != null) {
                projectileSpawn.SendMessage("registerPlayerID", avatarScript.playerID, SendMessageOptions.DontRequireReceiver);
            }
            // The beam starts hidden; the laser branch of Update activates it on the first firing
            // frame.
            projectileSpawn.gameObject.SetActive(false);
        }
        if (m_fuelType == fuelType.discreet) {
            // Discrete fuel spreads ten units over the allowed shots: for example, fireCount 2 and
            // m_fuelMaxShots 5 give 10 / 2 / 5 = 1.0 fuel per pellet, and a shot costs fuelRate *
            // fireCount = 2, so five shots use the ten units.
            fuelRate = 10.0f / fireCount / m_fuelMaxShots;
        }
    }
    
    /// <summary>
    /// Requires the owner to carry a cactus_behaviour, because its playerID is read without a null
    /// check. Must run before any firing, because Update and LateUpdate use avatarScript.
    /// </summary>
    public virtual void Register(Transform owner, inputType _input, bool aiControlMode, Color silhouette) {
        aimTarget = owner;
        avatarScript = (cactus_behaviour)aimTarget.GetComponent(typeof(cactus_behaviour));
        fireParticles.SendMessage("registerPlayerID", avatarScript.playerID, SendMessageOptions.DontRequireReceiver);
        m_input = _input;
        aiControl = aiControlMode;
        bodyMesh.renderer.material.SetColor("_Silhouette", silhouette);
        if (m_fireLight) {
            // The local position must be read before the parent is cleared; once detached,
            // localPosition would be a world position.
            m_fireLightPosition = m_fireLight.transform.localPosition;
            // Detaching lets the light be placed and rotated freely on each flash without
            // inheriting the weapon's motion.
            m_fireLight.transform.parent = null;
        }
    }
    
    public virtual void setSilhouette(Color silhouette) {
        bodyMesh.renderer.material.SetColor("_Silhouette", silhouette);
    }
    
    public virtual void Update() {
        // A time scale of zero (a paused game) freezes all firing logic, including the timers.
        if (Time.timeScale != 0 && activated) {
            bool fireInput = InputManager.TriggerValue(m_input, triggerType.fire);
            if (aiControl) {
                fireInput = avatarScript.getAiControlFire();
            }
            // On a new press, the force timer restarts. On any later frame, whether the trigger is
            // held or released, it counts down and forces fire on. For example, with
            // m_forceFireTime 0.2, a one-frame tap fires for about 0.2 seconds.
            if (!m_lastControlFire && fireInput != false) {
                m_forceFireTimer = m_forceFireTime;
            }
            else if (m_forceFireTimer > 0) {
                fireInput = true;
                m_forceFireTimer = Mathf.Max(0, m_forceFireTimer - Time.deltaTime);
            }
            // Stores the possibly forced value, so a forced frame followed by a real release is
            // not seen as a new press.
            m_lastControlFire = fireInput;
            if (m_fireType != fireType.emitter && fireTime > 0) {
                fireTime = Mathf.Max(0, fireTime - Time.deltaTime);
            }
            // Carbine partial burst: with fireRate 0.1 and m_firePause 0.25, a player who stops
            // after one shot sees the cooldown end at 0.1 s and this timer expire near 0.35 s. The
            // shot count then resets and the force timer restarts, which forces fire on for the
            // next m_forceFireTime seconds.
            if (m_fireType == fireType.carbine && fireTime == 0 && m_firePauseValue > 0) {
                m_firePauseValue = Mathf.Max(0, m_firePauseValue - Time.deltaTime);
                if (m_firePauseValue == 0) {
                    m_firedShots = 0;
                    m_forceFireTimer = m_forceFireTime;
                }
            }
            if (fireInput) {
                if (weaponSound != null) {
                    // Looping sounds start once and keep running while fire is held. One-shot
                    // sounds restart on each shot, and for the carbine only on the first shot of a
                    // burst.
                    if (weaponSoundType == weaponSoundTypes.loop && !weaponSound.isPlaying) {
                        weaponSound.Play();
                    }
                    else if (weaponSoundType == weaponSoundTypes.oneShot && !(fireTime > 0)) {
                        if (!(m_fireType == fireType.carbine) || m_firedShots == 0) {
                            weaponSound.Stop();
                            weaponSound.Play();
                        }
                    }
                }
                // Set by the branches that produced a discrete shot this frame; the muzzle code
                // below uses it to trigger flashes.
                bool newParticle = false;
                if (m_fireType == fireType.emitter) {
                    // Emitter mode switches continuous emission on only on the first firing frame;
                    // the release branch turns it off.
                    if (!m_firing) {
                        fireParticles.particleEmitter.emit = true;
                        if (fireSmokeParticles) {
                            fireSmokeParticles.particleEmitter.emit = true;
                        }
                        if (brassParticles != null) {
                            brassParticles.particleEmitter.emit = true;
                        }
                    }
                    if (usesFuel) {
                        // Continuous weapons drain fuel per second, scaled by frame time.
                        avatarScript.DepleteFuel(fuelRate * Time.deltaTime, 0);
                    }
                }
                else if (m_fireType == fireType.scattershot) {
                    if (!(fireTime > 0)) {
                        int amount;
                        if (usesFuel) {
                            // Caps pellets by the fuel left: for example, fuel 2.5 with fuelRate 1
                            // gives ceil(2.5) = 3, so a fireCount of 5 fires 3 pellets; no fuel
                            // fires none.
                            float fuelAvailable = Mathf.CeilToInt(avatarScript.GetFuel() / fuelRate);
                            if (fuelAvailable < fireCount) {
                                amount = ((int)fuelAvailable);
                            }
                            else {
                                amount = fireCount;
                            }
                        }
                        else {
                            amount = fireCount;
                        }
                        fireTime = fireRate;
                        ((particleScattershotScript)fireParticles.GetComponent(typeof(particleScattershotScript))).Fire(amount, m_visibilityFactor);
                        if (fireSmokeParticles) {
                            fireSmokeParticles.particleEmitter.Emit(amount);
                        }
                        if (brassParticles != null) {
                            brassParticles.particleEmitter.Emit(1);
                        }
                        avatarScript.fire();
                        newParticle = true;
                        if (usesFuel) {
                            // The full fireCount cost is requested even when fewer pellets were
                            // fired.
                            avatarScript.DepleteFuel(fuelRate * fireCount, 0.25f);
                        }
                    }
                }
                else if (m_fireType == fireType.spreadshot) {
                    if (!(fireTime > 0)) {
                        fireTime = fireRate;
                        for (int i = 0; i < fireCount; i++) {
                            // Centres the pellets on the aim: fireCount 3 gives offsets -1, 0 and
                            // 1, and local directions (-1.5, 0, 7), (0, 0, 8) and (1.5, 0, 7), so
                            // the outer pellets angle outward and are slightly slower.
                            float offset = i - (fireCount - 1) * 0.5f;
                            fireParticles.particleEmitter.Emit(fireParticles.position, fireParticles.TransformDirection(new Vector3(offset * 1.5f, 0, 8 - Mathf.Abs(offset))), fireParticles.particleEmitter.minSize, 1.5f, Color.white);
                        }
                        newParticle = true;
                    }
                }
                else if (m_fireType == fireType.carbine) {
                    if (!(fireTime > 0)) {
                        fireTime = fireRate;
                        m_firedShots += 1;
                        // The third shot of a burst adds the long pause to the cooldown and starts
                        // a new burst: with fireRate 0.1 and m_firePause 0.25, shots land at 0,
                        // 0.1 and 0.2 s, and the next one at 0.55 s.
                        if (m_firedShots > 2) {
                            fireTime += m_firePause;
                            m_firePauseValue = 0;
                            m_firedShots = 0;
                        }
                        else {
                            // Shots that do not end a burst arm the idle timer, so the burst also
                            // resets if fire stops partway.
                            m_firePauseValue = m_firePause;
                        }
                        fireParticles.particleEmitter.Emit(fireParticles.position, fireParticles.TransformDirection(Vector3.forward) * 25, fireParticles.particleEmitter.minSize, fireParticles.particleEmitter.minEnergy, Color.white);
                        avatarScript.fire();
                        newParticle = true;
                    }
                }
                else if (m_fireType == fireType.spawn || m_fireType == fireType.grenade) {
                    if (!(fireTime > 0)) {
                        fireTime = fireRate;
                        // Each shot spawns a fresh projectile at the muzzle, facing the owner's
                        // predictive aim rather than the current one.
                        Transform projectile = (Transform)UnityEngine.Object.Instantiate(projectileSpawn, fireParticles.transform.position, avatarScript.getAimPredictive());
                        if (usesFuel) {
                            int fireEnergy;
                            // Same fuel cap as scattershot: the payload is the smaller of
                            // fireCount and the rounded-up number of fuel units left.
                            float fuelAvailable = Mathf.CeilToInt(avatarScript.GetFuel() / fuelRate);
                            if (fuelAvailable < fireCount) {
                                fireEnergy = ((int)fuelAvailable);
                            }
                            else {
                                fireEnergy = fireCount;
                            }
                            // Spawned projectiles get their messages sent with
                            // DontRequireReceiver, so a prefab without some of the handlers is
                            // accepted. Grenade messages require a receiver.
                            if (m_fireType == fireType.spawn) {
                                projectile.SendMessage("setPlayer", avatarScript.playerID, SendMessageOptions.DontRequireReceiver);
                                projectile.SendMessage("setEnergy", fireEnergy, SendMessageOptions.DontRequireReceiver);
                                projectile.SendMessage("setEmitter", fireParticles.particleEmitter, SendMessageOptions.DontRequireReceiver);
                                projectile.SendMessage("setPayLoad", fireEnergy, SendMessageOptions.DontRequireReceiver);
                            }
                            else {
                                projectile.SendMessage("setEmitter", fireParticles.particleEmitter);
                                projectile.SendMessage("setSmokeEmitter", projectileSmokeParticles.particleEmitter);
                                projectile.SendMessage("setPayLoad", fireEnergy);
                            }
                        }
                        else {
                            projectile.SendMessage("setEmitter", fireParticles.particleEmitter);
                            projectile.SendMessage("setFireForce", fireForce);
                            projectile.SendMessage("setTrailWidth", trailWidth);
                        }
                        if (fireSmokeParticles) {
                            fireSmokeParticles.particleEmitter.Emit(10);
                        }
                        avatarScript.fire();
                        newParticle = true;
                        if (usesFuel) {
                            // Projectile fuel is drained through a coroutine on the owner instead
                            // of a single immediate deduction.
                            StartCoroutine_Auto(avatarScript.DepleteFuel(fuelRate * fireCount, fuelRate * fireCount * 0.25f, 0.25f));
                        }
                    }
                }
                else if (m_fireType == fireType.laser) {
                    // The pooled beam is moved to the muzzle every firing frame, and reactivated
                    // with fresh width and damage when it was hidden.
                    projectileSpawn.position = fireParticles.transform.position;
                    projectileSpawn.rotation = fireParticles.transform.rotation;
                    if (!projectileSpawn.gameObject.activeInHierarchy) {
                        projectileSpawn.gameObject.SetActive(true);
                        projectileSpawn.SendMessage("setLaserWidth", m_laserWidth);
                        projectileSpawn.SendMessage("setLaserDamage", m_laserDamage);
                    }
                    if (usesFuel) {
                        avatarScript.DepleteFuel(fuelRate * Time.deltaTime, 0);
                    }
                }
                else if (m_fireType == fireType.microMissile) {
                    if (!(fireTime > 0)) {
                        fireTime = fireRate;
                        // Missiles are launched by the component on projectileSpawn itself. No
                        // newParticle is set here, so muzzle types 2 and 3 show no flash for this
                        // type.
                        projectileSpawn.SendMessage("LaunchMissile", avatarScript.getAverageVelocity());
                        if (usesFuel) {
                            avatarScript.DepleteFuel(fuelRate * fireCount, 0.25f);
                        }
                    }
                }
                if (muzzleType == 0) {
                    muzzleTime -= Time.deltaTime;
                    // Reads as (emitter and countdown expired) or newParticle. Continuous emitters
                    // flash every lightFlashDuration seconds, and adding the interval instead of
                    // resetting it keeps the rhythm steady across uneven frames. Discrete shots
                    // flash at once.
                    if (m_fireType == fireType.emitter && muzzleTime < 0 || newParticle) {
                        muzzleTime += lightFlashDuration;
                        // Five short flash particles: one pushed backward, four pushed diagonally
                        // outward, each with a randomised size and lifetime.
                        muzzleParticles.particleEmitter.Emit(new Vector3(0, 0, 0), new Vector3(0f, 0f, -0.1f), muzzleFlashSize * UnityEngine.Random.Range(1.1f, 1.2f), lightFlashDuration * 0.6f, Color.white);
                        muzzleParticles.particleEmitter.Emit(new Vector3(0, 0, 0), new Vector3(-0.1f, -0.1f, -0.05f), muzzleFlashSize * UnityEngine.Random.Range(0.9f, 1.1f), lightFlashDuration * UnityEngine.Random.Range(0.4f, 0.6f), Color.white);
                        muzzleParticles.particleEmitter.Emit(new Vector3(0, 0, 0), new Vector3(0.1f, -0.1f, -0.05f), muzzleFlashSize * UnityEngine.Random.Range(0.9f, 1.1f), lightFlashDuration * UnityEngine.Random.Range(0.4f, 0.6f), Color.white);
                        muzzleParticles.particleEmitter.Emit(new Vector3(0, 0, 0), new Vector3(0.1f, 0.1f, -0.05f), muzzleFlashSize * UnityEngine.Random.Range(0.9f, 1.1f), lightFlashDuration * UnityEngine.Random.Range(0.4f, 0.6f), Color.white);
                        muzzleParticles.particleEmitter.Emit(new Vector3(0, 0, 0), new Vector3(-0.1f, 0.1f, -0.05f), muzzleFlashSize * UnityEngine.Random.Range(0.9f, 1.1f), lightFlashDuration * UnityEngine.Random.Range(0.4f, 0.6f), Color.white);
                        if (m_fireLight) {
                            m_fireLight.Rewind();
                            m_fireLight.Play();
                            m_fireLight.transform.position = this.transform.TransformPoint(m_fireLightPosition);
                        }
                    }
                    if (m_fireLight) {
                        // A random rotation every firing frame makes the light flicker.
                        m_fireLight.transform.rotation = UnityEngine.Random.rotation;
                    }
                }
                else if (muzzleType == 1) {
                    // The idle emitter for muzzle type 1 is off while firing; the light takes over
                    // instead.
                    muzzleParticles.particleEmitter.emit = false;
                    if (m_fireLight) {
                        if (!m_firing) {
                            // On the first firing frame the "on" clip restarts and fades in.
                            m_fireLight.Rewind("on");
                            m_fireLight.CrossFade("on", 0.066f);
                        }
                        else if (!m_fireLight.IsPlaying("hold") && !(m_fireLight["on"].time <= m_fireLight["on"].length)) {
                            m_fireLight.Play("hold");
                        }
                        // The light follows the centre of the live fire particles, so it tracks a
                        // moving stream rather than the barrel.
                        m_fireLight.transform.position = GetAverageFireParticlePosition();
                        m_fireLight.transform.rotation = UnityEngine.Random.rotation;
                    }
                }
                else if (muzzleType == 2) {
                    if (newParticle) {
                        muzzleParticles.particleEmitter.Emit(new Vector3(0, 0, 0), new Vector3(0f, 0f, -0.1f), muzzleFlashSize * 2 + UnityEngine.Random.value * 0.1f, 0.15f, Color.white);
                        if (m_fireLight) {
                            m_fireLight.Rewind();
                            m_fireLight.Play();
                            m_fireLight.transform.position = this.transform.TransformPoint(m_fireLightPosition);
                        }
                    }
                    if (m_fireLight) {
                        m_fireLight.transform.rotation = UnityEngine.Random.rotation;
                    }
                }
                else if (muzzleType == 3) {
                    if (newParticle) {
                        for (int i = 0; i < fireCount; i++) {
                            float offset = i - (fireCount - 1) * 0.5f;
                            // One flash per pellet, spaced vertically by the same centred offsets
                            // as the spreadshot pellets.
                            muzzleParticles.particleEmitter.Emit(new Vector3(0, 0, 0), new Vector3(0f, offset * -0.06f, -0.1f), muzzleFlashSize + UnityEngine.Random.value * 0.1f, 0.05f, Color.white);
                        }
                        if (m_fireLight) {
                            m_fireLight.Rewind();
                            m_fireLight.Play();
                            m_fireLight.transform.position = this.transform.TransformPoint(m_fireLightPosition);
                        }
                    }
                    if (m_fireLight) {
                        m_fireLight.transform.rotation = UnityEngine.Random.rotation;
                    }
                }
                // Marks this frame as firing; the next frame uses it to skip first-frame setup,
                // and the release branch uses it to run shutdown once.
                m_firing = true;
            }
            else {
                // Only looping sounds are stopped on release; one-shot sounds play to their end.
                if (weaponSound != null && weaponSoundType == weaponSoundTypes.loop && weaponSound.isPlaying) {
                    weaponSound.Stop();
                }
                if (m_firing) {
                    fireParticles.particleEmitter.emit = false;
                    if (fireSmokeParticles) {
                        fireSmokeParticles.particleEmitter.emit = false;
                    }
                    if (muzzleType == 1) {
                        muzzleParticles.particleEmitter.emit = true;
                        if (m_fireLight) {
                            m_fireLight.CrossFade("off", 0.166f);
                        }
                    }
                    if (brassParticles != null) {
                        brassParticles.particleEmitter.emit = false;
                    }
                    m_firing = false;
                }
                // On each frame without fire input while the beam is active, endLaser is started
                // on it.
                if (m_fireType == fireType.laser && projectileSpawn.gameObject.activeInHierarchy) {
                    StartCoroutine_Auto(((laserBehaviour)projectileSpawn.GetComponent(typeof(laserBehaviour))).endLaser());
                }
            }
        }
    }
    
    /// <summary>
    /// Mean of the live particle positions, or the emitter position when none are alive: particles
    /// at (0,0,0) and (2,0,4) give (1,0,2).
    /// </summary>
    public virtual Vector3 GetAverageFireParticlePosition() {
        Particle[] particles = fireParticles.particleEmitter.particles;
        Vector3 returnPosition;
        if (particles.Length == 0) {
            returnPosition = fireParticles.position;
        }
        else {
            Vector3 averagePosition = Vector3.zero;
            foreach (Particle particle in particles)
            {
                averagePosition += particle.position;
            }
            averagePosition /= particles.Length;
            returnPosition = averagePosition;
        }
        return returnPosition;
    }
    
    /// <summary>
    /// Runs after the owner's movement, so the emitter faces the latest aim and new particles
    /// inherit the owner's current rigidbody velocity.
    /// </summary>
    public virtual void LateUpdate() {
        if (activated && avatarScript != null) {
            fireParticles.transform.rotation = avatarScript.getAim();
            fireParticles.particleEmitter.worldVelocity = aimTarget.rigidbody.velocity;
        }
    }
    
    /// <summary>
    /// newRank indexes every upgrade table, so each table needs an entry for it. Applying the same
    /// rank twice yields the same state, since values are assigned, not added.
    /// </summary>
    public virtual void setRankUpgrade(int newRank) {
        bool updateLaser = false;
        foreach (upgradeType item in rankUpgrades)
        {
            upgradeTypes type = item.upgrade;
            if (type == upgradeTypes.emitterSize) {
                fireParticles.particleEmitter.minSize = item.upgradeValue[newRank];
                fireParticles.particleEmitter.maxSize = item.upgradeValue[newRank];
            }
            else if (type == upgradeTypes.emitterWidth) {
                float newWidth = item.upgradeValue[newRank];
                Vector3 scaleTemp = fireParticles.transform.localScale;
                scaleTemp.x = newWidth;
                fireParticles.transform.localScale = scaleTemp;
            }
            else if (type == upgradeTypes.emitterRate) {
                // Continuous emitter weapons change their particles per second here, since they do
                // not use fireRate.
                fireParticles.particleEmitter.minEmission = item.upgradeValue[newRank];
                fireParticles.particleEmitter.maxEmission = item.upgradeValue[newRank];
            }
            else if (type == upgradeTypes.emitterSpread) {
                float spread = item.upgradeValue[newRank];
                Vector3 rndVelocityTemp = fireParticles.particleEmitter.rndVelocity;
                rndVelocityTemp.x = spread;
                fireParticles.particleEmitter.rndVelocity = rndVelocityTemp;
            }
            else if (type == upgradeTypes.emitterVelocity) {
                float velocity = item.upgradeValue[newRank];
                Vector3 directionTemp = fireParticles.particleEmitter.localVelocity;
                directionTemp.z = velocity;
                fireParticles.particleEmitter.localVelocity = directionTemp;
            }
            else if (type == upgradeTypes.fireCount) {
                // Upgrade values are floats, so counts are rounded: 2.6 becomes 3. The carbine
                // also passes the count to its particle damage.
                fireCount = Mathf.RoundToInt(item.upgradeValue[newRank]);
                if (m_fireType == fireType.carbine) {
                    fireParticles.SendMessage("SetDamage", fireCount);
                }
            }
            else if (type == upgradeTypes.fireRate) {
                fireRate = item.upgradeValue[newRank];
            }
            else if (type == upgradeTypes.bulletSpeed) {
                ((bullet_seek)fireParticles.GetComponent(typeof(bullet_seek))).bulletSpeed = item.upgradeValue[newRank];
            }
            else if (type == upgradeTypes.fireForce) {
                fireForce = item.upgradeValue[newRank];
            }
            else if (type == upgradeTypes.trailWidth) {
                trailWidth = item.upgradeValue[newRank];
            }
            else if (type == upgradeTypes.laserWidthMin) {
                m_laserWidth.x = item.upgradeValue[newRank];
                updateLaser = true;
            }
            else if (type == upgradeTypes.laserWidthMax) {
                m_laserWidth.y = item.upgradeValue[newRank];
                updateLaser = true;
            }
            else if (type == upgradeTypes.laserDamageMin) {
                if (item.upgradeValue[newRank] != 0) {
                    // Laser damage is stored as the reciprocal of the table value: 4 becomes 0.25.
                    // A zero entry is skipped and leaves the previous value.
                    m_laserDamage.x = 1 / item.upgradeValue[newRank];
                    updateLaser = true;
                }
            }
            else if (type == upgradeTypes.laserDamageMax) {
                if (item.upgradeValue[newRank] != 0) {
                    m_laserDamage.y = 1 / item.upgradeValue[newRank];
                    updateLaser = true;
                }
            }
            else if (type == upgradeTypes.visibilityFactor) {
                m_visibilityFactor = item.upgradeValue[newRank];
            }
        }
        // Only an active beam is updated now; a hidden beam receives the new values when Update
        // next switches it on.
        if (updateLaser && projectileSpawn.gameObject.activeInHierarchy) {
            projectileSpawn.SendMessage("setLaserWidth", m_laserWidth);
            projectileSpawn.SendMessage("setLaserDamage", m_laserDamage);
        }
        // Swapping the clip keeps a playing sound at the same playback time, so a rank change
        // mid-fire does not restart the audio. Ranks past the end of the table keep the current
        // clip. weaponSound is used without a null check here.
        if (weaponSoundUpgrades.Length > newRank) {
            float time = 0;
            bool play = false;
            if (weaponSound.isPlaying) {
                play = true;
                time = weaponSound.time;
            }
            weaponSound.clip = weaponSoundUpgrades[newRank];
            if (play) {
                weaponSound.Play();
                weaponSound.time = time;
            }
        }
    }
    
    public virtual float getRangeMinimum() {
        return m_rangeMinimum;
    }
    
    public virtual float getRangeOptimal() {
        return m_rangeOptimal;
    }
    
    public  virtual   void Main() {
    }
}
