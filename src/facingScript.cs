/*
 * Component with an empty per-frame Update and no fields.
 */
using UnityEngine;
public class facingScript : MonoBehaviour
{
    public void Update () {}
    public void Main () {}
}
