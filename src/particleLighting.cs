/*
 * Relights this emitter's particles every LateUpdate, replacing each particle's colour with a sum
 * of the scene lights within range, each weighted by a linear distance falloff.
 */
using UnityEngine;


[System.Serializable]public class particleLighting : MonoBehaviour
{
    private Light[] lightList;
    public particleLighting()
    {
    }
    public virtual void Start ()
    {
        // Gathered once, so lights created after Start are not included.
        lightList = ( UnityEngine.Object.FindObjectsOfType(typeof(Light)) as Light[] );
    }
    public virtual void LateUpdate ()
    {
        Particle[] particles = particleEmitter.particles;
        Color totalLight = new Color();
        float distance = new float();
        for (int m = 0; m < particles.Length; m++)
        {
            totalLight = new Color(0,0,0);
            for (int l = 0; l < lightList.Length; l++)
            {
                distance = (particles[m].position - lightList[l].transform.position).magnitude;
                if (!(distance >= lightList[l].range))
                    {
                        // Example: a white light with intensity 1 and range 10, 5 units away, adds
                        // 1 × 0.5 × 0.5 = 0.25 to each channel.
                        totalLight += lightList[l].color * lightList[l].intensity * ( ((lightList[l].range - distance)) / lightList[l].range ) * 0.5f;
                    }
            }
            Color particleColor = particles[m].color;
            particleColor.r = totalLight.r;
            particleColor.g = totalLight.g;
            particleColor.b = totalLight.b;
            // Alpha is forced to 1, replacing whatever alpha the particle had.
            particleColor.a = 1f;
            particles[m].color = particleColor;
        }
        particleEmitter.particles = particles;
    }
    public virtual void Main ()
    {
    }
}
