/*
 * Three lists of positions and type names that callers fill; Clear empties all three together so
 * none keeps stale entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class HouseHelper
{
    internal List<Vector3> Location_A = new List<Vector3>();
    internal List<Vector3> Location_B = new List<Vector3>();
    internal List<string> HouseType = new List<string>();

    public void Clear()
    {
        Location_A.Clear();
        Location_B.Clear();
        HouseType.Clear();
    }

}
