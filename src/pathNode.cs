/*
 * Marks a path point in the scene view by drawing the pathSight.tif gizmo icon half a unit above
 * the object.
 */
using System;
using System.Runtime.CompilerServices;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class pathNode : MonoBehaviour
{
    public virtual void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position + 
            new Vector3(0f, 0.5f, 0f), "pathSight.tif");
    }
}
