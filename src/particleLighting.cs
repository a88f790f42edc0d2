using UnityEngine;


[System.Serializable]public class particleLighting : UnityEngine.MonoBehaviour
{
    private UnityEngine.Light[] lightList;
    public particleLighting()
    {
    }
    public virtual void Start ()
    {
        lightList = ( UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.Light)) as UnityEngine.Light[] );
    }
    public virtual void LateUpdate ()
    {
        UnityEngine.Particle[] particles = (( UnityEngine.Component ) this).particleEmitter.particles;
        UnityEngine.Color totalLight = new UnityEngine.Color();
        System.Single distance = new System.Single();
        for (System.Int32 m = 0; m < particles.Length; m++)
        {
            totalLight = new UnityEngine.Color(0,0,0);
            System.Int32 l = 0;
            UnityEngine.Light[] arr = lightList;
            System.Int32 d = arr.Length;
            for (; l < d; l++)
            {
                distance = (particles[m].position - (( UnityEngine.Component ) arr[l]).transform.position).magnitude;
                if (!(distance >= arr[l].range))
                    {
                        totalLight += arr[l].color * arr[l].intensity * ( ((arr[l].range - distance)) / arr[l].range ) * 0.5f;
                    }
            }
            System.Single r = totalLight.r;
            UnityEngine.Color currentColor0 = particles[m].color;
            currentColor0.r = r;
            particles[m].color = currentColor0;
            System.Single g = totalLight.g;
            UnityEngine.Color currentColor00 = particles[m].color;
            currentColor00.g = g;
            particles[m].color = currentColor00;
            System.Single b = totalLight.b;
            UnityEngine.Color currentColor000 = particles[m].color;
            currentColor000.b = b;
            particles[m].color = currentColor000;
            System.Single a = 1f;
            UnityEngine.Color currentColor0000 = particles[m].color;
            currentColor0000.a = a;
            particles[m].color = currentColor0000;
        }
        (( UnityEngine.Component ) this).particleEmitter.particles = particles;
    }
    public virtual void Main ()
    {
    }
}
