/*
 * Scrubs the default animation forward at a quarter of real time, capped at a target time that
 * each advanceState(1) raises by one second.
 */
using UnityEngine;


[System.Serializable]public class LevelOxygenScript : MonoBehaviour
{
    private float m_lightingTarget;
    public LevelOxygenScript()
    {
    }
    public virtual void Start ()
    {
        // Stopped so only Update moves it.
        animation[animation.clip.name].speed = 0;
    }
    public virtual void Update ()
    {
        animation[animation.clip.name].time = Mathf.Min(animation[animation.clip.name].time + Time.deltaTime * 0.25f, m_lightingTarget);
    }
    public virtual void advanceState (int _value)
    {
        if (_value == 1)
            {
                m_lightingTarget++;
            }
    }
    public virtual void Main ()
    {
    }
}
