/*
 * Drives a bomber enemy that lands with a drop spawn, then picks the nearest targetable player it
 * can see, walking toward it or along the path goal and launching a shockwave when it is lined up
 * and within reach. The shockwave is a separate instantiated transform that steps forward at fixed
 * intervals, bends toward players, and starts a delayed damage coroutine at each step.
 * m_shockwaveMode is the shared state: while it is set, UpdateDefault stops walking and turning,
 * and stun, Die and knockBack clear it so the running Shockwave loop exits at its next check.
 * Awake must run first because it caches the bones, the shockwave instance and the emitters used
 * later.
 */
using UnityEngine;
using System.Collections;
[System.Serializable]
public class enemyBomberRedBehaviour : enemyMoveBehaviour
{
    public string m_audioGroundHit;
    public string m_audioShockwave;
    /// <summary>
    /// Two bone transforms filled in Awake, index 0 on the right arm and 1 on the left, where the
    /// ring particles of each step are emitted.
    /// </summary>
    private Transform[] m_nodes;
    public float m_shockwaveInterval = 0.25f;
    public float m_shockwaveStep = 1;
    public float m_shockwaveTurn = 15;
    public float m_shockwaveRadius = 0.5f;
    /// <summary>
    /// Fraction of m_shockwaveRadius that deals full damage; with the defaults, distances under 0.5
    /// * 0.1 = 0.05 take every point of m_shockwaveDamage.
    /// </summary>
    public float m_shockwaveDeadzone = 0.1f;
    public int m_shockwaveDamage = 8;
    /// <summary>
    /// Stays true while Shockwave runs; clearing it from any other method ends the step loop early.
    /// </summary>
    private bool m_shockwaveMode = false;
    private int m_shockwaveCount = 0;
    /// <summary>
    /// Step count times m_shockwaveStep gives the wave's reach, which UpdateDefault also uses as
    /// attack range: by default 1 * 10 = 10 units.
    /// </summary>
    public int m_shockwaveCountMax = 10;
    private ParticleEmitter m_shockwaveParticles;
    private ParticleEmitter m_scorchParticles;
    public Transform m_shockwavePrefab;
    /// <summary>
    /// One instance is reused by every shockwave, and Shockwave resets its pose each time, so each
    /// enemy has only one travelling wave at a time.
    /// </summary>
    private Transform m_shockwaveTransform;
    public override void Awake()
    {
        base.Awake();
        // Walk playback speed rises with move speed and falls with the x scale, so larger bombers
        // step more slowly for the same ground speed.
        animation["walk"].speed = m_moveSpeed * 1.4285f / transform.localScale.x;
        //store transform for bomb bone
        m_nodes = new Transform[2];
        // Find returns null if the bone path does not match the model's hierarchy, and Shockwave
        // reads the position of both nodes.
        m_nodes[0] = transform.Find("bomberBip/bomberBip Pelvis/bomberBip Spine/bomberBip Spine1/bomberBip R Clavicle/bomberBip R UpperArm/bomberBip R Forearm/bomberBip R Bomb");
        m_nodes[1] = transform.Find("bomberBip/bomberBip Pelvis/bomberBip Spine/bomberBip Spine1/bomberBip L Clavicle/bomberBip L UpperArm/bomberBip L Forearm/bomberBip L Bomb");
        //set up shochwaves
        m_shockwaveTransform = ((Transform)Instantiate(m_shockwavePrefab)).transform;
        //get particle for shockwave
        m_shockwaveParticles = (ParticleEmitter)GameObject.FindWithTag("redfireparticles").GetComponent(typeof(ParticleEmitter));
        //get particle for scorch
        m_scorchParticles = (ParticleEmitter)GameObject.FindWithTag("scorchparticles").GetComponent(typeof(ParticleEmitter));
    }
    protected override void spawnSetup()
    {
        base.spawnSetup();
        // With no attack delay left, the first lined-up target after spawning can be attacked at
        // once.
        m_attackDelayValue = 0;
        //slam down
        if (m_spawnType == spawnMethodType.drop)
        {
            Vector3 spawnAngles = transform.eulerAngles;
            // Only the yaw is replaced, so the drop lands already facing m_wantedAngle while the
            // other axes keep their values.
            spawnAngles.y = m_wantedAngle;
            transform.eulerAngles = spawnAngles;
            //begin animation
            animation.Play("spawn_drop");
            AudioController.Play(m_audioSpawn, m_shadowBone);
        }
    }
    public override void UpdateSpawn()
    {
        // Spawning ends 0.2 s before spawn_drop finishes, matching the 0.2 s crossfade to idle; a
        // stun applied during the drop sends the enemy to STUN instead of DEFAULT.
        if (animation["spawn_drop"].time > animation["spawn_drop"].length - 0.2f)
        {
            if (m_stunTime == 0)
                m_state = EnemyState.DEFAULT;
            else
                m_state = EnemyState.STUN;
            collider.enabled = true;
            bulletCatcherEnable(true);
            animation.CrossFade("idle", 0.2f);
        }
        else if (animation.IsPlaying("spawn_drop") && animation["spawn_drop"].time > 0.3f)
        {
            // Collider and bullet catcher turn on 0.3 s into the drop, so the enemy can be hit
            // before the landing ends.
            collider.enabled = true;
            bulletCatcherEnable(true);
        }
        // Velocity is zeroed on every spawn frame so physics cannot move the enemy during the
        // drop.
        rigidbody.velocity = Vector3.zero;
    }
    public override void UpdateDefault()
    {
        //get and store current velocity
        Vector3 velocity = (transform.position - m_lastUpdatePosition) / Time.deltaTime;
        // Velocity comes from the change in position rather than from the rigidbody, so it
        // reflects actual motion after collisions; storing the position every frame is what makes
        // the next frame's value valid.
        m_lastUpdatePosition = transform.position;
        //raycast around enemy to determine best player target to attack
        Transform target = null;
        int targetArrayIndex = -1;
        // Distances are kept squared, so the later 2.5 threshold is a squared value (about 1.58
        // units), while the range check takes the square root first.
        float targetDistance = float.PositiveInfinity;
        float tempTargetDistance = 0;
        RaycastHit hit;
        int layerMask = 2560;        //enemies projectiles players and structures
        for (int i = 0; i < s_playerTargets.Length; i++)
        {
            if (((cactus_behaviour)s_playerTargets[i].GetComponent(typeof(cactus_behaviour))).getCharacterTargetable())
            {
                // The line runs from 0.5 above each position, and a player counts only if nothing
                // in layerMask lies between them; the closest such player wins.
                if (!Physics.Linecast(transform.position + new Vector3(0, 0.5f, 0), s_playerTargets[i].transform.position + new Vector3(0, 0.5f, 0), out hit, layerMask))
                {
                    tempTargetDistance = (s_playerTargets[i].transform.position - transform.position).sqrMagnitude;
                    if (tempTargetDistance < targetDistance)
                    {
                        targetArrayIndex = i;
                        targetDistance = tempTargetDistance;
                    }
                }
            }
        }
        if (targetArrayIndex != -1)
        {
            target = s_playerTargets[targetArrayIndex].transform;
            // Atan2(dx, dz) gives a yaw of 0 along +z and 90 along +x, matching eulerAngles.y; a
            // target at dx = 1, dz = 1 gives 45.
            m_wantedAngle = Mathf.Atan2(target.position.x - transform.position.x, target.position.z - transform.position.z) * Mathf.Rad2Deg;
        }
        
        //if no target in range, move towards player start path node
        Vector3 moveVec = Vector3.zero;
        // While a shockwave or its ground_return animation runs, moveVec stays zero and no
        // movement animation is picked.
        if (!m_shockwaveMode && !animation.IsPlaying("ground_return"))
        {
            // With a target, m_attackDelayValue counts down; once it is zero, the target is within
            // step * countMax, and the facing is within 5 degrees of m_wantedAngle, Shockwave
            // starts, and setting m_shockwaveMode at once stops it starting again next frame.
            if (target != null)
            {
                //move forward if too far from target
                //stand still if within target distance
                if (targetDistance > 2.5f)
                {
                    // Movement follows the current facing, not the target direction, so the enemy
                    // arcs while it is still turning.
                    moveVec = transform.TransformDirection(Vector3.forward) * m_moveSpeed;
                }
                //attack cycle
                if (m_attackDelayValue > 0) m_attackDelayValue -= Time.deltaTime;
                else if (Mathf.Sqrt(targetDistance) < (m_shockwaveStep * m_shockwaveCountMax))
                {
                    //start shockwave if lined up on target
                    if (Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, m_wantedAngle)) < 5)
                        StartCoroutine(Shockwave());
                }
            }
            //move towards player goal or bonus goal
            else
            {
                Vector3 targetNodePosition;

                // A goal with y below zero means no goal, and the (0, -1, 0) fallback reuses that
                // rule so the enemy stands still without a path script.
                if (s_pathScript != null)
                    targetNodePosition = s_pathScript.GetGoal(transform.position);
                //if no path script, there is no goal
                else
                    targetNodePosition = new Vector3(0, -1, 0);

                if (targetNodePosition.y >= 0)
                {
                    // Determine direction
                    m_wantedAngle = Mathf.Atan2(targetNodePosition.x - transform.position.x, targetNodePosition.z - transform.position.z) * Mathf.Rad2Deg;
                    moveVec = transform.TransformDirection(Vector3.forward) * m_moveSpeed;
                } 
            }
            
