/*
 * Finds a shortest route between two tiles with A*, stepping to any of the eight neighbouring
 * tiles that the map reports standable, and uses the octile distance both as the step cost and as
 * the estimate to the goal. FindPath records its start in a field, and totalCost measures a path
 * from that field, so totalCost only fits the path returned by the most recent FindPath call.
 */
using System.Collections.Generic;
using UnityEngine;

// A* over the standable tiles, eight neighbours.
public class Pathfinder
{
    MapController map;
    /// <summary>
    /// Overwritten by each FindPath call and read by totalCost, so measuring a path from an earlier
    /// call starts from the wrong tile.
    /// </summary>
    Vector2Int start;

    public Pathfinder(MapController map)
    {
        this.map = map;
    }

    // Octile distance: 1 a straight step, 1.41 a diagonal one.
    static float Distance(Vector2Int a, Vector2Int b)
    {
        int dx = Mathf.Abs(a.x - b.x);
        int dy = Mathf.Abs(a.y - b.y);
        // Example: from (0,0) to (3,1), dx is 3 and dy is 1, giving 3 + 0.41 = 3.41, which is one
        // diagonal step plus two straight ones.
        return Mathf.Max(dx, dy) + 0.41f * Mathf.Min(dx, dy);
    }

    // The steps after from up to to, the first on top; null when unreachable.
    public Stack<Vector2Int> FindPath(Vector2Int from, Vector2Int to)
    {
        start = from;
        Dictionary<Vector2Int, float> cost = new Dictionary<Vector2Int, float>();
        Dictionary<Vector2Int, Vector2Int> previous = new Dictionary<Vector2Int, Vector2Int>();
        HashSet<Vector2Int> closed = new HashSet<Vector2Int>();
        List<Vector2Int> open = new List<Vector2Int>();
        cost[from] = 0;
        open.Add(from);

        while (open.Count > 0)
        {
            // A linear scan for the lowest cost plus estimate; the comparison is strict, so on a
            // tie the tile earliest in the list wins.
            Vector2Int current = open[0];
            foreach (Vector2Int p in open)
            {
                if (cost[p] + Distance(p, to) < cost[current] + Distance(current, to))
                    current = p;
            }

            // Follows previous back to from and pushes each tile, so from itself is not in the
            // stack and the first step pops first; when from equals to, the stack comes back
            // empty.
            if (current == to)
            {
                Stack<Vector2Int> path = new Stack<Vector2Int>();
                for (; current != from; current = previous[current])
                    path.Push(current);
                return path;
            }

            open.Remove(current);
            closed.Add(current);
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    Vector2Int next = current + new Vector2Int(x, y);
                    // The offset (0,0) gives current itself, which is skipped because it was just
                    // closed; a diagonal step needs only its target tile to be standable.
                    if (closed.Contains(next) || !map.TileStandable(next))
                        continue;

                    float c = cost[current] + Distance(current, next);
                    // A tile seen for the first time joins open; a tile that already has a cost is
                    // updated only when the new route is strictly cheaper.
                    if (!cost.ContainsKey(next))
                        open.Add(next);
                    else if (c >= cost[next])
                        continue;
                    cost[next] = c;
                    previous[next] = current;
                }
            }
        }
        // Reached only after every tile reachable from the start has been closed.
        return null;
    }

    // Sum of the step lengths from the last FindPath's start through the path.
    public float totalCost(Stack<Vector2Int> path)
    {
        float sum = 0;
        Vector2Int last = start;
        foreach (Vector2Int p in path)
        {
            sum += Distance(last, p);
            last = p;
        }
        return sum;
    }
}
