// Stand-in for the A* Pathfinding Project 3.x (Aron Granberg), written for this project from the
// game's calls. Three graphs: on a ship built of tiles a grid graph of node size 1 (ShipGrid); on
// islands every point is a walkable node, a route is possible between points over the same ground
// (see IsPathPossible) and runs straight start -> end; on the world map (far from them) the nodes
// are the objects tagged "water_point", and a route that starts near one runs over them by the
// shortest way (Dijkstra). As A*'s start/end modifier does, the exact start and end points take the
// place of a route's first and last node. A Seeker answers at the end of the frame (LateUpdate), so
// the route is there from the next frame's Update on.
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

namespace Pathfinding
{
    public class GraphNode
    {
        public bool walkable { get; set; } = true;
        internal Vector3 position;
        // A*'s area: nodes that a way joins share it (the ground under them, or a ship grid's part).
        internal object area;
    }

    public class NNConstraint
    {
        internal bool constrainWalkability;
        public static NNConstraint Default { get { return new NNConstraint { constrainWalkability = true }; } }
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
        // Water splits the graph into areas: two nodes connect when the same ground (the island)
        // lies under both, or the same part of a ship's grid holds both.
        public static bool IsPathPossible(GraphNode n1, GraphNode n2)
        {
            if (n1 == null || n2 == null || !n1.walkable || !n2.walkable) return false;
            return n1.area != null && n1.area.Equals(n2.area);
        }
    }

    // The grid graph over a ship's tiles (ours or an enemy's), taken from them as they stand: cells
    // are whole units from the tiles' centres. A cell is walkable where a block lies right under it
    // or a ladder stands in it, and no block fills it; cells left and right join when both are
    // walkable, up and down when a ladder stands in either.
    internal class ShipGrid
    {
        Transform root;
        Vector3 origin;
        HashSet<(int x, int y)> blocks = new HashSet<(int x, int y)>(), ladders = new HashSet<(int x, int y)>();

        // The grid of the ship under a point (StandIn.GridBlock and GridLadder tell its tiles), or
        // null where the ground holds no blocks: an island's, or none.
        internal static ShipGrid Under(Vector3 p)
        {
            Transform root = AstarPath.Area(p);
            if (root == null) return null;
            List<Transform> blocks = new List<Transform>(), ladders = new List<Transform>();
            foreach (Collider c in root.GetComponentsInChildren<Collider>())
            {
                if (StandIn.GridBlock(c.gameObject)) blocks.Add(c.transform);
                else if (StandIn.GridLadder(c.gameObject)) ladders.Add(c.transform);
            }
            if (blocks.Count == 0) return null;
            // The origin is the leftmost block (the lowest of them), so each grid of the ship numbers its
            // cells alike.
            ShipGrid g = new ShipGrid { root = root, origin = blocks[0].position };
            foreach (Transform b in blocks)
                if (b.position.x < g.origin.x - 0.5f || (b.position.x < g.origin.x + 0.5f && b.position.y < g.origin.y)) g.origin = b.position;
            foreach (Transform b in blocks) g.blocks.Add(g.CellOf(b.position));
            foreach (Transform l in ladders) g.ladders.Add(g.CellOf(l.position));
            return g;
        }

        (int x, int y) CellOf(Vector3 p)
        {
            return ((int)System.Math.Floor(p.x - origin.x + 0.5f), (int)System.Math.Floor(p.y - origin.y + 0.5f));
        }

        bool Walkable((int x, int y) c)
        {
            return !blocks.Contains(c) && (ladders.Contains(c) || blocks.Contains((c.x, c.y - 1)));
        }

        IEnumerable<(int x, int y)> Neighbours((int x, int y) c)
        {
            foreach ((int x, int y) n in new[] { (c.x - 1, c.y), (c.x + 1, c.y) })
                if (Walkable(n)) yield return n;
            foreach ((int x, int y) n in new[] { (c.x, c.y - 1), (c.x, c.y + 1) })
                if (Walkable(n) && (ladders.Contains(c) || ladders.Contains(n))) yield return n;
        }

