/*
 * Projects a green image down onto the ground beneath its parent, shrinking from size 10 to 0 over
 * 0.8 s. It brightens while the parent VoltBehaviour is uncaptured and fades out, then deactivates
 * itself, once the parent is captured or the shrink passes 90%.
 */
using UnityEngine;


[System.Serializable]public class timeProjectorScript : MonoBehaviour
{
    private float m_size;
    private float m_fade;
    private bool m_triggerFade;
    public timeProjectorScript()
    {
    }
    public virtual void LateUpdate ()
    {
        // Fade-out runs at 5 per second, so from the 0.5 cap the object deactivates 0.1 s later.
        if (m_triggerFade || !(m_size <= 0.9f))
            {
                m_fade = Mathf.Max(0, m_fade - Time.deltaTime * 5f);
                if (m_fade == 0)
                    {
                        gameObject.SetActive(false);
                    }
            }
        else
        {
            if (((VoltBehaviour)transform.parent.GetComponent(typeof(VoltBehaviour))).getCaptured())
                {
                    m_triggerFade = true;
                }
            else
            {
                m_fade = Mathf.Min(0.5f, m_fade + Time.deltaTime * 2f);
            }
        }
        // m_size passes 0.9 after 0.72 s, which starts the fade-out.
        m_size = Mathf.Min(1f, m_size + Time.deltaTime * 1.25f);
        transform.position = new Vector3(transform.parent.position.x, 2f, transform.parent.position.z);
        transform.rotation = Quaternion.Euler(90f, 0, 0);
        (( Projector ) GetComponent(typeof(Projector))).orthographicSize = (1f - m_size ) * 10f;
        (( Projector ) GetComponent(typeof(Projector))).material.color = new Color(0, m_fade, 0, 1f);
    }
    public virtual void Main ()
    {
    }
}
