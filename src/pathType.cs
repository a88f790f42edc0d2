/*
 * Data record for one path point as held and sorted by pathBehaviour; level 10, set in the
 * constructor, is the unranked value that sorts last.
 */
using System;
using System.Runtime.CompilerServices;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class pathType
{
    public Vector3 position;

    public bool los;

    public int losLevel;

    public float sqrDistance;

    public pathType()
    {
        this.losLevel = 10;
    }
}