        // Each cell that a way from c reaches, with the one before it (c's own is c).
        Dictionary<(int x, int y), (int x, int y)> Reach((int x, int y) c)
        {
            Dictionary<(int x, int y), (int x, int y)> previous = new Dictionary<(int x, int y), (int x, int y)> { { c, c } };
            Queue<(int x, int y)> open = new Queue<(int x, int y)>();
            open.Enqueue(c);
            while (open.Count > 0)
            {
                (int x, int y) u = open.Dequeue();
                foreach ((int x, int y) v in Neighbours(u))
                    if (!previous.ContainsKey(v)) { previous.Add(v, u); open.Enqueue(v); }
            }
            return previous;
        }

        // The walkable cell nearest p among cells (when null, among the ladders and the cells on blocks).
        (int x, int y)? Nearest(Vector3 p, IEnumerable<(int x, int y)> cells)
        {
            if (cells == null)
            {
                List<(int x, int y)> all = new List<(int x, int y)>(ladders);
                foreach ((int x, int y) b in blocks) all.Add((b.x, b.y + 1));
                cells = all;
            }
            (int x, int y)? best = null;
            foreach ((int x, int y) c in cells)
                if (Walkable(c) && (best == null || Vector3.Distance(Position(c), p) < Vector3.Distance(Position(best.Value), p))) best = c;
            return best;
        }

        Vector3 Position((int x, int y) c) { return origin + new Vector3(c.x, c.y, 0); }

        // The node at p (its cell, walkable or not), or with the constraint the walkable one nearest.
        internal GraphNode Node(Vector3 p, bool walkable)
        {
            (int x, int y)? c = walkable ? Nearest(p, null) : CellOf(p);
            if (c == null) return null;
            (int x, int y) least = c.Value;
            foreach ((int x, int y) r in Reach(c.Value).Keys)
                if (r.x < least.x || (r.x == least.x && r.y < least.y)) least = r;
            return new GraphNode { position = Position(c.Value), walkable = Walkable(c.Value), area = (root, least) };
        }

        // The shortest way from the node nearest start to the one nearest end of those it reaches.
        internal Path Route(Vector3 start, Vector3 end)
        {
            Path p = new Path();
            (int x, int y)? from = Nearest(start, null);
            p.error = from == null;
            if (p.error) return p;
            Dictionary<(int x, int y), (int x, int y)> previous = Reach(from.Value);
            for ((int x, int y) c = Nearest(end, previous.Keys).Value; ; c = previous[c])
            {
                p.path.Insert(0, new GraphNode { position = Position(c) });
                if (c == from.Value) return p;
            }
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
    // start to the one nearest the end; an error when no links join them. Null when no sea point
    // lies near the start: the ship's or an island's.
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

    /// <summary>Nothing to scan: the ship grids are taken from the tiles at each request, every point
    /// of the islands is walkable, and the sea points come into the point graph as they come up
    /// (LateUpdate).</summary>
    public void Scan() { }

    public NNInfo GetNearest(Vector3 position) { return GetNearest(position, new NNConstraint()); }
    public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
    {
        ShipGrid grid = ShipGrid.Under(position);
        if (grid != null) return new NNInfo { node = grid.Node(position, constraint.constrainWalkability) };
        return new NNInfo { node = new GraphNode { position = position, area = Area(position) } };
    }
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
        ShipGrid grid = p == null ? ShipGrid.Under(start) : null;
        if (grid != null) p = grid.Route(start, end);
        if (p == null)
        {
            p = new Path();
            p.path.Add(new GraphNode { position = start }); p.path.Add(new GraphNode { position = end });
        }
        if (!p.error)
        {
            p.vectorPath.Add(start);
            for (int i = 1; i < p.path.Count - 1; i++) p.vectorPath.Add(p.path[i].position);
            p.vectorPath.Add(end);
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
