using UnityEngine;


[System.Serializable]public class timeProjectorScript : UnityEngine.MonoBehaviour
{
    private System.Single m_size;
    private System.Single m_fade;
    private System.Boolean m_triggerFade;
    public timeProjectorScript()
    {
    }
    public virtual void LateUpdate ()
    {
        if (m_triggerFade || !(m_size <= 0.9f))
            {
                m_fade = UnityEngine.Mathf.Max(0, m_fade - UnityEngine.Time.deltaTime * 5f);
                if (m_fade == 0)
                    {
                        (( UnityEngine.Component ) this).gameObject.SetActive(false);
                    }
            }
        else
        {
            if (( ( VoltBehaviour ) ((( UnityEngine.Component ) (( UnityEngine.Component ) this).transform.parent).GetComponent(typeof(VoltBehaviour)))).getCaptured())
                {
                    m_triggerFade = true;
                }
            else
            {
                m_fade = UnityEngine.Mathf.Min(0.5f, m_fade + UnityEngine.Time.deltaTime * 2f);
            }
        }
        m_size = UnityEngine.Mathf.Min(1f, m_size + UnityEngine.Time.deltaTime * 1.25f);
        (( UnityEngine.Component ) this).transform.position = new UnityEngine.Vector3((( UnityEngine.Component ) this).transform.parent.position.x, 2f, (( UnityEngine.Component ) this).transform.parent.position.z);
        (( UnityEngine.Component ) this).transform.rotation = UnityEngine.Quaternion.Euler(90f, 0, 0);
        (( UnityEngine.Projector ) (( UnityEngine.Component ) this).GetComponent(typeof(UnityEngine.Projector))).orthographicSize = (1f - m_size ) * 10f;
        (( UnityEngine.Projector ) (( UnityEngine.Component ) this).GetComponent(typeof(UnityEngine.Projector))).material.color = new UnityEngine.Color(0, m_fade, 0, 1f);
    }
    public virtual void Main ()
    {
    }
}
