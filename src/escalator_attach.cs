/*
 * Carries tagged objects along an escalator and scrolls its texture. The trigger callbacks move
 * matching colliders under the escalator's parent. FixedUpdate ramps m_moveSpeed toward the target
 * set by setSpeed, moves every other child of that parent along local x, and shifts the texture
 * offset of each of its own children.
 */
using UnityEngine;

[System.Serializable]
public class escalator_attach : MonoBehaviour
{
 private float m_moveSpeed;
 private float m_originalSpeed;
 private float m_targetSpeed;
 private float m_lerpValue;
 private float m_lerpTime;

 private float m_offsetValue;

 public virtual void OnTriggerEnter(Collider other)
 {
  // A collider is attached only if it has no parent, or if its parent is tagged "attach" and is
  // not this escalator's parent.
  if (((null == other.transform.parent)
   || (other.transform.parent.CompareTag("attach")
    && (other.transform.parent != transform.parent))))
  {
   if (((((((other.CompareTag("enemy") || other.CompareTag("volt")) || other.CompareTag("player")) || other.CompareTag("powerup")) || other.CompareTag("time")) || other.CompareTag("grenade"))))
   {
    other.transform.parent = transform.parent;
   }
  }
 }

 public virtual void OnTriggerStay(Collider other)
 {
  if (((null == other.transform.parent)
   || (other.transform.parent.CompareTag("attach")
    && (other.transform.parent != transform.parent))))
  {
   if (((((((other.CompareTag("enemy") || other.CompareTag("volt")) || other.CompareTag("player")) || other.CompareTag("powerup")) || other.CompareTag("time")) || other.CompareTag("grenade"))))
   {
    other.transform.parent = transform.parent;
   }
  }
 }

 public virtual void OnTriggerExit(Collider other)
 {
  // Any collider whose parent is tagged "attach" is detached, even if that parent belongs to
  // another escalator.
  if (((null != other.transform.parent)
   && other.transform.parent.CompareTag("attach")))
  {
   other.transform.parent = null;
  }
 }

 public virtual void setSpeed(float _speed, float _time)
 {
  // The ramp restarts from the current speed, so a call made mid-ramp continues smoothly from
  // where the speed is now.
  m_originalSpeed = m_moveSpeed;
  m_targetSpeed = _speed;
  m_lerpTime = _time;
  m_lerpValue = 0;
 }

 public virtual void FixedUpdate()
 {
  if ((m_moveSpeed != m_targetSpeed))
  {
   // With _time 5, m_lerpValue grows by 0.2 per second and reaches the target after five seconds,
   // where Lerp clamps. Before any setSpeed call both speeds are 0, so this branch is skipped.
   m_lerpValue += (Time.deltaTime / m_lerpTime);
   m_moveSpeed = Mathf.Lerp(m_originalSpeed, m_targetSpeed, m_lerpValue);
  }
  else
  {
   m_originalSpeed = m_targetSpeed;
  }
  if (transform.parent != null)
  {
   // Every sibling moves, not only objects attached by the triggers.
   foreach (Transform rider in transform.parent)
   {
    if ((rider != transform))
    {
     Vector3 position = rider.transform.localPosition;
     position.x += (m_moveSpeed * Time.deltaTime);
     rider.transform.localPosition = position;
    }
   }
  }
  {
   // Dividing by the x scale keeps the texture moving at the same pace as the riders. The offset
   // wraps by one to stay near the range -1 to 1.
   m_offsetValue += ((m_moveSpeed * Time.deltaTime) / transform.localScale.x);
   if ((m_offsetValue > 1f))
   {
    m_offsetValue--;
   }
   else
   {
    if ((m_offsetValue < -1f))
    {
     m_offsetValue++;
    }
   }
   foreach (Transform child in transform)
   {
    Material material = child.renderer.material;
    material.SetTextureOffset("_MainTex", new Vector2(m_offsetValue * material.GetTextureScale("_MainTex").x, 0f));
   }
  }
 }
}
