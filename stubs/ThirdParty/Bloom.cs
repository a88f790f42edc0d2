// Stand-in for the Standard Assets Bloom image effect (not available here): a camera component holding its settings; nothing is drawn.
using UnityEngine;

public class Bloom : MonoBehaviour
{
    public float bloomIntensity = 0.5f;
    public float bloomThreshhold = 0.5f;
}
