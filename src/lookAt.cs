/*
 * Turns the object toward the main camera each LateUpdate, leaning its up hint sideways by twice
 * its squared horizontal viewport offset from centre.
 */
using UnityEngine;


[System.Serializable]public class lookAt : MonoBehaviour
{
    public lookAt()
    {
    }
    public virtual void LateUpdate ()
    {
        float screenXPos = 0.5f - Camera.main.camera.WorldToViewportPoint(transform.position).x;
        transform.LookAt(Camera.main.transform, new Vector3(screenXPos * screenXPos * 2f,1f,0));
    }
    public virtual void DestroyGameObject ()
    {
        UnityEngine.Object.Destroy(gameObject);
    }
    public virtual void Main ()
    {
    }
}
