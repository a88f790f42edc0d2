/*
 * Drives a hopping enemy that, after its spawn animation, picks the nearest visible player, turns
 * toward it, and either walks or stops to launch a missile. Each frame UpdateDefault chooses a
 * target, decides from the walk clip's position whether the body is mid-hop, sets m_wantedAngle,
 * then turns and sets the rigidbody velocity, with knockback blended over that. It moves only in
 * the middle of each walk cycle, along a direction captured while not hopping. With no target it
 * follows the path script's goal or idles.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;

[System.Serializable]
public class enemyDogBehaviour : enemyMoveBehaviour
{
    /*** PROTECTED/PUBLIC VARIABLES ***/
    //- missile prefab
    public Transform m_missilePrefab;
    //- delay inbetween missile spawn
    public float m_fireDelay = 2.5f;

    //- hop vector
    protected Vector3 m_hopVector;

    /*** FUNCTIONS ***/
    //- prepare on game load
    public override void Awake() {
        base.Awake();
    }

    //- handle spawn setups
    protected override void spawnSetup() {
        base.spawnSetup();
        // A dropping spawn snaps its yaw to the wanted angle before the drop clip plays.
        if (m_spawnType == spawnMethodType.drop) {
            float wantedAngle = m_wantedAngle;
            Vector3 euler = transform.eulerAngles;
            euler.y = wantedAngle;
            transform.eulerAngles = euler;

            animation.Play("spawn_drop");
        }
        else if (m_spawnType == spawnMethodType.rise)
            animation.Play("spawn_climb");
    }

    //- spawning update
    public override void UpdateSpawn() {
        // Spawning ends when either spawn clip is within 0.2 s of its end; pending stun time sends
        // the enemy to STUN instead of DEFAULT.
        if (animation["spawn_drop"].time > animation["spawn_drop"].length - 0.2f ||
            animation["spawn_climb"].time > animation["spawn_climb"].length - 0.2f) {
            if (m_stunTime == 0) m_state = EnemyState.DEFAULT;
            else m_state = EnemyState.STUN;
            collider.enabled = true;
            bulletCatcherEnable(true);
            animation.Rewind("walk");
            animation.CrossFade("walk", 0.2f);
        }
        else if (animation.IsPlaying("spawn_climb") == true && animation["spawn_climb"].time > 0.9f) {
            collider.enabled = true;
            bulletCatcherEnable(true);
        }

        // Held still for the whole spawn.
        rigidbody.velocity = Vector3.zero;
    }

    //- default update
    public override void UpdateDefault () {
        //- run through players and find the closest
        Transform target = null;
        int chosenPlayerID = -1;
        float currDist = Mathf.Infinity;
        float dist;
        bool charTalking = false;
        // Layers 9 and 11 block sight at any range; layer 10 also blocks beyond 5 units.
        int sightLayers = (1 << 9) + (1 << 11);
        RaycastHit hit;

        for (int i = 0; i < s_playerTargets.Length; i++) {
            // A player counts as a candidate while targetable or while talking.
            if (((cactus_behaviour)(s_playerTargets[i].GetComponent("cactus_behaviour"))).getCharacterTargetable() == true ||
                ((cactus_behaviour)(s_playerTargets[i].GetComponent("cactus_behaviour"))).getCharacterTalking() == true) {
                //- check if visible
                if (Physics.Linecast(transform.position + new Vector3(0.0f, 0.5f, 0.0f), s_playerTargets[i].transform.position + new Vector3(0.0f, 0.5f, 0.0f), out hit, sightLayers) == false) {
                    //- ok now check distance
                    dist = (s_playerTargets[i].transform.position - transform.position).sqrMagnitude;
                    //- if far away, only allow if not blocked
                    if (dist > 25f) {
                        LayerMask layers = (1 << 9) + (1 << 10) + (1 << 11);
                        if (Physics.Linecast(transform.position + new Vector3(0.0f, 0.5f, 0.0f), s_playerTargets[i].transform.position + new Vector3(0.0f, 0.5f, 0.0f), out hit, layers) == true) continue;
                    }
                    //- ok, final distance check!
                    if (dist < currDist) {
                        chosenPlayerID = i;
                        currDist = dist;
                    }
                }
            }
        }

        if (chosenPlayerID != -1) {
            target = s_playerTargets[chosenPlayerID].transform;
            charTalking = ((cactus_behaviour)(s_playerTargets[chosenPlayerID].GetComponent("cactus_behaviour"))).getCharacterTalking();
        }

        //- attacking cooldown
        m_attackDelayValue = Mathf.Max(0.0f, (m_attackDelayValue - Time.deltaTime));
        // A hop is under way while the walk clip's time within its cycle lies between 0.133 and
        // 0.866 s; with a 1 s clip at time 2.5, the cycle time is 0.5, so it hops.
        bool hop = (animation.IsPlaying("walk") == true && animation["walk"].time % animation["walk"].length > 0.133f);
        hop = (hop == true && animation["walk"].time % animation["walk"].length < 0.866f);
        float goalVel = 1.0f;

        //- otherwise, pathfinding behaviour!
        if (animation.IsPlaying("launch") == false) {
            if (target != null) {
                //- distance to the target!
                float distToTarget = (target.position - transform.position).sqrMagnitude;

                //- look at that player
                m_wantedAngle = Mathf.Atan2(target.position.x - transform.position.x, target.position.z - transform.position.z) * Mathf.Rad2Deg;
                // Squared distances between 2 and 16 (about 1.41 to 4 units) are attack range,
                // where the enemy stops between hops to fire.
                if (distToTarget > 2f && distToTarget < 16f) {
                    //- do the target attack
                    if (hop == false) {
                        //- start firing, ya goon! Only if we're not already doing that!
                        if (m_attackDelayValue == 0) {
                            if (animation.IsPlaying("launch") == false) {
                                animation.CrossFade("launch", 0.25f);
                                // The missile itself spawns one second later in LaunchMissile, and
                                // the cooldown restarts at m_fireDelay (2.5 s by default).
                                StartCoroutine_Auto(LaunchMissile());
                                m_attackDelayValue = m_fireDelay;
                            }
                        }
                        else animation.CrossFade("idle", 0.25f);
                    }
                    else {
                        animation.CrossFade("walk", 0.25f);
                        if (distToTarget <= 2f) goalVel = -1.0f;
                    }
                }
                else {
                    animation.CrossFade("walk", 0.25f);
                    // Closer than about 1.41 units the walk goes backward, away from the player.
                    if (distToTarget <= 2f) goalVel = -1.0f;
                }
            }
            else {
                //- attempt pathfinding
                Vector3 goalPos;
                // A goal with negative y means no path goal; it is also the fallback when there is
                // no path script.
                if (s_pathScript != null)
                    goalPos = s_pathScript.GetGoal(transform.position);
                else goalPos = new Vector3(0.0f, -1.0f, 0.0f);

                //- use pathfinding goal
                if (goalPos.y >= 0) {
                    animation.CrossFade("walk", 0.25f);
                    m_wantedAngle = Mathf.Atan2(goalPos.x - transform.position.x, goalPos.z - transform.position.z) * Mathf.Rad2Deg;
                }
                else if (animation.IsPlaying("launch") == false) animation.CrossFade("idle", 0.25f);
            }
        }

        //- keep forwards
        Vector3 euler = transform.eulerAngles;
        // Turns toward the wanted angle by at most m_turnAccel degrees per second.
        euler.y = Mathf.MoveTowardsAngle(transform.eulerAngles.y, m_wantedAngle, m_turnAccel * Time.deltaTime);
        transform.eulerAngles = euler;

        //- boogie forwards!
        Vector3 goalVelocity = Vector3.zero;
        if (charTalking == false) {
            // While hopping, the velocity follows m_hopVector; between hops the velocity is zero
            // and m_hopVector is reset from the current facing and goalVel. If the chosen player
            // is talking, both steps are skipped and the enemy stays put.
            if (hop == true) goalVelocity = m_hopVector * m_moveSpeed;
            else m_hopVector = transform.TransformDirection(new Vector3(0.0f, 0.0f, goalVel));
        }

        //- over-ride
        if (m_knockbackForce > 0) {
            // m_knockbackForce is both the blend weight and the time left: at 0.5 the velocity is
            // halfway to the knockback velocity, and it runs down to 0 by deltaTime.
            rigidbody.velocity = Vector3.Lerp(goalVelocity, m_knockbackVelocity, m_knockbackForce);
            m_knockbackForce -= Time.deltaTime;
            if (m_knockbackForce < 0) m_knockbackForce = 0;
        }
        else rigidbody.velocity = goalVelocity;
    }

    //- launch a missile
    public virtual IEnumerator LaunchMissile() {
        yield return new WaitForSeconds(1.0f);

        // The missile spawns facing upward only if the enemy is still in DEFAULT, so a stun during
        // that second cancels it.
        if (m_state == EnemyState.DEFAULT)
            Instantiate(m_missilePrefab, transform.position, Quaternion.LookRotation(Vector3.up));
    }
};
