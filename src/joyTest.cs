/*
 * Turns rising presses of the "Fire Joy" axis into a pump meter. Each rise adds 0.2 and restarts a
 * 0.2-second hold, after which the meter drains at 0.5 per second to a floor of zero; five rising
 * frames reach 1.0, which takes 2 seconds to drain.
 */
using UnityEngine;
public class joyTest : MonoBehaviour
{
    public float pumpValue;
    public float pumpPause;
    public float lastPump;
    public void Start () {}
    public void Update ()
    {
        if(Input.GetAxis("Fire Joy") > this.lastPump)
        {
        this.pumpValue = this.pumpValue + 0.2f;
        this.pumpPause = 0.2f;
        }
        else
        {
            this.pumpPause = this.pumpPause - Time.deltaTime;
            if(this.pumpPause <= 0)
            {
            this.pumpPause = 0;
            this.pumpValue = this.pumpValue - (Time.deltaTime * 0.5f);
            if(this.pumpValue < 0)
            this.pumpValue = 0;
            }
        }
        this.lastPump = Mathf.Clamp(Input.GetAxis("Fire Joy"), 0, 1);
    }

    public void Main () {}
}