            //play movement animation
            if(!m_shockwaveMode && !animation.IsPlaying("ground_return"))
            {
                // Forward speed in local space chooses the clip: above 0.1 it walks; otherwise the
                // sign of DeltaAngle picks the turn direction, and within 2.5 degrees it idles.
                float movementSpeed = transform.InverseTransformDirection(velocity).z;

                if (movementSpeed > 0.1f)
                    animation.CrossFade("walk", 0.2f);
                else if (Mathf.DeltaAngle(transform.eulerAngles.y, m_wantedAngle) > 2.5f)
                {
                    // Playback direction of the turn clip follows the sign of the remaining angle,
                    // so one clip serves both directions.
                    animation["turn"].speed = -1.5f;
                    animation.CrossFade("turn", 0.2f);
                }
                else if (Mathf.DeltaAngle(transform.eulerAngles.y, m_wantedAngle) < -2.5f)
                {
                    animation["turn"].speed = 1.5f;
                    animation.CrossFade("turn", 0.2f);
                }
                else
                    animation.CrossFade("idle", 0.6f);
            }
        }
        //turn towards target angle or available path
        if (!m_shockwaveMode)
        {
            // MoveTowardsAngle caps turning at m_turnAccel degrees per second and takes the
            // shorter way around the 360 wrap.
            float newAngle = Mathf.MoveTowardsAngle(transform.eulerAngles.y, m_wantedAngle, m_turnAccel * Time.deltaTime);
            Vector3 newAngles = transform.eulerAngles;
            newAngles.y = newAngle;
            transform.eulerAngles = newAngles;
        }
        //adjust speed (for knockback and normal movement)
        if (m_knockbackForce > 0)
        {
            //hard to recover control after knockback began
            rigidbody.velocity = Vector3.Lerp(moveVec, m_knockbackVelocity, m_knockbackForce * 0.5f);
            //decrease knockback time/force
            m_knockbackForce -= Time.deltaTime;
            // The lerp weight is m_knockbackForce * 0.5, so a force of 2 or more gives pure
            // knockback and 1 gives an even blend; the force decays by one per second, and the
            // clamp keeps zero as the no-knockback state tested above.
            if(m_knockbackForce < 0)
                m_knockbackForce = 0;
        }
        else    //normal movement (one direction)
            rigidbody.velocity = moveVec;
    }
    //create a shockwork which inflicts damage and bounces off walls like bomb
    public virtual IEnumerator Shockwave()
    {
        // The flag is set first so UpdateDefault freezes movement, turning and new attacks during
        // the wind-up; the attack delay is reset here and rebuilt step by step.
        m_shockwaveMode = true;
        m_shockwaveCount = 0;
        m_attackDelayValue = 0;
        animation.CrossFade("ground_plant", 0.2f);
        AudioController.Play(m_audioGroundHit, transform.position, null);
        //reset shockwave position to enemy/root
        m_shockwaveTransform.position = transform.TransformPoint(new Vector3(0, 0,1.0f / 2));
        m_shockwaveTransform.rotation = transform.rotation;
        //wait length of animation to begin shockwave
        yield return new WaitForSeconds(animation["ground_plant"].length);
        // The loop ends when the mode is cleared elsewhere, when a step is blocked, or after
        // m_shockwaveCountMax steps.
        bool shockwaveContinue = true;
        //loop shockwave
        while (m_shockwaveMode && shockwaveContinue && m_shockwaveCount< m_shockwaveCountMax)
        {
            //find a shockwave target to turn towards
            Transform bestTarget = null;
            float bestValue = float.PositiveInfinity;
            float compareValue = 0;
            foreach (GameObject potentialTarget in s_playerTargets)
            {
                if (((cactus_behaviour)potentialTarget.GetComponent(typeof(cactus_behaviour))).getCharacterTargetable())
                {
                    // Squared distance plus the angle in degrees off the wave's heading favours
                    // near players in front; a player 2 units straight ahead scores 4, while one 1
                    // unit away at 90 degrees scores 91.
                    compareValue = (potentialTarget.transform.position - m_shockwaveTransform.position).sqrMagnitude + Vector3.Angle(m_shockwaveTransform.TransformDirection(Vector3.forward), potentialTarget.transform.position - m_shockwaveTransform.position);
                    if (compareValue < bestValue)
                    {
                        bestTarget = potentialTarget.transform;
                        bestValue = compareValue;
                    }
                }
            }
            if(bestTarget)
                m_shockwaveTransform.rotation = Quaternion.RotateTowards(m_shockwaveTransform.rotation, Quaternion.LookRotation(bestTarget.position - m_shockwaveTransform.position), m_shockwaveTurn);

            //cast forward to see if enough room to place next shockwave step in that direction
            int layerMask = 3584;        //structures and players for players, add targetables for enemy version later
            Ray ray = new Ray(m_shockwaveTransform.position + new Vector3(0, 0.5f, 0), m_shockwaveTransform.TransformDirection(Vector3.forward));
            // A sphere of radius 0.25 is swept one step ahead from 0.5 up; any hit stops the wave
            // instead of letting it pass through.
            if (Physics.SphereCast(ray , 0.25f, m_shockwaveStep, layerMask))
            {
                shockwaveContinue = false;
            }
            else
            {
                //move shockwave forward
                m_shockwaveTransform.position = m_shockwaveTransform.TransformPoint(Vector3.forward * m_shockwaveStep);
                //spawn shockwave particles (2 loops of 20)
                for (int j = 0; j < 20; j++)
                {
                    // j / 20 * 360 spaces 20 directions 18 degrees apart, and each direction is
                    // emitted at both bomb bones.
                    float angle = ((float)j / 20) * 360 * Mathf.Deg2Rad;
                    Vector3 angleVector = new Vector3(Mathf.Sin(angle), 0.25f, Mathf.Cos(angle));
                    m_shockwaveParticles.Emit(m_nodes[0].position + angleVector * 0.5f , angleVector * 0.1f, Random.Range(0.15f, 0.25f), Random.Range(0.01f, 0.5f), Color.white);
                    m_shockwaveParticles.Emit(m_nodes[1].position + angleVector * 0.5f, angleVector * 0.1f, Random.Range(0.15f, 0.25f), Random.Range(0.01f, 0.5f), Color.white);
                }
                //delayed inflict damage and scorch
                StartCoroutine(ShockwaveDamage());
                //pulse animation
                animation.Rewind("ground_pulse");
                animation.Play("ground_pulse");
                AudioController.Play(m_audioShockwave, m_shockwaveTransform.position, null);
                // Each step adds m_attackDelay / countMax, so a full ten-step wave builds exactly
                // m_attackDelay of cooldown and a blocked wave builds less.
                m_shockwaveCount++;

                //equalize attack wait time based on speed and spacing of waves
                m_attackDelayValue += (m_attackDelay / m_shockwaveCountMax);

                //wait then loop
                yield return new WaitForSeconds(m_shockwaveInterval);
            }
        }

        // The return animation plays only if the mode is still set; when stun, death or knockback
        // cleared it, those paths control the animation.
        if (m_shockwaveMode)
        {
            //end shockwave mode
            m_shockwaveMode = false;
            //animation
            animation.CrossFade("ground_return", 0.2f);
            yield return new WaitForSeconds(animation["ground_return"].length - 0.2f);
            // Idle is forced only if ground_return is still the playing clip, so nothing started
            // during the wait is overridden.
            if (animation.IsPlaying("ground_return"))
                animation.CrossFade("idle", 0.2f);
        }
    }
    /// <summary>
    /// Runs once per step and reads the shared wave transform after each wait; with the default
    /// 0.25 s interval and about 0.1 s of waits, it still uses the same step's position.
    /// </summary>
    public virtual IEnumerator ShockwaveDamage()
    {
        //wait a little moment for particles and all that
        yield return new WaitForSeconds(0.0333f);
        for (int j = 0; j < 40; j++)
        {
            Vector3 particlePosition = Random.onUnitSphere;
            Vector3 particleVelocity = particlePosition;
            // Upward speed is 5 * (1.5 - (x² + y²)): a point at (0, 1, 0) or (1, 0, 0) gets 2.5,
            // and one at (0, 0, 1) gets 7.5.
            particleVelocity.y = (1.5f - new Vector2(particleVelocity.x, particleVelocity.y).sqrMagnitude) * 5;

            // Debris comes from two points 0.2 either side of the wave's local x axis, matching
            // the two scorch marks below.
            m_shockwaveParticles.Emit(m_shockwaveTransform.TransformPoint(new Vector3(0.2f, 0, 0) + particlePosition * 0.15f), particleVelocity * 2, 0.6f, Random.Range(0.05f, 1.5f), Color.white);
            m_shockwaveParticles.Emit(m_shockwaveTransform.TransformPoint(new Vector3(-0.2f, 0, 0) + particlePosition * 0.15f), particleVelocity * 2, 0.6f, Random.Range(0.05f, 1.5f), Color.white);
        }
        //send message to make visual depression animation? along with animation trigger "ground_pulse"
        s_damageParticles.SendMessage("ShockwaveSmall", m_shockwaveTransform.TransformPoint(new Vector3(+0.2f, 1, 0)));
        s_damageParticles.SendMessage("ShockwaveSmall", m_shockwaveTransform.TransformPoint(new Vector3(-0.2f, 1, 0)));
        //have scorches spawned here
        m_scorchParticles.Emit(m_shockwaveTransform.TransformPoint(new Vector3(0.2f, 0, 0)), Vector3.zero, Random.Range(1.0f, 2.0f), Random.Range(2.5f, 4.0f), new Color(1, 1, 1, Random.Range(0.4f, 0.7f)), Random.Range(-180f, 180f) , 0);
        m_scorchParticles.Emit(m_shockwaveTransform.TransformPoint(new Vector3(-0.2f, 0, 0)), Vector3.zero, Random.Range(1.0f, 2.0f), Random.Range(2.5f, 4.0f), new Color(1, 1, 1, Random.Range(0.4f, 0.7f)), Random.Range(-180f, 180f), 0);
        m_shockwaveTransform.animation.Rewind();
        m_shockwaveTransform.animation.Play();
        //wait for 4 frames for animation to build
        yield return new WaitForSeconds(0.0666f);
        //find players to inflict damage to
        LayerMask layerMask = 1052928;
        // The overlap sphere only gathers candidates; each one is then checked for line of sight
        // from the enemy, not from the wave, and for its predicted distance.
        Collider[] targets = Physics.OverlapSphere(m_shockwaveTransform.position, m_shockwaveRadius, layerMask);
        foreach (Collider target in targets)
        {
            if (target.gameObject.activeInHierarchy && !target.isTrigger)
            {
                if (!Physics.Linecast(transform.position + new Vector3(0, 0.5f, 0), target.transform.position + new Vector3(0, 0.5f, 0), 512))
                {
                    //pessimistic approach
                    Vector3 velocity = ((Rigidbody)target.GetComponent(typeof(Rigidbody))).velocity * 0.125f;
                    float distance = Vector3.Distance(target.transform.position + velocity, m_shockwaveTransform.position);
                    if (distance < m_shockwaveRadius)
                    {
                        float hitRatio = 0;
                        //inner radius
                        if (distance < (m_shockwaveRadius * m_shockwaveDeadzone))
                            hitRatio = 1.0f;
                        else //outer radius
                            hitRatio = (m_shockwaveRadius - distance) / ((m_shockwaveRadius) * (1.0f - m_shockwaveDeadzone));
                        //SendMessage collision object
                        hitRatio *= m_shockwaveDamage;
                        int hits = Mathf.RoundToInt(hitRatio);
                        //sendmessage is expensive, but is hard to avoid with current damage system
                        for (int i = 0; i < hits; i++)
                        {
                            // Damage arrives as repeated ParticleCollision messages of one unit
                            // each, and the loop stops once the target deactivates.
                            if (!target.gameObject.activeInHierarchy)
                                break;
                            else
                                target.SendMessage("ParticleCollision", m_shockwaveParticles.gameObject);
                        }
                    }
                }
            }
        }
    }

    //overwrite methods for special stunning
    public override void stun(float _stunLength)
    {
        // Clearing the mode ends the shockwave loop at its next check and skips its return
        // animation.
        m_shockwaveMode = false;
        base.stun(_stunLength);
    }
    public override void UpdateStunAnimation()
    {
        // Plays lock, and 0.1 s before lock ends crossfades into lockdown, which then keeps
        // playing through the stun.
        if (!animation.IsPlaying("lock") && !animation.IsPlaying("lockdown"))
            animation.CrossFade("lock", 0.1f);
        else if (animation.IsPlaying("lock") && (animation["lock"].time > (animation["lock"].length - 0.1f)))
            animation.CrossFade("lockdown", 0.15f);

    }
    //overwrite some other methods
    protected override void Die(int _player)
    {
        // Clearing the mode stops a running shockwave from stepping or damaging after death.
        m_shockwaveMode = false;
        base.Die(_player);
    }
    public override void knockBack(Vector3 _movement)
    {
        // Knockback cancels the shockwave, so the wind-up does not block the knockback velocity in
        // UpdateDefault.
        m_shockwaveMode = false;
        base.knockBack(_movement);
    }
}
