// Stand-in for the A* Pathfinding Project 3.x (Aron Granberg), written for this project from the
// game's calls: there is no graph to scan, every point is a walkable node, a route is possible
// between points over the same ground (see IsPathPossible); a Seeker answers at the end of the frame
// (LateUpdate) with the straight route start -> end, so the route is there from the next frame's
// Update on.
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

namespace Pathfinding
{
    public class GraphNode
    {
        public bool walkable { get; set; } = true;
        internal Vector3 position;
    }

    public class NNConstraint
    {
        public static NNConstraint Default { get { return new NNConstraint(); } }
    }

    public struct NNInfo
    {
        public GraphNode node;
    }

    public class Path
    {
        public bool error;
        public List<GraphNode> path = new List<GraphNode>();
        public List<Vector3> vectorPath = new List<Vector3>();
    }

    public static class PathUtilities
    {
        // Water splits the graph into areas: two nodes connect when the same ground (our ship, the
        // island or an enemy ship) lies under both.
        public static bool IsPathPossible(GraphNode n1, GraphNode n2)
        {
            if (n1 == null || n2 == null || !n1.walkable || !n2.walkable) return false;
            Transform area = AstarPath.Area(n1.position);
            return area != null && area == AstarPath.Area(n2.position);
        }
    }
}

public delegate void OnPathDelegate(Path p);

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    void Awake() { active = this; }

    // The ground under a point (on StandIn.PathLayers): the outermost object holding it, or null.
    internal static Transform Area(Vector3 p)
    {
        RaycastHit hit;
        if (!Physics.Raycast(p + Vector3.up * 100, -Vector3.up, out hit, 200, StandIn.PathLayers)) return null;
        Transform t = hit.collider.transform;
        while (t.parent != null) t = t.parent;
        return t;
    }

    /// <summary>Nothing to scan: every point is walkable.</summary>
    public void Scan() { }

    public NNInfo GetNearest(Vector3 position) { return new NNInfo { node = new GraphNode { position = position } }; }
    public NNInfo GetNearest(Vector3 position, NNConstraint constraint) { return GetNearest(position); }
}

public class Seeker : MonoBehaviour
{
    Path pending;
    OnPathDelegate callback;

    /// <summary>Requests the route; a newer request replaces one not answered yet.</summary>
    public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
    {
        if (pending != null) pending.error = true;
        Path p = new Path();
        p.vectorPath.Add(start); p.vectorPath.Add(end);
        p.path.Add(new GraphNode { position = start }); p.path.Add(new GraphNode { position = end });
        pending = p; this.callback = callback;
        return p;
    }

    // After every Update, as A* hands back a path computed in its own update: a caller that asks
    // again each frame while it has no path (Pirate.Update carrying a prisoner) still gets one.
    void LateUpdate()
    {
        if (pending == null) return;
        Path p = pending; OnPathDelegate cb = callback;
        pending = null; callback = null;
        if (cb != null) cb(p);
    }
}
