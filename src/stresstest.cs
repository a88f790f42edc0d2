/*
 * Plays six named animation clips at once and drives each clip's weight with the absolute sine of
 * time at its own rate, so the blended pose keeps changing.
 */
using UnityEngine;
public class stresstest : MonoBehaviour
{
    public void Awake ()
    {
        // Puts all six clips on the same layer, -1, so their weights blend against each other;
        // each name must exist on the Animation component.
        this.animation["walk"].layer = -1;
        this.animation["walk_turn_left"].layer = -1;
        this.animation["walk_turn_right"].layer = -1;
        this.animation["idle"].layer = -1;
        this.animation["idle_turn_left"].layer = -1;
        this.animation["idle_turn_right"].layer = -1;
    }

    public void Update ()
    {
        this.animation["idle"].enabled = true;
        this.animation["idle_turn_left"].enabled = true;
        this.animation["idle_turn_right"].enabled = true;
        this.animation["walk"].enabled = true;
        this.animation["walk_turn_left"].enabled = true;
        this.animation["walk_turn_right"].enabled = true;
        // Speed 1 gives a weight cycle of π ≈ 3.14 seconds, while walk's speed of 1.92 cycles
        // every ≈ 1.64 seconds, so the weights rarely line up.
        this.animation["idle_turn_right"].weight = Mathf.Abs(Mathf.Sin(Time.time * 1));
        this.animation["idle_turn_left"].weight = Mathf.Abs(Mathf.Sin(Time.time * 1.2f));
        this.animation["idle"].weight = Mathf.Abs(Mathf.Sin(Time.time * 1.3f));
        this.animation["walk_turn_right"].weight = Mathf.Abs(Mathf.Sin(Time.time * 1.55f));
        this.animation["walk_turn_left"].weight = Mathf.Abs(Mathf.Sin(Time.time * 1.78f));
        this.animation["walk"].weight = Mathf.Abs(Mathf.Sin(Time.time * 1.92f));
    }

    public void Main () {}
}
