// Stand-in for the A* Pathfinding Project 3.x (Aron Granberg), written for this project from the
// game's calls. Two graphs: on the ship and islands every point is a walkable node, a route is
// possible between points over the same ground (see IsPathPossible) and runs straight start -> end;
// on the world map (far from them) the nodes are the objects tagged "water_point", and a route that
// starts near one runs over them by the shortest way (Dijkstra). A Seeker answers at the end of the
// frame (LateUpdate), so the route is there from the next frame's Update on.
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

    // A* takes the nearest node within this distance of a point (its maxNearestNodeDistance): the
    // world map lies far from the ship and islands, so a request that starts near a sea point is
    // one of the world map's.
    const float maxNearestNodeDistance = 100;
    // The point graph links sea points at most this far apart: 26 steps of the map's grid (0.00777
    // units), twice the 13 that world generation keeps between sea points, so each one links with
    // those around it and a stretch of land between them parts them.
    const float maxDistance = 26 * 0.00777f;

    // The point graph: each sea point and where it stood when it came up. The world map asks its
    // routes in that frame: PauseMenu takes out how far the map has moved since it was drawn.
    Dictionary<GameObject, Vector3> seaPoints = new Dictionary<GameObject, Vector3>();

    void Awake() { active = this; }

    void LateUpdate()
    {
        Dictionary<GameObject, Vector3> now = new Dictionary<GameObject, Vector3>();
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("water_point"))
            now.Add(go, seaPoints.ContainsKey(go) ? seaPoints[go] : go.transform.position);
        seaPoints = now;
    }

    // A world-map route: the shortest way over the sea points (Dijkstra) from the one nearest the
    // start to the one nearest the end, with the start and end points at its ends; an error when
    // no links join them. Null when no sea point lies near the start: the ship's or an island's.
    internal Path SeaRoute(Vector3 start, Vector3 end)
    {
        List<Vector3> nodes = new List<Vector3>();
        foreach (KeyValuePair<GameObject, Vector3> n in seaPoints)
            if (n.Key != null) nodes.Add(n.Value);
        int from = Nearest(nodes, start), to = Nearest(nodes, end);
        if (from < 0 || Vector3.Distance(nodes[from], start) > maxNearestNodeDistance) return null;
        float[] length = new float[nodes.Count];
        int[] previous = new int[nodes.Count];
        bool[] done = new bool[nodes.Count];
        for (int i = 0; i < nodes.Count; i++) { length[i] = float.PositiveInfinity; previous[i] = -1; }
        length[from] = 0;
        for (int u = from; u >= 0 && u != to; u = Next(length, done))
        {
            done[u] = true;
            for (int v = 0; v < nodes.Count; v++)
            {
                float d = Vector3.Distance(nodes[u], nodes[v]);
                if (!done[v] && d <= maxDistance && length[u] + d < length[v]) { length[v] = length[u] + d; previous[v] = u; }
            }
        }
        Path p = new Path();
        p.error = float.IsPositiveInfinity(length[to]);
        if (p.error) return p;
        for (int i = to; i >= 0; i = previous[i]) p.path.Insert(0, new GraphNode { position = nodes[i] });
        p.vectorPath.Add(start);
        foreach (GraphNode n in p.path) p.vectorPath.Add(n.position);
        p.vectorPath.Add(end);
        return p;
    }

    static int Nearest(List<Vector3> nodes, Vector3 point)
    {
        int best = -1;
        for (int i = 0; i < nodes.Count; i++)
            if (best < 0 || Vector3.Distance(nodes[i], point) < Vector3.Distance(nodes[best], point)) best = i;
        return best;
    }

    // The node not done yet with the shortest way found so far, or -1.
    static int Next(float[] length, bool[] done)
    {
        int best = -1;
        for (int i = 0; i < length.Length; i++)
            if (!done[i] && !float.IsPositiveInfinity(length[i]) && (best < 0 || length[i] < length[best])) best = i;
        return best;
    }

    // The ground under a point (on StandIn.PathLayers): the outermost object holding it, or null.
    internal static Transform Area(Vector3 p)
    {
        RaycastHit hit;
        if (!Physics.Raycast(p + Vector3.up * 100, -Vector3.up, out hit, 200, StandIn.PathLayers)) return null;
        Transform t = hit.collider.transform;
        while (t.parent != null) t = t.parent;
        return t;
    }

    /// <summary>Nothing to scan: every point of the ship and islands is walkable, and the sea points
    /// come into the point graph as they come up (LateUpdate).</summary>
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
        Path p = AstarPath.active.SeaRoute(start, end);
        if (p == null)
        {
            p = new Path();
            p.vectorPath.Add(start); p.vectorPath.Add(end);
            p.path.Add(new GraphNode { position = start }); p.path.Add(new GraphNode { position = end });
        }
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
