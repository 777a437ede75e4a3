// Stand-in for QuickRope2 (rope renderer/physics plug-in), written for this project from the
// game's calls: no rope physics; a rope is a line drawn from its first joint to its ropeEnd.
using System.Collections.Generic;
using UnityEngine;

public enum BasicRopeTypes { Line = 1 }

public class QuickRope2 : MonoBehaviour
{
    public bool enablePhysics = true;
    public bool enableRopeController = true;
    public float dampening = 1f;
    public float maxRopeLength = 10f;
    public GameObject ropeEnd;
    public List<GameObject> Joints = new List<GameObject>();

    /// <summary>Makes "Rope" at pointA with a LineRenderer, ropeEnd at pointB and a joint at each end.</summary>
    public static QuickRope2 Create(Vector3 pointA, Vector3 pointB, BasicRopeTypes ropeType)
    {
        GameObject go = new GameObject("Rope");
        go.transform.position = pointA;
        QuickRope2 rope = go.AddComponent<QuickRope2>();
        rope.ropeEnd = MakeChild("RopeEnd", pointB, go.transform);
        rope.Joints.Add(MakeChild("Joint_0", pointA, go.transform));
        rope.Joints.Add(MakeChild("Joint_1", pointB, rope.ropeEnd.transform));
        go.AddComponent<LineRenderer>();
        rope.ApplyRopeSettings();
        return rope;
    }

    static GameObject MakeChild(string name, Vector3 pos, Transform parent)
    {
        GameObject g = new GameObject(name);
        g.transform.position = pos;
        g.transform.parent = parent;
        return g;
    }

    /// <summary>Redraws the line from the first joint to ropeEnd.</summary>
    public void ApplyRopeSettings()
    {
        LineRenderer line = GetComponent<LineRenderer>();
        if (line == null || Joints.Count == 0 || Joints[0] == null || ropeEnd == null) return;
        line.SetVertexCount(2);
        line.SetPosition(0, Joints[0].transform.position);
        line.SetPosition(1, ropeEnd.transform.position);
    }

    void LateUpdate() { ApplyRopeSettings(); }
}
