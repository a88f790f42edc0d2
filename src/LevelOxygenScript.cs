using UnityEngine;


[System.Serializable]public class LevelOxygenScript : UnityEngine.MonoBehaviour
{
    private System.Single m_lightingTarget;
    public LevelOxygenScript()
    {
    }
    public virtual void Start ()
    {
        (( UnityEngine.Component ) this).animation[(( UnityEngine.Component ) this).animation.clip.name].speed = 0;
    }
    public virtual void Update ()
    {
        (( UnityEngine.Component ) this).animation[(( UnityEngine.Component ) this).animation.clip.name].time = UnityEngine.Mathf.Min((( UnityEngine.Component ) this).animation[(( UnityEngine.Component ) this).animation.clip.name].time + UnityEngine.Time.deltaTime * 0.25f, m_lightingTarget);
    }
    public virtual void advanceState (System.Int32 _value)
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
