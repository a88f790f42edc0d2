using UnityEngine;


[System.Serializable]public class lookAt : UnityEngine.MonoBehaviour
{
    public lookAt()
    {
    }
    public virtual void LateUpdate ()
    {
        System.Single screenXPos = 0.5f - (( UnityEngine.Component ) UnityEngine.Camera.main).camera.WorldToViewportPoint((( UnityEngine.Component ) this).transform.position).x;
        (( UnityEngine.Component ) this).transform.LookAt((( UnityEngine.Component ) UnityEngine.Camera.main).transform, new UnityEngine.Vector3(screenXPos * screenXPos * 2f,1f,0));
    }
    public virtual void DestroyGameObject ()
    {
        UnityEngine.Object.Destroy((( UnityEngine.Component ) this).gameObject);
    }
    public virtual void Main ()
    {
    }
}
