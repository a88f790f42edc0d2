/*
 * Runs a track built from a fixed set of looping segments, each with a door. Every frame it moves
 * the spawn point up to the furthest player and turns the camera with its sideways position. It
 * then ranks the segments by z, destroys time and powerup objects behind the rearmost one, and
 * decides whether to move the rearmost segment forward or to open the next door. openDoor and
 * closeDoor keep each segment's animation, door collider and doorOpen flag in step, and Update
 * reads that flag to choose which branch to run.
 */
using UnityEngine;

[System.Serializable]
public class loopBehaviour : MonoBehaviour {
    public segmentType[] loopSegments;
    public Transform spawnNode;
    public Transform cameraMover;

    /// <summary>
    /// The door of segment 1 starts open, so the first branch choice in Update depends on how the
    /// segments are laid out.
    /// </summary>
    public virtual void Start() {
        openDoor(1);
    }

    /// <summary>
    /// Playing "open", turning off the door's physics object and setting doorOpen go together;
    /// Update tests only doorOpen, so the flag has to match the collider state.
    /// </summary>
    public virtual void openDoor(int index) {
        loopSegments[index].node.animation.Play("open");
        loopSegments[index].doorPhysics.gameObject.SetActive(false);
        loopSegments[index].doorOpen = true;
    }

    /// <summary>
    /// Undoes openDoor by playing "close", turning the door collider back on and clearing doorOpen.
    /// </summary>
    public virtual void closeDoor(int index) {
        loopSegments[index].node.animation.Play("close");
        loopSegments[index].doorPhysics.gameObject.SetActive(true);
        loopSegments[index].doorOpen = false;
    }

    public virtual void Update() {
        GameObject[] players = GameObject.FindGameObjectsWithTag("player");
        foreach (var player in players) {
            // Moves the spawn node forward only: its z follows the furthest-ahead player and never
            // goes back, while x and y are kept.
            if (!(player.transform.position.z <= spawnNode.position.z)) {
                var spawnPosition = spawnNode.position;
                spawnPosition.z = player.transform.position.z;
                spawnNode.position = spawnPosition;
            }
        }
        // The camera's yaw is the negative of its x position, for example x = 2 gives a y angle of
        // -2 degrees (read back as 358).
        var cameraAngles = cameraMover.eulerAngles;
        cameraAngles.y = -cameraMover.position.x;
        cameraMover.eulerAngles = cameraAngles;
        // segmentOrder has three slots, so it holds one rank for each of three segments, where
        // index 0 is the rearmost.
        var segmentOrder = new int[3];
        var nextUp = 0;
        // A segment's rank is how many nodes lie strictly behind it; for node z values of 0, 54
        // and 108, segment 2 has two behind it and goes to slot 2, which gives the order [0, 1,
        // 2].
        for (var i = 0; i < loopSegments.Length; i++) {
            nextUp = 0;
            foreach (var segment in loopSegments) {
                if (!(loopSegments[i].node.position.z <= segment.node.position.z)) {
                    nextUp++;
                }
            }
            segmentOrder[nextUp] = i;
        }
        var times = GameObject.FindGameObjectsWithTag("time");
        foreach (var time in times) {
            // Anything tagged "time" whose z is behind the rearmost node is destroyed, and
            // powerups get the same treatment below.
            if (!(time.transform.position.z >= loopSegments[segmentOrder[0]].node.position.z)) {
                Destroy(time);
            }
        }
        var powerups = GameObject.FindGameObjectsWithTag("powerup");
        foreach (var powerup in powerups) {
            if (!(powerup.transform.position.z >= loopSegments[segmentOrder[0]].node.position.z)) {
                Destroy(powerup);
            }
        }
        // While the middle segment's door is closed, the rearmost node moves 54 units forward in z
        // on every frame, and the order is worked out again on the next frame.
        if (!(loopSegments[segmentOrder[1]].doorOpen)) {
            var nodePosition = loopSegments[segmentOrder[0]].node.position;
            nodePosition.z = nodePosition.z + 54;
            loopSegments[segmentOrder[0]].node.position = nodePosition;
        }
        else {
            // Each early return skips the door change for this frame: every player must be at
            // least 3 units past the middle node, and every option and enemy at least 1 unit past
            // it.
            foreach (var player in players) {
                if (!(player.transform.position.z >= loopSegments[segmentOrder[1]].node.position.z + 3)) {
                    return;
                }
            }
            var options = GameObject.FindGameObjectsWithTag("option");
            foreach (var option in options) {
                if (!(option.transform.position.z >= loopSegments[segmentOrder[1]].node.position.z + 1)) {
                    return;
                }
            }
            var enemies = GameObject.FindGameObjectsWithTag("enemy");
            foreach (var enemy in enemies) {
                if (!(enemy.transform.position.z >= loopSegments[segmentOrder[1]].node.position.z + 1)) {
                    return;
                }
            }
            // Opening the front door and closing the middle one makes the closed-door branch above
            // run on later frames.
            openDoor(segmentOrder[2]);
            closeDoor(segmentOrder[1]);
        }
    }

}
