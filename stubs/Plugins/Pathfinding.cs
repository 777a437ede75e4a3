// Stand-in for the A* Pathfinding Project 3.x (Aron Granberg), written for this project from the
// game's calls: there is no graph to scan, every point is a walkable node and every route is
// possible; a Seeker answers on the next frame with the straight route start -> end.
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
        public static bool IsPathPossible(GraphNode n1, GraphNode n2) { return n1 != null && n2 != null && n1.walkable && n2.walkable; }
    }
}

public delegate void OnPathDelegate(Path p);

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    void Awake() { active = this; }

    /// <summary>Nothing to scan: every point is walkable.</summary>
    public void Scan() { }

    public NNInfo GetNearest(Vector3 position) { return new NNInfo { node = new GraphNode { position = position } }; }
    public NNInfo GetNearest(Vector3 position, NNConstraint constraint) { return GetNearest(position); }
}

public class Seeker : MonoBehaviour
{
    Path pending;
    OnPathDelegate callback;
    int requestFrame;

    /// <summary>Requests the route; a newer request replaces one not answered yet.</summary>
    public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
    {
        if (pending != null) pending.error = true;
        Path p = new Path();
        p.vectorPath.Add(start); p.vectorPath.Add(end);
        p.path.Add(new GraphNode { position = start }); p.path.Add(new GraphNode { position = end });
        pending = p; this.callback = callback; requestFrame = Time.frameCount;
        return p;
    }

    void Update()
    {
        if (pending == null || Time.frameCount <= requestFrame) return;
        Path p = pending; OnPathDelegate cb = callback;
        pending = null; callback = null;
        if (cb != null) cb(p);
    }
}
