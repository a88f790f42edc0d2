/*
 * Runs one player avatar frame by frame. It reads human or AI input, picks an aim and facing, and
 * builds a movement vector that FixedUpdate turns into rigidbody velocity. It also blends the run
 * and fire animations and runs health regeneration, weapon fuel, rank levels, powerups, dialogue
 * posing and voice barks. setup supplies the id, input source and both weapons that Start, Update
 * and the event methods rely on. Start caches scene objects and maxima and plays the spawn drop,
 * and StageStart later enters the normal state. Public entry points such as InflictDamage,
 * addRankPoint, DepleteFuel and the dialogue calls change the shared state and start coroutines
 * for the timed swap and resurrection sequences.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class cactus_behaviour : MonoBehaviour
{
    /// <summary>
    /// Created in Awake only when shadowBone is set. Spawn, walk, swap and knockdown sounds all
    /// share it, so starting one replaces whatever was playing.
    /// </summary>
    private AudioSource m_audio;
    public audioDefinition m_soundSpawn;
    public audioDefinition m_soundWalk;
    public audioDefinition m_soundWeaponSwap;
    public audioDefinition m_soundKnockdown;
    /// <summary>
    /// Playback time of the strongest run clip on the previous frame. When the time goes backwards
    /// the loop has wrapped, and the footstep sound is restarted.
    /// </summary>
    private float m_lastMovementTime;
    public Transform fpsCamera;
    public Transform headBone;
    public Transform[] spineBone;
    public bool thirdPerson;
    /// <summary>
    /// Vertical look pitch in degrees for the first-person camera, clamped to ±60. LateUpdate
    /// spreads it over the spine bones and getAim applies it.
    /// </summary>
    private float tiltAngle;
    /// <summary>
    /// When true, Mouse Y and stick pitch are inverted. Start reads it from DebugGUI, and only when
    /// fpsCamera is set.
    /// </summary>
    private bool fpsAxis;
    public int playerID;
    private bool deathmatch;
    /// <summary>
    /// One-frame flag set by facingLock. The next Update skips body rotation and clears it.
    /// </summary>
    private bool m_facingLock;
    public bool aiControl;
    /// <summary>
    /// The AI's fire decision, recomputed every Update and copied into fireInput for AI-controlled
    /// avatars.
    /// </summary>
    private bool aiControlFire;
    /// <summary>
    /// Seconds the AI waits before it considers swapping to the secondary weapon. It is drawn at
    /// random from 1 to 10 in setup and again after each AI swap.
    /// </summary>
    private float aiAltFireDelay;
    private ParticleEmitter enemyBulletParticles;
    private ParticleEmitter enemyMissileTargetParticles;
    /// <summary>
    /// Smoothed AI stick. It moves toward the raw steering input at 5 per second, so the AI's
    /// direction changes gradually.
    /// </summary>
    private Vector2 aiMovement;
    private bool multiplayer;
    private inputType m_input;
    public Transform bodyMesh;
    public float moveAccel;
    public float turnAccel;
    public float moveSpeed;
    public float spawnImpactTime;
    /// <summary>
    /// Drives Update's state machine. Comparisons such as "&lt;= avatarState.weaponChange" rely on
    /// enum order: the states at or below weaponChange count as controllable, targetable and
    /// damageable.
    /// </summary>
    private avatarState m_characterState;
    /// <summary>
    /// Seconds of invulnerability left. Damage needs it to be exactly 0, so Update clamps it to 0
    /// rather than letting it go negative. The same value drives the body glow.
    /// </summary>
    private float invincibleTime;
    private bool m_stageCleared;
    /// <summary>
    /// Resurrection progress while knocked down. It starts at -0.1 and the Resurrect coroutine
    /// fires once it passes 1. It doubles as the resurrect clip time in seconds.
    /// </summary>
    private float resurrectCharge;
    /// <summary>
    /// Grace period in seconds after a resurrect button press before resurrectCharge starts
    /// draining.
    /// </summary>
    private float resurrectChargeDecay;
    /// <summary>
    /// Trigger states from the previous frame, used to turn held triggers into one-frame press
    /// edges.
    /// </summary>
    private bool m_controlFireDownLast;
    private bool m_controlWeaponSwapDownLast;
    /// <summary>
    /// Gates features by threshold. Below 1 the rank decays. Below 2 swapping is allowed. Below 3
    /// firing is allowed. Above 0 knockdown is prevented. Above 1 fuel exhaustion is refunded. At
    /// exactly 3 the weapon is deactivated.
    /// </summary>
    private int tutorialState;
    private bool m_tutorialFuelUsed;
    /// <summary>
    /// Yaw at the start of the stage-clear pose. finalAngle comes from the camera mover's EndStage,
    /// and the body turns to finalAngle + 180.
    /// </summary>
    private float originalAngle;
    private float finalAngle;
    /// <summary>
    /// Yaw in degrees the body turns toward. Mouse, stick, auto-aim and dialogue all write it, and
    /// getAimPredictive reads it.
    /// </summary>
    private float wantedAngle;
    /// <summary>
    /// Starts at the default 0 and rises to 1 over one second of controllable play. It scales both
    /// turn rate and movement input, so control eases in.
    /// </summary>
    private float turnRateRamp;
    /// <summary>
    /// True while the mouse, not the right stick, owns aiming. It starts true.
    /// </summary>
    private bool mouseOverride;
    /// <summary>
    /// Seconds of manual aim left before auto-aim may take over. A stick sets it to 0.1, mouse
    /// movement to 3, and a switch from mouse to stick to 1.
    /// </summary>
    private float angleTimeout;
    private Transform cameraMover;
    /// <summary>
    /// Starts as the inspector value (default 5), which Start copies into maxHitPoints. A value
    /// below 0 means knocked down, and the resurrect sequence drives it from -0.1 upward.
    /// </summary>
    public float hitPoints;
    private float maxHitPoints;
    public float rechargeDelay;
    public float rechargeRate;
    /// <summary>
    /// Countdown after the last hit before regeneration starts. Every accepted hit resets it to
    /// rechargeDelay (default 10 s).
    /// </summary>
    private float rechargeDelayTime;
    /// <summary>
    /// Slide velocity applied during knockdown. FixedUpdate scales it by 0.9 each physics step
    /// until it drops under 0.1.
    /// </summary>
    private Vector3 m_knockdownVelocity;
    /// <summary>
    /// Cooling fuel for the non-fuel weapon: it refills while that weapon is primary. Start
    /// captures the initial 10 as fuelMax. DepleteFuel floors it at 0 and can force a swap when it
    /// runs out.
    /// </summary>
    private float fuel;
    private float fuelMax;
    public float fuelRechargeRate;
    public ParticleEmitter m_weaponCool;
    public Transform fuelMeter;
    /// <summary>
    /// Visibility of the fuel meter, from 0 to 1. It rises at 4 per second and falls at 2 per
    /// second toward the target Update chooses.
    /// </summary>
    private float fuelVis;
    /// <summary>
    /// Displayed fuel. It trails downward at 20 units per second but jumps up at once, so drains
    /// animate and refills do not.
    /// </summary>
    private float fuelFloat;
    /// <summary>
    /// Progress toward the next rank, from 0 to 1. The per-point gain shrinks at higher levels, and
    /// crossing 1 or 0 calls rankEvaluate.
    /// </summary>
    private float rank;
    /// <summary>
    /// Rank level, from 0 to 3. It selects which armour pieces are shown and the weapon upgrade
    /// sent to both guns.
    /// </summary>
    private int rankLevel;
    /// <summary>
    /// Delay before rank decays. It counts down at 0.25 per second, so 1 holds the rank for 4 s and
    /// the 5 set on promotion holds it for 20 s.
    /// </summary>
    private float rankDrain;
    public Transform rankUp;
    public Transform rankDown;
    public Transform[] rankArmour1;
    public Transform[] rankArmour2;
    public Transform rankArmour3;
    private float rankPulse;
    private float rankPulseStrength;
    /// <summary>
    /// Seconds left after a promotion, passed to playVolt along with each rank point.
    /// </summary>
    private float rankMute;
    public Transform pressStart;
    private Vector3 m_averageVelocityVector;
    /// <summary>
    /// Desired world-space move direction with magnitude at most 1. Update builds it and
    /// FixedUpdate multiplies it by speed.
    /// </summary>
    private Vector3 moveVector;
    private Transform weaponPrimary;
    private Transform weaponSecondary;
    public Transform damageParticles;
    public Transform resurrectLight;
    public Transform resurrectShockwave;
    public Animation weaponSwapNode;
    public Transform weaponSwapNodePrimary;
    public Transform weaponSwapNodeSecondary;
    public Transform shadowBone;
    public float shadowSize;
    private float shadowAlpha;
    public bulletCatcherBehaviour bulletCatcher;
    public Material damageFlashMat;
    /// <summary>
    /// The body's normal material, saved in Start. The damage flash restores it, and it receives
    /// the _Glow and _Indicator colours.
    /// </summary>
    private Material originalMat;
    private bool damageFlash;
    public Light[] healthIndicatorLights;
    /// <summary>
    /// Blend from 0 to 1 for the health lights' intensity (1 to 2) and range (0.1 to 0.3). It grows
    /// during regeneration and fades otherwise.
    /// </summary>
    private float healthIndicatorValue;
    /// <summary>
    /// Multiplier in setIndicatorColor that scales the indicator colour toward black. setLevelTime
    /// makes it oscillate, and other paths reset it to 1.
    /// </summary>
    private float healthIndicatorFlash;
    private bool firing;
    private bool m_firingInput;
    /// <summary>
    /// Selects the recoil animation. Types 0 and 1 start a held assault or stream clip in Update.
    /// Types 2 and 3 replay the shotgun or grenade clip in fire().
    /// </summary>
    private int weaponAnimationType;
    private bool weaponUsesFuel;
    /// <summary>
    /// Time the weapon's options keep firing after the trigger is released. weaponOptionFireTime
    /// counts from 0 back up to it.
    /// </summary>
    private float weaponOptionFireDelay;
    private float weaponOptionFireTime;
    public Transform laserSightPrefab;
    public Transform m_cameraBone;
    /// <summary>
    /// Set when dialogue arrives while the avatar cannot enter dialogue yet. The weapon swap end,
    /// the resurrect end and the auto resurrect charge all honour it.
    /// </summary>
    private bool m_dialoguePending;
    private bool m_dialogueSpeaking;
    private float m_dialogueFacingStart;
    /// <summary>
    /// Target yaw for dialogue. An exact -1 is the "no turn" marker tested in dialogueStart.
    /// </summary>
    private float m_dialogueFacing;
    private float m_dialogueFacingPercent;
    /// <summary>
    /// A 0.25 s window after dialogue ends. It keeps getCharacterTalking true and suppresses a
    /// keyboard swap that is still held.
    /// </summary>
    private float m_dialogueCooldown;
    private Transform powerupOptionRight;
    private Transform powerupOptionLeft;
    private float powerupSpeedLength;
    public Transform powerupWingsPrefab;
    private bool powerupSpeed;
    private float powerupSpeedTime;
    private float powerupSpeedRamp;
    private Transform powerupWings;
    /// <summary>
    /// Counts hits taken under the speed powerup. When it is at 0 or below, the next hit is
    /// absorbed and it resets to 2.
    /// </summary>
    private int powerupSpeedSoak;
    private bool slowdown;
    private float slowdownTime;
    private HUDBehaviour hudScript;
    private object lastMenuSwitch;
    private GameObject cameraShake;
    /// <summary>
    /// Read from PlayerPrefs in setup. It lets the auto-aim branch run once angleTimeout reaches 0.
    /// </summary>
    private bool autoAimActive;
    private Transform autoAimTarget;
    /// <summary>
    /// Set to 1 when a new auto-aim target is acquired and decays at 1 per second. It controls how
    /// quickly wantedAngle snaps onto the target.
    /// </summary>
    private float autoAimAquire;
    public AudioClip audioHealthWarning;
    public AudioClip audioHealthRecharge;
    public AudioClip audioHealthDeath;
    private AudioSource audioHealthSource;
    private float audioHealthPitch;
    private AudioSource m_voiceSource;
    /// <summary>
    /// A single-slot voice queue. Update plays it once m_voiceSource is idle, and a later normal
    /// bark overwrites it.
    /// </summary>
    private AudioClip m_voiceQueue;
    public float m_voiceVolume;
    public VoiceBank m_voicePickupFirepower;
    public VoiceBank m_voicePickupFirepowerE;
    public VoiceBank m_voicePickupAccelerate;
    public VoiceBank m_voicePickupAccelerateE;
    public VoiceBank m_voicePickupShutdown;
    public VoiceBank m_voiceBattery;
    public VoiceBank m_voicePowerUp;
    public VoiceBank m_voicePowerMax;
    public VoiceBank m_voiceHurt;
    public VoiceBank m_voiceKnockdown;
    public VoiceBank m_voiceTimeOver;
    public VoiceBank m_voiceTimeAppear;
    public VoiceBank m_voiceTimeDisappear;
    public VoiceBank m_voiceCrown;
    public VoiceBank m_voiceCrownRecover;
    public VoiceBank m_voiceChain;
    public float m_crownRecoverTime;
    /// <summary>
    /// Cooldown that stops the crown-recover bark from repeating within m_crownRecoverTime seconds.
    /// </summary>
    private float m_crownRecoverTimer;
    private Color silhouetteColor;
    private Transform playerIcon;
    public AudioClip[] hitSounds;
    public float hitDelay;
    public int hitQueue;
    /// <summary>
    /// Minimum gap before the next immediate hit sound. Each played hit resets it to hitDelay, and
    /// Update counts it down.
    /// </summary>
    private float hitDelayTime;
    private AudioSource hitBank;
    /// <summary>
    /// Hit sounds scheduled but not yet played, capped at hitQueue by playHit.
    /// </summary>
    private int hitsToPlay;
    private int lastHit;
    private bool m_pushed;
    private pushType m_pushedType;
    private Transform m_pushedOrigin;
    private Vector3 m_pushedVector;
    /// <summary>
    /// Push strength falls from 0.5 at this distance from m_pushedOrigin to 0 at m_pushedMaximum.
    /// </summary>
    private float m_pushedDeadzone;
    private float m_pushedMaximum;

    /// <summary>
    /// Field defaults. Unity's serializer replaces the public ones with inspector values where they
    /// are set.
    /// </summary>
    public cactus_behaviour()
    {
        this.moveAccel = 15f;
        this.turnAccel = 7f;
        this.moveSpeed = 2.5f;
        this.spawnImpactTime = 1f;
        this.m_characterState = avatarState.normal;
        this.mouseOverride = true;
        this.hitPoints = 5f;
        this.rechargeDelay = (float) 10;
        this.rechargeRate = (float) 2;
        this.m_knockdownVelocity = Vector3.zero;
        this.fuel = 10f;
        this.fuelRechargeRate = 2f;
        this.moveVector = Vector3.zero;
        this.shadowSize = 0.5f;
        this.shadowAlpha = 1f;
        this.healthIndicatorFlash = 1f;
        this.m_dialogueFacing = -1f;
        this.powerupSpeedLength = 15f;
        this.powerupSpeedRamp = 1f;
        this.m_voiceVolume = 1f;
        this.m_crownRecoverTime = 5f;
        this.hitDelay = 0.0666f;
        this.hitQueue = 5;
        this.m_pushedVector = Vector3.zero;
    }

    public virtual void setup(int id, inputType _input, bool aiControlMode, Color silhouette, Transform _primaryWeapon, Transform _secondaryWeapon)
    {
        this.playerID = id;
        this.m_input = _input;
        this.aiControl = aiControlMode;
        // The key is built from a 1-based player number, so id 0 reads "p1AimAssist". The default
        // 0 leaves auto-aim off.
        if (PlayerPrefs.GetInt("p" + (this.playerID + 1) + "AimAssist", 0) == 1)
        {
            this.autoAimActive = true;
        }
        else
        {
            this.autoAimActive = false;
        }
        this.silhouetteColor = silhouette;
        // The silhouette colour goes into the body shader. setSilhouetteEnable changes only its
        // alpha later.
        this.bodyMesh.renderer.material.SetColor("_Silhouette", silhouette);
        if (this.aiControl)
        {
            // AI-only setup. enemyBulletParticles must exist because AI steering reads its
            // particles every frame. The missile target emitter is optional and checked before
            // use.
            this.aiAltFireDelay = UnityEngine.Random.Range(1f, (float) 10);
            this.enemyBulletParticles = GameObject.Find("enemyBulletParticles").particleEmitter;
            GameObject targetParticles = GameObject.Find("targetParticles");
            if (targetParticles)
            {
                this.enemyMissileTargetParticles = targetParticles.particleEmitter;
            }
        }
        // Mount points: the right hand holds the active (primary) gun, and a spine bone carries
        // the stowed secondary.
        Transform weapon1 = base.transform.Find("CactusBip/CactusBip Spine/CactusBip Spine1/CactusBip R Clavicle/CactusBip R UpperArm/CactusBip R Forearm/CactusBip R Hand/CactusBip Weapon1");
        Transform weapon2 = base.transform.Find("CactusBip/CactusBip Spine/CactusBip Spine1/CactusBip Weapon2");
        // Each gun is instantiated and registered with this avatar, its input and its colour
        // before it is parented and zeroed onto its bone.
        this.weaponPrimary = (Transform) UnityEngine.Object.Instantiate(_primaryWeapon);
        ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).Register(base.transform, this.m_input, this.aiControl, this.silhouetteColor);
        this.weaponPrimary.parent = weapon1;
        this.weaponPrimary.localRotation = Quaternion.identity;
        this.weaponPrimary.localPosition = Vector3.zero;
        ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).setRankUpgrade(0);
        this.weaponAnimationType = ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).getAnimationType();
        this.weaponUsesFuel = ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).getUsesFuel();
        this.weaponOptionFireDelay = ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).getOptionFireDelay();
        // Starting the option timer at the full delay makes getFiring follow the raw trigger until
        // the first release.
        this.weaponOptionFireTime = this.weaponOptionFireDelay;
        this.weaponSecondary = (Transform) UnityEngine.Object.Instantiate(_secondaryWeapon);
        ((gun_behaviour) this.weaponSecondary.GetComponent(typeof(gun_behaviour))).Register(base.transform, this.m_input, this.aiControl, this.silhouetteColor);
        this.weaponSecondary.parent = weapon2;
        this.weaponSecondary.localRotation = Quaternion.identity;
        this.weaponSecondary.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Parents the icon so it follows the avatar. StageStart, Resurrect and knockdown play its
    /// animations.
    /// </summary>
    public virtual void attachPlayerIcon(Transform icon)
    {
        icon.parent = base.transform;
        this.playerIcon = icon;
    }

    /// <summary>
    /// Only the alpha changes: 0.5 shows the silhouette and 0 hides it. The body and both guns get
    /// the same colour so they stay consistent.
    /// </summary>
    public virtual void setSilhouetteEnable(bool _value)
    {
        if (_value)
        {
            this.silhouetteColor = new Color(this.silhouetteColor.r, this.silhouetteColor.g, this.silhouetteColor.b, 0.5f);
        }
        else
        {
            this.silhouetteColor = new Color(this.silhouetteColor.r, this.silhouetteColor.g, this.silhouetteColor.b, (float) 0);
        }
        this.bodyMesh.renderer.material.SetColor("_Silhouette", this.silhouetteColor);
        ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).setSilhouette(this.silhouetteColor);
        ((gun_behaviour) this.weaponSecondary.GetComponent(typeof(gun_behaviour))).setSilhouette(this.silhouetteColor);
    }

    public virtual Color getSilhouette()
    {
        return this.silhouetteColor;
    }

    /// <summary>
    /// Hit sounds get their own child AudioSource so they overlap other sounds. Its volume is read
    /// from the SFX setting only here.
    /// </summary>
    public virtual void Awake()
    {
        GameObject effectObject = null;
        effectObject = new GameObject("hitEffect");
        effectObject.transform.parent = base.transform;
        this.hitBank = (AudioSource) effectObject.AddComponent(typeof(AudioSource));
        this.hitBank.loop = false;
        this.hitBank.playOnAwake = false;
        this.hitBank.priority = 1;
        this.hitBank.panLevel = 0.25f;
        this.hitBank.volume = GameManager.getVolumeSFX();
        // The main sound source lives on the shadow bone, and a volumeSet tagged sfx is added
        // beside it. Without shadowBone m_audio stays null, and PlaySound and the footsteps do
        // nothing.
        if (this.shadowBone)
        {
            this.m_audio = (AudioSource) this.shadowBone.gameObject.AddComponent(typeof(AudioSource));
            this.m_audio.playOnAwake = false;
            this.m_audio.priority = 100;
            volumeSet volset = (volumeSet) this.shadowBone.gameObject.AddComponent(typeof(volumeSet));
            volset.m_volumeType = volumeType.sfx;
        }
    }

    /// <summary>
    /// A definition with no clip stops the current sound instead of playing, so an empty definition
    /// acts as a stop.
    /// </summary>
    public virtual void PlaySound(audioDefinition _audio)
    {
        if (this.m_audio)
        {
            if (_audio.m_clip)
            {
                this.m_audio.clip = _audio.m_clip;
                this.m_audio.minDistance = _audio.m_minDistance;
                this.m_audio.volume = _audio.m_volume * GameManager.getVolumeSFX();
                this.m_audio.Play();
            }
            else
            {
                this.m_audio.Stop();
            }
        }
    }

    /// <summary>
    /// Coroutine. The inspector hitPoints and fuel become the maxima here, so any change to those
    /// fields made after Start does not raise the caps.
    /// </summary>
    public virtual IEnumerator Start()
    {
        if (this.fpsCamera != null)
        {
            // DebugGUI is looked up only when a first-person camera exists, to read the pitch
            // inversion preference.
            DebugGUI gui = (DebugGUI) GameObject.Find("GameManager(Clone)").GetComponent(typeof(DebugGUI));
            this.fpsAxis = gui.getFpsAxis();
        }
        this.cameraMover = GameObject.Find("Main Camera Mover").transform;
        this.hudScript = (HUDBehaviour) GameObject.FindWithTag("hud").GetComponent(typeof(HUDBehaviour));
        this.bulletCatcher.registerEnemyScript(this);
        this.originalMat = this.bodyMesh.renderer.material;
        this.maxHitPoints = this.hitPoints;
        this.fuelMax = this.fuel;
        this.hudScript.SetHealth(this.playerID, this.hitPoints / this.maxHitPoints);
        // The fire clips are additive on layer 10, so recoil plays on top of the run blend. The
        // swap (12) and spawn (13) clips sit on higher layers and take precedence.
        this.animation["gun_assault_fire"].layer = 10;
        this.animation["gun_assault_fire"].blendMode = AnimationBlendMode.Additive;
        this.animation["gun_stream_fire"].layer = 10;
        this.animation["gun_stream_fire"].blendMode = AnimationBlendMode.Additive;
        this.animation["gun_shotgun_fire"].layer = 10;
        this.animation["gun_shotgun_fire"].blendMode = AnimationBlendMode.Additive;
        this.animation["gun_grenade_fire"].layer = 10;
        this.animation["gun_grenade_fire"].blendMode = AnimationBlendMode.Additive;
        this.animation["weapon_swap"].layer = 12;
        this.cameraShake = GameObject.Find("Main Camera Shake");
        this.pressStart.gameObject.SetActive(false);
        this.audioHealthSource = (AudioSource) base.gameObject.AddComponent(typeof(AudioSource));
        this.audioHealthSource.loop = true;
        this.audioHealthSource.playOnAwake = false;
        this.audioHealthSource.priority = 10;
        this.audioHealthSource.minDistance = 10f;
        if (this.audioHealthWarning)
        {
            this.audioHealthSource.clip = this.audioHealthWarning;
        }
        // Voice output has its own source so barks never cut off effect sounds. A zero voice
        // volume mutes it outright.
        this.m_voiceSource = (AudioSource) base.gameObject.AddComponent(typeof(AudioSource));
        this.m_voiceSource.playOnAwake = false;
        this.m_voiceSource.priority = 10;
        this.m_voiceSource.minDistance = 10f;
        this.m_voiceSource.volume = this.m_voiceVolume * GameManager.getVolumeVoice();
        if (this.m_voiceSource.volume == 0)
        {
            this.m_voiceSource.mute = true;
        }
        // Spawning keeps Update in its spawn branch and out of the controllable states until
        // StageStart sets normal.
        this.m_characterState = avatarState.spawning;
        this.animation["spawn_drop"].layer = 13;
        this.animation["spawn_idle"].layer = 13;
        this.animation.Play("spawn_drop");
        this.PlaySound(this.m_soundSpawn);
        // After the impact delay, the shockwave and rumble play only if spawn_drop is still
        // running, so an interrupted drop gets no impact.
        if (this.spawnImpactTime != 0)
        {
            yield return new WaitForSeconds(this.spawnImpactTime);
            if (this.animation.IsPlaying("spawn_drop"))
            {
                GameObject.Find("damageParticles").SendMessage("ShockwaveSmall", this.shadowBone.position);
                InputManager.AddVibration(this.m_input, 0.25f, 0.55f, 0f, 0.55f, 0f);
            }
        }
    }

    public virtual bool getAiControlFire()
    {
        return this.aiControlFire;
    }

    /// <summary>
    /// Returns this AI's current target only to a caller with a higher player id. Later AIs can
    /// therefore see which enemies the earlier ones are attacking.
    /// </summary>
    public virtual Transform getAiTarget(int playerIDValue)
    {
        if (this.aiControl && (playerIDValue > this.playerID) && (this.autoAimTarget != null))
        {
            return this.autoAimTarget;
        }
        return null;
    }

    public virtual void Update()
    {
        // While time is paused, everything is skipped and only the health loop is muted, in the
        // else branch at the end.
        if (Time.timeScale != 0)
        {
            if (this.fpsCamera != null)
            {
                if (this.thirdPerson)
                {
                    // 0x200 is 1 << 9, so only colliders on layer 9 can block the third-person
                    // camera line.
                    int mask = 0x200;
                    RaycastHit hit = new RaycastHit();
                    if (Physics.Linecast(base.transform.TransformPoint(new Vector3((float) 0, 1f, (float) 0)), base.transform.TransformPoint(new Vector3((float) 0, 1f, -1.5f)), out hit, mask))
                    {
                        this.fpsCamera.position = base.transform.TransformPoint(new Vector3((float) 0, 1f, hit.distance - 0.01f));
                    }
                    else
                    {
                        // With nothing blocking, the camera sits 1 up and 1.5 behind the body.
                        this.fpsCamera.position = base.transform.TransformPoint(new Vector3((float) 0, 1f, -1.5f));
                    }
                    this.fpsCamera.localRotation = Quaternion.identity;
                    // Pitch is applied by orbiting the camera around the body about its right
                    // axis, after the rotation is reset.
                    this.fpsCamera.RotateAround(base.transform.position, base.transform.TransformDirection(Vector3.right), this.tiltAngle);
                }
                else
                {
                    this.fpsCamera.position = this.headBone.TransformPoint(new Vector3(-0.03f, -0.02f, (float) 0));
                    // Outside the controllable states the camera is raised and follows the head
                    // bone's rotation, with fixed 90° offsets, so the view rides animations such
                    // as knockdown.
                    if (this.m_characterState > avatarState.weaponChange)
                    {
                        this.fpsCamera.position = this.headBone.TransformPoint(new Vector3(-0.03f, 0.025f, (float) 0));
                        this.fpsCamera.eulerAngles = this.headBone.eulerAngles + new Vector3((float) 0, 90f, 90f);
                    }
                    else
                    {
                        this.fpsCamera.localRotation = Quaternion.identity;
                    }
                }
            }
            Vector2 moveInput = InputManager.MoveAxis(this.m_input);
            bool fireInput = InputManager.TriggerValue(this.m_input, triggerType.fire);
            bool swapInput = InputManager.TriggerValue(this.m_input, triggerType.swap);
            // anyPressed is true only on the frame fire or swap goes down, or when advance or back
            // is pressed. It must be computed before the Last flags below are overwritten. Only
            // the resurrect mashing uses it.
            bool anyPressed = !this.m_controlFireDownLast && fireInput;
            if (!anyPressed)
            {
                anyPressed = !this.m_controlWeaponSwapDownLast && swapInput;
            }
            if (!anyPressed)
            {
                anyPressed = InputManager.ButtonDown(this.m_input, buttonType.advance);
            }
            if (!anyPressed)
            {
                anyPressed = InputManager.ButtonDown(this.m_input, buttonType.back);
            }
            this.m_controlFireDownLast = fireInput;
            this.m_controlWeaponSwapDownLast = swapInput;
            // While the dialogue cooldown runs, a held keyboard swap is cleared. A swap key held
            // to dismiss dialogue therefore does not also swap weapons.
            if (((this.m_input == inputType.key_and_joypad) || (this.m_input == inputType.keyboard)) && (this.m_dialogueCooldown != 0.0) && swapInput && this.m_controlWeaponSwapDownLast)
            {
                swapInput = false;
                this.m_controlWeaponSwapDownLast = true;
            }
            Vector2 aimAxis = InputManager.JoypadAimAxis(this.m_input);
            // Joypad-only inputs aim with the stick: any deflection holds angleTimeout at 0.1 and
            // release lets it decay. Keyboard always aims with the mouse and keeps 3 s after
            // movement. Mixed key_and_joypad follows whichever device moved last.
            if ((this.m_input != inputType.none) && (this.m_input != inputType.keyboard) && (this.m_input != inputType.key_and_joypad))
            {
                this.mouseOverride = false;
                if (aimAxis.sqrMagnitude != 0)
                {
                    this.angleTimeout = 0.1f;
                }
                else
                {
                    this.angleTimeout = Mathf.Max((float) 0, this.angleTimeout - Time.deltaTime);
                }
            }
            else if (this.m_input == inputType.keyboard)
            {
                this.mouseOverride = true;
                // For pure keyboard, the timeout decays only while fire is released, so holding
                // fire keeps manual aim and blocks auto-aim.
                if ((Input.GetAxis("Mouse X") != 0) || (Input.GetAxis("Mouse Y") != 0))
                {
                    this.angleTimeout = 3f;
                }
                else if (!fireInput)
                {
                    this.angleTimeout = Mathf.Max((float) 0, this.angleTimeout - Time.deltaTime);
                }
            }
            else if (this.mouseOverride)
            {
                if (aimAxis.sqrMagnitude != 0)
                {
                    this.mouseOverride = false;
                    this.angleTimeout = 1f;
                }
                else if ((Input.GetAxis("Mouse X") != 0) || (Input.GetAxis("Mouse Y") != 0))
                {
                    this.angleTimeout = 3f;
                }
                else if (!fireInput)
                {
                    this.angleTimeout = Mathf.Max((float) 0, this.angleTimeout - Time.deltaTime);
                }
            }
            else if ((Input.GetAxis("Mouse X") != 0) || (Input.GetAxis("Mouse Y") != 0))
            {
                this.mouseOverride = true;
                this.angleTimeout = 3f;
            }
            else if (aimAxis.sqrMagnitude != 0)
            {
                this.angleTimeout = 0.1f;
            }
            else if (this.angleTimeout > 0)
            {
                this.angleTimeout = Mathf.Max((float) 0, this.angleTimeout - Time.deltaTime);
            }
            float targetAngle = 0;
            float shortest = float.PositiveInfinity;
            Transform hiddenTarget = null;
            // Manual aim applies when auto-aim is off or the manual timeout is still running, and
            // never for AI. Otherwise the branch below picks a target.
            if ((!this.autoAimActive || (this.angleTimeout != 0)) && !this.aiControl)
            {
                if (this.mouseOverride)
                {
                    if (this.fpsCamera == null)
                    {
                        // Top-down mouse aim intersects the mouse ray with the y=0 ground plane.
                        // Atan2(dx, dz) times 57.29578 (radians to degrees) gives a yaw where 0°
                        // is +z and 90° is +x, matching Unity's y rotation.
                        float enter = 0;
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        Plane groundPlane = new Plane(Vector3.up, Vector3.zero);
                        if (groundPlane.Raycast(ray, out enter))
                        {
                            Vector3 realMousePoint = ray.GetPoint(enter);
                            this.wantedAngle = (Mathf.Atan2(realMousePoint.x - base.transform.position.x, realMousePoint.z - base.transform.position.z) * 57.29578f);
                        }
                        else
                        {
                            // If the ray misses the ground plane, it falls back to the
                            // screen-space angle from avatar to mouse, offset by the camera
                            // mover's yaw.
                            Vector3 screenPos = Camera.main.camera.WorldToScreenPoint(base.transform.position);
                            this.wantedAngle = (Mathf.Atan2((float) Input.mousePosition.x - screenPos.x, (float) Input.mousePosition.y - screenPos.y) * 57.29578f) + this.cameraMover.eulerAngles.y;
                        }
                    }
                    else
                    {
                        // First-person mouse look locks the cursor and adds 5° of yaw per unit of
                        // Mouse X. Pitch follows Mouse Y only in controllable states and is zeroed
                        // otherwise.
                        if (!Screen.lockCursor)
                        {
                            Screen.lockCursor = true;
                        }
                        this.wantedAngle += Input.GetAxis("Mouse X") * 5f;
                        if (this.m_characterState <= avatarState.weaponChange)
                        {
                            this.tiltAngle -= (Input.GetAxis("Mouse Y") * 5f) * (!this.fpsAxis ? 1f : -1f);
                        }
                        else if (this.m_characterState > avatarState.weaponChange)
                        {
                            this.tiltAngle = 0;
                        }
                        this.tiltAngle = Mathf.Clamp(this.tiltAngle, -60f, 60f);
                        Vector3 cameraAngles = this.fpsCamera.eulerAngles;
                        cameraAngles.x = this.tiltAngle;
                        this.fpsCamera.eulerAngles = cameraAngles;
                    }
                }
                else if ((aimAxis.magnitude > 0.5f) && (this.fpsCamera == null))
                {
                    this.wantedAngle = (Mathf.Atan2(aimAxis.x, aimAxis.y) * 57.29578f) + this.cameraMover.eulerAngles.y;
                }
                else if (this.fpsCamera != null)
                {
                    // First-person stick look uses a squared response. For example, x = 0.5 gives
                    // 0.25 × 200 = 50° per second, while a full push gives 200° per second.
                    this.wantedAngle += ((aimAxis.x * Mathf.Abs(aimAxis.x)) * 200f) * Time.deltaTime;
                    if (this.m_characterState <= avatarState.weaponChange)
                    {
                        this.tiltAngle -= (((aimAxis.y * Mathf.Abs(aimAxis.y)) * 150f) * (!this.fpsAxis ? 1f : -1f)) * Time.deltaTime;
                    }
                    else if (this.m_characterState > avatarState.weaponChange)
                    {
                        this.tiltAngle = 0;
                    }
                    this.tiltAngle = Mathf.Clamp(this.tiltAngle, -60f, 60f);
                    Vector3 cameraAngles = this.fpsCamera.eulerAngles;
                    cameraAngles.x = this.tiltAngle;
                    this.fpsCamera.eulerAngles = cameraAngles;
                }
            }
            else
            {
                // Auto-aim picks the nearest eligible enemy that the avatar can see. AI avatars
                // first collect targets already claimed by lower-numbered AIs; focusBonus becomes
                // 10 when their own current target is among them.
                GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
                Transform current = null;
                UnityScript.Lang.Array aiTargets = new UnityScript.Lang.Array();
                float focusBonus = 0;
                if (this.aiControl)
                {
                    GameObject[] players = GameObject.FindGameObjectsWithTag("player");
                    foreach (GameObject player in players)
                    {
                        cactus_behaviour script = (cactus_behaviour) player.GetComponent(typeof(cactus_behaviour));
                        Transform potentialTarget = script.getAiTarget(this.playerID);
                        if (potentialTarget != null)
                        {
                            aiTargets.Add(potentialTarget);
                            if (this.autoAimTarget == potentialTarget)
                            {
                                focusBonus = 10f;
                            }
                        }
                    }
                }
                foreach (GameObject enemy in enemies)
                {
                    // An enemy is eligible if it is active with an enabled, non-trigger collider.
                    // A claimed enemy has 10 added to its distance for comparison only, so it must
                    // be 10 units nearer than the best to win.
                    if (enemy.activeInHierarchy && enemy.collider.enabled && !enemy.collider.isTrigger)
                    {
                        float challengerDistance = (enemy.transform.position - base.transform.position).magnitude;
                        float priority = 0;
                        if (aiTargets.length != 0)
                        {
                            foreach (object aiTarget in aiTargets)
                            {
                                if (RuntimeServices.EqualityOperator(aiTarget, enemy.transform))
                                {
                                    priority = 10f;
                                    break;
                                }
                            }
                        }
                        int mask = 0x200;
                        // A visible enemy (no layer-9 blocker at 0.25 height) wins at its
                        // distance. A blocked one is compared with +1 and becomes hiddenTarget.
                        // Both lower shortest, so a blocked enemy at 3 (recorded as 4) still beats
                        // a visible one at 4.5.
                        if (((challengerDistance + priority) < shortest) && !Physics.Linecast(base.transform.position + new Vector3((float) 0, 0.25f, (float) 0), enemy.transform.position + new Vector3((float) 0, 0.25f, (float) 0), mask))
                        {
                            current = enemy.transform;
                            shortest = challengerDistance;
                        }
                        else if ((challengerDistance + priority + 1f) < shortest)
                        {
                            hiddenTarget = enemy.transform;
                            shortest = challengerDistance + 1f;
                        }
                    }
                    else if (50f < shortest)
                    {
                        current = enemy.transform;
                        shortest = 50f;
                    }
                }
                // A target that became inactive, lost its collider or turned into a trigger is
                // dropped before any comparison.
                if (this.autoAimTarget != null)
                {
                    if (!this.autoAimTarget.gameObject.activeInHierarchy || !this.autoAimTarget.collider.enabled || this.autoAimTarget.collider.isTrigger)
                    {
                        this.autoAimTarget = null;
                    }
                }
                if ((this.autoAimTarget != null) && (current != null))
                {
                    if (this.autoAimTarget != current)
                    {
                        // Hysteresis: switch only if the new nearest is more than 1.5 closer than
                        // the current target, or about 8.5 closer when focusBonus applies. With
                        // the current target at 6, a rival at 4 wins (5.5 < 6) and one at 5 does
                        // not.
                        if ((shortest + 1.5f) < ((this.autoAimTarget.position - base.transform.position).magnitude + focusBonus))
                        {
                            this.autoAimTarget = current;
                            this.autoAimAquire = 1f;
                        }
                    }
                }
                else if (current != null)
                {
                    this.autoAimTarget = current;
                    this.autoAimAquire = 1f;
                }
                if (this.autoAimTarget != null)
                {
                    // The target offset subtracts 0.2 s of the avatar's own velocity. LerpAngle
                    // clamps its factor, so just after acquisition at 60 fps (factor about 0.83)
                    // wantedAngle barely moves. As autoAimAquire decays to 0 it locks onto the
                    // target.
                    Vector3 targetOffset = (this.autoAimTarget.position - base.transform.position) - (base.rigidbody.velocity * 0.2f);
                    targetAngle = Mathf.Atan2(targetOffset.x, targetOffset.z) * 57.29578f;
                    this.wantedAngle = Mathf.LerpAngle(targetAngle, this.wantedAngle, Time.deltaTime * this.autoAimAquire * 50f);
                }
                // The decay stops once autoAimAquire goes below 0, so it rests at a small negative
                // value that LerpAngle treats as 0.
                if (this.autoAimAquire >= 0)
                {
                    this.autoAimAquire -= Time.deltaTime;
                }
            }
            if (this.aiControl)
            {
                // AI steering ignores the stick and sums avoidance vectors, then adds one unit of
                // goal direction.
                moveInput = Vector2.zero;
                Vector3 avoidVector = Vector3.zero;
                Vector3 localAvoidVector = default(Vector3);
                int potentialColliders = 0;
                int enemyLasers = 0;
                int enemyFire = 0;
                GameObject[] nearbyEnemies = GameObject.FindGameObjectsWithTag("enemy");
                foreach (GameObject enemy in nearbyEnemies)
                {
                    float enemyDistance = (base.transform.position - enemy.transform.position).magnitude;
                    // Nearby enemies push harder the closer they are: weight Lerp(1, 0, d − 1)
                    // gives 1 at 1 unit or less, 0.5 at 1.5, and 0 at 2.
                    if (enemyDistance < 2f)
                    {
                        avoidVector += (((base.transform.position - enemy.transform.position)).normalized * Mathf.Lerp((float) 1, (float) 0, enemyDistance - 1f));
                        potentialColliders++;
                    }
                }
                if (this.enemyMissileTargetParticles)
                {
                    Particle[] laserTargets = this.enemyMissileTargetParticles.particles;
                    foreach (Particle laserParticle in laserTargets)
                    {
                        float dist = (base.transform.position - laserParticle.position).magnitude;
                        if (dist < 3f)
                        {
                            // Missile target markers within 3 units repel with weight from 1 to 10
                            // as particle energy falls from 1.6 to 0, so imminent impacts
                            // dominate.
                            avoidVector += (((base.transform.position - laserParticle.position)).normalized * Mathf.Lerp((float) 1, (float) 10, Mathf.InverseLerp(1.6f, (float) 0, laserParticle.energy)));
                        }
                    }
                }
                Particle[] enemyBullets = this.enemyBulletParticles.particles;
                foreach (Particle bullet in enemyBullets)
                {
                    // A bullet threatens if the avatar's XZ position lies in a 1×1 square centred
                    // where the bullet will be in 0.25 s. The sidestep goes right if the bullet's
                    // position 0.5 s ahead is to the avatar's left, and left otherwise.
                    Rect laserHit = new Rect((bullet.position.x + (bullet.velocity.x * 0.25f)) - 0.5f, (bullet.position.z + (bullet.velocity.z * 0.25f)) - 0.5f, 1f, 1f);
                    Vector2 flatPosition = new Vector2(base.transform.position.x, base.transform.position.z);
                    if (laserHit.Contains(flatPosition))
                    {
                        if (base.transform.InverseTransformPoint(bullet.position + (bullet.velocity * 0.5f)).x < 0)
                        {
                            avoidVector += base.transform.TransformDirection(Vector3.right);
                        }
                        else
                        {
                            avoidVector -= base.transform.TransformDirection(Vector3.right);
                        }
                        enemyFire++;
                    }
                }
                // 0x600 covers layers 9 and 10. Six 1.5-unit rays at 60° steps, taken at 0.25
                // height, each add a 0.5 push away from any hit point.
                int mask = 0x600;
                RaycastHit hitInfo = new RaycastHit();
                int hitCheck;
                for (hitCheck = 0; hitCheck < 360; hitCheck += 60)
                {
                    float checkAngle = hitCheck * Mathf.Deg2Rad;
                    if (Physics.Raycast(base.transform.position + new Vector3((float) 0, 0.25f, (float) 0), new Vector3(Mathf.Sin(checkAngle), (float) 0, Mathf.Cos(checkAngle)), out hitInfo, 1.5f, mask))
                    {
                        avoidVector += ((((base.transform.position + new Vector3((float) 0, 0.25f, (float) 0)) - hitInfo.point)).normalized * 0.5f);
                        enemyLasers++;
                    }
                }
                GameObject[] players = GameObject.FindGameObjectsWithTag("player");
                Transform hiddenPlayer = null;
                float minPlayerSqrDistance = 1f;
                foreach (GameObject player in players)
                {
                    if (player != base.gameObject)
                    {
                        // Other players inside a 4×4 square around them push this AI away by 0.25.
                        // A blocked line to a player more than 1 unit away (squared distance above
                        // 1) marks them as hiddenPlayer; the last such player wins.
                        Rect playerRect = new Rect(player.transform.position.x - 2f, player.transform.position.z - 2f, 4f, 4f);
                        Vector2 flatPosition = new Vector2(base.transform.position.x, base.transform.position.z);
                        if (playerRect.Contains(flatPosition))
                        {
                            avoidVector += (((base.transform.position - player.transform.position)).normalized * 0.25f);
                        }
                        if (Physics.Linecast(base.transform.position + new Vector3((float) 0, 0.5f, (float) 0), player.transform.position + new Vector3((float) 0, 0.5f, (float) 0)))
                        {
                            float playerSqrDistance = Vector3.SqrMagnitude(base.transform.position - player.transform.position);
                            if (playerSqrDistance > minPlayerSqrDistance)
                            {
                                hiddenPlayer = player.transform;
                            }
                        }
                    }
                }
                // Avoidance is converted into the camera mover's local space so it shares a frame
                // with the screen-space goal added below.
                localAvoidVector = this.cameraMover.InverseTransformDirection(avoidVector);
                GameObject time = GameObject.FindWithTag("time");
                bool timeCheck = false;
                if (time)
                {
                    timeCheck = Physics.Linecast(base.transform.position + new Vector3((float) 0, 0.5f, (float) 0), time.transform.position);
                }
                GameObject[] powerUps = GameObject.FindGameObjectsWithTag("powerup");
                bool powerUpCheck = false;
                foreach (GameObject powerUp in powerUps)
                {
                    if (Physics.Linecast(base.transform.position + new Vector3((float) 0, 0.5f, (float) 0), powerUp.transform.position + new Vector3((float) 0, 0.5f, (float) 0)))
                    {
                        powerUpCheck = true;
                        break;
                    }
                }
                Vector3 targetDirection = default(Vector3);
                // Goal priority runs as follows. A blocked player comes first, but only if neither
                // the time pickup nor any powerup is blocked. Then the time pickup, then the
                // nearest powerup, then the auto-aim target (only if it is beyond the weapon's
                // preferred distance), then a hidden enemy.
                if (hiddenPlayer && !timeCheck && !powerUpCheck)
                {
                    targetDirection = Camera.main.WorldToScreenPoint(hiddenPlayer.position) - Camera.main.WorldToScreenPoint(base.transform.position);
                }
                else if (time != null)
                {
                    targetDirection = Camera.main.WorldToScreenPoint(time.transform.position) - Camera.main.WorldToScreenPoint(base.transform.position);
                }
                else if (powerUps.Length > 0)
                {
                    Transform closestPowerUp = null;
                    float closestPowerUpDistance = float.PositiveInfinity;
                    foreach (GameObject powerUp in powerUps)
                    {
                        float potentialPowerUpDistance = (powerUp.transform.position - base.transform.position).sqrMagnitude;
                        if (potentialPowerUpDistance < closestPowerUpDistance)
                        {
                            closestPowerUp = powerUp.transform;
                            closestPowerUpDistance = potentialPowerUpDistance;
                        }
                    }
                    targetDirection = Camera.main.WorldToScreenPoint(closestPowerUp.position) - Camera.main.WorldToScreenPoint(base.transform.position);
                }
                else if (this.autoAimTarget != null)
                {
                    float minDist = 0;
                    // When about to alt-fire with the non-fuel primary, the AI approaches only to
                    // the secondary's minimum range. Otherwise it approaches to the primary's
                    // optimal range, and closer targets add no goal pull.
                    if (!this.weaponUsesFuel && (this.aiAltFireDelay < 0.5f))
                    {
                        minDist = ((gun_behaviour) this.weaponSecondary.GetComponent(typeof(gun_behaviour))).getRangeMinimum();
                    }
                    else
                    {
                        minDist = ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).getRangeOptimal();
                    }
                    if ((this.autoAimTarget.position - base.transform.position).magnitude > minDist)
                    {
                        targetDirection = Camera.main.WorldToScreenPoint(this.autoAimTarget.position) - Camera.main.WorldToScreenPoint(base.transform.position);
                    }
                }
                else if (hiddenTarget != null)
                {
                    targetDirection = Camera.main.WorldToScreenPoint(hiddenTarget.position) - Camera.main.WorldToScreenPoint(base.transform.position);
                }
                // The goal is normalized, and its screen x and y map onto local x and z. The total
                // is clamped to length 1, a 0.15 deadzone is applied per axis, and the result is
                // smoothed.
                targetDirection = targetDirection.normalized;
                localAvoidVector.x += targetDirection.x;
                localAvoidVector.z += targetDirection.y;
                Vector2 aiInput = Vector2.ClampMagnitude(new Vector2(localAvoidVector.x, localAvoidVector.z), 1f);
                if (Mathf.Abs(aiInput.x) < 0.15f)
                {
                    aiInput.x = 0;
                }
                if (Mathf.Abs(aiInput.y) < 0.15f)
                {
                    aiInput.y = 0;
                }
                this.aiMovement = Vector2.Lerp(this.aiMovement, aiInput, Time.deltaTime * 5f);
                moveInput = this.aiMovement;
                if (this.autoAimTarget != null)
                {
                    // Alt-fire is considered only in normal state with the cooling weapon primary
                    // and fuel full. After the delay expires the AI swaps when the nearest enemy
                    // is inside the secondary's minimum range, and the delay is re-rolled only
                    // then.
                    if ((this.m_characterState == avatarState.normal) && (!this.weaponUsesFuel && (this.fuel >= this.fuelMax)))
                    {
                        this.aiAltFireDelay -= Time.deltaTime;
                        if (this.aiAltFireDelay < 0)
                        {
                            if (shortest < ((gun_behaviour) this.weaponSecondary.GetComponent(typeof(gun_behaviour))).getRangeMinimum())
                            {
                                swapInput = true;
                                this.aiAltFireDelay = UnityEngine.Random.Range(1f, (float) 10);
                            }
                        }
                    }
                    // The AI fires when its body faces within 10° of the target angle and the
                    // nearest enemy is inside the primary's getRangeMinimum.
                    if ((Mathf.Abs(Mathf.DeltaAngle(base.transform.eulerAngles.y, targetAngle)) < 10) && (shortest < ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).getRangeMinimum()))
                    {
                        this.aiControlFire = true;
                    }
                    else
                    {
                        this.aiControlFire = false;
                    }
                }
                else
                {
                    this.aiControlFire = false;
                }
                fireInput = this.aiControlFire;
            }
            // Stored for getFiring, which other code reads instead of polling input.
            this.m_firingInput = fireInput;
            bool updateHealth = false;
            if (this.m_characterState == avatarState.spawning)
            {
                // Spawn idle takes over 0.125 s before spawn_drop ends, unless the drop clip is
                // set to hold its last frame.
                if (this.animation.IsPlaying("spawn_drop") && (this.animation["spawn_drop"].wrapMode != WrapMode.ClampForever))
                {
                    if (this.animation["spawn_drop"].time > (this.animation["spawn_drop"].length - 0.125f))
                    {
                        this.animation.CrossFade("spawn_idle", 0.125f);
                    }
                }
            }
            else if (this.m_characterState <= avatarState.weaponChange)
            {
                if (this.hitPoints < this.maxHitPoints)
                {
                    // Regeneration starts the frame after the delay passes 0, because the delay is
                    // clamped to exactly 0 first. The recharge loop starts with pitch 1 + hp/max,
                    // for example 1.4 at 2 of 5.
                    if (this.rechargeDelayTime == 0)
                    {
                        updateHealth = true;
                    }
                    else
                    {
                        this.rechargeDelayTime -= Time.deltaTime;
                        if (this.rechargeDelayTime < 0)
                        {
                            this.rechargeDelayTime = 0;
                            this.audioHealthSource.clip = this.audioHealthRecharge;
                            this.audioHealthSource.loop = true;
                            this.audioHealthSource.volume = 0.75f * GameManager.getVolumeSFX();
                            this.audioHealthSource.pitch = (1f + (this.hitPoints / this.maxHitPoints)) * Time.timeScale;
                            this.audioHealthSource.Play();
                        }
                    }
                }
                // While the cooling weapon is primary, fuel refills at fuelRechargeRate per second
                // (2 by default: 0 to 10 in 5 s). Cooling particles emit until it is full.
                if ((this.m_characterState == avatarState.normal) && (!this.weaponUsesFuel && (this.fuel < this.fuelMax)))
                {
                    this.m_weaponCool.emit = true;
                    this.fuel = this.fuel + (Time.deltaTime * this.fuelRechargeRate);
                    if (this.fuel >= this.fuelMax)
                    {
                        this.fuel = this.fuelMax;
                        this.m_weaponCool.emit = false;
                    }
                }
                if ((this.rank > 0) || (this.rankLevel > 0))
                {
                    if (this.tutorialState < 1)
                    {
                        // Rank decays only after rankDrain runs out, at 0.1 per second, a full bar
                        // in 10 s. Below 0 it demotes through rankEvaluate, which refills the bar
                        // of the level below; at level 0 it clamps to 0.
                        if (this.rankDrain <= 0)
                        {
                            this.rank -= Time.deltaTime * 0.1f;
                            if (this.rank < 0)
                            {
                                if (this.rankLevel > 0)
                                {
                                    this.rankEvaluate();
                                }
                                else
                                {
                                    this.rank = 0;
                                }
                            }
                            this.hudScript.SetRank(this.playerID, this.rank, this.rankLevel);
                        }
                        else
                        {
                            this.rankDrain -= Time.deltaTime * 0.25f;
                        }
                    }
                }
                float animationSpeed = 0;
                // Turn rate is 0.3 × turnAccel while swapping or while auto-aim steers, 0.5 × when
                // not firing, and full when firing. With turnAccel 7 that is 2.1, 3.5 and 7.
                if (this.animation.IsPlaying("weapon_swap") || ((this.angleTimeout <= 0) && (this.autoAimTarget != null)))
                {
                    animationSpeed = (this.turnAccel * 0.3f);
                }
                else if (!fireInput)
                {
                    animationSpeed = (this.turnAccel * 0.5f);
                }
                else
                {
                    animationSpeed = this.turnAccel;
                }
                if (this.turnRateRamp < 1)
                {
                    this.turnRateRamp += Time.deltaTime;
                    if (this.turnRateRamp > 1)
                    {
                        this.turnRateRamp = 1f;
                    }
                }
                if (this.m_facingLock)
                {
                    this.m_facingLock = false;
                }
                else if (this.fpsCamera == null)
                {
                    float facing = Mathf.LerpAngle(base.transform.eulerAngles.y, this.wantedAngle, (animationSpeed * Time.deltaTime) * this.turnRateRamp);
                    Vector3 bodyAngles = base.transform.eulerAngles;
                    bodyAngles.y = facing;
                    base.transform.eulerAngles = bodyAngles;
                }
                else
                {
                    // First-person turning uses factor 100 × dt, which LerpAngle clamps to 1 at
                    // normal frame rates. At 60 fps (1.67) the body snaps straight to wantedAngle.
                    float facing = Mathf.LerpAngle(base.transform.eulerAngles.y, this.wantedAngle, (100 * Time.deltaTime) * this.turnRateRamp);
                    Vector3 bodyAngles = base.transform.eulerAngles;
                    bodyAngles.y = facing;
                    base.transform.eulerAngles = bodyAngles;
                }
                if (this.powerupSpeed)
                {
                    // Under the speed powerup the multiplier ramps to 2 over 0.5 s. When the timer
                    // expires it eases back to 1 over 1 s. FixedUpdate multiplies movement speed
                    // by it.
                    if (this.powerupSpeedRamp < 2)
                    {
                        this.powerupSpeedRamp += Time.deltaTime * 2f;
                        if (this.powerupSpeedRamp > 2)
                        {
                            this.powerupSpeedRamp = 2f;
                        }
                    }
                    this.powerupSpeedTime -= Time.deltaTime;
                    if (this.powerupSpeedTime <= 0)
                    {
                        this.deactivatePowerupSpeed();
                    }
                }
                else if (this.powerupSpeedRamp > 1)
                {
                    this.powerupSpeedRamp -= Time.deltaTime;
                    if (this.powerupSpeedRamp < 1)
                    {
                        this.powerupSpeedRamp = 1f;
                    }
                }
                moveInput.x = moveInput.x * this.turnRateRamp;
                moveInput.y = moveInput.y * this.turnRateRamp;
                // In top-down view input is relative to the camera mover, and in first person it
                // is relative to the body. The vector approaches the input at moveAccel (15) per
                // second.
                if (this.fpsCamera == null)
                {
                    this.moveVector = Vector3.Lerp(this.moveVector, this.cameraMover.TransformDirection(new Vector3(moveInput.x, (float) 0, moveInput.y)), Time.deltaTime * this.moveAccel);
                }
                else
                {
                    this.moveVector = Vector3.Lerp(this.moveVector, base.transform.TransformDirection(new Vector3(moveInput.x, (float) 0, moveInput.y)), Time.deltaTime * this.moveAccel);
                }
                if (this.m_pushed)
                {
                    if (this.m_pushedOrigin.gameObject.activeInHierarchy)
                    {
                        float distance = (base.transform.position - this.m_pushedOrigin.position).magnitude;
                        // A push zone adds an outward push of InverseLerp(max, deadzone, d) × 0.5.
                        // With max 4 and deadzone 1, d = 2.5 gives 0.25. If the origin object is
                        // deactivated, the zone is left.
                        this.moveVector += (((base.transform.position - this.m_pushedOrigin.position)).normalized * (Mathf.InverseLerp(this.m_pushedMaximum, this.m_pushedDeadzone, distance) * 0.5f));
                    }
                    else
                    {
                        this.PushZoneExit();
                    }
                }
                // Clamped after the push so FixedUpdate never moves faster than moveSpeed times
                // the ramp.
                this.moveVector = Vector3.ClampMagnitude(this.moveVector, 1f);
                float movingSpeed = this.moveVector.magnitude;
                string idle = "idle";
                string forwards = "run_forwards";
                string backwards = "run_backwards";
                string left = "run_left";
                string right = "run_right";
                // The speed powerup swaps in the float clips. activatePowerupSpeed and
                // deactivatePowerupSpeed disable the other set when switching.
                if (this.powerupSpeed)
                {
                    idle = "float_idle";
                    forwards = "float_forwards";
                    backwards = "float_backwards";
                    left = "float_left";
                    right = "float_right";
                }
                if (movingSpeed > 0.1f)
                {
                    Vector3 localMoveVector;
                    localMoveVector = base.transform.InverseTransformDirection(this.moveVector);
                    this.animation.Blend("turn", (float) 0, 0.2f);
                    this.animation[idle].enabled = true;
                    this.animation[idle].weight = 1f - movingSpeed;
                    this.animation[forwards].enabled = true;
                    this.animation[backwards].enabled = true;
                    this.animation[left].enabled = true;
                    this.animation[right].enabled = true;
                    // All four directional clips are synced to the time of whichever currently
                    // weighs most, so the feet stay in phase as the weights shift.
                    float strongestWeight = 0;
                    float time = 0;
                    if (this.animation[forwards].weight > strongestWeight)
                    {
                        strongestWeight = this.animation[forwards].weight;
                        time = this.animation[forwards].time;
                    }
                    if (this.animation[backwards].weight > strongestWeight)
                    {
                        strongestWeight = this.animation[backwards].weight;
                        time = this.animation[backwards].time;
                    }
                    if (this.animation[right].weight > strongestWeight)
                    {
                        strongestWeight = this.animation[right].weight;
                        time = this.animation[right].time;
                    }
                    if (this.animation[left].weight > strongestWeight)
                    {
                        strongestWeight = this.animation[left].weight;
                        time = this.animation[left].time;
                    }
                    this.animation[forwards].time = time;
                    this.animation[backwards].time = time;
                    this.animation[right].time = time;
                    this.animation[left].time = time;
                    // Weights come from the local move vector. Moving forward-right at (0.6, 0.8)
                    // gives forwards 0.8 and right 0.6, and idle keeps 1 − speed.
                    if (localMoveVector.z > 0)
                    {
                        this.animation[forwards].weight = localMoveVector.z;
                        this.animation[backwards].weight = 0;
                    }
                    else
                    {
                        this.animation[forwards].weight = 0;
                        this.animation[backwards].weight = -localMoveVector.z;
                    }
                    if (localMoveVector.x > 0)
                    {
                        this.animation[right].weight = localMoveVector.x;
                        this.animation[left].weight = 0;
                    }
                    else
                    {
                        this.animation[right].weight = 0;
                        this.animation[left].weight = -localMoveVector.x;
                    }
                    time = Mathf.Repeat(time, this.animation[forwards].length);
                    if (this.m_characterState == avatarState.normal && this.m_audio && this.m_soundWalk.m_clip)
                    {
                        if (movingSpeed > 0.1f)
                        {
                            if ((this.m_audio.clip != this.m_soundWalk.m_clip))
                            {
                                this.m_audio.clip = this.m_soundWalk.m_clip;
                                this.m_audio.minDistance = this.m_soundWalk.m_minDistance;
                            }
                            // A footstep restarts when the synced clip time goes backwards (the
                            // loop wrapped) or when the source is idle and the time is within the
                            // footstep clip's length.
                            if ((time < this.m_lastMovementTime) || (!this.m_audio.isPlaying && (time < this.m_audio.clip.length)))
                            {
                                this.m_audio.Play();
                            }
                        }
                        this.m_audio.volume = GameManager.getVolumeSFX() * movingSpeed * this.m_soundWalk.m_volume;
                    }
                    this.m_lastMovementTime = time;
                }
                else
                {
                    // Standing still, the turn clip plays forward or reversed when wantedAngle is
                    // more than 5° to either side. Otherwise idle fades in and the walk sound is
                    // silenced by volume, not stopped.
                    if (Mathf.DeltaAngle(base.transform.eulerAngles.y, this.wantedAngle) > 5)
                    {
                        this.animation["turn"].speed = 1f;
                        this.animation.CrossFade("turn", 0.05f);
                    }
                    else if (Mathf.DeltaAngle(base.transform.eulerAngles.y, this.wantedAngle) < -5)
                    {
                        this.animation["turn"].speed = -1f;
                        this.animation.CrossFade("turn", 0.05f);
                    }
                    else
                    {
                        this.animation.CrossFade(idle, 0.4f);
                    }
                    if (this.m_characterState == avatarState.normal && this.m_audio && this.m_audio.clip == this.m_soundWalk.m_clip)
                    {
                        this.m_audio.volume = (float) 0;
                    }
                }
                // In normal state, and with tutorialState below 3, the held-fire clips start once
                // on the press edge. On release the assault clip stops at once and the stream clip
                // fades out over 0.3 s.
                if (fireInput && (this.m_characterState == avatarState.normal) && this.tutorialState < 3)
                {
                    if (!this.firing)
                    {
                        this.firing = true;
                        if (this.weaponAnimationType == 0)
                        {
                            this.animation.Play("gun_assault_fire");
                        }
                        else if (this.weaponAnimationType == 1)
                        {
                            this.animation.Play("gun_stream_fire");
                        }
                    }
                }
                else if (this.firing)
                {
                    this.firing = false;
                    if (this.animation.IsPlaying("gun_assault_fire"))
                    {
                        this.animation.Stop("gun_assault_fire");
                    }
                    if (this.animation.IsPlaying("gun_stream_fire"))
                    {
                        this.StartCoroutine_Auto(this.blendOut("gun_stream_fire", 0.3f));
                    }
                }
                if ((this.m_characterState == avatarState.normal) && swapInput && this.tutorialState < 2)
                {
                    // A swap is allowed back from the fuel weapon at any time. A swap to it needs
                    // more than 3.33 fuel.
                    if (this.weaponUsesFuel || this.fuel > 3.33f)
                    {
                        this.StartCoroutine_Auto(this.WeaponSwap());
                    }
                }
            }
            else if (this.m_characterState == avatarState.knockdown)
            {
                if (this.rank > 0 || this.rankLevel > 0)
                {
                    // While knocked down, rank bleeds at 2.5 per second. Each time it drops below
                    // 0, rankEvaluate demotes a level and refills the bar, so several levels drain
                    // one after another.
                    this.rank -= Time.deltaTime * 2.5f;
                    if (this.rank < 0)
                    {
                        if (this.rankLevel > 0)
                        {
                            this.rankEvaluate();
                        }
                        else
                        {
                            this.rank = 0;
                        }
                    }
                    this.hudScript.SetRank(this.playerID, this.rank, this.rankLevel);
                }
                // Once the knockdown clip ends, the resurrect clip starts frozen at speed 0 with
                // charge -0.1. From then on its time is driven by the charge rather than by
                // playback.
                if (!this.animation.IsPlaying("knockdown") && !this.animation.IsPlaying("resurrect"))
                {
                    this.pressStart.gameObject.SetActive(true);
                    this.resurrectCharge = -0.1f;
                    this.resurrectChargeDecay = 0;
                    this.animation.Play("resurrect");
                    this.animation["resurrect"].speed = (float) 0;
                }
                if (this.animation.IsPlaying("resurrect"))
                {
                    if (this.aiControl || m_dialoguePending)
                    {
                        // AI, or a pending dialogue, charges by itself at 1 to 3 per second. A
                        // human gains 0.2 per press edge, so about six presses take the charge
                        // from -0.1 past 1. After a 0.25 s pause it drains at 0.6 per second, down
                        // to -0.1 at most.
                        this.resurrectCharge += UnityEngine.Random.Range(1f, 3f) * Time.deltaTime;
                    }
                    else
                    {
                        if (anyPressed)
                        {
                            this.resurrectCharge += 0.2f;
                            this.resurrectChargeDecay = 0.25f;
                        }
                        else
                        {
                            this.resurrectChargeDecay -= Time.deltaTime;
                            if (this.resurrectChargeDecay <= 0)
                            {
                                this.resurrectChargeDecay = 0;
                                this.resurrectCharge -= Time.deltaTime * 0.6f;
                                if (this.resurrectCharge < -0.1f)
                                {
                                    this.resurrectCharge = -0.1f;
                                }
                            }
                        }
                    }
                    // Health mirrors the charge so the HUD fills up. A charge of 0.5 with max 5
                    // shows 2.5, and the clamp keeps it between -0.1 and max.
                    this.hitPoints = Mathf.Clamp(this.resurrectCharge * this.maxHitPoints, -0.1f, this.maxHitPoints);
                    this.hudScript.SetHealth(this.playerID, this.hitPoints / this.maxHitPoints);
                    this.setIndicatorColor(Color.Lerp(Color.red, Color.green, this.hitPoints / this.maxHitPoints));
                    // The clip time chases the charge at one second per second and snaps onto it
                    // once within a frame's step, so taps animate smoothly.
                    if (Mathf.Abs(this.animation["resurrect"].time - this.resurrectCharge) < (Time.deltaTime * 1f))
                    {
                        this.animation["resurrect"].time = this.resurrectCharge;
                    }
                    else if (this.animation["resurrect"].time < this.resurrectCharge)
                    {
                        this.animation["resurrect"].time = this.animation["resurrect"].time + (Time.deltaTime * 1f);
                    }
                    else if (this.animation["resurrect"].time > this.resurrectCharge)
                    {
                        this.animation["resurrect"].time = this.animation["resurrect"].time - (Time.deltaTime * 1f);
                    }
                    // Resurrect moves the state to resurrecting at once, so this branch stops
                    // running after the first call.
                    if (this.resurrectCharge > 1f)
                    {
                        this.StartCoroutine_Auto(this.Resurrect());
                    }
                }
            }
            else if (this.m_characterState == avatarState.stageClear)
            {
                // Between 0.36 s and 0.93 s of the stageclear clip the body turns linearly over
                // 0.57 s toward finalAngle + 180. At 0.645 s it is halfway.
                if ((this.animation["stageclear"].time > 0.36f) && (this.animation["stageclear"].time < 0.93f))
                {
                    float facing = Mathf.LerpAngle(this.originalAngle, this.finalAngle + 180, (this.animation["stageclear"].time - 0.36f) / 0.57f);
                    Vector3 bodyAngles = base.transform.eulerAngles;
                    bodyAngles.y = facing;
                    base.transform.eulerAngles = bodyAngles;
                }
            }
            else if ((this.m_characterState == avatarState.dialogue) && (this.m_dialogueFacingPercent != 1f))
            {
                if (this.m_dialogueFacingStart != this.m_dialogueFacing)
                {
                    // The dialogue turn lasts 0.0055 s per degree, so a 180° turn takes about 1 s.
                    // The 3p² − 2p³ smoothstep eases the start and end.
                    this.m_dialogueFacingPercent = Mathf.Min((float) 1, this.m_dialogueFacingPercent + (Time.deltaTime / (Mathf.Abs(Mathf.DeltaAngle(this.m_dialogueFacingStart, this.m_dialogueFacing)) * 0.0055f)));
                    float facing = Mathf.LerpAngle(this.m_dialogueFacingStart, this.m_dialogueFacing, ((3 * (this.m_dialogueFacingPercent * this.m_dialogueFacingPercent)) - ((2 * (this.m_dialogueFacingPercent * this.m_dialogueFacingPercent)) * this.m_dialogueFacingPercent)));
                    Vector3 bodyAngles = base.transform.eulerAngles;
                    bodyAngles.y = facing;
                    base.transform.eulerAngles = bodyAngles;
                }
                else
                {
                    this.m_dialogueFacingPercent = 1f;
                    Vector3 currentAngles = base.transform.eulerAngles;
                    base.transform.eulerAngles = new Vector3(currentAngles.x, this.m_dialogueFacing, currentAngles.z);
                }
                // Talk or idle starts once the turn completes, and only on that frame, because the
                // branch requires percent ≠ 1.
                if (this.m_dialogueFacingPercent == 1f)
                {
                    this.dialogueAnimate(this.m_dialogueSpeaking);
                }
            }
            if (updateHealth)
            {
                // Regeneration fills the whole bar in one second (max per second) and stops the
                // recharge loop when full. The lights are set to 8 or 1 here, but the blend just
                // below overrides them until healthIndicatorValue reaches 1.
                this.hitPoints += this.maxHitPoints * Time.deltaTime;
                if (this.hitPoints > this.maxHitPoints)
                {
                    this.audioHealthSource.Stop();
                    this.hitPoints = this.maxHitPoints;
                    foreach (Light healthLight in this.healthIndicatorLights)
                    {
                        healthLight.intensity = 1f;
                    }
                }
                else
                {
                    foreach (Light healthLight in this.healthIndicatorLights)
                    {
                        healthLight.intensity = 8f;
                    }
                }
                this.audioHealthSource.pitch = (1f + (this.hitPoints / this.maxHitPoints)) * Time.timeScale;
                this.hudScript.SetHealth(this.playerID, this.hitPoints / this.maxHitPoints);
                this.setIndicatorColor(Color.Lerp(Color.red, Color.green, this.hitPoints / this.maxHitPoints));
                if (this.healthIndicatorValue < 1f)
                {
                    this.healthIndicatorValue += Time.deltaTime * 2f;
                    foreach (Light healthLight in this.healthIndicatorLights)
                    {
                        healthLight.intensity = Mathf.Lerp(1f, 2f, this.healthIndicatorValue);
                        healthLight.range = Mathf.Lerp(0.1f, 0.3f, this.healthIndicatorValue);
                    }
                }
            }
            else if (this.healthIndicatorValue > 0)
            {
                this.healthIndicatorValue -= Time.deltaTime;
                foreach (Light healthLight in this.healthIndicatorLights)
                {
                    healthLight.intensity = Mathf.Lerp(1f, 2f, this.healthIndicatorValue);
                    healthLight.range = Mathf.Lerp(0.1f, 0.3f, this.healthIndicatorValue);
                }
            }
            if (this.fuelFloat > this.fuel)
            {
                // The displayed fuel falls at 20 units per second toward the real value but never
                // drops below it.
                this.fuelFloat -= Time.deltaTime * 20;
                if (this.fuelFloat < this.fuel)
                {
                    this.fuelFloat = this.fuel;
                }
            }
            else
            {
                this.fuelFloat = this.fuel;
            }
            float originalGlow = 0;
            if (this.invincibleTime > 0)
            {
                this.invincibleTime -= Time.deltaTime;
                if (this.invincibleTime < 0)
                {
                    this.invincibleTime = 0;
                }
                // The invincibility glow is invincibleTime × 4 clamped to 1, so it is full until
                // the last 0.25 s and then fades.
                originalGlow = Mathf.Clamp(this.invincibleTime * 4f, (float) 0, (float) 1);
            }
            if (this.rankMute > 0)
            {
                this.rankMute -= Time.deltaTime;
                if (this.rankMute < 0)
                {
                    this.rankMute = 0;
                }
            }
            this.hitDelayTime = Mathf.Max((float) 0, this.hitDelayTime - Time.deltaTime);
            float rankGlow = 0;
            if (this.rankPulse > 0)
            {
                this.rankPulse -= Time.deltaTime;
                if (this.rankPulse < 0)
                {
                    this.rankPulse = 0;
                }
                rankGlow = Mathf.Clamp(this.rankPulse * 2f, (float) 0, (float) 1);
            }
            // The glow blends black toward the invincibility colour, then toward the rank colour
            // by rankGlow × rankPulseStrength.
            this.originalMat.SetColor("_Glow", Color.Lerp(Color.Lerp(Color.black, new Color(3f/5,3f/5,3.0f/4,1), originalGlow), new Color(0.3f, 0.5f, 0.5f, 1), rankGlow * this.rankPulseStrength));
            // The meter and the "press start" label face the camera: their yaw is the
            // camera-to-avatar bearing plus 180. In first person the body yaw is used instead.
            float angleHUD = Mathf.Atan2(base.transform.position.x - Camera.main.transform.position.x, base.transform.position.z - Camera.main.transform.position.z) * 57.29578f;
            if (this.fpsCamera != null)
            {
                angleHUD = base.transform.eulerAngles.y;
            }
            float facingHUD = angleHUD + 180;
            Vector3 currentFuelMeterAngles;
            Vector3 fuelMeterAngles;
            currentFuelMeterAngles = this.fuelMeter.eulerAngles;
            fuelMeterAngles = new Vector3(currentFuelMeterAngles.x, facingHUD, currentFuelMeterAngles.z);
            this.fuelMeter.eulerAngles = fuelMeterAngles;
            // A mask offset of 0.1 per fuel unit maps the default 0–10 range onto a texture offset
            // of 0–1.
            this.fuelMeter.renderer.materials[0].SetTextureOffset("_MaskTex", new Vector2(this.fuelFloat * 0.1f, (float) 0));
            facingHUD = angleHUD + 180;
            Vector3 currentPressStartAngles;
            Vector3 pressStartAngles;
            currentPressStartAngles = this.pressStart.eulerAngles;
            pressStartAngles = new Vector3(currentPressStartAngles.x, facingHUD, currentPressStartAngles.z);
            this.pressStart.eulerAngles = pressStartAngles;
            float fuelDesired = 0;
            // The meter is fully shown while the fuel weapon is primary, shown at 0.6 while the
            // cooling weapon refills, and hidden otherwise. It stays visible during dialogue or
            // its cooldown.
            if (((this.m_characterState <= avatarState.weaponChange) || this.getCharacterTalking()) && this.weaponUsesFuel)
            {
                fuelDesired = 1f;
            }
            else if (((this.m_characterState <= avatarState.weaponChange) || this.getCharacterTalking()) && (this.fuel < this.fuelMax))
            {
                fuelDesired = 0.6f;
            }
            else
            {
                fuelDesired = 0;
            }
            if (this.fuelVis < fuelDesired)
            {
                this.fuelVis += Time.deltaTime * 4f;
                if (this.fuelVis > fuelDesired)
                {
                    this.fuelVis = fuelDesired;
                }
            }
            else if (this.fuelVis > fuelDesired)
            {
                this.fuelVis -= Time.deltaTime * 2f;
                if (this.fuelVis < fuelDesired)
                {
                    this.fuelVis = fuelDesired;
                }
            }
            if (this.weaponOptionFireDelay > 0)
            {
                // Firing holds the option timer at 0. After release it counts up to the delay, and
                // getFiring keeps reporting true until then. With a delay of 0.5, options fire for
                // 0.5 s after release.
                if (this.firing)
                {
                    this.weaponOptionFireTime = 0;
                }
                else if (this.weaponOptionFireTime < this.weaponOptionFireDelay)
                {
                    this.weaponOptionFireTime += Time.deltaTime;
                }
            }
            this.fuelMeter.renderer.materials[0].SetColor("_TintColor", Color.Lerp(new Color(1f, 1f, (float) 0, (float) 0), new Color(1f, 0.25f, 0.1f, 0.5f), this.fuelVis));
            this.fuelMeter.renderer.materials[1].SetColor("_TintColor", Color.Lerp(new Color(1f, 1f, (float) 0, (float) 0), new Color(1f, 0.25f, 0.1f, 0.2f), this.fuelVis));
            // The queued bark plays only once the voice source is idle, so normal barks wait for
            // the current line to finish.
            if (this.m_voiceQueue && !this.m_voiceSource.isPlaying)
            {
                this.m_voiceSource.clip = this.m_voiceQueue;
                this.m_voiceQueue = null;
                this.m_voiceSource.Play();
            }
            this.m_dialogueCooldown = Mathf.Max(0, this.m_dialogueCooldown - Time.deltaTime);
            this.audioHealthSource.mute = false;
            if (this.m_crownRecoverTimer > 0)
            {
                this.m_crownRecoverTimer = Mathf.Max(0, this.m_crownRecoverTimer - Time.deltaTime);
            }
        }
        else
        {
            this.audioHealthSource.mute = true;
        }
    }

    /// <summary>
    /// Velocity is written directly each physics step, so no physics forces accumulate while the
    /// avatar is controllable. The average velocity lerps toward the current one at 1 per second.
    /// </summary>
    public virtual void FixedUpdate()
    {
        this.m_averageVelocityVector = Vector3.Lerp(this.m_averageVelocityVector, base.rigidbody.velocity, Time.deltaTime * 1f);
        if ((this.m_characterState <= avatarState.weaponChange) && (this.moveVector.magnitude > 0.1f))
        {
            // Speed is moveSpeed times the powerup ramp when above 1, halved by slowdown. Default
            // 2.5 at full input and ramp 2 gives 5.
            float moveSpeedUsed = this.moveSpeed;
            if (this.powerupSpeedRamp > 1)
            {
                moveSpeedUsed *= this.powerupSpeedRamp;
            }
            if (this.slowdown)
            {
                moveSpeedUsed *= 0.5f;
            }
            base.rigidbody.velocity = this.moveVector * moveSpeedUsed;
        }
        else if (this.m_characterState == avatarState.knockdown)
        {
            if (this.m_knockdownVelocity.magnitude > 0.1f)
            {
                base.rigidbody.velocity = this.m_knockdownVelocity;
                // The knockdown slide shrinks by 10% per physics step. Once under 0.1 it is zeroed
                // rather than left to creep.
                this.m_knockdownVelocity *= 0.9f;
            }
            else
            {
                base.rigidbody.velocity = Vector3.zero;
            }
        }
        else
        {
            base.rigidbody.velocity = Vector3.zero;
        }
    }

    public virtual Vector3 getAverageVelocity()
    {
        return this.m_averageVelocityVector;
    }

    /// <summary>
    /// Coroutine. The player icon plays its spawn animation, and after 1 s control starts: mouse
    /// aim is shown for keyboard inputs, the state becomes normal and the primary weapon is armed.
    /// </summary>
    public virtual IEnumerator StageStart()
    {
        if (this.playerIcon)
        {
            this.playerIcon.animation.Play("playerIcon_spawn");
            this.playerIcon.animation.PlayQueued("playerIcon_fade");
        }
        yield return new WaitForSeconds(1f);
        if (((this.m_input == inputType.key_and_joypad) || (this.m_input == inputType.keyboard)))
        {
            this.hudScript.mouseAimEnable();
        }
        this.m_characterState = avatarState.normal;
        ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).activate(true);
        this.StartCoroutine_Auto(this.blendOut("spawn_drop", 0.5f));
        this.StartCoroutine_Auto(this.blendOut("spawn_idle", 0.5f));
    }

    /// <summary>
    /// Restarts a one-shot recoil by stop-then-play so rapid shots each replay from frame 0. Types
    /// 0 and 1 are held clips handled in Update.
    /// </summary>
    public virtual void fire()
    {
        if (this.weaponAnimationType == 2)
        {
            this.animation.Stop("gun_shotgun_fire");
            this.animation.Play("gun_shotgun_fire");
        }
        else if (this.weaponAnimationType == 3)
        {
            this.animation.Stop("gun_grenade_fire");
            this.animation.Play("gun_grenade_fire");
        }
    }

    /// <summary>
    /// Fades the clip's weight to 0 and stops it afterwards only if it really faded. A clip blended
    /// back in meanwhile is left running.
    /// </summary>
    private IEnumerator blendOut(string animName, float blendTime)
    {
        this.animation.Blend(animName, (float) 0, blendTime);
        yield return new WaitForSeconds(blendTime);
        if (this.animation[animName].weight < 0.1f)
        {
            this.animation.Stop(animName);
        }
    }

    /// <summary>
    /// Runs after animation so the pitch is added on top of the animated spine. A 30° tilt over
    /// three bones subtracts 10° from each bone's z.
    /// </summary>
    public virtual void LateUpdate()
    {
        if ((this.fpsCamera != null) && !this.thirdPerson)
        {
            foreach (Transform spine in this.spineBone)
            {
                float tilt = spine.eulerAngles.z - (this.tiltAngle / this.spineBone.Length);
                Vector3 spineAngles = spine.eulerAngles;
                spineAngles.z = tilt;
                spine.eulerAngles = spineAngles;
            }
        }
        // For keyboard inputs, the HUD cursor goes to the mouse ray's hit on the y=0 plane, raised
        // 0.4.
        if ((this.m_input == inputType.key_and_joypad) || (this.m_input == inputType.keyboard))
        {
            float enter = 0;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Plane groundPlane = new Plane(Vector3.up, Vector3.zero);
            if (groundPlane.Raycast(ray, out enter))
            {
                Vector3 realMousePoint = ray.GetPoint(enter);
                this.hudScript.mouseAimSetPosition(realMousePoint + new Vector3((float) 0, 0.4f, (float) 0));
            }
        }
    }

    public virtual bool getCharacterTargetable()
    {
        return this.m_characterState <= avatarState.weaponChange;
    }

    public virtual int getCharacterState()
    {
        return (int) this.m_characterState;
    }

    public virtual bool getCharacterTalking()
    {
        // Talking also covers the short cooldown after dialogue, which keeps the fuel meter shown
        // and the keyboard swap suppressed.
        return (((this.m_characterState == avatarState.dialogue) || (this.m_dialogueCooldown != 0))) ? true : false;
    }

    public virtual bool getCharacterVulnerable()
    {
        // Vulnerable means the stage is not cleared, the state is controllable and invincibility
        // is exactly 0, the same checks InflictDamage applies.
        return ((!this.m_stageCleared && (this.m_characterState <= avatarState.weaponChange)) && (this.invincibleTime == 0)) ? true : false;
    }

    public virtual float GetCharacterSpeed()
    {
        return this.powerupSpeedRamp;
    }

    public virtual int getPlayerID()
    {
        return this.playerID;
    }

    public virtual int getRankLevel()
    {
        return this.rankLevel;
    }

    public virtual float getRankPower()
    {
        // A single number combining level and progress. Level 2 with rank 0.4 reports 2.4.
        return this.rankLevel + this.rank;
    }

    /// <summary>
    /// During the option delay after release this reports true even with the trigger up, so options
    /// keep firing. Stage clear always reports false.
    /// </summary>
    public virtual bool getFiring()
    {
        if (this.m_characterState == avatarState.stageClear)
        {
            return false;
        }
        if (this.weaponOptionFireDelay != 0)
        {
            if (this.weaponOptionFireTime >= this.weaponOptionFireDelay)
            {
                return this.m_firingInput;
            }
            else
            {
                return true;
            }
        }
        else
        {
            return this.m_firingInput;
        }
    }

    /// <summary>
    /// Returns whether a fuel exhaustion was refunded by the tutorial guard in DepleteFuel.
    /// </summary>
    public virtual bool SetTutorialState(int state)
    {
        this.tutorialState = state;
        if (this.tutorialState == 3)
        {
            ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).activate(false);
        }
        return this.m_tutorialFuelUsed;
    }

    /// <summary>
    /// Invulnerability starts 0.06 s into a swap and lasts 0.43 s, and only if still swapping. The
    /// bullet catcher is re-enabled at the end without checking the state again.
    /// </summary>
    private IEnumerator WeaponSwapInvulnerability()
    {
        yield return new WaitForSeconds(0.06f);
        if (this.m_characterState == avatarState.weaponChange)
        {
            this.bulletCatcher.enable(false);
            this.invincibleTime = Mathf.Max(this.invincibleTime, 0.43f);
            yield return new WaitForSeconds(0.43f);
            this.bulletCatcher.enable(true);
        }
    }

    public virtual void triggerWeaponSwap()
    {
        this.StartCoroutine_Auto(this.WeaponSwap());
    }

    /// <summary>
    /// Timeline: the swap clip blends in and the primary is disarmed. At 0.1 s both guns move to
    /// the animated swap nodes. At clip length − 0.2 s the clip fades, and at clip length the swap
    /// completes.
    /// </summary>
    private IEnumerator WeaponSwap()
    {
        this.m_characterState = avatarState.weaponChange;
        this.hudScript.SwitchWeapon(this.playerID, this.weaponUsesFuel);
        this.m_weaponCool.emit = false;
        if (this.animation.IsPlaying("gun_shotgun_fire"))
        {
            this.StartCoroutine_Auto(this.blendOut("gun_shotgun_fire", 0.1f));
        }
        this.animation.Blend("weapon_swap", (float) 1, 0.2f);
        this.PlaySound(this.m_soundWeaponSwap);
        this.weaponSwapNode.Play();
        ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).activate(false);
        this.StartCoroutine_Auto(this.WeaponSwapInvulnerability());
        yield return new WaitForSeconds(0.1f);
        this.weaponPrimary.parent = this.weaponSwapNodePrimary;
        this.weaponPrimary.localRotation = Quaternion.identity;
        this.weaponPrimary.localPosition = Vector3.zero;
        this.weaponSecondary.parent = this.weaponSwapNodeSecondary;
        this.weaponSecondary.localRotation = Quaternion.identity;
        this.weaponSecondary.localPosition = Vector3.zero;
        yield return new WaitForSeconds(this.animation["weapon_swap"].clip.length - 0.3f);
        this.animation.Blend("weapon_swap", (float) 0, 0.2f);
        yield return new WaitForSeconds(0.2f);
        // If anything changed the state mid-swap, for example a knockdown, the guns go back to
        // their bones unswapped and the HUD is told about the weapon still held.
        if (this.m_characterState == avatarState.weaponChange)
        {
            this.WeaponSwapFinish();
            this.m_characterState = avatarState.normal;
            if (this.m_dialoguePending)
            {
                this.dialogueStart();
            }
        }
        else
        {
            this.WeaponSwapCleanup();
            if (!this.weaponUsesFuel)
            {
                this.hudScript.SwitchWeapon(this.playerID, true);
            }
        }
    }

    /// <summary>
    /// Puts each gun back on its own bone with zeroed local pose, undoing the swap-node parenting.
    /// </summary>
    private void WeaponSwapCleanup()
    {
        Transform weapon1 = base.transform.Find("CactusBip/CactusBip Spine/CactusBip Spine1/CactusBip R Clavicle/CactusBip R UpperArm/CactusBip R Forearm/CactusBip R Hand/CactusBip Weapon1");
        Transform weapon2 = base.transform.Find("CactusBip/CactusBip Spine/CactusBip Spine1/CactusBip Weapon2");
        this.weaponPrimary.parent = weapon1;
        this.weaponPrimary.localRotation = Quaternion.identity;
        this.weaponPrimary.localPosition = Vector3.zero;
        this.weaponSecondary.parent = weapon2;
        this.weaponSecondary.localRotation = Quaternion.identity;
        this.weaponSecondary.localPosition = Vector3.zero;
    }

    /// <summary>
    /// The old primary goes to the back bone and the old secondary to the hand, then the references
    /// are exchanged. Reparenting keeps world pose, so WeaponSwapSlide eases both into place.
    /// </summary>
    private void WeaponSwapFinish()
    {
        Transform weapon1 = base.transform.Find("CactusBip/CactusBip Spine/CactusBip Spine1/CactusBip R Clavicle/CactusBip R UpperArm/CactusBip R Forearm/CactusBip R Hand/CactusBip Weapon1");
        Transform weapon2 = base.transform.Find("CactusBip/CactusBip Spine/CactusBip Spine1/CactusBip Weapon2");
        this.weaponPrimary.parent = weapon2;
        this.weaponSecondary.parent = weapon1;
        Transform swap = this.weaponPrimary;
        this.weaponPrimary = this.weaponSecondary;
        this.weaponSecondary = swap;
        this.StartCoroutine_Auto(this.WeaponSwapSlide());
        gun_behaviour script = (gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour));
        // The new primary is armed only during a real swap. The knockdown path calls this in
        // another state, so the weapon stays off.
        if (this.m_characterState == avatarState.weaponChange)
        {
            script.activate(true);
        }
        this.weaponAnimationType = script.getAnimationType();
        this.weaponUsesFuel = script.getUsesFuel();
        this.weaponOptionFireDelay = script.getOptionFireDelay();
        this.weaponOptionFireTime = this.weaponOptionFireDelay;
    }

    /// <summary>
    /// Four steps of 0.333 at 0.0333 s intervals. The fourth gives 1.332, which Lerp clamps, so the
    /// slide lasts about 0.13 s before the final snap.
    /// </summary>
    private IEnumerator WeaponSwapSlide()
    {
        float slideValue = (float) 0;
        Quaternion weaponPrimaryRot = this.weaponPrimary.localRotation;
        Vector3 weaponPrimaryPos = this.weaponPrimary.localPosition;
        Quaternion weaponSecondaryRot = this.weaponSecondary.localRotation;
        Vector3 weaponSecondaryPos = this.weaponSecondary.localPosition;
        while (slideValue < 1f)
        {
            yield return new WaitForSeconds(0.0333f);
            slideValue += 0.333f;
            this.weaponPrimary.localRotation = Quaternion.Lerp(weaponPrimaryRot, Quaternion.identity, slideValue);
            this.weaponPrimary.localPosition = Vector3.Lerp(weaponPrimaryPos, Vector3.zero, slideValue);
            this.weaponSecondary.localRotation = Quaternion.Lerp(weaponSecondaryRot, Quaternion.identity, slideValue);
            this.weaponSecondary.localPosition = Vector3.Lerp(weaponSecondaryPos, Vector3.zero, slideValue);
        }
        this.weaponPrimary.localRotation = Quaternion.identity;
        this.weaponPrimary.localPosition = Vector3.zero;
        this.weaponSecondary.localRotation = Quaternion.identity;
        this.weaponSecondary.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Each wait is followed by a state check, so a stage clear or time over mid-resurrection
    /// aborts the rest.
    /// </summary>
    private IEnumerator Resurrect()
    {
        if (this.m_characterState != avatarState.knockdown)
        {
            yield break;
        }
        this.pressStart.gameObject.SetActive(false);
        this.m_characterState = avatarState.resurrecting;
        this.animation.Play("resurrect");
        this.animation["resurrect"].speed = 1f;
        if (this.playerIcon)
        {
            this.playerIcon.animation.CrossFade("playerIcon_fade", 0.15f);
        }
        // The clip resumes from the time the charge left it. The shockwave lands at the 1 s mark
        // of the clip.
        yield return new WaitForSeconds(1f - this.animation["resurrect"].time);
        if (this.m_characterState != avatarState.resurrecting)
        {
            yield break;
        }
        // The meter shows full but holds half fuel, so it visibly drains to half. Invincibility
        // covers the rest of the clip plus 2 s.
        this.fuelFloat = this.fuelMax;
        this.fuel = this.fuelMax * 0.5f;
        UnityEngine.Object.Instantiate(this.resurrectShockwave, base.transform.position, Quaternion.identity);
        AudioController.Play("AvatarResurrect", base.transform.position);
        GameObject.Find("LevelManager").SendMessage("MusicLowpass", (object) 0);
        this.invincibleTime = this.animation["resurrect"].clip.length - this.animation["resurrect"].time + 2f;
        if (iTween.Count(this.cameraShake) != 0)
        {
            iTween.Stop(this.cameraShake);
            this.cameraShake.transform.localPosition = Vector3.zero;
        }
        InputManager.AddVibration(this.m_input, 0.5f, 0.35f, 0f, 0.35f, 0f);
        iTween.PunchPosition(this.cameraShake, new Vector3(1f, 1f, (float) 0), 0.5f);
        // After the clip ends, the weapon is rearmed, the avatar becomes targetable again and any
        // pending dialogue begins.
        yield return new WaitForSeconds(this.animation["resurrect"].clip.length - this.animation["resurrect"].time);
        if (this.m_characterState != avatarState.resurrecting)
        {
            yield break;
        }
        ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).activate(true);
        this.m_characterState = avatarState.normal;
        this.bulletCatcher.enable(true);
        if (this.m_dialoguePending)
        {
            this.dialogueStart();
        }
    }

    /// <summary>
    /// Blocks all further damage through m_stageCleared, and lets the current health sound finish
    /// instead of looping.
    /// </summary>
    public virtual void StageClearInvulnerability()
    {
        this.m_stageCleared = true;
        this.audioHealthSource.loop = false;
    }

    /// <summary>
    /// Coroutine. After 0.25 s the avatar stops combat, plays the clear pose, and Update turns it
    /// during the clip. The final set at 0.93 s snaps the facing exactly, because Update only turns
    /// inside its window.
    /// </summary>
    public virtual IEnumerator StageClear()
    {
        yield return new WaitForSeconds(0.25f);
        this.m_characterState = avatarState.stageClear;
        this.audioHealthSource.Stop();
        this.pressStart.gameObject.SetActive(false);
        this.m_weaponCool.emit = false;
        this.animation.Stop("gun_assault_fire");
        this.animation.Stop("gun_stream_fire");
        this.animation.Stop("gun_grenade_fire");
        if (this.animation.IsPlaying("gun_shotgun_fire"))
        {
            this.StartCoroutine_Auto(this.blendOut("gun_shotgun_fire", 0.1f));
        }
        this.animation.CrossFade("stageclear");
        this.animation.PlayQueued("stageclear_loop");
        this.healthIndicatorFlash = 1f;
        this.setIndicatorColor(Color.Lerp(Color.red, Color.green, this.hitPoints / this.maxHitPoints));
        this.finalAngle = ((cameraMoverBehaviour) GameObject.Find("Main Camera Mover").GetComponent(typeof(cameraMoverBehaviour))).EndStage(base.transform.position);
        this.StartCoroutine_Auto(this.hudScript.DisplayHUD(false));
        ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).activate(false);
        this.originalAngle = base.transform.eulerAngles.y;
        yield return new WaitForSeconds(0.93f);
        float finalY = this.finalAngle + 180;
        Vector3 bodyAngles = base.transform.eulerAngles;
        bodyAngles.y = finalY;
        base.transform.eulerAngles = bodyAngles;
    }

    /// <summary>
    /// Indicator brightness oscillates between 0.2 and 1.0. Mathf.Sin takes radians, so one cycle
    /// spans 2π/45 ≈ 0.14 of value.
    /// </summary>
    public virtual void setLevelTime(float value)
    {
        this.healthIndicatorFlash = (Mathf.Sin(value * 45) * 0.4f) + 0.6f;
        this.setIndicatorColor(Color.Lerp(Color.red, Color.green, this.hitPoints / this.maxHitPoints));
    }

    /// <summary>
    /// Invincibility is cut to at most 0.25 s, combat stops and the death clip plays.
    /// </summary>
    public virtual void TimeOver()
    {
        if (this.invincibleTime > 0.25f)
        {
            this.invincibleTime = 0.25f;
        }
        this.VoiceBark(this.m_voiceTimeOver);
        this.m_characterState = avatarState.timeOver;
        this.pressStart.gameObject.SetActive(false);
        this.m_weaponCool.emit = false;
        this.animation.Stop("gun_assault_fire");
        this.animation.Stop("gun_stream_fire");
        this.animation.Stop("gun_grenade_fire");
        if (this.animation.IsPlaying("gun_shotgun_fire"))
        {
            this.StartCoroutine_Auto(this.blendOut("gun_shotgun_fire", 0.1f));
        }
        this.animation.CrossFade("death");
        this.audioHealthSource.loop = false;
        ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).activate(false);
        this.deactivatePowerupSpeed();
        // Each pass demotes one level, because rankEvaluate with rank 0 drops a level and refills
        // the bar. The loop ends at level 0 and the bar is then emptied.
        while (this.rankLevel > 0)
        {
            this.rank = 0;
            this.rankEvaluate();
        }
        this.rank = 0;
        this.hudScript.SetRank(this.playerID, this.rank, this.rankLevel);
        this.healthIndicatorFlash = 1f;
        GameObject iTweenObject = this.gameObject;
        // iTween calls setIndicatorColor each frame as the colour goes from the current health
        // colour to black over 2 s.
        Hashtable hashtable = new Hashtable();
        hashtable["from"] = Color.Lerp(Color.red, Color.green, this.hitPoints / this.maxHitPoints);
        hashtable["to"] = Color.black;
        hashtable["time"] = 2f;
        hashtable["easetype"] = "easeInOutCubic";
        hashtable["onupdate"] = "setIndicatorColor";
        iTween.ValueTo(iTweenObject, hashtable);
    }

    /// <summary>
    /// One point of damage with no flinch, so no camera punch and no short invincibility window.
    /// </summary>
    public virtual void ParticleCollision(GameObject other)
    {
        this.InflictDamage(1, false);
    }

    public virtual void InflictDamage(int damage)
    {
        this.InflictDamage(damage, true);
    }

    /// <summary>
    /// A hit is ignored after stage clear, outside controllable states, or while any invincibility
    /// remains.
    /// </summary>
    public virtual void InflictDamage(int damage, bool flinch)
    {
        if (!(this.m_stageCleared || (this.m_characterState > avatarState.weaponChange)))
        {
            if (this.invincibleTime == 0)
            {
                // With speed active and soak spent, the hit is absorbed and soak becomes 2. The
                // next two hits land, and the cycle repeats, so every third hit is absorbed.
                if (this.powerupSpeed && (this.powerupSpeedSoak <= 0))
                {
                    this.powerupSpeedSoak = 2;
                }
                else
                {
                    if (this.powerupSpeed)
                    {
                        this.powerupSpeedSoak--;
                    }
                    this.StartCoroutine_Auto(this.Damage());
                    this.playHit(damage);
                    // Floor drops the fractions left by regeneration. At 4.6, one damage leaves 3,
                    // not 3.6.
                    this.hitPoints = Mathf.Floor(this.hitPoints - damage);
                }
                // In the tutorial health never goes below 0, so a knockdown cannot happen.
                if ((this.hitPoints < 0) && (this.tutorialState > 0))
                {
                    this.hitPoints = 0;
                }
                this.hudScript.SetHealth(this.playerID, this.hitPoints / this.maxHitPoints);
                if (this.hitPoints < 0)
                {
                    this.audioHealthSource.clip = this.audioHealthDeath;
                    this.audioHealthSource.loop = false;
                    this.audioHealthSource.pitch = (float) 1;
                    this.audioHealthSource.volume = 1f * GameManager.getVolumeSFX();
                    this.audioHealthSource.Play();
                }
                else if (this.hitPoints < 3f)
                {
                    this.audioHealthSource.clip = this.audioHealthWarning;
                    this.audioHealthSource.loop = true;
                    this.audioHealthSource.Play();
                    if (this.hitPoints > 1f)
                    {
                        this.audioHealthSource.pitch = 1f;
                        this.audioHealthSource.volume = 1f * GameManager.getVolumeSFX();
                    }
                    else if (this.hitPoints > 0)
                    {
                        this.audioHealthSource.pitch = 1.375f;
                        this.audioHealthSource.volume = 1f * GameManager.getVolumeSFX();
                    }
                    else if (this.hitPoints > -1f)
                    {
                        this.audioHealthSource.pitch = 1.75f;
                        this.audioHealthSource.volume = 1f * GameManager.getVolumeSFX();
                    }
                }
                else
                {
                    this.audioHealthSource.Stop();
                }
                if ((this.hitPoints >= 0) && flinch)
                {
                    this.DamageRecover();
                }
                // Knockdown: the avatar stops moving and becomes untargetable, and the speed
                // powerup ends. Volts are spawned for any rank level held, and 200 debris
                // particles burst out.
                if (this.hitPoints < 0)
                {
                    this.VoiceBark(this.m_voiceKnockdown, voiceType.interupt);
                    InputManager.AddVibration(this.m_input, 0.2f, 0.75f, 0f);
                    this.audioHealthSource.loop = false;
                    this.m_knockdownVelocity = Vector3.zero;
                    this.animation.Play("knockdown", PlayMode.StopAll);
                    this.PlaySound(this.m_soundKnockdown);
                    // The HUD is switched back only from normal state. A fuel weapon held during
                    // knockdown is swapped out, unarmed, through WeaponSwapFinish.
                    if ((this.m_characterState == avatarState.normal) && this.weaponUsesFuel)
                    {
                        this.hudScript.SwitchWeapon(this.playerID, true);
                    }
                    this.m_characterState = avatarState.knockdown;
                    this.bulletCatcher.enable(false);
                    this.m_weaponCool.emit = false;
                    this.deactivatePowerupSpeed();
                    this.powerupSpeedRamp = 1f;
                    if (this.rankLevel > 0)
                    {
                        this.StartCoroutine_Auto(((itemSpawnBehaviour) GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour))).spawnPlayerVolts(base.transform.position, this.rankLevel));
                    }
                    for (int i = 0; i < 200; i++)
                    {
                        this.damageParticles.particleEmitter.Emit(this.damageParticles.transform.position, UnityEngine.Random.insideUnitSphere * (float) 10 + Vector3.up * (float) 4, UnityEngine.Random.Range(0.01f, 0.2f), UnityEngine.Random.Range(0.25f, 2f), Color.white);
                    }
                    this.firing = false;
                    ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).activate(false);
                    if (this.weaponUsesFuel)
                    {
                        this.WeaponSwapFinish();
                    }
                    if (iTween.Count(this.cameraShake) != 0)
                    {
                        iTween.Stop(this.cameraShake);
                        this.cameraShake.transform.localPosition = Vector3.zero;
                    }
                    Hashtable hashtable = new Hashtable();
                    hashtable["x"] = 0.3f;
                    hashtable["y"] = 0.3f;
                    hashtable["time"] = 1.5f;
                    hashtable["transition"] = "easeOutCubic";
                    iTween.PunchPosition(this.cameraShake, hashtable);
                    GameObject.Find("LevelManager").SendMessage("addPlayerDeath", this.playerID);
                    if (this.playerIcon)
                    {
                        this.playerIcon.animation.CrossFade("playerIcon_appear", 0.15f);
                    }
                }
                else
                {
                    this.VoiceBark(this.m_voiceHurt, voiceType.interupt);
                    InputManager.AddVibration(this.m_input, 0.1f, 0.5f, 0f);
                }
                // Every accepted hit, including one the powerup absorbs, restarts the full
                // regeneration delay.
                this.rechargeDelayTime = this.rechargeDelay;
                this.setIndicatorColor(Color.Lerp(Color.red, Color.green, this.hitPoints / this.maxHitPoints));
            }
        }
    }

    /// <summary>
    /// Emits 30 damage particles on every call. The flash material is swapped in for 0.125 s, and a
    /// call during a flash does not stack.
    /// </summary>
    public virtual IEnumerator Damage()
    {
        this.damageParticles.particleEmitter.Emit(30);
        if (!this.damageFlash)
        {
            this.bodyMesh.renderer.material = this.damageFlashMat;
            this.damageFlash = true;
            yield return new WaitForSeconds(0.125f);
            this.bodyMesh.renderer.material = this.originalMat;
            this.damageFlash = false;
        }
    }

    public virtual void SetKnockdownVelocity(Vector3 _knockdownVelocity)
    {
        this.m_knockdownVelocity = _knockdownVelocity;
    }

    /// <summary>
    /// A small downward camera punch plays if no shake is running, and invincibility is extended to
    /// at least 0.125 s so one burst counts once.
    /// </summary>
    public virtual void DamageRecover()
    {
        if (iTween.Count(this.cameraShake) == 0)
        {
            Hashtable hashtable = new Hashtable();
            hashtable["y"] = -0.5f;
            hashtable["time"] = 0.125f;
            hashtable["transition"] = "linear";
            iTween.PunchPosition(this.cameraShake, hashtable);
        }
        if (this.invincibleTime < 0.125f)
        {
            this.invincibleTime = 0.125f;
        }
    }

    /// <summary>
    /// At most hitQueue sounds wait at once. When idle the first plays at once and the rest are
    /// spaced by hitDelay. Three damage gives delays of 0, 0.0666 and 0.1332 s.
    /// </summary>
    public virtual void playHit(int hitCount)
    {
        int i;
        for (i = 0; i < hitCount; i++)
        {
            if ((this.hitsToPlay == 0) && (this.hitDelayTime == 0))
            {
                this.hitsToPlay++;
                this.StartCoroutine_Auto(this.playHitSound(0));
            }
            else if (this.hitsToPlay < this.hitQueue)
            {
                this.hitsToPlay++;
                this.StartCoroutine_Auto(this.playHitSound(this.hitDelayTime + ((this.hitsToPlay - 1) * this.hitDelay)));
            }
        }
    }

    public virtual IEnumerator playHitSound(float delayTime)
    {
        if (delayTime > 0)
        {
            yield return new WaitForSeconds(delayTime);
        }
        // With more than one clip, the previous sample is re-rolled away so the same clip never
        // plays twice in a row.
        int sample = UnityEngine.Random.Range(0, this.hitSounds.Length);
        while (sample == this.lastHit && this.hitSounds.Length > 1)
        {
            sample = UnityEngine.Random.Range(0, this.hitSounds.Length);
        }
        this.hitBank.PlayOneShot(this.hitSounds[sample]);
        this.lastHit = sample;
        // Each played hit resets hitDelayTime, so the next immediate hit waits hitDelay.
        this.hitDelayTime = this.hitDelay;
        --this.hitsToPlay;
    }

    /// <summary>
    /// Speaker entry: the facing is stored, and dialogue starts now from normal or dialogue state;
    /// otherwise it stays pending. Speakers move to the dialogue render layer (26).
    /// </summary>
    public virtual void dialogueTalk(float _facing)
    {
        this.m_dialogueSpeaking = true;
        this.m_dialogueFacing = _facing;
        if ((this.m_characterState == avatarState.normal) || (this.m_characterState == avatarState.dialogue))
        {
            this.dialogueStart();
        }
        else
        {
            this.m_dialoguePending = true;
        }
        this.dialogueVisible(true);
    }

    public virtual void dialogueListen(GameObject _target)
    {
        this.m_dialogueSpeaking = false;
        if (_target)
        {
            // The listener turns to face the target along the same Atan2 bearing used elsewhere. A
            // null target keeps the previous facing.
            this.m_dialogueFacing = Mathf.Atan2(_target.transform.position.x - base.transform.position.x, _target.transform.position.z - base.transform.position.z) * 57.29578f;
        }
        if ((this.m_characterState == avatarState.normal) || (this.m_characterState == avatarState.dialogue))
        {
            this.dialogueStart();
        }
        else
        {
            this.m_dialoguePending = true;
        }
        this.dialogueVisible(false);
    }

    /// <summary>
    /// Layer 26 while visible in dialogue, and 8 otherwise. The guns and any powerup wings follow.
    /// </summary>
    public virtual void dialogueVisible(bool _value)
    {
        if (_value)
        {
            this.bodyMesh.gameObject.layer = 26;
        }
        else
        {
            this.bodyMesh.gameObject.layer = 8;
        }
        ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).dialogueVisible(_value);
        ((gun_behaviour) this.weaponSecondary.GetComponent(typeof(gun_behaviour))).dialogueVisible(_value);
        if (this.powerupWings)
        {
            ((wingBehaviour) this.powerupWings.GetComponent(typeof(wingBehaviour))).dialogueVisible(_value);
        }
    }

    /// <summary>
    /// Only the dialogue state returns to normal. The weapon is rearmed unless the tutorial forbids
    /// firing or the stage is cleared.
    /// </summary>
    public virtual void dialogueOver()
    {
        if (this.m_characterState == avatarState.dialogue)
        {
            this.m_characterState = avatarState.normal;
            this.m_dialogueCooldown = 0.25f;
            this.StartCoroutine_Auto(this.blendOut("dialogue_idle", 0.3f));
            if (this.tutorialState < 3 && !this.m_stageCleared)
            {
                ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).activate(true);
            }
        }
    }

    public virtual void dialogueStart()
    {
        // Entering dialogue disarms the weapon, ends any held fire clip and stops the health
        // sound. Repeated calls skip this and only restart the facing.
        if (this.m_characterState != avatarState.dialogue)
        {
            this.m_characterState = avatarState.dialogue;
            this.m_dialoguePending = false;
            ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).activate(false);
            this.m_weaponCool.emit = false;
            if (this.firing)
            {
                this.firing = false;
                if (this.animation.IsPlaying("gun_assault_fire"))
                {
                    this.animation.Stop("gun_assault_fire");
                }
                if (this.animation.IsPlaying("gun_stream_fire"))
                {
                    this.StartCoroutine_Auto(this.blendOut("gun_stream_fire", 0.3f));
                }
            }
            this.audioHealthSource.Stop();
        }
        if (this.m_dialogueFacing == -1f)
        {
            this.m_dialogueFacingPercent = 1f;
            this.dialogueAnimate(this.m_dialogueSpeaking);
        }
        else
        {
            this.m_dialogueFacingPercent = (float) 0;
            this.m_dialogueFacingStart = base.transform.eulerAngles.y;
            // wantedAngle is set to the dialogue facing so normal turning keeps this heading
            // afterwards. The sign of the angle difference picks the turn direction.
            this.wantedAngle = this.m_dialogueFacing;
            if (Mathf.DeltaAngle(base.transform.eulerAngles.y, this.m_dialogueFacing) > 0)
            {
                this.animation["turn"].speed = 1f;
                this.animation.CrossFade("turn");
            }
            else
            {
                this.animation["turn"].speed = -1f;
                this.animation.CrossFade("turn");
            }
        }
    }

    public virtual void dialogueAnimate(bool _speaker)
    {
        // A speaker hands its camera bone to the LevelManager before the talk clip fades in.
        if (_speaker)
        {
            ((LevelManager) GameObject.Find("LevelManager").GetComponent(typeof(LevelManager))).dialogueStart(this.m_cameraBone);
            this.animation.CrossFade("dialogue_talk", 0.4f);
        }
        else
        {
            this.animation.CrossFade("dialogue_idle", 0.6f);
        }
    }

    public virtual void Dialogue(string _text)
    {
        // -1 facing means "no turn" to dialogueStart. Both forms queue the line with LevelManager
        // under this player's id.
        this.DialogueEx(_text, -1f, null, null);
    }

    public virtual void DialogueEx(string _text, float _facing, GameObject _callback, string _callbackFunction)
    {
        ((LevelManager) GameObject.Find("LevelManager").GetComponent(typeof(LevelManager))).dialogueAddID(_text, this.playerID, _facing, 1, _callback, "DialogueResult", _callbackFunction);
    }

    /// <summary>
    /// Replaces the primary gun in place on the same parent bone. The new gun inherits the current
    /// rank upgrade and is armed only in normal state.
    /// </summary>
    public virtual void debugWeaponSwitch(Transform _weapon)
    {
        Transform weapon1 = this.weaponPrimary.parent;
        ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).activate(false);
        UnityEngine.Object.Destroy(this.weaponPrimary.gameObject);
        this.weaponPrimary = (Transform) UnityEngine.Object.Instantiate(_weapon);
        gun_behaviour script = (gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour));
        script.Register(base.transform, this.m_input, this.aiControl, this.silhouetteColor);
        this.weaponPrimary.parent = weapon1;
        this.weaponPrimary.localRotation = Quaternion.identity;
        this.weaponPrimary.localPosition = Vector3.zero;
        script.setRankUpgrade(this.rankLevel);
        this.weaponAnimationType = script.getAnimationType();
        this.weaponUsesFuel = script.getUsesFuel();
        this.weaponOptionFireDelay = script.getOptionFireDelay();
        this.weaponOptionFireTime = this.weaponOptionFireDelay;
        if (this.m_characterState == avatarState.normal)
        {
            script.activate(true);
        }
    }

    /// <summary>
    /// Convenience form with a minimum of 0. It starts the coroutine so a delayed forced swap can
    /// wait.
    /// </summary>
    public virtual void DepleteFuel(float fuelUsed, float delayTime)
    {
        this.StartCoroutine_Auto(this.DepleteFuel(fuelUsed, (float) 0, delayTime));
    }

    public virtual IEnumerator DepleteFuel(float fuelUsed, float _minimumFuel, float delayTime)
    {
        bool exhausted = false;
        float previousFuel = this.fuel;
        // Fuel is floored at 0. Reaching the minimum (exactly 0 here) counts as exhausted. With
        // fuel 2 and 3 used, fuel becomes 0 and a swap follows after the delay.
        this.fuel = Mathf.Max(this.fuel - fuelUsed, (float) 0);
        // In the later tutorial states, exhaustion is refunded and flagged for SetTutorialState,
        // so no forced swap happens.
        if (this.tutorialState > 1 && this.fuel <= _minimumFuel)
        {
            this.fuel = previousFuel;
            this.m_tutorialFuelUsed = true;
        }
        if (this.fuel <= _minimumFuel)
        {
            exhausted = true;
        }
        if (exhausted)
        {
            if (delayTime > 0)
            {
                yield return new WaitForSeconds(delayTime);
            }
            // The forced swap runs only if the avatar is still controllable after the delay.
            if (this.m_characterState <= avatarState.weaponChange)
            {
                this.StartCoroutine_Auto(this.WeaponSwap());
            }
        }
    }

    public virtual float GetFuel()
    {
        return this.fuel;
    }

    public virtual bool getWeaponUsesFuel()
    {
        return this.weaponUsesFuel;
    }

    /// <summary>
    /// Coroutine for scripted one-shots: combat stops and the clip plays alone. Idle fades in 0.25
    /// s before the end, then state returns to normal and the caller gets cactusAnimFinished.
    /// </summary>
    public virtual IEnumerator playAnimation(string animationOneShot, GameObject callbackObject)
    {
        if (this.m_audio)
        {
            this.m_audio.Stop();
        }
        this.m_characterState = avatarState.dialogue;
        ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).activate(false);
        this.m_weaponCool.emit = false;
        if (this.firing)
        {
            this.firing = false;
        }
        this.animation.Stop();
        this.animation.Play(animationOneShot);
        yield return new WaitForSeconds(this.animation[animationOneShot].clip.length - 0.25f);
        this.animation.CrossFade("idle", 0.25f);
        yield return new WaitForSeconds(0.25f);
        this.m_characterState = avatarState.normal;
        callbackObject.SendMessage("cactusAnimFinished", null);
    }

    public virtual void activatePowerupOptions(Transform powerupOptions)
    {
        bool extended = false;
        // Unity treats a destroyed object as false here, so expired option drones are recreated
        // and live ones have their time extended. The left drone docks at -1.
        if (!this.powerupOptionRight)
        {
            this.powerupOptionRight = UnityEngine.Object.Instantiate(powerupOptions) as Transform;
            ((optionBehaviour) this.powerupOptionRight.GetComponent(typeof(optionBehaviour))).registerPlayer(base.transform);
        }
        else
        {
            ((optionBehaviour) this.powerupOptionRight.GetComponent(typeof(optionBehaviour))).extendTime();
            extended = true;
        }
        if (!this.powerupOptionLeft)
        {
            this.powerupOptionLeft = UnityEngine.Object.Instantiate(powerupOptions) as Transform;
            ((optionBehaviour) this.powerupOptionLeft.GetComponent(typeof(optionBehaviour))).registerPlayer(base.transform);
            ((optionBehaviour) this.powerupOptionLeft.GetComponent(typeof(optionBehaviour))).dockPosition = -1;
        }
        else
        {
            ((optionBehaviour) this.powerupOptionLeft.GetComponent(typeof(optionBehaviour))).extendTime();
            extended = true;
        }
        InputManager.AddVibration(this.m_input, 0.2f, 0.25f, (float) 0, 0.25f, (float) 0);
        if (extended)
        {
            this.VoiceBark(this.m_voicePickupFirepowerE);
        }
        else
        {
            this.VoiceBark(this.m_voicePickupFirepower);
        }
    }

    public virtual void activatePowerupSpeed()
    {
        bool extended = false;
        // First activation disables the run clips and attaches fresh wings, telling any old wings
        // to disable. Later pickups only add time.
        if (!this.powerupSpeed)
        {
            this.powerupSpeed = true;
            this.animation["idle"].enabled = false;
            this.animation["run_forwards"].enabled = false;
            this.animation["run_backwards"].enabled = false;
            this.animation["run_left"].enabled = false;
            this.animation["run_right"].enabled = false;
            if (this.powerupWings != null)
            {
                ((wingBehaviour) this.powerupWings.GetComponent(typeof(wingBehaviour))).disableWings();
            }
            Transform bone = base.transform.Find("CactusBip/CactusBip Spine/CactusBip Spine1");
            this.powerupWings = (Transform) UnityEngine.Object.Instantiate(this.powerupWingsPrefab);
            this.powerupWings.parent = bone;
            this.powerupWings.localRotation = Quaternion.identity;
            this.powerupWings.localPosition = Vector3.zero;
        }
        else
        {
            extended = true;
        }
        // Each pickup adds powerupSpeedLength, capped at double. With 15 s, 10 left becomes 25,
        // and 20 left becomes 30 rather than 35.
        this.powerupSpeedTime += this.powerupSpeedLength;
        if (this.powerupSpeedTime > (this.powerupSpeedLength * 2))
        {
            this.powerupSpeedTime = this.powerupSpeedLength * 2;
        }
        InputManager.AddVibration(this.m_input, 0.2f, 0.25f, (float) 0, 0.25f, (float) 0);
        if (extended)
        {
            this.VoiceBark(this.m_voicePickupAccelerateE);
        }
        else
        {
            this.VoiceBark(this.m_voicePickupAccelerate);
        }
    }

    /// <summary>
    /// The ramp back to normal speed happens gradually in Update. The float clips are disabled
    /// here, soak is cleared and the wings are told to disable.
    /// </summary>
    public virtual void deactivatePowerupSpeed()
    {
        this.powerupSpeed = false;
        this.powerupSpeedSoak = 0;
        this.animation["float_idle"].enabled = false;
        this.animation["float_forwards"].enabled = false;
        this.animation["float_backwards"].enabled = false;
        this.animation["float_left"].enabled = false;
        this.animation["float_right"].enabled = false;
        if (this.powerupWings)
        {
            ((wingBehaviour) this.powerupWings.GetComponent(typeof(wingBehaviour))).disableWings();
        }
    }

    public virtual bool getPowerupSpeed()
    {
        return this.powerupSpeed;
    }

    /// <summary>
    /// Skips the remaining regeneration delay so healing starts next frame, and raises
    /// invincibility to at least value.
    /// </summary>
    public virtual void activateHealthRecharge(float value)
    {
        this.rechargeDelayTime = 0;
        if (this.invincibleTime < value)
        {
            this.invincibleTime = value;
        }
    }

    public virtual void setIndicatorColor(Color value)
    {
        // Scales toward black by healthIndicatorFlash, so 0.6 shows 60% of the colour. The
        // material and every health light use it.
        value = Color.Lerp(Color.black, value, this.healthIndicatorFlash);
        this.originalMat.SetColor("_Indicator", value);
        foreach (Light h in this.healthIndicatorLights)
        {
            h.color = value;
        }
    }

    /// <summary>
    /// Points still needed to level up: (1 − rank) divided by the per-point gain. At level 0 with
    /// rank 0.35 that is 0.65 / 0.1 = 6.5, rounded up to 7.
    /// </summary>
    public virtual int checkVoltsLeft()
    {
        float volts = 0;
        volts = 1f - this.rank;
        if (this.rankLevel == 0)
        {
            volts /= 0.1f;
        }
        else if (this.rankLevel == 1)
        {
            volts /= 0.02f;
        }
        else if (this.rankLevel == 2)
        {
            volts /= 0.01f;
        }
        else if (this.rankLevel == 3)
        {
            volts /= 0.005f;
        }
        return Mathf.CeilToInt(volts);
    }

    public virtual void addRankPoint(int value)
    {
        // Points count only in controllable states. Each point guarantees at least 1 of rankDrain
        // (4 s) before decay resumes.
        if (this.m_characterState <= avatarState.weaponChange)
        {
            float rankValue = 0;
            rankValue = (float) value;
            if (this.rankDrain < 1f)
            {
                this.rankDrain = 1f;
            }
            // Gain per point shrinks with level: 10, 50, 100 and 200 points fill levels 0 to 3.
            if (this.rankLevel == 0)
            {
                rankValue *= 0.1f;
            }
            else if (this.rankLevel == 1)
            {
                rankValue *= 0.02f;
            }
            else if (this.rankLevel == 2)
            {
                rankValue *= 0.01f;
            }
            else if (this.rankLevel == 3)
            {
                rankValue *= 0.005f;
            }
            // Below level 3 the volt effect gets the predicted rank. At level 3 it gets 1.
            if ((this.rankLevel < 3) && !this.multiplayer)
            {
                ((itemSpawnBehaviour) GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour))).playVolt(base.transform.position, this.rank + rankValue, this.rankMute);
            }
            else
            {
                ((itemSpawnBehaviour) GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour))).playVolt(base.transform.position, 1f, this.rankMute);
            }
            // At level 3 a full bar ignores further points. Below that, passing 1 promotes, and
            // any overflow is lost: 0.95 plus 0.1 at level 0 becomes level 1 with rank 0.
            if ((this.rankLevel < 3) || (this.rank < 1f))
            {
                this.rank += rankValue;
                if (this.rank >= 1f)
                {
                    if (this.rankLevel < 3)
                    {
                        this.rankEvaluate();
                    }
                    else
                    {
                        this.rank = 1f;
                    }
                }
                this.hudScript.SetRank(this.playerID, this.rank, this.rankLevel);
            }
        }
    }

    /// <summary>
    /// Promotes at rank 1 or more and demotes at 0 or less, and in between only resends the
    /// upgrade. Promotion resets rank to 0, sets a 20 s drain grace, shows the new armour and
    /// barks. Demotion refills the bar and hides the lost armour.
    /// </summary>
    public virtual void rankEvaluate()
    {
        if (this.rank >= 1f)
        {
            this.rankLevel = Mathf.Min(this.rankLevel + 1, 3);
            this.rank = 0;
            this.rankDrain = (float) 5;
            this.rankMute = 1.5f;
            Transform uprankEffect = (Transform) UnityEngine.Object.Instantiate(this.rankUp, base.transform.position + new Vector3((float) 0, 0.4f, (float) 0), Quaternion.identity);
            uprankEffect.transform.parent = base.transform;
            if (this.rankLevel < 3)
            {
                this.VoiceBark(this.m_voicePowerUp, voiceType.lowPriority);
            }
            else
            {
                this.VoiceBark(this.m_voicePowerMax);
            }
            if (this.rankLevel == 1)
            {
                foreach (Transform h in this.rankArmour1)
                {
                    h.renderer.enabled = true;
                }
            }
            else if (this.rankLevel == 2)
            {
                foreach (Transform h in this.rankArmour2)
                {
                    h.renderer.enabled = true;
                }
            }
            else if (this.rankLevel == 3)
            {
                this.rankArmour3.renderer.enabled = true;
            }
        }
        else if (this.rank <= 0)
        {
            this.rankLevel = Mathf.Max(this.rankLevel - 1, 0);
            this.rank = 1f;
            Transform downrankEffect = (Transform) UnityEngine.Object.Instantiate(this.rankDown, base.transform.position + new Vector3((float) 0, 0.4f, (float) 0), Quaternion.identity);
            downrankEffect.transform.parent = base.transform;
            if (this.rankLevel == 0)
            {
                foreach (Transform h in this.rankArmour1)
                {
                    h.renderer.enabled = false;
                }
            }
            else if (this.rankLevel == 1)
            {
                foreach (Transform h in this.rankArmour2)
                {
                    h.renderer.enabled = false;
                }
            }
            else if (this.rankLevel == 2)
            {
                this.rankArmour3.renderer.enabled = false;
            }
        }
        ((gun_behaviour) this.weaponPrimary.GetComponent(typeof(gun_behaviour))).setRankUpgrade(this.rankLevel);
        ((gun_behaviour) this.weaponSecondary.GetComponent(typeof(gun_behaviour))).setRankUpgrade(this.rankLevel);
    }

    public virtual bool getLaserSight()
    {
        bool value = false;
        // PlayerPrefs defaults to 1, so the laser sight is on unless the player stored 0.
        if (PlayerPrefs.GetInt("p" + (this.playerID + 1) + "LaserSight", 1) != 0)
        {
            value = true;
        }
        return value;
    }

    /// <summary>
    /// First person adds pitch to the body's rotation. Top-down aim is the body's current facing.
    /// </summary>
    public virtual Quaternion getAim()
    {
        if ((this.fpsCamera != null) && !this.thirdPerson)
        {
            return base.transform.rotation * Quaternion.Euler(this.tiltAngle, (float) 0, (float) 0);
        }
        return base.transform.rotation;
    }

    /// <summary>
    /// Uses the angle the body is turning toward rather than its current facing, so aim leads a
    /// turn in progress.
    /// </summary>
    public virtual Quaternion getAimPredictive()
    {
        if (this.fpsCamera != null)
        {
            return Quaternion.Euler(this.tiltAngle, this.wantedAngle, (float) 0);
        }
        return Quaternion.Euler((float) 0, this.wantedAngle, (float) 0);
    }

    public virtual void cannonballHit(cannonballBehaviour cannonballScript)
    {
        // Passes health + 1 truncated to int, so 3.6 sends 4, and the damage flinches. No damage
        // is taken at 0 health or below.
        if (this.hitPoints > 0)
        {
            this.InflictDamage(cannonballScript.evaulateDamage((int) (this.hitPoints + 1), 0, base.transform.position));
        }
    }

    public virtual void facingLock()
    {
        this.m_facingLock = true;
    }

    /// <summary>
    /// Cleared directly, or by Update when the push origin becomes inactive.
    /// </summary>
    public virtual void PushZoneExit()
    {
        this.m_pushed = false;
    }

    public virtual void PushZoneEnter(pushType _mode, Transform _transform, float _deadzone, float _maximum)
    {
        this.m_pushed = true;
        this.m_pushedType = _mode;
        this.m_pushedOrigin = _transform;
        this.m_pushedDeadzone = _deadzone;
        this.m_pushedMaximum = _maximum;
    }

    public virtual void CallVoiceBark(voiceCallType _call)
    {
        if (_call == voiceCallType.shutdown)
        {
            GameObject.Find("LevelManager").SendMessage("MusicLowpass", 1);
            AudioController.Play("PickupShutdown", base.transform.position);
            this.VoiceBark(this.m_voicePickupShutdown);
            InputManager.AddVibration(this.m_input, 0.2f, 0.25f, (float) 0, 0.25f, (float) 0);
        }
        else if (_call == voiceCallType.timeCollect)
        {
            InputManager.AddVibration(this.m_input, 0.35f, 0.3f, (float) 0, 0.3f, (float) 0);
        }
        else if (_call == voiceCallType.timeAppear)
        {
            this.VoiceBark(this.m_voiceTimeAppear);
        }
        else if (_call == voiceCallType.timeDisappear)
        {
            this.VoiceBark(this.m_voiceTimeDisappear);
        }
        else if (_call == voiceCallType.crown)
        {
            this.VoiceBark(this.m_voiceCrown, voiceType.lowPriority);
        }
        else if (_call == voiceCallType.crownRecover)
        {
            // The crown-recover bark is throttled to once per m_crownRecoverTime seconds (5 by
            // default).
            if (this.m_crownRecoverTimer == 0)
            {
                this.VoiceBark(this.m_voiceCrownRecover, voiceType.lowPriority);
                this.m_crownRecoverTimer = this.m_crownRecoverTime;
            }
        }
        else if (_call == voiceCallType.chain)
        {
            this.VoiceBark(this.m_voiceChain, voiceType.lowPriority);
        }
    }

    private void VoiceBark(VoiceBank _bark)
    {
        this.VoiceBark(_bark, voiceType.normal);
    }

    /// <summary>
    /// Normal barks overwrite the queue and wait for the current line. Low-priority barks are
    /// dropped if anything is playing or queued. Interrupts stop the current line so Update plays
    /// theirs on its next drain.
    /// </summary>
    private void VoiceBark(VoiceBank _bark, voiceType _type)
    {
        if (_bark.m_array.Length > 0)
        {
            // A random index is passed through the bank's validateIndex before use. Empty banks
            // are skipped.
            int index = _bark.validateIndex(UnityEngine.Random.Range(0, _bark.m_array.Length));
            if (_type == voiceType.normal)
            {
                this.m_voiceQueue = _bark.m_array[index];
            }
            else if (_type == voiceType.lowPriority)
            {
                if (!this.m_voiceSource.isPlaying && (this.m_voiceQueue == null))
                {
                    this.m_voiceQueue = _bark.m_array[index];
                }
            }
            else if (_type == voiceType.interupt)
            {
                this.m_voiceSource.Stop();
                this.m_voiceQueue = _bark.m_array[index];
            }
        }
    }
}
